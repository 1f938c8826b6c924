/*
 * Defines the data shapes used when a self-made task order is loaded. The header class holds lists
 * of detail, product and procedure rows. The detail class describes one material row, with fixed
 * typed user-defined slots and fields that move on to picking and return bills.
 * SelfMadeTaskOrderIndex_LoadBillDtoToApp builds an app-facing copy of a loaded header by
 * reflection and adds lists for ticket, handover and receive data. The remaining classes only hold
 * properties. No type here checks or derives any of its values; whatever loads or maps them sets
 * every field.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos
{
    /// <summary>
    /// Every field is a public auto-property with a setter, and the class has only the implicit
    /// parameterless constructor. Any mapper or serializer can therefore create an instance and
    /// fill it by property name. No property has an initializer, so unset int keys read as 0, bools
    /// as false and strings as null.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeTaskBill_LoadBillDto : IPtypePropertyAgreeOn, IBillDetailsIDAgreeOn<int>, IBillDetailsMQtyPropertyAgreeOn, IBillDetailsQtyPropertyAgreeOn, IBillUserDefineDetailsAgreeOn
    {
        /// <summary>
        /// Declared long, the same type as the header's BillNumberID, so a row's value can be
        /// compared with or copied from its header without narrowing.
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// A plain int here, while the header exposes a property typed BillType. Code linking rows
        /// to headers must convert, as the save validator does by calling ToInt() on its input's
        /// BillType before comparing with int columns.
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// An int, which matches the int type argument of the IBillDetailsIDAgreeOn&lt;int&gt;
        /// interface this class implements.
        /// </summary>
        public int ID { get; set; }
       
        #region Sck_Store
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }
        
        /// <summary>
        /// 全称
        /// </summary>
        public string SFullName{ get; set; }
        #endregion

        #region Sck_StoreLocation
        /// <summary>
        /// 库位ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 库位名称
        /// </summary>
        public string KFullName { get; set; }
        #endregion
        #region Pdt_Procedure
        /// <summary>
        /// CargoID and CargoFullName are a key and its display text. Nothing in the class keeps the
        /// two in step, so whoever fills a row must set both.
        /// </summary>
        public int CargoID { get; set; }
        public string CargoFullName { get; set; }
        #endregion
        #region Sck_WorkGroup
        /// <summary>
        /// This row-level WID and WFullName are separate from the header's WID and WFullName.
        /// Neither is copied from the other anywhere in this file.
        /// </summary>
        public int WID { get; set; }
        public string WFullName { get; set; }
        #endregion
        #region Pdt_Product
        /// <summary>
        /// PID, FullName and UserCode are independent values. An unfilled row reads as PID 0 with
        /// null name and code, and nothing here rejects that.
        /// </summary>
        public int PID { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        #endregion
        #region Pdt_ProductItem
        /// <summary>
        /// ItemTypeID is a different member from ItemTypeid further down. C# names are
        /// case-sensitive, so each keeps its own value.
        /// </summary>
        public int ItemID { get; set; }
        public int ItemTypeID { get; set; }
        public string ItemName { get; set; }
        #endregion
        #region Sys_Measurementunit
        /// <summary>
        /// UID and Unit describe the row's unit. The multi-unit fields MUID, FloatUID and
        /// FloatUnitRate below are set independently and are not derived from these.
        /// </summary>
        public int UID { get; set; }
        public string Unit { get; set; }
        #endregion
        /// <summary>
        /// MaterialQty, MaterialBackQty and UseQty are decimal, so sums and comparisons among them
        /// are exact in base ten.
        /// </summary>
        public decimal MaterialQty { get; set; }
        public decimal MaterialBackQty { get; set; }
        public decimal UseQty { get; set; }
        /// <summary>
        /// UseFloatQty is a double, like FloatQty and FloatUnitRate. Mixing it with the decimal
        /// quantities needs an explicit cast, and a double such as 0.1 is not stored exactly.
        /// </summary>
        public double UseFloatQty { get; set; }
        public string Remarks { get; set; }
        #region 多单位
        /// <summary>
        /// 主单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 主数量单位名称
        /// </summary>
        public string MUidName { get; set; }
        /// <summary>
        /// 是否是基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 辅单位转换率
        /// </summary>
        public double FloatUnitRate { get; set; }
        /// <summary>
        /// 辅计量单位数量
        /// </summary>
        public double FloatQty { get; set; }
        #endregion
       
        /// <summary>
        /// 相关产品行号
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 副数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 副数量单位
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 副数量与数量的单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 自制类型
        /// </summary>
        public int SelfMadeType { get; set; }
        /// <summary>
        /// 生产材料所属者
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// IsStop and the reference flags below default to false. A freshly created row therefore
        /// reads as not stopped and not referenced until a loader sets them.
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// These row-level reference flags are separate properties from the same-named flags on the
        /// header. Setting one does not change the other.
        /// </summary>
        public bool IsMaterialRefer { get; set; }
        /// <summary>
        /// [8.缴库类单据是否被关联处理]
        /// </summary>
        public bool IsReceiveRefer { get; set; }
 
        public bool IsMaterialBackRefer { get; set; }

        public bool IsPQBillRefer { get; set; }
        /// <summary>
        /// 主数量单位代码
        /// </summary>
        public string MUnitCode { get; set; }

        #region 关联源单信息
        /// <summary>
        /// FromBillType and FromBillID name a source bill, with 0 meaning unset. FromBillID is an
        /// int while BillNumberID is a long, so the two are not interchangeable without a cast.
        /// </summary>
        public int FromBillType { get; set; }
        public int FromBillID { get; set; }
        #endregion
        #region 产品信息
        /// <summary>
        /// 生产班长
        /// </summary>
        public string Pusercode { get; set; }
        /// <summary>
        /// 生产班长名
        /// </summary>
        public string Pfullname { get; set; }
       
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// Like ProduceDate and ValidDate above, GoodsNumber is plain text. Its format is whatever
        /// the loader writes, and nothing here parses it.
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// BomRefRate and BomRefQty are both stored decimals. Neither is calculated from the other
        /// inside this class.
        /// </summary>
        public decimal BomRefRate { get; set; }
        public decimal BomRefQty { get; set; }
        #endregion
        #region 工序信息
        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 工序代码
        /// </summary>
        public string ProcedureUserCode { get; set; }
        /// <summary>
        /// 工序名
        /// </summary>
        public string ProcedureFullname { get; set; }
        /// <summary>
        /// 是否有图片（0--无图片/1--图片编号/2--图片文件）
        /// </summary>
        public int WithPic { get; set; }
        /// <summary>
        /// ImageUrl is set independently of WithPic; the class does not derive one from the other.
        /// </summary>
        public string ImageUrl { get; set; }

        #endregion
        /// <summary>
        /// 出入库类别
        /// </summary>
        public int InOrOut { get; set; }
        #region UD
        /// <summary>
        /// The user-defined slots follow a fixed typed layout. Slots 1 to 15 and 32 are strings, 16
        /// to 25 are nullable decimals, and 26 to 31 are nullable ints, each with a
        /// BillDIYFullname_ string of the same number.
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
        /// Because these are nullable, an empty slot reads as null and stays distinct from an
        /// entered value of 0.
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
        /// Slots 26 to 31 pair by number with the name strings below; for example, BillDIY_Ud27
        /// goes with BillDIYFullname_Ud27. Nothing here fills the name from the number.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        /// <summary>
        /// Slot 32 is a string even though it is declared after the int slots.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion
        /// <summary>
        /// 产品属性字段：产品计价方法
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 产品属性字段：启用序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 产品属性字段：启用序列号字符串长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 产品属性字段：启用服务
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 产品属性字段：启用物料号：物料号本意是启动物料号的录入
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 产品属性字段：规格型号
        /// </summary>
        public int ItemTypeid { get; set; }

        #region 生成领料单时随材料行带过去的栏位
        /// <summary>
        /// The fields that move on to picking bills are plain values with default 0 or null.
        /// Nothing in this class fills or checks them.
        /// </summary>
        public int PaintID { get; set; }
        public int OriginalID { get; set; }
        public int ClassID { get; set; }
        public int MISDefectID { get; set; }
        public int PIdeaID { get; set; }
        public string Seating { get; set; }
        public string Surface { get; set; }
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
        /// Price, GQty and TotalPrice are all stored decimals. TotalPrice is not computed from
        /// Price and a quantity here, so it keeps whatever value the loader sets.
        /// </summary>
        public decimal Price { get; set; }
        public int RelativeRecordRowID { get; set; }
        public int StepID { get; set; }
        public int EmpID { get; set; }
        public int DevicesID { get; set; }
        public string EmpFullName { get; set; }
        public string DevicesFullName { get; set; }
        public decimal GQty { get; set; }
        public decimal TotalPrice { get; set; }
        #endregion

        #region 生成退料单时带过去的数量
        /// <summary>
        /// The quantities carried to return bills are decimals that default to 0 when the loader
        /// does not set them.
        /// </summary>
        public decimal FNums { get; set; }
        public decimal QtyRough { get; set; }
        public decimal QtyRoughNum { get; set; }
        #endregion
    }

    /// <summary>
    /// 自制定单单据对象
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeTaskOrderIndex_LoadBillDto : INewBillResponse, IBillIndexAgreeOn, IBillUserDefineIndexAgreeOn, IObjectClone
    {
        #region INewBillResponse 成员
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据代码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// 是否带附件
        /// </summary>
        public int WithFile { get; set; }
        #endregion

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; } = true;
        /// <summary>
        /// Details, Products and Procedure have no initializer, so each is null until assigned.
        /// Code that enumerates them must handle null as well as an empty list.
        /// </summary>
        public List<SelfMadeTaskBill_LoadBillDto> Details { get; set; }
        /// <summary>
        /// 产品
        /// </summary>
        public List<SelfMadeTaskBill_Product_LoadBillDto> Products { get; set; }
        /// <summary>
        /// 工序
        /// </summary>
        public List<SelfMadeTaskBill_ProcedureFlow_LoadBillDto> Procedure { get; set; }

        /// <summary>
        /// 部门内码
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 部门名
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 是否取最新分析单
        /// </summary>
        public int IfGetLastMatr { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime BillTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 业务员内码
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 业务员名
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 申请人内码
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 申请人名
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 业务属性
        /// </summary>
        public int MyProperty { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 自制类型
        /// </summary>
        public int SelfMadeType { get; set; } = 1;

        #region PC端对接自制传递的关键字段

        /// <summary>
        /// 查看类型 0--查看草稿单据/1--查看保存单据
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人姓名
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 显示网格类型
        /// </summary>
        public int GridType { get; set; }
        #endregion

        #region [关键字段]
        ///<summary>
        ///部门--内码
        ///</summary>
        public int DID { get; set; }
        ///<summary>
        ///部门名
        ///</summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? AuditTime { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }
        /// <summary>
        /// 是否审核--bool
        /// </summary>
        public bool IfAudit { get; set; }
        /// <summary>
        /// 是否重工
        /// </summary>
        public bool IsRework { get; set; }
        /// <summary>
        /// 单据是否被终止
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// [完成标记bool]
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// [8.缴库类单据是否被关联处理]
        /// </summary>
        public bool IsBillRefer { get; set; }
        /// <summary>
        /// [12MRP计划是否被关联处理] 
        /// </summary>
        public bool IsMRPRefer { get; set; }
        /// <summary>
        /// [100.领料类单据是否被关联处理]
        /// </summary>
        public bool IsMaterialRefer { get; set; }
        /// <summary>
        /// [8.缴库类单据是否被关联处理]
        /// </summary>
        public bool IsReceiveRefer { get; set; }
        /// <summary>
        /// [8.缴库类单据是否被关联处理]
        /// </summary>
        public bool IsReceive { get; set; }
        /// <summary>
        /// [101.领料退料类单据是否被关联处理]
        /// </summary>
        public bool IsMaterialBackRefer { get; set; }
        /// <summary>
        /// [35.派工类单据是否被关联处理]
        /// </summary>
        public bool IsDispatchRefer { get; set; }
        /// <summary>
        /// [36.报工类单据是否被关联处理]
        /// </summary>
        public bool IsTicketRefer { get; set; }
        /// <summary>
        /// [30.工检类单据是否被关联处理]
        /// </summary>
        public bool IsPQBillRefer { get; set; }
        /// <summary>
        /// [30.工检合格量是否为0]
        /// </summary>
        public bool IsPQDone { get; set; }
        #endregion

        #region 用户定义内容   
        #region UD
            /// <summary>
            /// The header uses the same typed slot layout as the detail rows (strings, nullable
            /// decimals, nullable ints with name strings). It also adds display-only string slots
            /// 33 to 50.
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
            public int? BillDIY_Ud26 { get; set; }
            public int? BillDIY_Ud27 { get; set; }
            public int? BillDIY_Ud28 { get; set; }
            public int? BillDIY_Ud29 { get; set; }
            public int? BillDIY_Ud30 { get; set; }
            public int? BillDIY_Ud31 { get; set; }
            public string BillDIYFullname_Ud26 { get; set; }
            public string BillDIYFullname_Ud27 { get; set; }
            public string BillDIYFullname_Ud28 { get; set; }
            public string BillDIYFullname_Ud29 { get; set; }
            public string BillDIYFullname_Ud30 { get; set; }
            public string BillDIYFullname_Ud31 { get; set; }
            public string BillDIY_Ud32 { get; set; }
            /// <summary>
            /// The BillDisplay_ slots exist only on the header, not on the detail rows.
            /// </summary>
            public string BillDisplay_Ud33 { get; set; }
            public string BillDisplay_Ud34 { get; set; }
            public string BillDisplay_Ud35 { get; set; }
            public string BillDisplay_Ud36 { get; set; }
            public string BillDisplay_Ud37 { get; set; }
            public string BillDisplay_Ud38 { get; set; }
            public string BillDisplay_Ud39 { get; set; }
            public string BillDisplay_Ud40 { get; set; }
            public string BillDisplay_Ud41 { get; set; }
            public string BillDisplay_Ud42 { get; set; }
            public string BillDisplay_Ud43 { get; set; }
            public string BillDisplay_Ud44 { get; set; }
            public string BillDisplay_Ud45 { get; set; }
            public string BillDisplay_Ud46 { get; set; }
            public string BillDisplay_Ud47 { get; set; }
            public string BillDisplay_Ud48 { get; set; }
            public string BillDisplay_Ud49 { get; set; }
            public string BillDisplay_Ud50 { get; set; }
        #endregion
        #endregion
        /// <summary>
        /// 是否上级订单
        /// </summary>
        public bool IsMain { get; set; } = true;
        /// <summary>
        /// 生成送检单时按产品行的 WHID 找表头
        /// </summary>
        public int WHID { get; set; }
    }

    /// <summary>
    /// 给app提供的需要带回的子表信息
    /// </summary>
    public class SelfMadeTaskOrderIndex_LoadBillDtoToApp : SelfMadeTaskOrderIndex_LoadBillDto
    {
        /// <summary>
        /// The base constructor runs first, so the header's initializers apply: Draft true,
        /// SelfMadeType 1, IsMain true, and CreateDate and BillTime set to the current time. Each
        /// is then overwritten by any non-null parent value. For example, a parent with Draft false
        /// yields a copy with Draft false.
        /// </summary>
        public SelfMadeTaskOrderIndex_LoadBillDtoToApp(SelfMadeTaskOrderIndex_LoadBillDto parent)
        {
            // GetType() returns the parent's runtime type, so properties of a subclass are
            // enumerated too. A null parent makes this call throw before anything is copied.
            foreach (var pInfo in parent.GetType().GetProperties())
            {
                // The lookup matches both name and exact property type. A same-named property of
                // another type is therefore skipped rather than converted.
                var property = this.GetType().GetProperty(pInfo.Name, pInfo.PropertyType);
                var value = pInfo.GetValue(parent);
                // Only null values are skipped. Value types such as false, 0 and DateTime are
                // boxed to non-null objects and always copied, so a parent's 0 replaces any
                // initializer here.
                if (property != null && value != null && property.CanWrite)
                {
                    // Reference values are assigned, not cloned. The Details, Products and
                    // Procedure lists become the same instances on both objects, so changing one
                    // list shows up through the other.
                    property.SetValue(this, value);
                }
            }
        }
        /// <summary>
        /// 报工数量
        /// </summary>
        public List<SelfMadeTicketDetailToApp> ticketDetails { get; set; }
        /// <summary>
        /// 领料数量
        /// </summary>
        public List<SelfMadeHandOverDetailToApp> handoverDetails { get; set; }
        /// <summary>
        /// 入库数量
        /// </summary>
        public List<SelfMadeReceiveBillToApp> receiveDetails { get; set; }
    }

    /// <summary>
    /// 报工单数量
    /// </summary>
    public class SelfMadeTicketDetailToApp
    {
        /// <summary>
        /// 自制定单单据ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 产品行号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 好品数量
        /// </summary>
        public decimal MReportQty { get; set; }
        /// <summary>
        /// 不良品处理数量
        /// </summary>
        public decimal MConcessionQty { get; set; }
        /// <summary>
        /// 合格品数量
        /// </summary>
        public decimal MQualifiedQty { get; set; }
        /// <summary>
        /// 生产班组ID
        /// </summary>
        public int WorkGroupID { get; set; }
        /// <summary>
        /// 生产班组
        /// </summary>
        public string WorkGroupName { get; set; }
        /// <summary>
        /// 人员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 人员姓名
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 生产时间(工时)
        /// </summary>
        public decimal ReportHour { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public int PricingType { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 报工类型
        /// </summary>
        public int ReportType { get; set; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }
        /// <summary>
        /// 关联源单号
        /// </summary>
        public string BillCode { get; set; }
    }
    /// <summary>
    /// 领料退料数量
    /// </summary>
    public class SelfMadeHandOverDetailToApp
    {
        /// <summary>
        /// 自制定单单据编码
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 产品行号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal ReceiveQty { get; set; }
        /// <summary>
        /// 工序ID
        /// </summary>
        public int FromProcedureID { get; set; }
    }
    /// <summary>
    /// 入库数量
    /// </summary>
    public class SelfMadeReceiveDetailToApp
    {
        /// <summary>
        /// 自制入库单单据编码
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 自制入库单单据编码
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 自制入库单单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 自制入库单单据代码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 入库时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 主数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 入库类别有1.良品2.不良品3.废品4.返修品
        /// </summary>
        public int FinishType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 产品类别
        /// </summary>
        public int ProductType { get; set; }
        /// <summary>
        /// 回报比例
        /// </summary>
        public decimal ShareRate { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 原因说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 库位ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 库位名称
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 计量单位ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 是否有图片  0--无图片/1--图片编号/2--图片文件
        /// </summary>
        public int WithPic { get; set; }
        /// <summary>
        /// 图片信息
        /// </summary>
        public string ImageUrl { get; set; }
    }
}
