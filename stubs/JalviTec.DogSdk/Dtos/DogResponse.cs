// Stand-in for the licence service SDK: the licence a granted answer carries (dates as the service writes them).
using System;

namespace JalviTec.DogSdk.Dtos
{
    public class DogResponse
    {
        public string DogNo { get; set; }
        public string EncryptRegisterCode { get; set; }
        public string Token { get; set; }
        public string CompanyName { get; set; }
        public string Area { get; set; }
        public string ProductTag { get; set; }
        public string RegTime { get; set; }
        public string UseDate { get; set; }
        public string SaleTime { get; set; }
        public string CreateUtcTime { get; set; }
        public string ExpiringTime { get; set; }
        public string ServerExpiringTime { get; set; }
        public string ScanCheckUtcDate { get; set; }
        public string Limit { get; set; }
        public string Options { get; set; }
        public string StopReason { get; set; }
        public DateTime? StopExpireTime { get; set; }
        public int UserCount { get; set; }
        public int ActiveNum { get; set; }
        public int MaxAccountNum { get; set; }
        public int RegFlag { get; set; }
        public int LicenseType { get; set; }
        public int BuyAll { get; set; }
        public int IsStop { get; set; }
        public int IsSaas { get; set; }
        public int LimitDay { get; set; }
        public int ScanDay { get; set; }
    }
}
