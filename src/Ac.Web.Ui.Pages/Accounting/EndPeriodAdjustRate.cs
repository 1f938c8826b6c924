/*
 * Prepares the grid for period-end exchange-rate adjustment. It loads the non-system currencies,
 * maps them to DTOs and sets each adjusted rate equal to the current rate, so every row starts
 * with no change.
 */
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model;
using System.Linq;
using Ac.Model.Enum;
using Ac.Model.S3;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;


namespace Ac.Web.Ui.Pages.Accounting
{
    /// <summary>
    /// 期末汇率调整
    /// </summary>
    public class EndPeriodAdjustRate : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var list = ObjectMapper.MappingList<S3_Ac_Currency_Dto>(IocManager.Resolve<ICurrencyService>().Getlist().Where(p => !p.sysrow));
            list.ForEach(x => x.rateadjust = x.rate);
            Context["GridDataSource"] = list;
        }
    }
}
