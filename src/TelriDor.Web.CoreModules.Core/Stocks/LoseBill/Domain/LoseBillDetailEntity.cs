namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 报损单明细实体
    /// </summary>
    public class LoseBillDetailEntity
    {
        /// <summary>
        /// 表示历史数据行
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 内码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 存货计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 明细内码
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 入账成本
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 成本顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 商品成本批次
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 录入成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 实价
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 存在商品系统档案中的基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 商品档案中的基本单位
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 多单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 多单位数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 多单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 多单位换算公式
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 财务价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 浮动单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 浮动单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 浮动单位换算公式
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动单位名称
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 辅助属性
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 滞销标记
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 期初标记
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 红字 0 蓝字 1 红字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 组合ID
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 更新序列号
        /// </summary>
        public bool IfRepair { get; set; }
        /// <summary>
        /// 当前序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 序列号计数器 0表示无序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string FullName { get; set; } = string.Empty;
    }
}
