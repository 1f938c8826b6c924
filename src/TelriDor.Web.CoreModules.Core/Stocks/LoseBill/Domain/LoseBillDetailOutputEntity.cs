using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 报损单明细 输出实体
    /// </summary>
    public class LoseBillDetailOutputEntity : StocksModules_DetailsBaseModel,
        IPtypeEntityAgreeOn_Long,
        IPtypeEntityBaseAgreeOn<long>,
         IPtypePropertyAgreeOn
    {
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
        /// 财务价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 滞销标记
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红字 0 蓝字 1 红字
        /// </summary>
        public int RedWord { get; set; }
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
        /// 是否启用服务产品
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 是否可用数量
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
    }
}
