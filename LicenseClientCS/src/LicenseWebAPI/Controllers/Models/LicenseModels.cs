/*
 * Plain data types for the licensing API. They cover a summary of all licenses with counts,
 * per-license views, the entries and decrypted contents of license files, decoded request and
 * activation codes, request bodies, and the enums for status, type, activation method and expiry.
 * None of them validates anything. Apart from the product's ToString, every member is an
 * auto-property or an enum value, so only their shape matters to whatever serializes or fills
 * them.
 */
using System;
using System.Collections.Generic;

namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseEntireResource
    {
        public DateTime Created { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so a resource built in code can be iterated or
        /// added to without a null check.
        /// </summary>
        public List<LicenseInfoModel> Licenses { get; set; } = new List<LicenseInfoModel>();
        /// <summary>
        /// Activated and Expired are counts kept by whoever fills this object; nothing here ties
        /// them to the Licenses list.
        /// </summary>
        public int Activated { get; set; }
        public int Expired { get; set; }
    }

    public class LicenseInfoModel
    {
        public DateTime? ActivatedDate { get; set; }
        /// <summary>
        /// ActivatedDate is a nullable date, while ExpireDate is free text, so a value such as
        /// Lifetime fits alongside a real date.
        /// </summary>
        public string ExpireDate { get; set; }
        public string LicenseKey { get; set; }
        public LicenseFileProduct Product { get; set; }
        public string ProductCode { get; set; }
        public int Channels { get; set; }
        public string LicenseStatus { get; set; }
        public string RequestCode { get; set; }
        public string ActivationCode { get; set; }
        public string LicenseType { get; set; }
    }

    /// <summary>
    /// One entry of hta.lic. LicenseFile is the base64 of the encrypted license file.
    /// </summary>
    public class LicenseFileInfo
    {
        public string LicenseKey { get; set; }
        public string LicenseFile { get; set; }
        public string LicenseStatus { get; set; }
        /// <summary>
        /// Records which of the three ways, Internet, Manual or File, brought this entry in.
        /// </summary>
        public LicenseActiveMethod ActiveMethod { get; set; }
    }

    /// <summary>
    /// The JSON inside an encrypted license file.
    /// </summary>
    public class LicenseFileModel
    {
        public string LicenseKey { get; set; }
        public string LicenseId { get; set; }
        public string MachineCode { get; set; }
        public LicenseFilePartner Partner { get; set; }
        public LicenseFileProduct Product { get; set; }
        public string ProductCode { get; set; }
        public string RequestCode { get; set; }
        public string ActivationCode { get; set; }
        /// <summary>
        /// All three dates are nullable, so a JSON null or a missing value leaves them null instead
        /// of DateTime.MinValue.
        /// </summary>
        public DateTime? ActivatedDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? ExpireDate { get; set; }
    }

    public class LicenseFilePartner
    {
        public string Code { get; set; }
    }

    public class LicenseFileProduct
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The grids' Product column shows this text.
        /// </summary>
        public override string ToString()
        {
            // Returns Name unchanged, which is null when no name was set.
            return Name;
        }
    }

    public class LicenseDecodeInfo
    {
        public string ProductCode { get; set; }
        public string PartnerCode { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// The partial id stays as raw bytes; nothing here checks its length.
        /// </summary>
        public byte[] btPartialId { get; set; }
    }

    public class RequestCodeModel
    {
        public string ProductCode { get; set; }
        public string MachineCode { get; set; }
        public string TargetSerialNo { get; set; }
        public byte[] btPartialId { get; set; }
    }

    public class ActiveCodeDecodeInfo
    {
        public byte[] btPartialId { get; set; }
        public DateTime ActiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        /// <summary>
        /// ExpireTypeId is a plain int; enumExpireType below names only the value 9, as Lifetime.
        /// </summary>
        public int ExpireTypeId { get; set; }
        public int Channels { get; set; }
        public int LicenseTypeId { get; set; }
    }

    public class RequestInfo
    {
        public string RequestCode { get; set; }
    }

    public class NameParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class QRLicenseActiveRequest
    {
        public string K { get; set; }
        public string Q { get; set; }
    }

    public class LicenseActiveRequest
    {
        public string LicenseKey { get; set; }
        public string RequestString { get; set; }
    }

    public class LicenseRemoveRequest
    {
        public string LicenseKey { get; set; }
        public string RequestCode { get; set; }
        public string ActivationCode { get; set; }
    }

    public class LicenseCreateRequest
    {
        public string ProductName { get; set; }
    }

    /// <summary>
    /// Stored by name in hta.lic and compared as strings.
    /// </summary>
    public enum LicenseClientStatus
    {
        /// <summary>
        /// Because names are what gets stored, renaming a member changes which stored strings match
        /// it.
        /// </summary>
        Initialized,
        Activated,
        Expired,
    }

    /// <summary>
    /// The license types an activation code can carry in its two-bit type field.
    /// </summary>
    public enum LicenseClientType
    {
        /// <summary>
        /// Unknown is value 0, the default of any LicenseClientType field.
        /// </summary>
        Unknown,
        Demonstration,
        Standard,
    }

    public enum LicenseActiveMethod
    {
        Internet,
        Manual,
        File,
    }

    public enum enumExpireType
    {
        /// <summary>
        /// Lifetime is pinned to 9 and the enum declares no other value, so other ExpireTypeId
        /// numbers have no name here.
        /// </summary>
        Lifetime = 9,
    }
}
