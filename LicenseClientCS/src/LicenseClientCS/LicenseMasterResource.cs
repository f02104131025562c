/*
 * Data holder pairing a creation time with a list of license file entries.
 */
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;

namespace LicenseClientCS
{
    public class LicenseMasterResource
    {
        public DateTime Created { get; set; }
        public List<LicenseFileInfo> Licenses { get; set; }
    }
}
