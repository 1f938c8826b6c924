/*
 * Serves the closing page. Initialize shows the login account set's cached current period, with
 * its begin and end dates as bounds, or 无 with empty bounds and year and month 0 when none is
 * cached; Processing sets Sid from the login before passing the request to
 * IClosingService.Closing.
 */
using System.Web;
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness.Accounting;
using Ac.Model;
using Ac.Model.Cache;
using Ac.Model.QueryParams;
using Ac.Web.Core;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Accounting
{
    [NeedLogin]
    public class Closing : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            //取开账日期，即是账套日期
            Ac_Bas_Period_Cache cacheDate = CachePeriod.GetData(LoginUserInfo.Sid);

            int year = 0;
            int month = 0;
            string max = string.Empty;
            string min = string.Empty;

            // FEndData and FbeginData become yyyy-MM-dd strings in the billDateMaxValue and
            // billDateMinValue entries.
            if (cacheDate != null)
            {
                year = cacheDate.FYear;
                month = cacheDate.FMonth;
                Context["periodInfo"] = $"{year}年{month}期间";
                max = cacheDate.FEndData.Format("yyyy-MM-dd");
                min = cacheDate.FbeginData.Format("yyyy-MM-dd");
                Context["billDateMaxValue"] = max;
                Context["billDateMinValue"] = min;
            }
            else
            {
                Context["periodInfo"] = "无";
                Context["billDateMaxValue"] = max;
                Context["billDateMinValue"] = min;
            }
            Context["year"] = year;
            Context["month"] = month;
        }

        [WebMethod]
        public ObjResult<bool> Processing(ClosingDto par)
        {
            // The posted Sid is replaced by the login's, so closing always targets the current
            // account set.
            par.Sid = LoginUserInfo.Sid;
            return IocManager.Resolve<IClosingService>().Closing(par);
        }
    }
}
