/*
 * Holds the query and target settings for the batch price update page. OperatorId is taken from
 * the session EID when an instance is created, and Displayzero defaults to 1. When IsComb equals
 * 1, that page switches its scope text to the selected goods.
 */
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences
{
    /// <summary>
    /// 商品价格更新接口参数
    /// </summary>
    [System.Serializable]
    public class StypePmPriceInfoBatchUpdatePageParams : PageBaseParams
    {
        /// <summary>
        /// Read from the session at construction, so each instance carries the ID of whoever is
        /// logged in at that moment.
        /// </summary>
        public int OperatorId { get; set; } = TelriDor.Web.SessionManager.EID;

        public string Units { get; set; }

        public string PtypeId { get; set; }

        

        public int Pid { get; set; }

        /// <summary>
        /// 商品类别
        /// </summary>
        public string PcategoryId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string Usercode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string Fullname { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 是否显示0值
        /// </summary>
        public int Displayzero { get; set; } = 1;

        public int IfUpdate { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public int IsComb { get; set; }

        /// <summary>
        /// 序时账表id
        /// </summary>
        public int Sid { get; set; }

    }
}
