/*
 * One module entry of a dog reply. BuyAll starts at 1, and GoodsType, ModuleType and Token start
 * as empty strings rather than null.
 */
using System;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
    public class DogInfoModulesResponse : AopObject
    {
        public string DogNumber { get; set; }

        public string EncryptLicenseCode { get; set; }

        public string EndDate { get; set; }

        public int UserCount { get; set; }

        public int IsStop { get; set; }

        public int BuyAll { get; set; } = 1;

        public string GoodsType { get; set; } = "";

        public string ModuleType { get; set; } = "";

        public string Token { get; set; } = "";

    }
}
