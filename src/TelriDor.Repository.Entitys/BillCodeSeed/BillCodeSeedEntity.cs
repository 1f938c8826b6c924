/*
 * Holds one row of the BillCode_Seed table. Each row is a seed number per bill type, kept next to
 * the branch (SID), warehouse (KID), staff (EID), department (DID), maker (CEID), dealing unit
 * (DealBID) and workshop (WID) IDs, a flow-date string and a prefix. The class only holds
 * properties. The TableMapper and ColumnMapper attributes give the table name and, for each
 * property, its column name, SQL type and description. Every number is an Int32 mapped to INT, and
 * FlowDate and Prefix are strings declared as NVARCHAR(100) and NVARCHAR(20).
 */
using JalviTec.ORM;
using System;

namespace TelriDor.Repository.Entitys.BillCodeSeed
{
    /// <summary>
    /// 单据种子数记录表
    /// </summary>
    [Serializable]
    [TableMapper("BillCode_Seed", "单据种子数记录表")]
    public class BillCodeSeedEntity
    {
        /// <summary>
        /// The public parameterless constructor sets nothing, so a new instance has every Int32,
        /// including _ID and Seed, at 0 and both FlowDate and Prefix null until the properties are
        /// assigned. Because nothing is validated here, any Seed value, including a negative one,
        /// can be set.
        /// </summary>
        public BillCodeSeedEntity() { }
        /// <summary>
        /// Id,自增长后续不做修改
        /// </summary>
        [ColumnMapper(ColumnName = "_ID", ColumnDataType = "INT", ColumnDescription = "自增长ID")]
        public Int32 _ID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public Int32 BillType { get; set; }

        /// <summary>
        /// 分支机构id
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT", ColumnDescription = "分支机构ID")]
        public Int32 SID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT", ColumnDescription = "仓库ID")]
        public Int32 KID { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "职员ID")]
        public Int32 EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [ColumnMapper(ColumnName = "DID", ColumnDataType = "INT", ColumnDescription = "部门ID")]
        public Int32 DID { get; set; }

        /// <summary>
        /// 制单人id
        /// </summary>
        [ColumnMapper(ColumnName = "CEID", ColumnDataType = "INT", ColumnDescription = "制单人id")]
        public Int32 CEID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        [ColumnMapper(ColumnName = "DealBID", ColumnDataType = "INT", ColumnDescription = "往来单位")]
        public Int32 DealBID { get; set; }

        /// <summary>
        /// 车间
        /// </summary>
        [ColumnMapper(ColumnName = "WID", ColumnDataType = "INT", ColumnDescription = "车间")]
        public Int32 WID { get; set; }

        /// <summary>
        /// 流水时间
        /// </summary>
        [ColumnMapper(ColumnName = "FlowDate", ColumnDataType = "NVARCHAR(100)", ColumnDescription = "流水时间")]
        public String FlowDate { get; set; }

        /// <summary>
        /// 种子数
        /// </summary>
        [ColumnMapper(ColumnName = "Seed", ColumnDataType = "INT", ColumnDescription = "种子数")]
        public Int32 Seed { get; set; }
        /// <summary>
        /// 前缀
        /// </summary>
        [ColumnMapper(ColumnName = "Prefix", ColumnDataType = "NVARCHAR(20)", ColumnDescription = "前缀")]
        public String Prefix { get; set; }
    }
}
