/*
 * Data shapes for the self-made PQ send bill. GenSelfMadePQSendBillOutput is a flat row that links
 * a generated line to its own bill, to a master PQSend bill and to a Task source bill.
 * SelfMadePQSendBillOutput is the header returned for a bill: it holds custom-field slots, header
 * attributes and a Details list of SelfMadePQBillDetail rows. Neither type has logic apart from
 * the header's BillDate setter, which reformats any date text it receives. Both classes marked
 * EntityClass(LowerCaseKey = true) use the same property names, such as WID, EID and DID, as the
 * generator row.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos
{
    /// <summary>
    /// Flat result row with no behaviour. It holds three identity triples of the same shape, each a
    /// long unique id, an int type and an int auto id. BillNumberID/BillType/ID identify this bill,
    /// PQSendBillNumberID/PQSendBillType/PQSendBillID the master bill, and
    /// TaskBillNumberID/TaskBillType/TaskBillID the source task. BillDate, ProduceDate and
    /// ValidDate are plain strings stored exactly as given, unlike the header's BillDate, which is
    /// reformatted on assignment. IsGift is an int rather than a bool, so readers compare it as a
    /// number.
    /// </summary>
    public class GenSelfMadePQSendBillOutput
    {
        /// <summary>
        /// 单据唯一ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型ID
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据头自动Id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>

        public int FailBillID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 获取成本顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// PriceRuleID has no summary. It sits with PriceDetailID and PrePriceNum as a group of
        /// price-lookup values, and like every int here it is 0 when the producer leaves it unset.
        /// </summary>
        public int PriceRuleID { get; set; }
        /// <summary>
        /// 价格明细ID
        /// </summary>
        public int PriceDetailID { get; set; }
        /// <summary>
        /// 价表使用次数
        /// </summary>
        public int PrePriceNum { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// Display name for WID. Nothing in this class checks that the name matches the id, so both
        /// must be filled from the same warehouse record.
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 主单据唯一ID
        /// </summary>
        public long PQSendBillNumberID { get; set; }
        /// <summary>
        /// 主单据类型
        /// </summary>
        public int PQSendBillType { get; set; }
        /// <summary>
        /// 主单据自动编号
        /// </summary>
        public int PQSendBillID { get; set; }
        /// <summary>
        /// 来源单据唯一ID
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 来源单据自动编号
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        /// 是否是赠品
        /// </summary>
        public int IsGift { get; set; }
    }

    /// <summary>
    /// 单据信息
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadePQSendBillOutput : IBillUserDefineIndexAgreeOn, IBillUserDefineAgreeOn, IBillUserDefineStringAgreeOn, IBillUserDefineNumberAgreeOn, IBillUserDefineBaseSelectorAgreeOn, INewBillResponse
    {
        /// <summary>
        /// Backing field for BillDate. The setter parses the incoming text with Convert.ToDateTime,
        /// using the current culture, and stores it as yyyy-MM-dd, so any time part is dropped and
        /// the getter returns only that form. A null value becomes the formatted DateTime.MinValue.
        /// Text that cannot be parsed throws FormatException during assignment, including during
        /// deserialisation. Until the setter runs, the field stays null.
        /// </summary>
        string _BillDate;

        #region 字符串类型自定义字段1-10
        /// <summary>
        /// String custom slots Ud1 to Ud10 are plain storage with no conversion, and null means the
        /// slot was not filled. The class implements the IBillUserDefine interfaces listed on its
        /// declaration, so check those contracts before renaming these properties.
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
        #endregion
        #region 字符串类型自定义字段11-15
        /// <summary>
        /// Ud11 to Ud15 continue the string slots. They sit in their own region but behave the same
        /// as Ud1 to Ud10.
        /// </summary>
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        #endregion
        #region 数字类型自定义字段16-25
        /// <summary>
        /// Numeric slots Ud16 to Ud25 are nullable decimals, so an empty slot (null) stays distinct
        /// from an entered 0.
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
        #endregion
        #region 下拉表中自定义类型ID26-31
        /// <summary>
        /// Ud26 to Ud31 hold the ids of entries picked from a drop-down list. They are nullable, so
        /// "no selection" stays distinct from id 0. Each id pairs with the BillDIYFullname_Ud slot
        /// of the same number, for example BillDIY_Ud27 with BillDIYFullname_Ud27.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        #endregion
        #region 下拉表中自定义类型名称
        /// <summary>
        /// Display names for the selected ids in Ud26 to Ud31. The class does not keep a name and
        /// its id in step, so whoever sets one must also set the other.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIYFullname_Ud31 { get; set; }
        #endregion

        #region 字符串类型自定义字段32-50
        /// <summary>
        /// String slots 32 to 50. Ud32 keeps the BillDIY_ prefix while Ud33 to Ud50 use a
        /// BillDisplay_ prefix, so code that builds property names from a number must switch prefix
        /// after 32.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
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

        /// <summary>
        /// WithFile is an int placed inside the custom-field region. It has no summary and defaults
        /// to 0.
        /// </summary>
        public int WithFile { get; set; }
        #endregion

        #region 主单属性
        /// <summary>
        /// 单据唯一ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// SID and SFullName are stored as a pair. In SelfMadePQSendBill_SaveDto the same pair is
        /// required and checked as the branch before a bill is saved.
        /// </summary>
        public int SID { get; set; }
        public string SFullName { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get { return _BillDate; } set { _BillDate = Convert.ToDateTime(value).ToString("yyyy-MM-dd"); } }

        /// <summary>
        /// 单据类型ID
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        ///职员ID
        /// </summary> 
        public int EID { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        ///部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 仓库
        /// </summary> 
        public string WFullName { get; set; }
        /// <summary>
        /// 线仓仓库
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 审核状态 0-未审核 1-已审核 6-待审核
        /// </summary>
        public int IfAudit { get; set; }
        #endregion

        #region 明细表格属性
        /// <summary>
        /// 实体类（存放明细数据）
        /// </summary>
        public List<SelfMadePQBillDetail> Details { get; set; }
        #endregion

        #region 自定义字段
        /// <summary>
        /// 要保存的详细字典列表属性值集合
        /// </summary>		
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int? Draft { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string MakerName { get; set; }
        /// <summary>
        /// 评论
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditorName { get; set; }

        /// <summary>
        /// 是否参照生成
        /// </summary>
        public bool IsBillRefer { get; set; }
        #endregion
        /// <summary>
        /// GridType 0：表格生成单据 1：web端单据列表点生产
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 导入的类型
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    #region 明细列表
    /// <summary>
    /// Detail row of the header's Details list, built on BillBase_DetailsModel. Most inspection
    /// quantities (send, qualified, check and rejected, plus their auxiliary-unit versions) are
    /// nullable decimals, so an empty cell stays distinct from zero. qty, floatqty, reachqty and
    /// reachfloatqty are non-nullable and read as 0 when unset. Property names mix lower case (qty,
    /// unit, pqreachqty) with Pascal or upper case (QCPQReachQty, WFULLNAME), so code that looks
    /// properties up by name must use the exact spelling.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadePQBillDetail : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {
        #region 业务混合属性
        #region 业务数据保存的时候需要保存的字段
        #region 单据明细表属性
        /// <summary>
        /// Sales-order link of the row. Unlike TaskBillNumberID, which is a long,
        /// SaleOrderBillNumberid is a string, so matching the two kinds of reference needs a
        /// conversion.
        /// </summary>
        public string SaleOrderCode { get; set; }
        public int SaleOrderBillType { get; set; }
        public string SaleOrderBillNumberid { get; set; }
        //上游任务实体
        public long TaskBillNumberID { get; set; }
        //上游任务实体
        public int TaskBillID { get; set; }
        //上游任务实体
        public int TaskBillType { get; set; }
        //上游任务实体
        public string Taskbillcode { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// The FromBill fields form a second source reference with the same id/type/code shape as
        /// the Task fields. The class does not relate the two, so each must be filled on its own.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public string FromBillCode { get; set; }
        public string DispatchBillcode { get; set; }
        /// <summary>
        /// Draft is a bool on the row, while the header SelfMadePQSendBillOutput keeps Draft as a
        /// nullable int.
        /// </summary>
        public bool Draft { get; set; }
        #endregion
        #endregion
        #region 商品基本信息属性
        /// <summary>
        /// 冲红
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 商品ID_HIDE
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// Product attributes copied onto the row. IfSerial and SerialLength are ints while
        /// IsService and IfUseGoodsNum are bools, so the serial flag is compared as a number and
        /// the others as true/false.
        /// </summary>
        public int CostingMethod { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }
        public int ItemTypeID { get; set; }
        /// <summary>
        /// ItemTypeID, ItemID and ItemName travel together as one reference, and ItemName is not
        /// derived from the ids here.
        /// </summary>
        public int ItemID { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// 主计量单位
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        /// 送检数量
        /// </summary>
        public decimal? selfmadeqty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal? pqreachqty { get; set; }
        /// <summary>
        /// 检验合格数量
        /// </summary>
        public decimal? QCPQReachQty { get; set; }
        /// <summary>
        /// 检验辅助合格数量
        /// </summary>
        public decimal? QCPQReachFloatQty { get; set; }
        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public string floatunit { get; set; }
        /// <summary>
        /// 辅助单位id
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 送检辅助数量
        /// </summary>
        public decimal? selfmadefloatqty { get; set; }
        /// <summary>
        /// 合格浮动数量
        /// floatqty
        /// </summary>
        public decimal? pqreachfloatqty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal qty { get; set; }
        /// <summary>
        /// 辅计量数量
        /// </summary>
        public decimal floatqty { get; set; }
        /// <summary>
        /// 辅计量单位比率
        /// </summary>
        public decimal floatunitrate { get; set; }
        /// <summary>
        /// 辅计量单位转换公式信息
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 检验数量
        /// </summary>
        public decimal? qcqty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal reachqty { get; set; }
        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal? pqrejectqty { get; set; }
        /// <summary>
        /// 检验辅助数量
        /// </summary>
        public decimal? qcfloatqty { get; set; }
        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal reachfloatqty { get; set; }
        /// <summary>
        /// 不合格辅助数量
        /// </summary>
        public decimal? pqrejectfloatqty { get; set; }
        /// <summary>
        /// 是否是常规品、销售退货品、采购退货品
        /// </summary>
        public int PQType { get; set; }
        /// <summary>
        /// 合格率
        /// pqratio
        /// </summary>
        public decimal PQRatio { get; set; }
        /// <summary>
        /// 检验单号
        /// </summary>
        public string QCBillCode { get; set; }
        /// <summary>
        /// 检验单据类型
        /// </summary>
        public int QCBilltype { get; set; }
        /// <summary>
        /// 检验单据ID
        /// </summary>
        public string QcBillNumberid { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// Row-level copy of the reference flag that the header also carries as IsBillRefer. The
        /// two are independent properties and this class does not keep them in step.
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 线仓仓库
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 线仓仓库名称
        /// </summary>
        public string WFULLNAME { get; set; }
        #endregion
        #endregion
    }
    #endregion
}
