using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelfMadeSelectOrder
{
    /// <summary>
    /// 委外开单上级单据选单的参考参数（主页面传到选单页面）
    /// </summary>
    [System.Serializable]
    public class SelfMadeSelectOrderBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 供应商/客户编码
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 从开单参考（数据加载是否从当月开始)
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 供应商全称
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 客户ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 客户全称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 当前选单工序单据的单据类型
        /// </summary>
        public BillType OrderBillType { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 往来单位全称
        /// </summary>
        public string DealFullName { get; set; }

        /// <summary>
        /// 业务员编码
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 业务员姓名
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 销售发票专用发票0对应增值税专用发票 1对应增值普通发票 2对应其他
        /// </summary>
        public int BillProperty { get; set; }

        /// <summary>
        /// 被参考的单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 完成状态
        /// </summary>
        public string OrderState { get; set; }

        /// <summary>
        /// Free-text remarks filter passed on to the queries.
        /// </summary>
        public string Remarks { get; set; }


        /// <summary>
        /// 是否由MRP调用开单
        /// </summary>
        /// <value><c>true</c> if [from MRP]; otherwise, <c>false</c>.</value>
        public bool FromMRP { get; set; }
    }
}
