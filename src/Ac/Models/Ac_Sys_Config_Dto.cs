/*
 * Mirrors Ac_Sys_Config_Db, but ConfigValue is a string here instead of an object.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 系统参数配置
    /// </summary>
    [Serializable]
    public class Ac_Sys_Config_Dto
    {
        public int Id { get; set; }
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        public string Explain { get; set; }
    }
}
