/*
 * Serializable row object for a product line loaded from a self-made task bill. It carries
 * identity, default warehouse and location, product and consumed-product references, planning
 * dates, and many main/auxiliary quantity pairs for arrival, inspection, stock-in, scrap and redo.
 * It has no logic: every member is an auto-property, and only SelfMadeType and IsProduct start
 * with non-default values. Because the class declares many agree-on interfaces, renaming or
 * retyping a property can break its implementation of them. The closing regions group columns used
 * when other bills are generated from the row.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos
{
    /// <summary>
    /// Every property type here is a primitive, string, decimal, nullable DateTime, nullable
    /// decimal or nullable int, so no member blocks [Serializable] handling.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SelfMadeTaskBill_Product_LoadBillDto : IDto, IModel, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IAgreeOn, IBillDetailsFloatQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IPtypePropertyAgreeOn, IBillUserDefineDetailsAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn, IObjectClone
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        [Required]
        public long BillNumberID { get; set; }
        /// <summary>
        /// [Required] on a non-nullable value type such as BillNumberID, BillType or ID cannot
        /// fail, because the value is never null. An omitted value binds as 0 and passes. This
        /// property is typed as int rather than the BillType type returned by the save objects'
        /// GetBillType.
        /// </summary>
        [Required]
        public int BillType { get; set; }
        /// <summary>
        /// ID is int while BillNumberID is long, and the same int/long split recurs in FromBillID
        /// and FromBillNumberID.
        /// </summary>
        [Required]
        public int ID { get; set; }
        /// <summary>
        /// 仓库ID(查询到的第一个默认仓库)
        /// </summary>
        [DisplayText("仓库ID")]
        public int SID { get; set; }
        /// <summary>
        /// 默认存货仓库全称
        /// </summary>
        [DisplayText("仓库全称")]
        public string SFullName { get; set; }
        /// <summary>
        /// 默认货位ID(查询到的第一个默认货位)
        /// </summary>
        [DisplayText("货位ID")]
        public int WID { get; set; }
        /// <summary>
        /// 默认货位全称
        /// </summary>
        [DisplayText("货位全称")]
        public string WFullname { get; set; }
        /// <summary>
        /// PID, FullName and UserCode follow the same id/name/code grouping as the UPP columns and
        /// the BID/DealB columns below. Unlike most documented columns, these three have no display
        /// text.
        /// </summary>
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        /// <summary>
        /// 生产客户(单据默认的客户)
        /// </summary>
        [DisplayText("生产客户(单据默认的客户)")]
        public int BID { get; set; }
        /// <summary>
        /// 生产客户(单据默认的客户)
        /// </summary>
        [DisplayText("生产客户(单据默认的客户)")]
        public string DealBName { get; set; }
        /// <summary>
        /// 生产客户(单据默认的客户)
        /// </summary>
        [DisplayText("生产客户(单据默认的客户)")]
        public string DealBUserCode { get; set; }
        /// <summary>
        /// 消耗产品ID
        /// </summary>
        [DisplayText("消耗产品ID")]
        public int UPPID { get; set; }
        /// <summary>
        /// 消耗产品名称
        /// </summary>
        [DisplayText("消耗产品名称")]
        public string UPPFullName { get; set; }
        /// <summary>
        /// 消耗产品代码
        /// </summary>
        [DisplayText("消耗产品代码")]
        public string UPPUserCode { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [DisplayText("单位ID")]
        public string UnitName { get; set; }
        /// <summary>
        /// 结存数量
        /// </summary>
        [DisplayText("结存数量")]
        public decimal MQty { get; set; }
        /// <summary>
        /// 序列号管理方式
        /// </summary>
        [DisplayText("序列号管理方式")]
        public int IfSerial { get; set; }
        /// <summary>
        /// 计数方式
        /// </summary>
        [DisplayText("计数方式")]
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否服务
        /// </summary>
        [DisplayText("是否服务")]
        public bool IsService { get; set; }
        /// <summary>
        /// GoodsNumber, further down, is a separate string property, and nothing in this class
        /// links it to this flag.
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        [DisplayText("计价方式")]
        public int CostingMethod { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        [DisplayText("物料ID")]
        public int ItemID { get; set; }
        /// <summary>
        /// 物料类型ID
        /// </summary>
        [DisplayText("物料类型ID")]
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 物料类型名称
        /// </summary>
        [DisplayText("物料类型名称")]
        public string ItemName { get; set; }
        /// <summary>
        /// 计划数量
        /// </summary>
        [DisplayText("计划数量")]
        public decimal Qty { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        [DisplayText("单位ID")]
        public int UID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [DisplayText("单位")]
        public string Unit { get; set; }
        /// <summary>
        /// 客户收货方ID
        /// </summary>
        [DisplayText("客户收货方ID")]
        public int ClientBID { get; set; }
        /// <summary>
        /// 客户收货方
        /// </summary>
        [DisplayText("客户收货方")]
        public string ClientBFullname { get; set; }
        /// <summary>
        /// 计划开始日期
        /// </summary>
        [DisplayText("计划开始日期")]
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 计划结束日期
        /// </summary>
        [DisplayText("计划开始日期")]
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        [DisplayText("摘要")]
        public string Remarks { get; set; }
        /// <summary>
        /// 单据编号ModuleID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 单据类型ModelID
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 生产订单号
        /// </summary>
        [DisplayText("生产订单号")]
        public string FromBillCode { get; set; }
        /// <summary>
        /// 生产任务单号
        /// </summary>
        [DisplayText("生产任务单号")]
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 生产单号
        /// </summary>
        [DisplayText("生产单号")]
        public string OrderBillCode { get; set; }
        /// <summary>
        /// Kept as a string, unlike the long BillNumberID and FromBillNumberID, so comparing it
        /// with those needs a conversion. It sits beside OrderBillCode.
        /// </summary>
        public string orderBillNumberId { get; set; }
        /// <summary>
        /// 生产计划单号
        /// </summary>
        [DisplayText("生产计划单号")]
        public string PlanBillCode { get; set; }
        /// <summary>
        /// Uses the same string form as orderBillNumberId and is paired with PlanBillCode. An unset
        /// value is null.
        /// </summary>
        public string planBillNumberId { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        [DisplayText("员工ID")]
        public int EID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        [DisplayText("部门ID")]
        public int DID { get; set; }
        /// <summary>
        /// 员工全称
        /// </summary>
        [DisplayText("员工全称")]
        public string EFullName { get; set; }
        /// <summary>
        /// 部门全称
        /// </summary>
        [DisplayText("部门全称")]
        public string DFullName { get; set; }
        /// <summary>
        /// 任务定额工时
        /// </summary>
        [DisplayText("任务定额工时")]
        public decimal TaskTime { get; set; }
        /// <summary>
        /// 到货数量
        /// </summary>
        [DisplayText("到货数量")]
        public decimal ReachQty { get; set; }
        /// <summary>
        /// 到货辅计量数量
        /// </summary>
        [DisplayText("到货辅计量数量")]
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 送检数量
        /// </summary>
        [DisplayText("送检数量")]
        public decimal QPQty { get; set; }
        /// <summary>
        /// 送检辅计量数量
        /// </summary>
        [DisplayText("送检辅计量数量")]
        public decimal QPFloatQty { get; set; }
        /// <summary>
        /// 完成入库
        /// </summary>
        [DisplayText("完成入库")]
        public decimal DPQty { get; set; }
        /// <summary>
        /// 完成入库辅计量
        /// </summary>
        [DisplayText("完成入库辅计量")]
        public decimal DPFloatQty { get; set; }
        /// <summary>
        /// 报废退库
        /// </summary>
        [DisplayText("报废退库")]
        public decimal TrashQty { get; set; }
        /// <summary>
        /// 报废退库辅计量
        /// </summary>
        [DisplayText("报废退库辅计量")]
        public decimal TrashFloatQty { get; set; }
        /// <summary>
        /// The four Redo columns mirror DPQty, DPFloatQty, TrashQty and TrashFloatQty in the same
        /// main/auxiliary pairing. They are separate properties, so the values above do not include
        /// them.
        /// </summary>
        public decimal RedoDPQty { get; set; }
        public decimal RedoDPFloatQty { get; set; }
        public decimal RedoTrashQty { get; set; }
        public decimal RedoTrashFloatQty { get; set; }
        /// <summary>
        /// 工序在库数
        /// </summary>
        [DisplayText("工序在库数")]
        public decimal InStockQty { get; set; }
        /// <summary>
        /// 工序返修报废在库数
        /// </summary>
        public decimal TrashInStockQty { get; set; }
        /// <summary>
        /// 加工类别
        /// </summary>
        [DisplayText("加工类别")]
        public int ProcedureType { get; set; }
        /// <summary>
        /// 工艺路线ID
        /// </summary>
        [DisplayText("工艺路线ID")]
        public int ProcedureFlowID { get; set; }
        /// <summary>
        /// 工艺路线代码
        /// </summary>
        [DisplayText("工艺路线代码")]
        public string ProcedureFlowUserCode { get; set; }
        /// <summary>
        /// 交付数量
        /// </summary>
        [DisplayText("交付数量")]
        public decimal HandOverQty { get; set; }
        /// <summary>
        /// 报工数量
        /// </summary>
        [DisplayText("报工数量")]
        public decimal ReportQty { get; set; }
        /// <summary>
        /// 初始报工数
        /// </summary>
        [DisplayText("初始报工数")]
        public decimal IniReportQty { get; set; }
        /// <summary>
        /// 合格品数量
        /// </summary>
        [DisplayText("合格品数量")]
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 让步品数量
        /// </summary>
        [DisplayText("让步品数量")]
        public decimal ConcessionQty { get; set; }
        /// <summary>
        /// 投料报废数量
        /// </summary>
        [DisplayText("投料报废数量")]
        public decimal MaterialScrapQty { get; set; }
        /// <summary>
        /// 自制报废数量
        /// </summary>
        [DisplayText("自制报废数量")]
        public decimal SelfMadeScrapQty { get; set; }
        /// <summary>
        /// 确认
        /// </summary>
        [DisplayText("确认")]
        public bool IsReceive { get; set; }
        /// <summary>
        /// 是否以主计量单位作为单价单位
        /// </summary>
        [DisplayText("以主计量单位作为单价单位")]
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 辅助计量单位ID
        /// </summary>
        [DisplayText("辅助计量单位ID")]
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        [DisplayText("辅助计量单位")]
        public string FloatUnit { get; set; }
        /// <summary>
        /// 标准转换率
        /// </summary>
        [DisplayText("标准转换率")]
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅助计量数量
        /// </summary>
        [DisplayText("辅助计量数量")]
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 相关产品行ID
        /// </summary>
        [DisplayText("相关产品行ID")]
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 是否确认引单
        /// </summary>
        [DisplayText("确认引单")]
        public bool IsReceiveRefer { get; set; }
        /// <summary>
        /// 是否领料引单
        /// </summary>
        [DisplayText("领料引单")]
        public bool IsMaterialRefer { get; set; }
        /// <summary>
        /// 物料领料数量
        /// </summary>
        [DisplayText("物料领料数量")]
        public decimal MaterialQty { get; set; }
        /// <summary>
        /// 是否退料引单
        /// </summary>
        [DisplayText("退料引单")]
        public bool IsMaterialBackRefer { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>
        [DisplayText("终止")]
        public bool IsStop { get; set; }
        /// <summary>
        /// 是否结单
        /// </summary>
        [DisplayText("结单")]
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// 是否MRP(未MRP/已MRP)
        /// </summary>
        [DisplayText("MRP")]
        public bool IsMRPRefer { get; set; }
        /// <summary>
        /// 物料单位代码
        /// </summary>
        [DisplayText("物料单位代码")]
        public string MUnitCode { get; set; }
        /// <summary>
        /// A plain string that stays null until set; no check here ties it to IfUseGoodsNum.
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 账面数量
        /// </summary>
        [DisplayText("账面数量")]
        public decimal? AccountQty { get; set; }
        /// <summary>
        /// Bom类型
        /// </summary>
        [DisplayText("Bom类型")]
        public int BomType { get; set; }
        /// <summary>
        /// 是否流转生产
        /// </summary>
        public int FinishType { get; set; }
        /// <summary>
        /// BomId
        /// </summary>
        [DisplayText("BomId")]
        public int BomId { get; set; }
        /// <summary>
        /// 是否发货流程
        /// </summary>
        [DisplayText("是否发货流程")]
        public bool IsDispatchRefer { get; set; }
        /// <summary>
        /// 发货通知数量
        /// </summary>
        [DisplayText("发货通知数量")]
        public decimal DispatchQty { get; set; }
        /// <summary>
        /// 是否委外开单引单
        /// </summary>
        [DisplayText("委外开单引单")]
        public bool IsTicketRefer { get; set; }
        /// <summary>
        /// 是否生成送检单
        /// </summary>
        [DisplayText("是否生成送检单")]
        public bool IsPQBillRefer { get; set; }
        /// <summary>
        /// 是否带图
        /// </summary>
        [DisplayText("是否带图")]
        public int WithPic { get; set; }
        /// <summary>
        /// 产品图片地址
        /// </summary>
        [DisplayText("产品图片地址")]
        public string ImageUrl { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        [DisplayText("排序")]
        public int ShowOrder { get; set; }
        /// <summary>
        /// 送检类型
        /// </summary>
        [DisplayText("送检类型")]
        public int PQType { get; set; }
        /// <summary>
        /// 送检比例
        /// </summary>
        [DisplayText("送检比例")]
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 到货数量
        /// </summary>
        [DisplayText("到货数量")]
        public decimal PQReachQty { get; set; }
        /// <summary>
        /// 到货辅计量数量
        /// </summary>
        [DisplayText("到货辅计量数量")]
        public decimal PQReachFloatQty { get; set; }
        /// <summary>
        /// This is a third arrival pair, beside ReachQty/ReachFloatQty and
        /// PQReachQty/PQReachFloatQty. Each pair is set on its own, and none is derived from
        /// another in this class.
        /// </summary>
        public decimal QCReachQty { get; set; }
        public decimal QCReachFloatQty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        [DisplayText("合格数量")]
        public decimal PQQualifiedQty { get; set; }
        /// <summary>
        /// 合格辅计量数量
        /// </summary>
        [DisplayText("合格辅计量数量")]
        public decimal PQQualifiedFloatQty { get; set; }
        /// <summary>
        /// 让步数量
        /// </summary>
        [DisplayText("让步数量")]
        public decimal PQConcessionQty { get; set; }
        /// <summary>
        /// 让步辅计量数量
        /// </summary>
        [DisplayText("让步辅计量数量")]
        public decimal PQConcessionFloatQty { get; set; }
        /// <summary>
        /// 拒收数量
        /// </summary>
        [DisplayText("拒收数量")]
        public decimal PQRejectQty { get; set; }
        /// <summary>
        /// 拒收辅计量数量
        /// </summary>
        [DisplayText("拒收辅计量数量")]
        public decimal PQRejectFloatQty { get; set; }
        /// <summary>
        /// 是否送检
        /// </summary>
        [DisplayText("送检")]
        public bool IsPQRefer { get; set; }
        /// <summary>
        /// 检验单完成
        /// </summary>
        [DisplayText("检验单完成")]
        public bool IsPQDone { get; set; }
        /// <summary>
        /// 是否完成检验
        /// </summary>
        [DisplayText("完成检验")]
        public bool IsQCDone { get; set; }
        /// <summary>
        /// This is separate from IsMRPRefer above; the two booleans are independent, and setting
        /// one leaves the other unchanged.
        /// </summary>
        public bool IsMrp { get; set; }
        /// <summary>
        /// 出入库性质
        /// </summary>
        [DisplayText("出入库性质")]
        public int InOrOut { get; set; }

        #region 自定义栏位

        /// <summary>
        /// Ud1 to Ud15 and Ud32 are strings, Ud16 to Ud25 are nullable decimals, and Ud26 to Ud31
        /// are nullable ints. An unfilled numeric column therefore reads as null rather than 0.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }

        public string BillDIY_Ud6 { get; set; }

        public string BillDIY_Ud7 { get; set; }

        public string BillDIY_Ud8 { get; set; }

        public string BillDIY_Ud9 { get; set; }

        public string BillDIY_Ud10 { get; set; }

        public string BillDIY_Ud11 { get; set; }

        public string BillDIY_Ud12 { get; set; }

        public string BillDIY_Ud13 { get; set; }

        public string BillDIY_Ud14 { get; set; }

        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// This is the first nullable decimal column. In C#, adding a null decimal? to 5 gives
        /// null, not 5, so sums over these columns carry null through unless it is handled.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }

        public decimal? BillDIY_Ud17 { get; set; }

        public decimal? BillDIY_Ud18 { get; set; }

        public decimal? BillDIY_Ud19 { get; set; }

        public decimal? BillDIY_Ud20 { get; set; }

        public decimal? BillDIY_Ud21 { get; set; }

        public decimal? BillDIY_Ud22 { get; set; }

        public decimal? BillDIY_Ud23 { get; set; }

        public decimal? BillDIY_Ud24 { get; set; }

        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// Ud26 to Ud31 each pair an int? with the BillDIYFullname string of the same number below,
        /// so set each id and its full name together.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }

        public int? BillDIY_Ud27 { get; set; }

        public int? BillDIY_Ud28 { get; set; }

        public int? BillDIY_Ud29 { get; set; }

        public int? BillDIY_Ud30 { get; set; }

        public int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Ud32 is a string, although it follows the int run from Ud26 to Ud31, so check the type
        /// before assigning by number.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// These full-name companions exist only for Ud26 to Ud31; the string and decimal columns
        /// have none.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }

        public string BillDIYFullname_Ud27 { get; set; }

        public string BillDIYFullname_Ud28 { get; set; }

        public string BillDIYFullname_Ud29 { get; set; }

        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIYFullname_Ud31 { get; set; }
        #endregion

        /// <summary>
        /// Starts at 1 rather than 0, so a row built without setting it still carries SelfMadeType
        /// 1. IsProduct below likewise starts as true.
        /// </summary>
        public int SelfMadeType { get; set; } = 1;
        /// <summary>
        /// 是否产品
        /// </summary>
        public bool IsProduct { get; set; } = true;

        #region 生成送检单、退料单时读写的栏位
        /// <summary>
        /// 任务是否需要产品检验；到货数量在 ReachQty，已送检数量在 QPQty
        /// </summary>
        public bool TaskIsNeedProdInspection { get; set; }
        /// <summary>
        /// Has no display text or doc and starts at 0, like every non-nullable decimal here.
        /// </summary>
        public decimal GeneratedQuantity { get; set; }
        /// <summary>
        /// WHID is int while TaskRebackWHID below is int?, so only the latter can mark a missing
        /// value with null. A zero WHID looks the same as an unset one.
        /// </summary>
        public int WHID { get; set; }
        public int? TaskRebackWHID { get; set; }
        /// <summary>
        /// STID and WSID are undocumented ints whose unset value is 0.
        /// </summary>
        public int STID { get; set; }
        public int WSID { get; set; }
        /// <summary>
        /// 退料单按它分单；Source 带任务单号
        /// </summary>
        public string ColorWholeCode { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// FQty and FNums are decimals separate from Qty and FloatQty above, and nothing here keeps
        /// them consistent with those.
        /// </summary>
        public decimal FQty { get; set; }
        public decimal FNums { get; set; }
        #endregion

        #region 生成领料单时随产品行带过去的栏位
        /// <summary>
        /// The carried-along columns come as id/name pairs such as PaintID/PaintFullname,
        /// OriginalID/OriginalFullname and ClassID/ClassFullname, plus loose strings. C# property
        /// names are case-sensitive, and this region mixes the Fullname and FullName spellings.
        /// </summary>
        public int PaintID { get; set; }
        public int OriginalID { get; set; }
        public int ClassID { get; set; }
        public int MISDefectID { get; set; }
        public int PIdeaID { get; set; }
        public string Seating { get; set; }
        public string Surface { get; set; }
        /// <summary>
        /// TechCode and TechFullname form a code/name pair with no id column.
        /// </summary>
        public string TechCode { get; set; }
        public string TechFullname { get; set; }
        public string TextureType { get; set; }
        public string PaintFullname { get; set; }
        public string PaintDesc { get; set; }
        public string OriginalFullname { get; set; }
        public string ClassFullname { get; set; }
        public string Configuration { get; set; }
        public string DefectPart { get; set; }
        /// <summary>
        /// Price is a single decimal. TaxRate, the SI_RP amount pairs and MarginRatio further down
        /// are separate fields, so no amount here is recomputed when Price changes.
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// This is distinct from RelativeProductRowID above, which is also an int row reference;
        /// the two are set independently.
        /// </summary>
        public int RelativeRecordRowID { get; set; }
        public int CID { get; set; }
        public int SCID { get; set; }
        /// <summary>
        /// ColorID and SizeColorID have matching ColorFullName and SizeColorFullName strings below,
        /// while SizeColorCoeff further down is a separate decimal.
        /// </summary>
        public int ColorID { get; set; }
        public int SizeColorID { get; set; }
        public int BrandID { get; set; }
        /// <summary>
        /// Has the same name and int type as CollectCount in SelfMadeTaskToSelfMadeMaterialParams
        /// and SelfMadeTaskToSelfMadePQSendParams, where it counts the bills generated or merged.
        /// This row-level copy is independent of those.
        /// </summary>
        public int CollectCount { get; set; }
        public string ColorFullName { get; set; }
        public string SizeColorFullName { get; set; }
        /// <summary>
        /// The batch, barcode and code columns are strings, so leading zeros and letters are kept
        /// as entered, and null means unset.
        /// </summary>
        public string SCBatch { get; set; }
        public string BarCode { get; set; }
        public string SCode { get; set; }
        public string RealCode { get; set; }
        public string SkuCode { get; set; }
        public string BrandFullname { get; set; }
        public string StepName { get; set; }
        public string OrderProductRemark { get; set; }
        /// <summary>
        /// BoxNum is decimal, not int, so it can hold fractional box counts.
        /// </summary>
        public decimal BoxNum { get; set; }
        /// <summary>
        /// PlanBackQty and PlanBackGQty are stored side by side with no derivation between them.
        /// </summary>
        public decimal PlanBackQty { get; set; }
        public decimal PlanBackGQty { get; set; }
        /// <summary>
        /// SizeColorCoeff and Factor default to 0. If either is used as a divisor, an unset row
        /// makes decimal division throw DivideByZeroException.
        /// </summary>
        public decimal SizeColorCoeff { get; set; }
        public decimal Factor { get; set; }
        public decimal TaxRate { get; set; }
        /// <summary>
        /// PriceAmountSI_RP and ValueAmountSI_RP have _RMATax counterparts later in this region,
        /// and all four are independent decimals.
        /// </summary>
        public decimal PriceAmountSI_RP { get; set; }
        public decimal ValueAmountSI_RP { get; set; }
        /// <summary>
        /// HalfGQty, PackQty and QtyKX are undocumented decimals that read 0 until set.
        /// </summary>
        public decimal HalfGQty { get; set; }
        public decimal PackQty { get; set; }
        public decimal QtyKX { get; set; }
        public decimal PriceAmountSI_RP_RMATax { get; set; }
        public decimal ValueAmountSI_RP_RMATax { get; set; }
        /// <summary>
        /// Like the rest of this region, MarginRatio is only stored; no ratio is computed from
        /// Price or the amounts in this class.
        /// </summary>
        public decimal MarginRatio { get; set; }
        #endregion
    }
}
