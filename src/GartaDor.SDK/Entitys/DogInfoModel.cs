/*
 * Holds a dog's licence state as the SDK keeps it, serialized with Newtonsoft JSON. Members marked
 * JsonProperty are written and read, including the internal ones, because the attribute opts
 * non-public members in. The four unmarked members at the end are public, so Newtonsoft's default
 * opt-out mode still serializes them.
 */
using GartaDor.SDK.DogModules;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GartaDor.SDK.Entitys
{
    [Serializable]
    public class DogInfoModel
    {

        [JsonProperty]
        internal string DogNumber { get; set; }

        [JsonProperty]
        internal string EncryptRegisterCode { get; set; }

        [JsonProperty]
        internal string Token { get; set; }

        [JsonProperty]
        internal int AllowUserCount { get; set; }

        [JsonProperty]
        internal int AccountNumber { get; set; }

        [JsonProperty]
        internal string ScanCheckDate { get; set; }

        [JsonProperty]
        internal int ScanDay { get; set; }

        [JsonProperty]
        internal int IsUser { get; set; }

        [JsonProperty]
        internal DateTime EndDate { get; set; }

        [JsonProperty]
        internal DateTime ServerExpiringTime { get; set; }

        [JsonProperty]
        internal int RegFlag { get; set; }

        [JsonProperty]
        internal int LimitDay { get; set; }

        [JsonProperty]
        public string CompanyName { get; set; }

        [JsonProperty]
        public string Area { get; set; }

        [JsonProperty]
        public string ProductTag { get; set; }

        [JsonProperty]
        public string RegTime { get; set; }

        [JsonProperty]
        public string UseDate { get; set; }

        [JsonProperty]
        public string SaleTime { get; set; }

        [JsonProperty]
        public int LicenseType { get; set; }

        /// <summary>
        /// Starts at "1.0", so a model built without a version still reports one.
        /// </summary>
        public string ApiVersion { get; set; } = "1.0";

        public int IsStop { get; set; }

        /// <summary>
        /// Null until assigned; no list is created here.
        /// </summary>
        public List<DogModulesDto> DogModules { get; set; }

        public int BuyAll { get; set; }
    }
}
