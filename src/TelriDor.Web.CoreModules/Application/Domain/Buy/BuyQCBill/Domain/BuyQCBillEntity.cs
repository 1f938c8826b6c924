/*
 * Maps a purchase quality-check bill onto ORM tables: a header type on Bill_BuyPQIndex and three
 * detail types on Bill_BuyQCBill, Bill_BuyQCFailBill and Bill_BuyQCItemsBill. The header gets
 * BillNumberID as an identity column, and every detail type carries a BillNumberID of its own to
 * tie its rows to that header. Members marked IsIgnored are not mapped to columns, so the header's
 * detail lists, user-defined data, attachment list and save flags exist only in memory. Most
 * quantities come in pairs, a base quantity and a float quantity in another unit. A new header
 * starts with ImportType -999 and both save flags false.
 */
using TelriDor;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain
{

    /// <summary>
    /// Header of the bill; only BillNumberID carries IsIdentity, and no member here is marked
    /// IsPrimaryKey, unlike the first detail type.
    /// </summary>
    [TableMapper("Bill_BuyPQIndex")]
    public class BuyQCBillEntity:IEntity
    {
        /// <summary>单据内码</summary>
        [ColumnMapper(IsIdentity = true)]
        public long BillNumberID { get; set; }
        /// <summary>单据日期</summary>
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        /// <summary>单据类型</summary>
        public BillType BillType { get; set; }
        /// <summary>备注</summary>
        public string Comment { get; set; }
        /// <summary>分公司</summary>
        public int SID { get; set; }
        /// <summary>部门</summary>
        public int DID { get; set; }
        /// <summary>职员/采购人</summary>
        public int EID { get; set; }
        /// <summary>制单人</summary>
        public int Maker { get; set; }
        /// <summary>单据修改人</summary>
        public int Reviser { get; set; }
        /// <summary>制单日期</summary>
        public DateTime CreateDate { get; set; }
        /// <summary>往来单位</summary>
        public int DealBID { get; set; }
        /// <summary>摘要</summary>
        public string Explain { get; set; }
        /// <summary>单据时间</summary>
        public DateTime BillTime { get; set; }
        /// <summary>手动填写的更新时间</summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>草稿标识</summary>
        public bool Draft { get; set; }
        /// <summary>单据审核类型</summary>
        public int IfAudit { get; set; }
        /// <summary>审核人</summary>
        public int Auditor { get; set; }
        /// <summary>审核时间(检验时间不在这)</summary>
        public DateTime? CheckTime { get; set; }
        /// <summary>仓库入库数量</summary>
        public decimal TotalQty { get; set; }
        /// <summary>合格数量</summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>合格浮动数量</summary>
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>不良品数量</summary>
        public decimal FailQty { get; set; }
        /// <summary>不良品浮动数量</summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>进入时候的单据导入类型,用于限制草稿与过账之间的状态互转，-999表示模糊查询</summary>
        public int ImportType { get; set; } = -999;

        /// <summary>全部重新保存</summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsAllModify { get; set; } = false;
        /// <summary>核心数据修改</summary>
        [ColumnMapper(IsIgnored = true)]
        public bool IsCoreDataModify { get; set; } = false;


        /// <summary>
        /// CheckIndex, FileIDList and the lists below are skipped by the mapper, so saving or
        /// loading them is left to code that uses these types rather than to the header row.
        /// </summary>
        [ColumnMapper(IsIgnored=true)]
        public long CheckIndex { get; set; }
        /// <summary>合并的附件容器编码</summary>
        [ColumnMapper(IsIgnored = true)]
        public string FileIDList { get; set; }
        /// <summary>明细</summary>
        [ColumnMapper(IsIgnored = true)]
        public List<BuyQCBillDetailEntity> Details { get; set; }

        /// <summary>
        /// Failure rows for this bill; each row also has its own BillNumberID, which has to match
        /// the header's for the rows to belong together once stored.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<BuyQCFailBillDetailEntity> QCFailDetails { get; set; }

        /// <summary>
        /// Inspection item rows, linked to the header through BillNumberID in the same way as the
        /// other detail lists.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public List<BuyQCItemsBillDetailEntity> QCItemsDetails { get; set; }

        /// <summary>
        /// User-defined header and row data come from the shared bill service types and live in
        /// memory only.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        [ColumnMapper(IsIgnored = true)]
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }



    }

    /// <summary>
    /// One row per inspected line; ID is marked both identity and primary key here.
    /// </summary>
    [TableMapper("Bill_BuyQCBill")]
    public class BuyQCBillDetailEntity
    {
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public long ID { get; set; }
        /// <summary>
        /// Kept in memory only; the mapper never writes it, so it gives a row position only while
        /// the object lives.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        /// <summary>单据内码</summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// Qty is the base quantity; FloatQty uses the unit in FloatUID with FloatUnitRate, while
        /// the QCFloat fields hold a second, separate unit set.
        /// </summary>
        public decimal Qty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public decimal FloatQty { get; set; }
        public int QCFloatUID { get; set; }
        public decimal QCFloatUnitRate { get; set; }
        public string QCFloatUnitMsg { get; set; }
        /// <summary>
        /// Qualified, fail, concession and reject amounts are each kept twice, once as a base
        /// quantity and once as a float quantity.
        /// </summary>
        public decimal QualifiedQty { get; set; }
        public decimal QualifiedFloatQty { get; set; }
        public decimal FailQty { get; set; }
        public decimal FailFloatQty { get; set; }
        public decimal ConcessionQty { get; set; }
        public decimal ConcessionFloatQty { get; set; }
        public decimal RejectQty { get; set; }
        public decimal RejectFloatQty { get; set; }
        public string Remarks { get; set; }

        /// <summary>草稿标识</summary>
        public bool Draft { get; set; }
        /// <summary>
        /// The From fields point to the source bill row, and the Order fields further down point to
        /// the referenced order, each as type, bill number and row ID.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public long FromBillID { get; set; }
        public BillType FromBillType { get; set; }
        /// <summary>引用订单类型</summary>
        public BillType OrderBillType { get; set; }
        /// <summary>引用订单内码</summary>
        public long OrderBillNumberID { get; set; }
        public long OrderBillID { get; set; }

        /// <summary>
        /// RelativeRowID is a string present on all three detail types, so rows in different tables
        /// can carry the same value.
        /// </summary>
        public int ShowOrder { get; set; }
        public string RelativeRowID { get; set; }

        /// <summary>送货单类型</summary>
        public int PQType { get; set; }

        /// <summary>检验申请引用到货数量</summary>
        public decimal PQReachQty { get; set; }
        /// <summary>检验申请引用到货浮动数量</summary>
        public decimal PQReachFloatQty { get; set; }
        /// <summary>
        /// Unit rate stored with the referenced arrival float quantity just above.
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }
        /// <summary>
        /// Plain flag with no default, so a new row starts false.
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>收货完成 0未完成 1完成</summary>
        public int IsDone { get; set; }


        /// <summary>超让步数量过帐值</summary>
        public decimal? ConcessionReachQty { get; set; }
        /// <summary>超让步浮动数量过帐值</summary>
        public decimal? ConcessionReachFloatQty { get; set; }

        /// <summary>检验完成数量过帐值</summary>
        public decimal? ReachQty { get; set; }
        /// <summary>检验完成浮动数量过帐值</summary>
        public decimal? ReachFloatQty { get; set; }

        /// <summary>检验完成数量</summary>
        public decimal? ReachTotalQty { get; set; }
        /// <summary>检验完成浮动数量</summary>
        public decimal? ReachFloatTotalQty { get; set; }
        /// <summary>
        /// PID, UserCode and FullName are ignored by the mapper, so values set on them are never
        /// written to Bill_BuyQCBill.
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int PID { get; set; }
        /// <summary>供应商编码</summary>
        [ColumnMapper(IsIgnored = true)]
        public string UserCode { get; set; }
        /// <summary>供应商名称</summary>
        [ColumnMapper(IsIgnored = true)]
        public string FullName { get; set; }
    }
    /// <summary>
    /// Failure rows; ID is an int identity here and is not marked as primary key.
    /// </summary>
    [TableMapper("Bill_BuyQCFailBill")]
    public class BuyQCFailBillDetailEntity
    {
        [ColumnMapper(IsIdentity = true)]
        public int ID { get; set; }
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        /// <summary>单据内码</summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        /// <summary>
        /// BillID is kept as well as BillNumberID, so a failure row can hold a row ID on top of the
        /// bill number.
        /// </summary>
        public long BillID { get; set; }

        public decimal Qty { get; set; }
        public int FloatUID { get; set; }
        public decimal FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public decimal FloatQty { get; set; }
        /// <summary>
        /// FailType is a plain int, and Discount is nullable, so an unset discount stays null
        /// instead of 0.
        /// </summary>
        public int FailType { get; set; }
        public decimal? Discount { get; set; }
        public string FailResult { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Each of these four columns names its SQL type explicitly: NUMERIC(28,8) keeps 8 decimal
        /// places and so leaves room for 20 digits before the point, for example 12345.12345678
        /// fits exactly.
        /// </summary>
        [ColumnMapper(ColumnName = "ReferQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的草稿数量")]
        public decimal ReferQty { get; set; }
        [ColumnMapper(ColumnName = "ReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的过账数量")]
        public decimal ReachQty { get; set; }
        [ColumnMapper(ColumnName = "ReferFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的草稿浮动数量")]
        public decimal ReferFloatQty { get; set; }
        [ColumnMapper(ColumnName = "ReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购入库引用的过账浮动数量")]
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// ShowOrder and RelativeRowID match the fields of the same name on the inspected-line
        /// rows.
        /// </summary>
        public int ShowOrder { get; set; }
        public string RelativeRowID { get; set; }
        public bool IsBillRefer { get; set; }
    }
    /// <summary>
    /// Inspection item rows, stored in their own table and holding department and staff fields per
    /// row.
    /// </summary>
    [TableMapper("Bill_BuyQCItemsBill")]
    public class BuyQCItemsBillDetailEntity
    {
        [ColumnMapper(IsIdentity = true)]
        public int ID { get; set; }
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        /// <summary>单据内码</summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
        public long BillID { get; set; }
        /// <summary>
        /// Plain int fields with no comments; nothing in this type gives them a meaning.
        /// </summary>
        public int PQID { get; set; }
        public int DID { get; set; }
        public int EID { get; set; }
        /// <summary>
        /// Only qty, qualified and fail pairs are kept here, with no concession or reject fields as
        /// on the inspected-line rows.
        /// </summary>
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal QualifiedQty { get; set; }
        public decimal QualifiedFloatQty { get; set; }
        public decimal FailQty { get; set; }
        public decimal FailFloatQty { get; set; }
        /// <summary>
        /// FromBillID is an int here, so a source row ID has to fit in 32 bits for this table.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public BillType FromBillType { get; set; }
        public int ShowOrder { get; set; }
        public string RelativeRowID { get; set; }
        public string Remarks { get; set; }
        public string FailResult { get; set; }
    }
}
