/*
 * Sets up the supplementary accounting details page with only a query condition source, taken from
 * the subsidiary ledger; no columns, scheme, permissions or grid data are set here.
 */
using Galbenia.Web.Script;
using Ac.Web.Core;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 辅助核算明细账
    /// </summary>
    [NeedLogin]
    public class SupplementaryAccountingDetails : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.SubsidiaryLedger);
        }
    }
}
