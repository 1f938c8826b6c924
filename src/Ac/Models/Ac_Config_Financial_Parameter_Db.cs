/*
 * Maps key/value rows of the Ac_Config_Financial_Parameter table.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 财务核算参数配置
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Config_Financial_Parameter")]
    public class Ac_Config_Financial_Parameter_Db
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }
        /// <summary>
        /// The key is written on insert but left out of updates, so an update cannot rename it.
        /// </summary>
        [SugarColumn(IsOnlyIgnoreUpdate = true)]
        public string ConfigKey { get; set; }
        public object ConfigValue { get; set; }
    }
}
