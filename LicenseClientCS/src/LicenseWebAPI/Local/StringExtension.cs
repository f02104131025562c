namespace LicenseWebAPI.Local
{
    static class StringExtension
    {
        /// <summary>
        /// Puts separator between each group of count characters: "02FC00000001" with 2 and "-"
        /// gives "02-FC-00-00-00-01".
        /// </summary>
        public static string InsertString(string value, int count, string separator)
        {
            for (int i = value.Length - count; i > 0; i -= count)
            {
                value = value.Insert(i, separator);
            }
            return value;
        }
    }
}
