namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model
{
    /// <summary>
    /// 供应商/客户/员工/联系人导入信息
    /// </summary>
    public class BtypeLinkMans
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 联系性别
        /// </summary>
        public string StrLinkSex { get; set; }
        /// <summary>
        /// 出生日期
        /// </summary>
        public string StrLinkBirthDay { get; set; }
        /// <summary>
        /// 职务
        /// </summary>
        public string LinkJob { get; set; }
        /// <summary>
        /// 称呼
        /// </summary>
        public string LinkCall { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string LinkTel { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// 邮政编码
        /// </summary>
        public string LinkPost { get; set; }
        /// <summary>
        /// 联系地址
        /// </summary>
        public string LinkAddress { get; set; }
        /// <summary>
        /// 联系邮箱
        /// </summary>
        public string LinkEmail { get; set; }
        /// <summary>
        /// 备注信息
        /// </summary>
        public string LinkComment { get; set; }
        /// <summary>
        /// 省份名称
        /// </summary>
        public string ProvinceName { get; set; }
        /// <summary>
        /// 城市名称
        /// </summary>
        public string CityName { get; set; }
        /// <summary>
        /// 地区名称
        /// </summary>
        public string ExpAreaName { get; set; }
        /// <summary>
        /// 错误
        /// </summary>
        public string ErrMsg { get; set; } = "";
    }

    /// <summary>
    /// 商品单位导入使用
    /// </summary>
    public class PtypePriceUnits
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string UnitCode { get; set; } = "";
        /// <summary>
        /// 条码
        /// </summary>
        public string EntryCode { get; set; } = "";
        /// <summary>
        /// 换算类型
        /// </summary>
        public string RateType { get; set; }
        /// <summary>
        /// 换算率
        /// </summary>
        public string UnitRate { get; set; }
        /// <summary>
        /// 父单位
        /// </summary>
        public string IsBaseUnit { get; set; }
        /// <summary>
        /// 销售默认
        /// </summary>
        public string IsSaleUnit { get; set; }
        /// <summary>
        /// 采购默认
        /// </summary>
        public string IsBuyUnit { get; set; }
        /// <summary>
        /// 库存默认
        /// </summary>
        public string IsStockUnit { get; set; }
        /// <summary>
        /// 最小采购量
        /// </summary>
        public string MinBuyQty { get; set; }
        /// <summary>
        /// 入库价1
        /// </summary>
        public string PreBuyPrice1 { get; set; } = "0";
        /// <summary>
        /// 入库价2
        /// </summary>
        public string PreBuyPrice2 { get; set; } = "0";
        /// <summary>
        /// 入库价3
        /// </summary>
        public string PreBuyPrice3 { get; set; } = "0";
        /// <summary>
        /// 入库价4
        /// </summary>
        public string PreBuyPrice4 { get; set; } = "0";
        /// <summary>
        /// 入库价5
        /// </summary>
        public string PreBuyPrice5 { get; set; } = "0";
        /// <summary>
        /// 零售价
        /// </summary>
        public string RetailPrice { get; set; } = "0";
        /// <summary>
        /// 最高入库价
        /// </summary>
        public string TopBuyPrice { get; set; } = "0";
        /// <summary>
        /// 售价1
        /// </summary>
        public string PreSalePrice1 { get; set; } = "0";
        /// <summary>
        /// 售价2
        /// </summary>
        public string PreSalePrice2 { get; set; } = "0";
        /// <summary>
        /// 售价3
        /// </summary>
        public string PreSalePrice3 { get; set; } = "0";
        /// <summary>
        /// 售价4
        /// </summary>
        public string PreSalePrice4 { get; set; } = "0";
        /// <summary>
        /// 售价5
        /// </summary>
        public string PreSalePrice5 { get; set; } = "0";
        /// <summary>
        /// 售价6
        /// </summary>
        public string PreSalePrice6 { get; set; } = "0";
        /// <summary>
        /// 售价7
        /// </summary>
        public string PreSalePrice7 { get; set; } = "0";
        /// <summary>
        /// 售价8
        /// </summary>
        public string PreSalePrice8 { get; set; } = "0";
        /// <summary>
        /// 售价9
        /// </summary>
        public string PreSalePrice9 { get; set; } = "0";
        /// <summary>
        /// 售价10
        /// </summary>
        public string PreSalePrice10 { get; set; } = "0";
        /// <summary>
        /// 最高销售价
        /// </summary>
        public string TopSalePrice { get; set; } = "0";
        /// <summary>
        /// 最低销售价
        /// </summary>
        public string LowSalePrice { get; set; } = "0";
        /// <summary>
        /// 参考成本价
        /// </summary>
        public string ReferCostPrice { get; set; } = "0";
        /// <summary>
        /// 错误
        /// </summary>
        public string ErrMsg { get; set; } = "";
    }

    /// <summary>
    /// 托盘组装模板导入物料
    /// </summary>
    public class PacketModelPtypeDetailIn
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 聚合码
        /// </summary>
        public string GenUserCode { get; set; }
        /// <summary>
        /// 聚合口径
        /// </summary>
        public string GenMqty { get; set; }
        /// <summary>
        /// 聚合计量ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 组装类型
        /// </summary>
        public int AssemblyType { get; set; }
        /// <summary>
        /// 聚合单位
        /// </summary>
        public string GenStockUnitCode { get; set; }
    }

    /// <summary>
    /// 托盘组装模板导出物料
    /// </summary>
    public class PacketModelPtypeDetailOut
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 物料码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 物料口径
        /// </summary>
        public string MatMqty { get; set; }
        /// <summary>
        /// 按计量
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 物料单位
        /// </summary>
        public string StockUnitCode { get; set; }
        /// <summary>
        /// 组装类型
        /// </summary>
        public int AssemblyType { get; set; } = 1;
    }

    /// <summary>
    /// 托盘组装模板抬头
    /// </summary>
    public class PacketTemplateModel : Stocks.PacketBill.OperateProduceModelInput
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 录入仓库
        /// </summary>
        public string KInCode { get; set; }
        /// <summary>
        /// 调出仓库
        /// </summary>
        public string KOutCode { get; set; }
        /// <summary>
        /// 录入仓库ID
        /// </summary>
        public int? KInID { get; set; }
        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public int? KOutID { get; internal set; }
    }

    /// <summary>
    /// 托盘组装模板明细
    /// </summary>
    public class PacketTemplateDetail : Stocks.PacketBill.OperateProduceModelDetail
    {                                                               
        /// <summary>
        /// 行号
        /// </summary>
        public int RowId { get; set; }
        /// <summary>
        /// 组装单位
        /// </summary>
        public string MQtyStr { get; set; }
        /// <summary>
        /// 库存单位
        /// </summary>
        public string StockUnitCode { get; set; }
    }

    /// <summary>
    /// 生产工序流程明细
    /// </summary>
    public class ProcedureFlowDetail
    {
        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureInfo { get; set; }
        /// <summary>
        /// 下一个工序编码
        /// </summary>
        public string NextProcedureInfo { get; set; }
        /// <summary>
        /// 生产组
        /// </summary>
        public string WorkgroupInfo { get; set; }
        /// <summary>
        /// 工种
        /// </summary>
        public string WtypeInfo { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public string PricingType { get; set; }
        /// <summary>
        /// 工时工价
        /// </summary>
        public decimal? SalaryHor { get; set; }
        /// <summary>
        /// 计调工价
        /// </summary>
        public decimal? Salary { get; set; }
        /// <summary>
        /// 允许超量转移
        /// </summary>
        public string AllowOverMove { get; set; }
        /// <summary>
        /// 员工
        /// </summary>
        public string EtypeInfo { get; set; }
        /// <summary>
        /// 设备
        /// </summary>
        public string EquipmentInfo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud1 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud2 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud3 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud4 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud5 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud6 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud7 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud8 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud9 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud10 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud11 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud12 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud13 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud14 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public string Ud15 { get; set; } = "";
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud16 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud17 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud18 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud19 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud20 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud21 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud22 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud23 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud24 { get; set; }
        /// <summary>
        /// 自定义栏
        /// </summary>
        public decimal? Ud25 { get; set; }
    }

    /// <summary>
    /// 生产工序流程商品
    /// </summary>
    public class ProcedureFlowPtype
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string PtypeInfo { get; set; }
    }
}
