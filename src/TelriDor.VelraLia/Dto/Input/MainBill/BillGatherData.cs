namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// Gather (summary) row for a bill, joined to its body lines by AppBillID and RowNum.
    /// </summary>
    public class BillGatherData
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string AppBillID
        {
            get;
            set;
        }

        /// <summary>
        /// 行序号
        /// </summary>
        public string RowNum
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总单据来源类型(0:自身综合汇总,1:采购订货,2:销售订货,3:发送订单)
        /// </summary>
        public int GatherBillType
        {
            // An int, so a missing JSON value binds as 0, which is "self summary".
            get;
            set;
        }

        /// <summary>
        /// 汇总单据编号ID
        /// </summary>
        public string GatherBillNumberID
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总单据编码
        /// </summary>
        public string GatherBillCode
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总单据明细编号ID
        /// </summary>
        public string GatherDetailID
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总商品ID
        /// </summary>
        public string GatherPID
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总商品类型
        /// </summary>
        public string GatherPTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 汇总数量
        /// </summary>
        public string GatherQty
        {
            // Quantity and amounts are text and are not checked against the body lines here.
            get;
            set;
        }

        /// <summary>
        /// 汇总金额
        /// </summary>
        public string GatherTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 内部结算汇总金额
        /// </summary>
        public string NGatherTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }
    }
}
