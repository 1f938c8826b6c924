/*
 * Serializable data carriers for licensed module entries. DogModulesDto holds one module's
 * encrypted licence code, types, end date, user limit and flags, and WLT_DogInfoDto reuses it
 * unchanged.
 */
using System;

namespace GartaDor.SDK.DogModules
{
    [Serializable]
    public class DogModulesDto
    {
        public string EncryptLicenseCode { get; set; }
        public string GoodsType { get; set; }
        public string ModuleType { get; set; }
        public string EndDate { get; set; }
        public int BuyAll { get; set; }
        public int UserCount { get; set; }
        public int IsStop { get; set; }
        public string Token { get; set; }
    }
    /// <summary>
    /// 外拍授权
    /// </summary>
    [Serializable]
    public class WLT_DogInfoDto : DogModulesDto
    {
    }
}
