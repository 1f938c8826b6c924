/*
 * Maps Sys_Userconfig rows. No key is marked, and IsAll is a string, not a bool.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 用户参数配置
    /// </summary>
    [Serializable]
    [SugarTable("Sys_Userconfig")]
    public class S3_Sys_Userconfig_Db
    {
        public long ConfigNo { get; set; }
        public string ConfigName { get; set; }
        public string Value { get; set; }
        public string IsAll { get; set; }
    }
}
