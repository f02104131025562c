/*
 * Response types for the licensing API. All derive from ResultBase, so callers can check Error
 * before reading the payload, and several carry no payload of their own.
 */
using System.Collections.Generic;

namespace LicenseWebAPI.Controllers.Models
{
    /// <summary>
    /// Every result carries Error and ErrorMessage. Error 0 means success.
    /// </summary>
    public class ResultBase
    {
        public int Error { get; set; }
        public string ErrorMessage { get; set; }
    }

    public static class ResultUtil
    {
        /// <summary>
        /// Copies only Error and ErrorMessage and leaves each type's payload alone, so one call's
        /// failure can be passed on in another result type.
        /// </summary>
        public static void Copy(ResultBase from, ResultBase to)
        {
            to.Error = from.Error;
            to.ErrorMessage = from.ErrorMessage;
        }
    }

    public class LicenseResult : ResultBase
    {
        public string Value { get; set; }

        /// <summary>
        /// Returns Value unchanged, or null when the response carried none.
        /// </summary>
        public string GetValue()
        {
            return Value;
        }
    }

    public class GetNonceResult : ResultBase
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class LicenseInfoResult : ResultBase
    {
        public LicenseInfoModel LicenseInfo { get; set; }
    }

    public class LicenseActiveResult : ResultBase
    {
        public List<LicenseFileInfo> LicenseActive { get; set; }
    }

    public class LicenseEntireResourceResult : ResultBase
    {
        public LicenseEntireResource Resource { get; set; }
    }

    /// <summary>
    /// These four add nothing to ResultBase; only their type differs.
    /// </summary>
    public class LicenseInfoGetResult : ResultBase { }

    public class LicenseCreateResult : ResultBase { }

    public class LicenseProductResult : ResultBase { }

    public class LicenseCheckInfoResult : ResultBase { }
}
