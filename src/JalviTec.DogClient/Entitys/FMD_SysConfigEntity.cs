/*
 * Maps FMD_SysConfig key/value rows, which FMD_SysConfigRepository reads by ConfigKey, for example
 * TryOutMode, ProductType and IsSaas.
 */
using System;
using SqlSugar;

namespace JalviTec.DogClient.Entitys
{
    [Serializable]
    [SugarTable("FMD_SysConfig")]
    public  class FMD_SysConfigEntity
    {
        [SugarColumn(ColumnName = "ID")]
        ///<summary>
        ///自增id 
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// Limited to 32 characters and nullable; the repository passes each key through
        /// ToLowerTrim to build its lookup dictionary.
        /// </summary>
        [SugarColumn(ColumnName = "ConfigKey", ColumnDataType = "NVARCHAR(32)", IsNullable = true)]
        ///<summary>
        ///配置key
        /// </summary>
        public string ConfigKey { get; set; }
        [SugarColumn(ColumnName = "ConfigValue", ColumnDataType = "NVARCHAR(1000)", IsNullable = true)]
        ///<summary>
        ///配置项值
        /// </summary>
        public string ConfigValue { get; set; }

        [SugarColumn(ColumnName = "Comment", ColumnDataType = "NVARCHAR(MAX)", IsNullable = true)]
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

    }
}
