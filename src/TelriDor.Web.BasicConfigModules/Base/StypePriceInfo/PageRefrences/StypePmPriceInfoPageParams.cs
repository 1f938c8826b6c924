/*
 * Holds the filter and page state for the price adjustment page, which passes it to its data
 * source. Every string defaults to empty rather than null, and DisplayZero defaults to 1.
 */
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences
{
    /// <summary>
    /// 商品价格调理接口参数
    /// </summary>
    [System.Serializable]
    public class StypePmPriceInfoPageParams : PageBaseParams
    {
        /// <summary>
        /// Filled from the session EID when the object is constructed, not from posted data.
        /// </summary>
        public int OperatorId { get; set; } = TelriDor.Web.SessionManager.EID;

        public string Pid { get; set; } = string.Empty;

        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 商品类别
        /// </summary>
        public string PCategoryId { get; set; } = string.Empty;

        public string FullName { get; set; } = string.Empty;

        public string UpdataSql { get; set; } = string.Empty;

        public string UpdateZeroSql { get; set; } = string.Empty;

        public int DisplayZero { get; set; } = 1;

        public string Unit { get; set; } = string.Empty;
        /// <summary>
        /// 序时账表id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 代用参数
        /// </summary>
        public int IfUpdate { get; set; }

    }
}
