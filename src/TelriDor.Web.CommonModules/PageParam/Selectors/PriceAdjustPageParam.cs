/*
 * Carries the values a price-adjust window is opened with, as plain settable fields with no
 * constructor.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
     /// <summary>
    ///调拖价格  --调价窗体
    /// </summary>
    [System.Serializable]
    public class PriceAdjustPageParam : PageBaseParams
    {
        /// <summary>
        /// Every field but billtype is a string, so prices, discount and tax arrive as text and are
        /// neither parsed nor checked here.
        /// </summary>
        public string stypeid { get; set; }

        public string typeids { get; set; }

        public string nmprice { get; set; }

        public string discount { get; set; }

        public string nmdiscountprice { get; set; }

        public string tax { get; set; }

        public string nmtaxprice { get; set; }

        public string returndata { get; set; }

        public int billtype { get; set; }
    
        public string cid { get; set; }
        
        public string unitid { get; set; }
        
        public string mprice { get; set; }
        
        public string price { get; set; }
    }
}
