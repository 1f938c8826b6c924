using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos
{
    /// <summary>
    /// 销售业务单
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(OrdersQueryDetailsEntity))]
    public class SaleBillWithOrderBillDetailsDto :
        SaleModules_DetailsBaseDto,
        IPtypeEntityAgreeOn_Int,
        IPtypeEntityBaseAgreeOn<int>,
        IAgreeOn,
        IModel,
        IPtypePropertyAgreeOn,
        IBillSerialEntityAgreeOn,
        IBillDetailsIDAgreeOn,
        IBillDetailsIDAgreeOn<int>
    {
        #region 核心业务逻辑
        /// <summary>
        /// 实效数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// 实到数量
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 未完成数量
        /// </summary>
        public decimal NoCompleteQty { get; set; }

        /// <summary>
        /// 未完成实效数量
        /// </summary>
        public decimal NoCompleteFloatQty { get; set; }

        /// <summary>
        /// 业务操作历程
        /// </summary> 
        [MapFrom("BillNumberId")]
        public Int64 OrderBillNumberID { get; set; }
        /// <summary>
        /// 业务操作历程
        /// </summary>
        [MapFrom("ID")]
        public int OrderBillID { get; set; }
        /// <summary>
        /// 业务操作历程
        /// </summary>
        [MapFrom("BillType")]
        public int OrderBillType { get; set; }

        /// <summary>
        /// 业务操作历程
        /// </summary>
        [MapFrom("BillCode")]
        public string FromBillCode { get; set; }

        #endregion  
        #region SaleOrder
        /// <summary>
        /// 进货成本金额
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 按批加权	
        /// 若启用按批加权的成本计算模式，此项有效
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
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
        /// 按批加权
        /// 2015年5月27日16:01:50 V1.3
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 赠品
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// 序列号

        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 缺货模式 0 只能有货开单 1 可以无货开单并计入应收账款货应付账款
        /// </summary>
        public int allownegativestock { get; set; }
        /// <summary>
        /// 服务物料
        /// </summary>
        public bool isservice { get; set; }
        /// <summary>
        /// 参照业务转单的数量
        /// </summary>
        public decimal ReferQty { get; set; }
        #endregion

    }
}
