using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos
{
    /// <summary>
    /// Product row of the bill, with sent, qualified and failed quantities in both the main and the
    /// auxiliary unit.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class QCBillDetail : BillBase_DetailsModel,
    IPtypeEntityAgreeOn_Int,
    IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 关联退货申请单
        /// </summary>
        public bool IsRejectBillRefer { get; set; }

        /// <summary>
        /// Rate between the notice's auxiliary unit and the main unit, kept apart from
        /// FloatUnitRate because the notice may use a different auxiliary unit from this row.
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }

        /// <summary>
        /// 销售订单单据编码
        /// </summary>
        public string SaleOrderCode { get; set; }
        /// <summary>
        /// 销售订单单据号
        /// </summary>
        public string SaleOrderBillNumberID { get; set; }
        /// <summary>
        /// 生码任务单单据号
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 生码任务单单据编码
        /// </summary>
        public int TaskBillID { get; set; }
        /// <summary>
        ///评审单类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 评审单编码
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 批量生产信息-生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 批量生产信息-有效期至
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 源单据单据号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单据单据编码
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 源单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 源单据编码
        /// </summary>
        public string FromBillCode { get; set; }
        #region 
        /// <summary>
        /// 是否为草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红蓝单标识
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 具体数据
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 具体数据
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 具体数据
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 启用序列号
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否为服务
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 启用货号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// Item fields sit beside PID, UserCode and FullName; both sets are carried and neither is
        /// filled from the other here.
        /// </summary>
        public int ItemTypeID { get; set; }

        /// <summary>
        /// 产品编号
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ItemName { get; set; }


        /// <summary>
        /// 计价单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// PQ通知量
        /// </summary>
        public decimal? PQReachqty { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅助数量PQ通知辅助数量
        /// </summary>
        public decimal? PQReachFloatqty { get; set; }


        /// <summary>
        /// PQ类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// PQ比例
        /// </summary>

        public decimal PQRatio { get; set; }

        /// <summary>
        /// 送检
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 合格数。
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 不合格数
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 辅助换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 合格辅助数
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格辅助数量
        /// </summary>
        public decimal? FailFloatQty { get; set; }

        /// <summary>
        /// PQ本次数量
        /// </summary>
        public decimal? ReachQty { get; set; }

        /// <summary>
        /// PQ辅助数量
        /// </summary>
        public decimal ReachFloatQty { get; set; }
        /// <summary>
        /// pq通知单编号
        /// </summary>
        public string PQBillcode { get; set; }


        /// <summary>
        /// 行标识
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        #region 单据参照
        /// <summary>
        /// Whether the row came in by bill reference; set independently of IsRejectBillRefer above.
        /// </summary>
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 分包申请数
        /// </summary>
        public decimal SubcontractQty { get; set; }

        /// <summary>
        /// 分包申请辅助数
        /// </summary>
        public decimal SubcontractFloatQty { get; set; }
        /// <summary>
        /// 自制数
        /// </summary>
        public decimal SelfMadeQty { get; set; }
        /// <summary>
        /// 自制辅助数
        /// </summary>
        public decimal SelfMadeFloatQty { get; set; }
        #endregion
        #endregion
    }
}
