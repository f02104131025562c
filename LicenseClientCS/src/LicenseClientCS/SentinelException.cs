/*
 * Defines LicenseError, the record stored in the error-code table (number, short name,
 * description), and LicenseScriptException, which differs from Exception only by its fixed
 * HResult.
 */
using System;

namespace LicenseClientCS
{
    public class LicenseError
    {
        public LicenseError(int error, string name, string description)
        {
            Error = error;
            Name = name;
            Description = description;
        }

        public int Error { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    class LicenseScriptException : Exception
    {
        /// <summary>
        /// All three constructors set this HResult, so handlers can recognise the exception by
        /// HResult as well as by type.
        /// </summary>
        const int SecondLevelHResult = -2128394905;

        public LicenseScriptException()
        {
            HResult = SecondLevelHResult;
        }

        public LicenseScriptException(string message) : base(message)
        {
            HResult = SecondLevelHResult;
        }

        public LicenseScriptException(string message, Exception inner) : base(message, inner)
        {
            HResult = SecondLevelHResult;
        }
    }
}
