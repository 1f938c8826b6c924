using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 对外商品查询dto
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OutSearchPTypeDto
    {
        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 影子ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 影子描述
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 商品明细档案DetailID
        /// </summary>
        public int DetailId { get; set; }
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 商品上级分类Id
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 使用条码
        /// </summary>
        public bool IfUseEntryCode { get; set; }
        /// <summary>
        /// 是否使用多条码
        /// </summary>
        public bool IsMultipleEntryCode { get; set; }
        /// <summary>
        /// 多条码
        /// </summary>
        public string MultipleEntryCode { get; set; }
        /// <summary>
        /// 启用批号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 启用序列号
        /// </summary>
        public bool IfSerial { get; set; }
        /// <summary>
        /// 序列号数量
        /// </summary>
        public int SerialCount { get; set; }
        /// <summary>
        /// 是否是服务项目
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 是否是组装拆卸
        /// </summary>
        public bool IsCombinationProduct { get; set; }
        /// <summary>
        /// 商品类别(0-普通商品;1-期初;2-调价单的从属商品;3-费用项目;4-销售饭票购买;5-赠送;6-组合商品;7-商品匹配;8-付款项目;9-赊销冲减抵付;10-商品折算;11-耗用材料;12-定制商品;13-计件载体商品;14-逆向组装;15-委外加工费;16-成品零售定价;17-优惠卷)
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 辅计量
        /// </summary>
        public string AssistantUnit { get; set; }
        /// <summary>
        /// 销售单位（销售单位和辅助单位同步）
        /// </summary>
        public int SaleUnitID { get; set; }
        /// <summary>
        /// 销售单位(S0409和S0601,默认带出商品的销售单位，要受销售类别和销售客户的档案设置影响)
        /// </summary>
        public string SaleUnit { get; set; }
        /// <summary>
        /// 采购单位Id
        /// </summary>
        public int BuyUnitID { get; set; }
        /// <summary>
        /// 采购单位(P0903S,默认带出商品的采购单位，要受供应类别和供应商的档案设置影响)
        /// </summary>
        public string BuyUnit { get; set; }
        /// <summary>
        /// 生产单位Id
        /// </summary>
        public int ProduceUnitID { get; set; }
        /// <summary>
        /// 生产单位(P0401S,默认带出商品的生产单位，要想受供应类别和供应商的档案设置影响)
        /// </summary>
        public string ProduceUnit { get; set; }
        /// <summary>
        /// 保管单位Id
        /// </summary>
        public int StockUnitID { get; set; }
        /// <summary>
        /// 保管单位(S0509,默认带出商品的保管单位，要想受供应类别和供应商的档案设置影响)
        /// </summary>
        public string StockUnit { get; set; }
        /// <summary>
        /// 基本单位Id
        /// </summary>
        public int BaseUnitID { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public string BaseUnit { get; set; }
        /// <summary>
        /// 浮动库存
        /// </summary>
        public decimal FloatStockQty { get; set; }
        /// <summary>
        /// 商品的仓库Id
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 商品的默认仓库
        /// </summary>
        public string KFullName { get; set; }
        /// <summary>
        /// 核算方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品的成本价（S0411和S0901和S0802取成本价字段判断是否带出金额）
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 债料号
        /// </summary>
        public string customercode { get; set; }
        /// <summary>
        /// 商品的效期天数
        /// </summary>
        public int UsefulLifeDay { get; set; }
        /// <summary>
        /// 商品积分
        /// </summary>
        public decimal Integral { get; set; }
        /// <summary>
        /// 采购税
        /// </summary>
        public decimal? BuyTax { get; set; }
        /// <summary>
        /// 销售税
        /// </summary>
        public decimal? SaleTax { get; set; }
        /// <summary>
        /// 指派领料仓库Id
        /// </summary>
        public int AssignKid { get; set; }
        /// <summary>
        /// 指派领料仓库
        /// </summary>
        public string AssignKfullname { get; set; }
        /// <summary>
        /// 指派领料库位
        /// </summary>
        public int AssignCargoid { get; set; }
        /// <summary>
        /// 指派领料库位
        /// </summary>
        public string AssignCargofullname { get; set; }
        /// <summary>
        /// 生产部门ID
        /// </summary>
        public int WID { get; set; }
        /// <summary>
        /// 生产部门名称
        /// </summary>
        public string WFullName { get; set; }
        /// <summary>
        /// 指派生产部门Id
        /// </summary>
        public int AssignWID { get; set; }
        /// <summary>
        /// 指派生产部门
        /// </summary>
        public string AssignWFullName { get; set; }
        /// <summary>
        /// 指派生产员工ID
        /// </summary>
        public string AssignWorkShopEID { get; set; }
        /// <summary>
        /// 指派生产员工
        /// </summary>
        public string AssignWorkShopEFullName { get; set; }
        /// <summary>
        /// 指派供应商Id
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 指派供应商
        /// </summary>
        public string DealBName { get; set; }
        /// <summary>
        /// 指派供应商UserCode
        /// </summary>
        public string DealBUserCode { get; set; }
        /// <summary>
        /// 委外供应商Id
        /// </summary>
        public int AssignDealBID { get; set; }
        /// <summary>
        /// 委外供应商名称
        /// </summary>
        public string AssignDealBName { get; set; }
        /// <summary>
        /// 上级商品Id
        /// </summary>
        public int UpPID { get; set; }
        /// <summary>
        /// 上级商品UserCode
        /// </summary>
        public string UpPUserCode { get; set; }
        /// <summary>
        /// 上级商品名称
        /// </summary>
        public string UpPFullName { get; set; }
        /// <summary>
        ///  商品定价
        /// </summary>
        public decimal? FixedCostPrice { get; set; }
        /// <summary>
        /// 成本价 and its 价格来源, as the profit estimate's cost price lookup gives them
        /// </summary>
        public decimal? CostPrice { get; set; }
        public string PriceSource { get; set; }
        /// <summary>
        /// 定制商品项目
        /// </summary>
        public decimal? FixedTime { get; set; }
        /// <summary>
        /// 主商品PID: the same value as MainProductPID, which shares its lower-case key
        /// </summary>
        public int MainProductPid { get => MainProductPID; set => MainProductPID = value; }
        /// <summary>
        /// 计算比例
        /// </summary>
        public decimal ShareRate { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public int ProductType { get; set; }
        /// <summary>
        /// 主商品（PID取的此字段）
        /// </summary>
        public int MainProductPID { get; set; }
        /// <summary>
        /// 主商品（PID取的此字段）
        /// </summary>
        public string MainProductUserCode { get; set; }
        /// <summary>
        /// 主商品（PID取的此字段）
        /// </summary>
        public string MainProductName { get; set; }
        /// <summary>
        /// 生产系数
        /// </summary>
        public decimal VQty { get; set; }
        /// <summary>
        /// 商品Bom版本
        /// </summary>
        public int BomId { get; set; }
        /// <summary>
        /// 商品BOM工艺指存储当前版本
        /// </summary>
        public int ProcedureFlowID { get; set; }
        /// <summary>
        /// 商品BOM工艺指存储当前版本
        /// </summary>
        public string ProcedureFlowUserCode { get; set; }
        /// <summary>
        /// 0-工序依赖分配,1-工序生成返工委外,2-虚拟领料1、完工入库再领料
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// BOM参考比例
        /// </summary>
        public decimal BomRefRate { get; set; }
        /// <summary>
        /// BOM单位类型：1=乘法,2=除法
        /// </summary>
        public int PQtype { get; set; }
        /// <summary>
        /// BOM单位比例
        /// </summary>
        public decimal PQratio { get; set; }
        /// <summary>
        /// BOM对比数量
        /// </summary>
        public decimal BomRefQty { get; set; }
        /// <summary>
        /// 工艺指引
        /// </summary>
        public string ProcedureSource { get; set; }

        /// <summary>
        /// Twenty-five free-form text slots, billdiy_Ud1 to billdiy_Ud25, travel with each product
        /// row. They are plain strings with no parsing or checks here, so any meaning a slot
        /// carries is set by whoever fills and reads it. Keep the numbering continuous so the slots
        /// line up with the ones on the other end.
        /// </summary>
        public string billdiy_Ud1 { get; set; }
        public string billdiy_Ud2 { get; set; }
        public string billdiy_Ud3 { get; set; }
        public string billdiy_Ud4 { get; set; }
        public string billdiy_Ud5 { get; set; }
        public string billdiy_Ud6 { get; set; }
        public string billdiy_Ud7 { get; set; }
        public string billdiy_Ud8 { get; set; }
        public string billdiy_Ud9 { get; set; }
        public string billdiy_Ud10 { get; set; }
        public string billdiy_Ud11 { get; set; }
        public string billdiy_Ud12 { get; set; }
        public string billdiy_Ud13 { get; set; }
        public string billdiy_Ud14 { get; set; }
        public string billdiy_Ud15 { get; set; }
        public string billdiy_Ud16 { get; set; }
        public string billdiy_Ud17 { get; set; }
        public string billdiy_Ud18 { get; set; }
        public string billdiy_Ud19 { get; set; }
        public string billdiy_Ud20 { get; set; }
        public string billdiy_Ud21 { get; set; }
        public string billdiy_Ud22 { get; set; }
        public string billdiy_Ud23 { get; set; }
        public string billdiy_Ud24 { get; set; }
        public string billdiy_Ud25 { get; set; }

        /// <summary>
        /// 基本单位UID
        /// </summary>
        public int UId { get; set; }
        /// <summary>
        /// 基本单位Unit
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 基本单位Rate
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 销售单位UID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 销售单位Unit
        /// </summary>
        public string MUnit { get; set; }
        /// <summary>
        /// 销售单位转化率
        /// </summary>
        public decimal MunitRate { get; set; }
        /// <summary>
        /// 销售单位编码
        /// </summary>
        public string MUnitCode { get; set; }

        /// <summary>
        /// 浮动单位UID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位Unit
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动单位Rate
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int WorkBID { get; set; }
        /// <summary>
        /// 业务员代码
        /// </summary>
        public string BUSERCODE { get; set; }
        /// <summary>
        /// 业务员名称
        /// </summary>
        public string BFULLNAME { get; set; }

        /// <summary>
        /// 加工税
        /// </summary>
        public decimal? SubcontractTax { get; set; }
        /// <summary>
        /// 辅助计量单位和商品绑定，可用于其他单位的单据使用
        /// </summary>
        public List<Assistant> CustomAssistantUnits { get; set; }
        /// <summary>
        /// 组合商品商品代码
        /// </summary>
        public int PBUserCodeId { get; set; }
        /// <summary>
        /// 组合商品商品代码
        /// </summary>
        public string PBUserCode { get; set; }
        /// <summary>
        /// 组合商品商品名称
        /// </summary>
        public string PBFullname { get; set; }
        /// <summary>
        /// 组合商品商品型号
        /// </summary>
        public string PBType { get; set; }
        /// <summary>
        /// 组合商品商品规格
        /// </summary>
        public string PBStandard { get; set; }
    }
}
