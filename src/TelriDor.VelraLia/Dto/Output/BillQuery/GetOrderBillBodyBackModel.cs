using System;
using TelriDor.VelraLia.Dto.Enum.Basic;

namespace TelriDor.VelraLia.Dto.Output.BillQuery {
    /// <summary>
    /// 采购订单单据表体列表数据序列化（含商品单据表体）
    /// </summary>
    public class GetOrderBillBodyBackModel {
        /// <summary>
        /// 单据号
        /// </summary> 
        public string BillNumberID { get; set; }
        /// <summary>
        /// 原单据类型
        /// </summary>
        public string SourceBillType { get; set; }
        /// <summary>
        /// 原单据号
        /// </summary>
        public string SourceBillNumberID { get; set; }
        /// <summary>
        /// 原明细账号
        /// </summary>
        public string SourceDetailID { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public string RowNum { get; set; }
        /// <summary>
        /// 明细账号
        /// </summary>
        public string DetailID { get; set; }
        /// <summary>
        /// 赠品类型
        /// </summary>
        public string GiftType { get; set; }
        /// <summary>
        /// 使用类型
        /// </summary>
        public string UsedType { get; set; }
        /// <summary>
        /// 转入仓库编号
        /// </summary>
        public string KIDIn { get; set; }
        /// <summary>
        /// 转入仓库代码
        /// </summary>
        public string KTypeCodeIn { get; set; }
        /// <summary>
        /// 转入仓库名称
        /// </summary>
        public string KTypeNameIn { get; set; }
        /// <summary>
        /// 转出仓库编号
        /// </summary>
        public string KIDOut { get; set; }
        /// <summary>
        /// 转出仓库代码
        /// </summary>
        public string KTypeCodeOut { get; set; }
        /// <summary>
        /// 转出仓库名称
        /// </summary>
        public string KTypeNameOut { get; set; }
        /// <summary>
        /// 转入库位编号
        /// </summary>
        public string CargoIDIn { get; set; }
        /// <summary>
        /// 转入库位名称
        /// </summary>
        public string CargoNameIn { get; set; }
        /// <summary>
        /// 转出库位编号
        /// </summary>
        public string CargoIDOut { get; set; }
        /// <summary>
        /// 转出库位名称
        /// </summary>
        public string CargoNameOut { get; set; }
        /// <summary>
        /// 品牌类别编号
        /// </summary>
        public string BrandTypeID { get; set; }
        /// <summary>
        /// 品牌类别名称
        /// </summary>
        public string BrandTypeName { get; set; }
        /// <summary>
        /// 2B商品类型
        /// </summary>
        public string PTypeType { get; set; }
        /// <summary>
        /// 套装类型
        /// </summary>
        public string GroupPType { get; set; }
        /// <summary>
        /// 套装商品账号
        /// </summary>
        public string GroupProductID { get; set; }
        /// <summary>
        /// 套装明细账号
        /// </summary>
        public string GroupPID { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品内码
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string PTypeCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PTypeName { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 地区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 订单成本价
        /// </summary>
        public string GoodsCostOrder { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 批次成本价
        /// </summary>
        public string GoodsCostPrice { get; set; }
        /// <summary>
        /// 计量单位编号
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// 单位组编号
        /// </summary>
        public string MUID { get; set; }
        /// <summary>
        /// 辅助单位折合率
        /// </summary>
        public string UnitRate { get; set; }
        /// <summary>
        /// 辅助单位名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 单价取价来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public string UnitQty { get; set; }
        /// <summary>
        /// 含税成交单价
        /// </summary>
        public string UnitPrice { get; set; }
        /// <summary>
        /// 含税成交金额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 未含税成交单价
        /// </summary>
        public string NUnitPrice { get; set; }
        /// <summary>
        /// 未含税成交金额
        /// </summary>
        public string NTotal { get; set; }
        /// <summary>
        /// 折扣率(%)
        /// </summary>
        public string Discount { get; set; }
        /// <summary>
        /// 折扣后含税成交单价
        /// </summary>
        public string DiscountPrice { get; set; }
        /// <summary>
        /// 折扣后含税成交金额
        /// </summary>
        public string DiscountTotal { get; set; }
        /// <summary>
        /// 折扣后未含税成交单价
        /// </summary>
        public string NDiscountPrice { get; set; }
        /// <summary>
        /// 折扣后未含税成交金额
        /// </summary>
        public string NDiscountTotal { get; set; }
        /// <summary>
        /// 税率(%)
        /// </summary>
        public string TaxRate { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public string TaxPrice { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public string TaxTotal { get; set; }
        /// <summary>
        /// 未含税单价
        /// </summary>
        public string NTaxPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public string NTaxTotal { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public string TaxMoney { get; set; }
        /// <summary>
        /// 差额
        /// </summary>
        public string NTaxMoney { get; set; }
        /// <summary>
        /// 合格基本数量
        /// </summary>
        public string PassBaseQty { get; set; }
        /// <summary>
        /// 合格含税金额
        /// </summary>
        public string PassTotal { get; set; }
        /// <summary>
        /// 合格未含税金额
        /// </summary>
        public string NPassTotal { get; set; }
        /// <summary>
        /// 未完成基本数量
        /// </summary>
        public string UnfinishedBaseQty { get; set; }
        /// <summary>
        /// 未完成含税金额
        /// </summary>
        public string UnfinishedTotal { get; set; }
        /// <summary>
        /// 未完成未含税金额
        /// </summary>
        public string NUnfinishedTotal { get; set; }
        /// <summary>
        /// 辅助一计量编号
        /// </summary>
        public string SideUID { get; set; }
        /// <summary>
        /// 辅助一计量折合率
        /// </summary>
        public string SideUnitRate { get; set; }
        /// <summary>
        /// 辅助一计量名称
        /// </summary>
        public string SideUnitName { get; set; }
        /// <summary>
        /// 辅助一计量数量
        /// </summary>
        public string SideUnitQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 采购单可参照基本数量
        /// </summary>
        public string BuyOrderReferBaseQty { get; set; }
        /// <summary>
        /// 未完成采购单可参照基本数量
        /// </summary>
        public string UnfinishedBuyOrderReferBaseQty { get; set; }
        /// <summary>
        /// 超采比例
        /// </summary>
        public string UserOver { get; set; }
        /// <summary>
        /// 基本数量
        /// </summary>
        public string BaseQty { get; set; }
        /// <summary>
        /// 是否停用
        /// </summary>
        public string IsStop { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public string CostingMethod { get; set; }
        /// <summary>
        /// 批次管理
        /// </summary>
        public string UseBatch { get; set; }
        /// <summary>
        /// 序列号管理
        /// </summary>
        public string IfSerial { get; set; }
        /// <summary>
        /// 基本单位名称
        /// </summary>
        public string BaseUnitName { get; set; }
    }
}
