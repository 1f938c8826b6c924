using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.SaleModules;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.CallUpStreamBill.SaleBill
{
    /// <summary>
    /// 用于表示从拉单接口反应过来的数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CallUpSaleBillDetailsDto : SaleModules_DetailsBaseModel, ICallUpStreamDetailsDto, IPtypeEntityAgreeOn_Int, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 是否赠品
        /// </summary>
        public int IsGift { get; set; }
        /// <summary>
        /// 标记
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        ///  生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 标记成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        ///  剩余数量 = 订单数或预出库申请数 - 出库协同已出库数
        /// </summary>
        public decimal RemainQty { get; set; }
        /// <summary>
        /// 剩余浮动数量 = 订单数或预出库申请数 - 出库协同已出库数 (机械专用)
        /// </summary>
        public decimal RemainFloatQty { get; set; }

        /// <summary>
        /// 被拉单源单的BillId关联字段
        /// </summary>
        public int OldBillId { get; set; }
        /// <summary>
        /// 被拉单源单的BillNumberId关联字段
        /// </summary>
        public long OldBillNumberId { get; set; }
        /// <summary>
        /// 被拉单源单的VchType关联字段
        /// </summary>
        public int OldBillType { get; set; }
        /// <summary>
        ///  备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        ///  备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 表体强制填写的序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 虚拟库存的数量（用于在制品挂单，虚拟出库）
        /// </summary>
        public decimal VirtualStockQty { get; set; }

        /// <summary>
        /// / 辅助单位返回的实体
        /// </summary>
        public string CustomAssistantUnit { get; set; }
        /// <summary>
        /// / 辅助单位返回的列表集
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }
    }
}
