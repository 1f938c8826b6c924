using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.WholeModel.AllotModel
{
    /// <summary>
    /// 账存储过程（单据）参数实体类
    /// </summary>
    public class ProcParamInAllotBillModel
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
        /// 调入仓库条件（单据操作流水）
        /// </summary>
        public string InKtypeInfo { get; set; }
        /// <summary>
        /// 调入货位条件（单据操作流水）
        /// </summary>
        public string InCargoInfo { get; set; }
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
        public string BillDIYFullname_Ud26 { get; set; }
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud27 { get; set; }
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud28 { get; set; }
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud29 { get; set; }
        /// <summary>
        /// 单据自定义栏
        /// </summary>
        public string BillDIYFullname_Ud30 { get; set; }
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
        /// As in the non-transfer bill model, the default is read from
        /// UserConfigSetting.mngcargospace when the instance is created, and an explicit assignment
        /// replaces it. Out and in cargo conditions, CargoInfo and InCargoInfo, are separate and
        /// resolve to OutCargoID and InCargoID.
        /// </summary>
        public bool CagoModel { get; set; } = UserConfigSetting.mngcargospace;
    }

    /// <summary>
    /// 账存储过程（单据）参数实体类
    /// </summary>
    public class ProcParamInAllotModel
    {
        /// <summary>
        /// 往来单位隐藏ID条件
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
        /// 获取调出仓库
        /// </summary>
        public string KtypeInfo { get; set; }
        /// <summary>
        /// 获取调入仓库
        /// </summary>
        public string InKtypeInfo { get; set; }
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


    }

    /// <summary>
    /// 账存储过程（单据）输出参数实体类
    /// </summary>
    public class ProcParamOutAllotBillModel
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
        public int? KOutID { get; set; }
        /// <summary>
        /// 调入仓库隐藏ID
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// 货位HelpID
        /// </summary>
        public int? OutCargoID { get; set; }
        /// <summary>
        /// 调入货位HelpID
        /// </summary>
        public int? InCargoID { get; set; }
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
        /// <summary>
        /// 成本计价方式
        /// </summary>
        public int? CostingMethod { get; set; }
    }

    /// <summary>
    /// 账存储过程（主表）输出参数实体类
    /// </summary>
    public class ProcParamOutAllotModel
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
        /// 调出仓库ID
        /// </summary>
        public int? KID { get; set; }
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public int? InKID { get; set; }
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
    }
}
