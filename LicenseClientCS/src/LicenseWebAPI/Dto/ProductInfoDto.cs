/*
 * Flat product record holding the name, description, title and product code as strings.
 */
namespace LicenseWebAPI.Dto
{
    public class ProductInfoDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string ProductCode { get; set; }
    }
}
