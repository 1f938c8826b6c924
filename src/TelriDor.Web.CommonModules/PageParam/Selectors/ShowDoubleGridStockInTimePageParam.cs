/*
 * Carries the state a two-grid stock view opens with: a set of in-side fields, a mirrored set of
 * out-side fields, and shared bill-type and display flags.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 某个时间点某个商品在某个仓库的流入库情况(双表格:批次、验收日期、条形码已合入助记码、物流属性、保质期查询界面)
    /// </summary>
    [System.Serializable]
    public class ShowDoubleGridStockInTimePageParam : PageBaseParams
    {
        /// <summary>
        /// In-side fields; each has an out-side twin below with the same role, and all are strings,
        /// so quantities and IDs arrive as text.
        /// </summary>
        public string usercodein { get; set; }

        public string qtyin { get; set; }

        public string isunittwoin { get; set; }

        public string ktypeidin { get; set; }

        public string kinfullname { get; set; }

        public string ptypeidin { get; set; }

        public string usercodeout { get; set; }

        public string qtyout { get; set; }

        public string isunittwoout { get; set; }

        public string ktypeidout { get; set; }

        public string koutfullname { get; set; }

        public string ptypeidout { get; set; }

        public string stypeid { get; set; }

        /// <summary>
        /// Display flags; being bools with no initializer, each is false unless the caller sets it.
        /// </summary>
        public bool ifwx { get; set; }

        public bool _auditFlag { get; set; }

        public bool ismodalform { get; set; }

        public bool _isreadonly { get; set; }

        public int billtype { get; set; }

        public int isap { get; set; }

        public string incargoid { get; set; }

        public string incargofullname { get; set; }

        public string outcargoid { get; set; }

        public string outcargofullname { get; set; }

        /// <summary>
        /// Batch-related strings for the in side, paired field for field with the out-side group
        /// below; nothing here checks that the two groups agree.
        /// </summary>
        public string ingoodsnumbers { get; set; }

        public string inProduceDates { get; set; }

        public string inValidDates { get; set; }

        public string inItemIDs { get; set; }

        public string inIsCombineds { get; set; }

        public string outgoodsnumbers { get; set; }

        public string outProduceDates { get; set; }

        public string outValidDates { get; set; }

        public string outItemIDs { get; set; }

        public string outIsCombineds { get; set; }
        
        /// <summary>
        /// 是否串号商品
        /// </summary>
        public string isomerism { get; set; }
        
        /// <summary>
        /// 初始化红冲标志：0=正常，1=红冲，-1=不显示红冲字样
        /// </summary>
        public int redWordState { get; set; }
    }
}
