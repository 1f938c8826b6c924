/*
 * Read-only view of a dog's licence for SDK users. Most setters are internal, so only this
 * assembly fills them, while IsTryOut stays public and starts as true. Modules starts as an empty
 * list rather than null, so callers can enumerate it without a null check.
 */
using System;
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
    public class DogInfoWithProduct
    {

        public string DogNumber { get; internal set; }

        public int UserCount { get; internal set; }

        public int AccountNumber { get; internal set; }

        public DateTime EndDate { get; internal set; }

        public DateTime ServerExpiringTime { get; internal set; }

        public int RegFlag { get; internal set; }

        public bool IsTryOut { get; set; } = true;

        public int IsUse { get; internal set; }

        public string CompanyName { get; internal set; }

        public string Area { get; internal set; }

        public int LicenseType { get; internal set; }

        public List<DogInfo_ModulesWithProduct> Modules { get; internal set; } = new List<DogInfo_ModulesWithProduct>();
    }

    /// <summary>
    /// Licence terms of one module. All setters are public, and IsTryOut starts as true, as it does
    /// on the dog.
    /// </summary>
    [Serializable]
    public class DogInfo_ModulesWithProduct
    {
        public string GoodsType { get; set; } = "";

        public string ModuleType { get; set; } = "";

        public string EndDate { get; set; }

        public int UserCount { get; set; }

        public bool IsTryOut { get; set; } = true;

        public int BuyAll { get; set; }

        public int IsStop { get; set; }
    }
}
