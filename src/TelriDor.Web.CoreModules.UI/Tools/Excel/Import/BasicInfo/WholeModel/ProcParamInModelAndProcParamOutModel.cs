using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel
{
    /// <summary>
    /// 账存储过程（单据）参数实体类
    /// </summary>
    public class ProcParamInBillModel
    {
        /// <summary>
        /// 仓库条件（单据操作流水）
        /// </summary>
        public string KtypeInfo { get; set; }
        /// <summary>
        /// 货位条件（单据操作流水）
        /// </summary>
        public string CargoInfo { get; set; }
        /// <summary>
        /// 商品条件（单据操作流水）
        /// </summary>
        public string PtypeInfo { get; set; }
        /// <summary>
        /// 批次条件（单据操作流水）
        /// </summary>
        public string ItemInfo { get; set; }
        /// <summary>
        /// 往来单位条件（单据操作流水）
        /// </summary>
        public string DealBtypeInfo { get; set; }
        /// <summary>
        /// 商品条件（单据明细）
        /// </summary>
        public string UnitInfo { get; set; }
        /// <summary>
        /// 模式
        /// </summary>
        public int InfoModel { get; set; }
        /// <summary>
        /// 是否根据用户编码匹配商品
        /// </summary>
        public bool isPtypeUserCode { get; set; }
        /// <summary>
        /// 是否根据条码匹配商品
        /// </summary>
        public bool isPtypeEntrycode { get; set; }
        /// <summary>
        /// 业务伙伴表ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud26 {get;set;}
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud27 {get;set;}
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud28 {get;set;}
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud29 {get;set;}
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud30 {get;set;}
        /// <summary>
        /// 单据税额（确定税额用，商品实体已存在，不用再添加）
        /// </summary>
        public decimal? TaxExc { get; set; }
        /// <summary>
        /// 单据整单折扣额（确定折扣额用，商品实体已存在，不用再添加）
        /// </summary>
        public decimal? DiscountExc { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// The default is read from UserConfigSetting.mngcargospace each time an instance is
        /// created, so an instance keeps the setting as it was at construction. A value set in an
        /// object initializer replaces this default, because property initializers run before it.
        /// </summary>
        public bool CagoModel { get; set; } = UserConfigSetting.mngcargospace;
    }

    /// <summary>
    /// 账存储过程（单据）参数实体类
    /// </summary>
    public class ProcParamInModel
    {
        /// <summary>
        /// Condition string for the counterparty unit. Its result comes back in
        /// ProcParamOutModel.DealBID, separate from BtypeInfo, which resolves to BID.
        /// </summary>
        public string DealBtypeInfo { get; set; }
        /// <summary>
        /// 获取业务伙伴（供应商或客户）
        /// </summary>
        public string BtypeInfo { get; set; }
        /// <summary>
        /// 获取员工
        /// </summary>
        public string EtypeInfo { get; set; }
        /// <summary>
        /// 获取部门
        /// </summary>
        public string DtypeInfo { get; set; }
        /// <summary>
        /// 获取仓库
        /// </summary>
        public string KtypeInfo { get; set; }
        /// <summary>
        /// 获取币别
        /// </summary>
        public string CtypeInfo { get; set; }
        /// <summary>
        /// 单据自定义信息
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 单据自定义信息
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 单据自定义信息
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 单据自定义信息
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 单据自定义信息
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
        /// <summary>
        /// 操作模式
        /// </summary>
        public int InfoModel { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 汇率（当前币别传入2）
        /// </summary>
        public decimal? RateExc { get; set; }
        /// <summary>
        /// 折后金额（整单的金额）
        /// </summary>
        public decimal? NPreferenceMoney { get; set; }
    }

    /// <summary>
    /// 账存储过程（单据）输出参数实体类
    /// </summary>
    public class ProcParamOutBillModel
    {
        /// <summary>
        /// 税额
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 商品HelpID
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 仓库隐藏ID
        /// </summary>
        public int? KID { get; set; }
        /// <summary>
        /// 货位HelpID
        /// </summary>
        public int? CargoID { get; set; }
        /// <summary>
        /// 批次HelpID
        /// </summary>
        public int? ItemID { get; set; }
        /// <summary>
        /// 主计量HelpID
        /// </summary>
        public int? MUID { get; set; }
        /// <summary>
        /// UID
        /// </summary>
        public int? UID { get; set; }
        /// <summary>
        /// 父商品HelpID
        /// </summary>
        public int? IsBaseUnitID { get; set; }
        /// <summary>
        /// 浮动单位HelpID
        /// </summary>
        public int? FloatUID { get; set; }
        /// <summary>
        /// 主辅计量换算率
        /// </summary>
        public decimal? MUnitRate { get; set; }
        /// <summary>
        /// 主浮动单位换算率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        /// 是否允许负库存
        /// </summary>
        public int? IsService { get; set; }
        /// <summary>
        /// 业务用户码id
        /// </summary>
        public int? PBUsercodeID { get; set; }
        /// <summary>
        /// 往来单位HelpID
        /// </summary>
        public int? DealBID { get; set; }
    }

    /// <summary>
    /// 账存储过程（主表）输出参数实体类
    /// </summary>
    public class ProcParamOutModel
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public int? EID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int? KID { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int? DealBID { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int? BID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int? DID { get; set; }
        /// <summary>
        /// 币别ID
        /// </summary>
        public int? CID { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud28 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        /// <summary>
        /// 单据自定义HelpID
        /// </summary>
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal? Rate { get; set; }
        /// <summary>
        /// （外部属性）
        /// </summary>
        public int? IsStandardMoney { get; set; }
        /// <summary>
        /// （外部属性）
        /// </summary>
        public int? calcType { get; set; }
        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal? PreferenceMoney { get; set; }
    }
}
