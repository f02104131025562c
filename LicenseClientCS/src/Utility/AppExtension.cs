using System.Linq;
using System.Reflection;
using Utility.Debug;

namespace Utility
{
    class AppExtension
    {
        public static string ProductInfo()
        {
            string title = "";
            string ver = "";

            foreach (CustomAttributeData data in Assembly.GetExecutingAssembly().CustomAttributes)
            {
                // Each item contains description about an assembly

                if (data.AttributeType == typeof(AssemblyTitleAttribute))
                {
                    // Assembly Title data
                    var options = data.ConstructorArguments.FirstOrDefault();
                    title = options.Value.ToString();
                }
                else if (data.AttributeType == typeof(AssemblyDescriptionAttribute))
                {
                    var options = data.ConstructorArguments.FirstOrDefault();
                }
                else if (data.AttributeType == typeof(AssemblyInformationalVersionAttribute))
                {
                    var options = data.ConstructorArguments.FirstOrDefault();
                    // Both this branch and the file-version branch below write ver, so when both
                    // attributes are present the one enumerated later wins.
                    ver = options.Value.ToString();
                }
                else if (data.AttributeType == typeof(AssemblyFileVersionAttribute))
                {
                    ver = data.ConstructorArguments.FirstOrDefault().Value.ToString();
                }
                else if (data.AttributeType == typeof(AssemblyCopyrightAttribute))
                {
                    var options = data.ConstructorArguments.FirstOrDefault();
                }
            }
            // A missing attribute leaves its part empty, so an assembly with neither title nor
            // version yields " V".
            return $"{title} V{ver}";
        }
    }
}
