using System.Collections.Generic;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale
{
    /// <summary>
    /// 初始化导入单据模型
    /// </summary>
    public class InitSaleBillModel : SaleBillInput
    {
        /// <summary>
        /// 用于进行数据层导入的实体
        /// </summary>
        public List<InitSaleBillDetailModel> NewDetails { get; set; }
        /// <summary>
        /// 分支机构编码
        /// </summary>
        public string StypeCode { get; set; } = string.Empty;
        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string DealBCode { get; set; } = string.Empty;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string BtypeCode { get; set; } = string.Empty;
        /// <summary>
        /// 业务员编码
        /// </summary>
        public string EmployeeCode { get; set; } = string.Empty;
        /// <summary>
        /// 部门编码
        /// </summary>
        public string DepartmentCode { get; set; } = string.Empty;
        /// <summary>
        /// 币种编码
        /// </summary>
        public string CurrencyCode { get; set; } = string.Empty;
        /// <summary>
        /// 运单编码
        /// </summary>
        public string WayBillCode { get; set; }
        /// <summary>
        /// 发货往来单位编码
        /// </summary>
        public string KOutCode { get; set; } = string.Empty;
        /// <summary>
        /// 承运商名称
        /// </summary>
        public string CarrierUnitName { get; set; }
        /// <summary>
        /// 计算方式
        /// </summary>
        public int calcType { get; set; }

        /// <summary>
        /// 是否标准价
        /// </summary>
        public bool IsStandardMoney { get; set; }
    }

    /// <summary>
    /// 初始化导入单据明细模型
    /// </summary>
    public class InitSaleBillDetailModel : SaleInputDetail
    {
        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string KtypeCode { get; set; } = string.Empty;
        /// <summary>
        /// 是否序列号管理
        /// </summary>
        public bool ifSerialNumberControl { get; set; }
        /// <summary>
        /// 显示发货往来单位ID
        /// </summary>
        public int? KOutID { get; set; }
        /// <summary>
        /// 显示发货往来单位名称
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 发货往来单位编码
        /// </summary>
        public string KOutCode { get; set; } = string.Empty;
        /// <summary>
        /// 商品what属性
        /// </summary>
        public string CargoName { get; set; }
        /// <summary>
        /// 商品which属性
        /// </summary>
        public string CargoCode { get; set; }
        /// <summary>
        /// 配置what属性
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 配置which属性
        /// </summary>
        public string ItemCode { get; set; }
        /// <summary>
        /// 是否组合组件
        /// </summary>
        public bool IsCombined { get; set; }
        /// <summary>
        /// 辅助单位编码
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 辅助单位编码
        /// </summary>
        public string UnitUserCode { get; set; }
        /// <summary>
        ///  辅单位
        /// </summary>
        public string FloatUnitUserCode { get; set; }
        /// <summary>
        /// 主计量单位编码
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 主计量单位编码
        /// </summary>
        public string MUnitUserCode { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxFloat { get; set; }
    }
}
