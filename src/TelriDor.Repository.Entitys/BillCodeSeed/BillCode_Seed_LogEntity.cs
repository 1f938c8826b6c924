/*
 * Holds one change to a bill-code seed. OriginalSeed and NewSeed keep the value before and after
 * the change, ModifyType its direction, and OperatorID, IP and CreateTime who made it, from which
 * address and when. BillType, FlowDate and the SID, KID, EID, DID, DealBID and WID columns repeat
 * BillCode_Seed's columns with the same types. Two names differ from that table: the maker maps to
 * a column named Maker rather than CEID, and the key column is ID rather than _ID. Nothing here
 * derives ModifyType from the two seeds, so whoever fills a row sets it to match them:
 * OriginalSeed 120 with NewSeed 100 goes with 0.
 */
using JalviTec.ORM;
using System;

namespace TelriDor.Repository.Entitys.BillCodeSeed
{
    /// <summary>
    /// 单据种子数操作日志表
    /// </summary>
    [Serializable]
    [TableMapper("BillCode_Seed_Log", "单据种子数操作日志表")]
    public class BillCode_Seed_LogEntity
    {
        /// <summary>
        /// A new instance has CreateTime equal to DateTime.MinValue and IP and FlowDate null.
        /// CreateTime therefore needs a real time before the row goes to a DATETIME column, whose
        /// SQL Server range starts in the year 1753, far after DateTime.MinValue's year 1.
        /// </summary>
        public BillCode_Seed_LogEntity() { }


        /// <summary>
        /// 日志ID,自增
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", ColumnDescription = "自增长ID")]
        public Int32 ID { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public Int32 BillType { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [ColumnMapper(ColumnName = "OperatorID", ColumnDataType = "INT", ColumnDescription = "操作员")]
        public Int32 OperatorID { get; set; }


        /// <summary>
        /// 流水时间
        /// </summary>
        [ColumnMapper(ColumnName = "FlowDate", ColumnDataType = "NVARCHAR(100)", ColumnDescription = "流水时间")]
        public String FlowDate { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [ColumnMapper(ColumnName = "CreateTime", ColumnDataType = "DATETIME", ColumnDescription = "操作时间")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 操作Ip
        /// </summary>
        [ColumnMapper(ColumnName = "IP", ColumnDataType = "NVARCHAR(100)", ColumnDescription = "IP地址")]
        public String IP { get; set; }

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
        [ColumnMapper(ColumnName = "Maker", ColumnDataType = "INT", ColumnDescription = "制单人id")]
        public Int32 Maker { get; set; }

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
        /// 原种子数
        /// </summary>
        [ColumnMapper(ColumnName = "OriginalSeed", ColumnDataType = "INT", ColumnDescription = "原流水号")]
        public Int32 OriginalSeed { get; set; }

        /// <summary>
        /// 下调种子数
        /// </summary>
        [ColumnMapper(ColumnName = "NewSeed", ColumnDataType = "INT", ColumnDescription = "新流水号")]
        public Int32 NewSeed { get; set; }

        /// <summary>
        ///  修改类型 1表示上调,0表示下调
        /// </summary>
        [ColumnMapper(ColumnName = "ModifyType", ColumnDataType = "INT", ColumnDescription = "修改类型")]
        public Int32 ModifyType { get; set; }

    }
}
