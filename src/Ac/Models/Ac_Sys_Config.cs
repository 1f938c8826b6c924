/*
 * A plain pair of an int key and a string key, with no table mapping.
 */
using SqlSugar;
using System;

namespace Models
{
    /// <summary>
    /// 系统参数配置
    /// </summary>
    [Serializable]
    public class Ac_Sys_Config
    {
        public int Key1 { get; set; }

        public string Key2 { get; set; }
    }
}
