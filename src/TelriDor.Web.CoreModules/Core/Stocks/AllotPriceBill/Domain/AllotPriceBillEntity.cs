/*
 * Plain data carriers for an allot price bill. AllotPriceBillEntity and AllotPriceBillDetailEntity
 * hold the header and the rows supplied for saving. The two Output classes extend the shared
 * AllotBill index and detail models with the extra fields returned when a bill is read. No type
 * has behaviour beyond property defaults, so every rule about these values lives in the code that
 * fills and checks them. Header and rows repeat several values, such as Draft, RedWord, KInID,
 * KOutID and BillNumberId, and nothing here keeps the copies in step.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using System;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using System.Collections.Generic;
using TelriDor.Web.Models.Auditing;


    /// <summary>
    /// Details, UserDefineIndex and UserDefineDetail are reference-type properties with no
    /// initializer, so they stay null until a caller assigns them.
    /// </summary>
    public class AllotPriceBillEntity
    {
        public long BillNumberId { get; set; }
        
        /// <summary>
        /// BillDate is stored as a string, so its format is whatever the producer supplies; this
        /// type never parses it.
        /// </summary>
        public string BillDate { get; set; }
        
        public string BillCode { get; set; }
        
        public BillType BillType { get; set; }
        
        public int EID { get; set; }

        public int KInID { get; set; }

        public int KOutID { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public int Poster { get; set; }

        public string ReviserName { get; set; }

        public string PosterName { get; set; }

        /// <summary>
        /// An unset DateTime stays DateTime.MinValue, which cannot be told apart from an explicit
        /// minimum date.
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }
        
        public decimal TotalMoney { get; set; }
        
        public decimal TotalQty { get; set; }
        
        public int Period { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// IfAudit is the IfAuditStatus enum here but a plain int on AllotPriceBillOutputEntity, so
        /// mapping between them needs a cast.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        public int RedWord { get; set; }
        
        public bool ImImport { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public bool IfCargo { get; set; }

        /// <summary>
        /// 结转时间
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否为修正单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// The list keeps insertion order, while each row's __RowIndex is a separate value that
        /// this type never updates.
        /// </summary>
        public List<AllotPriceBillDetailEntity> Details { get; set; }

        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        
        #region 过账、修正过账、红冲标志

        /// <summary>
        /// 如果为“行内过账”，则值为0，否则为1。
        /// 值为1时，SaveChanges 过程不处理 正式流水 和 成本价。
        /// </summary>
        public int ImportType { get; set; } = -999; // -999 默认，不传。如果没有指定为行内过账，则按0处理

        /// <summary>
        ///  是否跳过成本价验证
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;

        /// <summary>
        ///  是否跳过虚拟库存
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        #endregion
        
        /// <summary>
        /// 附件列表
        /// </summary>
        public string FileIDList { get; set; }

        //调拨验收属性
        public bool AllotReceive { get; set; }
        /// <summary>
        /// AllotReceiveTime and AllotAccepterID are strings here, but the output type holds
        /// AllotAccepterID as a long. Only a numeric string can be carried across.
        /// </summary>
        public string AllotReceiveTime { get; set; }
        public string AllotAccepterID { get; set; }
        public string AllotAccepterFullname { get; set; }
    }

    /// <summary>
    /// Row input; the quantities come in three parallel forms (Qty, MQty, FloatQty), each with
    /// optional receive, refund and verify variants.
    /// </summary>
    public class AllotPriceBillDetailEntity
    {
        public int __RowIndex { get; set; }

        public long BillNumberId { get; set; }

        public string Remarks { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int ID { get; set; }

        public decimal InputCostPrice { get; set; }

        public int GoodsOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public int SID { get; set; }

        public decimal Qty { get; set; }

        /// <summary>
        /// The receive, refund, verify and reach quantities are nullable, so "not set" stays
        /// distinct from zero, and arithmetic involving a null one yields null.
        /// </summary>
        public decimal? ReceiveQty { get; set; }

        public decimal? RefundQty { get; set; }

        public decimal? VerifyQty { get; set; }

        public decimal? ReachAllotQty { get; set; }

        public decimal Price { get; set; }

        public decimal Total { get; set; }

        public bool IsBaseUnitID { get; set; }

        public int UID { get; set; }

        public int MUID { get; set; }

        /// <summary>
        /// MUnitRate and FloatUnitRate sit beside MQty and FloatQty, but nothing in this type
        /// derives one quantity from another.
        /// </summary>
        public decimal MQty { get; set; }

        public decimal? ReceiveMQty { get; set; }

        public decimal? RefundMQty { get; set; }

        public decimal? VerifyMQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MPrice { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public decimal? ReceiveFloatQty { get; set; }

        public decimal? RefundFloatQty { get; set; }

        public decimal? VerifyFloatQty { get; set; }

        public int InCargoID { get; set; }

        public int RedWord { get; set; }

        public int OutCargoID { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// AllotBillNumberID is a long like the header's BillNumberId, while AllotBillID is an int.
        /// </summary>
        public long AllotBillNumberID { get; set; }

        public int AllotBillID { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int KInID { get; set; }

        public int KOutID { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
    }

    /// <summary>
    /// Read model for the header; everything not declared here is inherited from
    /// AllotBill_IndexBaseModel.
    /// </summary>
    public class AllotPriceBillOutputEntity : Web.Models.Bill.AllotModules.AllotBill_IndexBaseModel
    {
        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public int Period { get; set; }

        public int WithFile { get; set; }

        public string RedReason { get; set; }

        /// <summary>
        /// An int rather than the IfAuditStatus enum used by the input header.
        /// </summary>
        public int IfAudit { get; set; }

        public int RedWord { get; set; }

        public int ATID { get; set; }

        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }

        public string FullName { get; set; }

        public string AuditorName { get; set; }
        /// <summary>
        /// 是否为修正单据
        /// </summary>
        public int ModifyAuditBill { get; set; }

        public List<AllotPriceBillDetailOutputEntity> Details { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// Starts at -999, the same default as the input entity's ImportType, so an unset value
        /// reads the same on both sides.
        /// </summary>
        public int ImportType { get; set; } = -999;

        #region 调拨验收
        /// <summary>
        /// 单据验收状态（已验收true，未验收false）
        /// </summary>
        public bool AllotReceive { get; set; }
        /// <summary>
        /// 验收日期
        /// </summary>
        public string AllotReceiveTime { get; set; }
        /// <summary>
        /// 验收者ID
        /// </summary>
        public long AllotAccepterID { get; set; }
        /// <summary>
        /// 验收者
        /// </summary>
        public string AllotAccepterFullname { get; set; }        
        #endregion

        #region 历史单据
        /// <summary>
        /// 是否是年度单据
        /// </summary>
        public bool IfYearBill { get; set; }
        #endregion
    }

    /// <summary>
    /// Read model for a row; it adds batch, cost, source-reference and nullable receive, refund and
    /// verify fields to AllotBill_DetailsBaseModel.
    /// </summary>
    public class AllotPriceBillDetailOutputEntity : Web.Models.Bill.AllotModules.AllotBill_DetailsBaseModel
    {
        public decimal InputCostPrice { get; set; }

        public int GoodsOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public int SID { get; set; }

        public long AllotBillNumberID { get; set; }

        public int AllotBillID { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        /// <summary>
        /// Nullable like the input row's counterparts, so a missing receive quantity stays null
        /// rather than becoming zero.
        /// </summary>
        public decimal? ReceiveQty { get; set; }

        public decimal? ReceiveMQty { get; set; }

        public decimal? ReceiveFloatQty { get; set; }

        public decimal? RefundQty { get; set; }

        public decimal? RefundMQty { get; set; }

        public decimal? RefundFloatQty { get; set; }

        public decimal? ReachAllotQty { get; set; }

        public decimal? VerifyQty { get; set; }

        public decimal? VerifyMQty { get; set; }

        public decimal? VerifyFloatQty { get; set; }
    }
}
