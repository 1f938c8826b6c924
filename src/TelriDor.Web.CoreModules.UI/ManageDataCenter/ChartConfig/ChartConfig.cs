/*
 * Holds per-EID settings for five dashboard charts. The property initializers are the values a new
 * instance carries, which the config pages use when nothing is stored.
 */
namespace TelriDor.Web.CoreModules.UI.ManageDataCenter.ChartConfig
{
    /// <summary>
    /// Has no initializers, so a new instance has null dates and zero numbers.
    /// ClientSaleChartConfig fills in missing dates itself.
    /// </summary>
    public class ClientSaleConfig
    {
        public int id { set; get; }

        public string searchtime { set; get; }

        public string yaxis { set; get; }

        public int charttype { set; get; }

        public int chartwidth { set; get; }

        public int topnum { set; get; }

        public int eid { set; get; }

        public string startdate { set; get; }

        public string enddate { set; get; }
    }

    public class WholeSaleConfig
    {
        public int id { set; get; }

        public string searchtime { set; get; } = "day";

        /// <summary>
        /// Several y-axis series are held in one comma-separated string.
        /// </summary>
        public string yaxis { set; get; } = "qty,total,clients,bills,profits";

        public int charttype { set; get; } = 1;

        public int chartwidth { set; get; } = 1;

        public string totaltype { set; get; } = "total";

        public int eid { set; get; }
    }

    public class ARConfig
    {
        public int id { set; get; }

        public string searchtime { set; get; } = "uptoday";

        public string yaxis { set; get; } = "total";

        public int charttype { set; get; } = 3;

        public int chartwidth { set; get; } = 1;

        public int topnum { set; get; } = 10;

        public int eid { set; get; }
    }

    public class StockGOZConfig
    {
        public int id { set; get; }

        public string searchtime { set; get; } = "uptoday";

        /// <summary>
        /// Evaluated each time an instance is created: total when LIMIT_CHECKCOSTPRICE is on, qty
        /// when it is off.
        /// </summary>
        public string yaxis { set; get; } = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "total" : "qty";

        public string xaxis { set; get; } = "p";

        public int charttype { set; get; } = 3;

        public int chartwidth { set; get; } = 1;

        public int topnum { set; get; } = 10;

        public int eid { set; get; }
    }

    public class CashBankConfig
    {
        public int id { set; get; }

        public string searchtime { set; get; } = "day";

        public int charttype { set; get; } = 2;

        public int chartwidth { set; get; } = 1;

        public int eid { set; get; }
    }
}
