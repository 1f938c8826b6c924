/*
 * Maps config rows of Ac_Sys_Config.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 系统参数配置
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Sys_Config")]
    public class Ac_Sys_Config_Db
    {
        /// <summary>
        /// The database numbers Id, but the column is not marked as the key.
        /// </summary>
        [SugarColumn(IsIdentity = true)]
        public int Id { get; set; }
        public string ConfigKey { get; set; }
        /// <summary>
        /// An object, so any type may be stored here.
        /// </summary>
        public object ConfigValue { get; set; }
        public string Explain { get; set; }
    }
}
