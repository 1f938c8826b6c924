/*
 * Report page that adds no setup beyond the base Page initialization.
 */
using Galbenia.Web;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Report.ProfitStatement
{
	public class ReportDetails : Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
