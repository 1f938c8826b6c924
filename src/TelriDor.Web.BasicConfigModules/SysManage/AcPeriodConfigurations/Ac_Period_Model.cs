/*
 * One serializable row of the accounting-period grid, mapped by Json.NET attributes to lowercase
 * JSON names that match the property names.
 */
using Newtonsoft.Json;
using System;

namespace TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations
{
    /// <summary>
    /// 会计期间设置明细
    /// </summary>
    [Serializable]
    public class Ac_Period_Model
    {
        [JsonProperty("id")]
        public int id { get; set; }
        [JsonProperty("fyear")]
        public int fyear { get; set; }
        [JsonProperty("fperiod")]
        public int fperiod { get; set; }
        /// <summary>
        /// Nullable, so a row can arrive without a begin or an end date; readers must handle null
        /// for both.
        /// </summary>
        [JsonProperty("fbegin")]
        public DateTime? fbegin { get; set; }
        [JsonProperty("fend")]
        public DateTime? fend { get; set; }
        [JsonProperty("fday")]
        public int fday { get; set; }
        [JsonProperty("isnature")]
        public int isnature { get; set; }
        /// <summary>
        /// Starts at 12 when the JSON omits the field or the object is built in code, while the
        /// other ints start at 0.
        /// </summary>
        [JsonProperty("naturecount")]
        public int naturecount { get; set; } = 12;

        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET serializes it under its own property name by
        /// default.
        /// </summary>
        public int stypeinicanmodify { get; set; }
    }
}
