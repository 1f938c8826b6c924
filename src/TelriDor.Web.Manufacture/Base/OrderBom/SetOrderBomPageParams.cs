/*
 * Carries the query parameters of the order BOM setup page: the bill and line to load, the
 * material and BOM ids, the order quantity, the list page parameters, and the log id that switches
 * the page to a logged snapshot.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    public class SetOrderBomPageParams : IPageParams
    {
        public long BillNumberId { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        public int PId { get; set; }

        /// <summary>
        /// BomId
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 定制数量
        /// </summary>
        public decimal OrderQty { get; set; }

        public OrderBomListPageParams PageParams { get; set; }

        /// <summary>
        /// 日志Id
        /// </summary>
        public int LogId { get; set; }

    }
}
