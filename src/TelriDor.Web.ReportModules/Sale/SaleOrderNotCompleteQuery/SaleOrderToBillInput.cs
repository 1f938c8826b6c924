/*
 * A page whose Initialize only runs the base page's initialization and adds no context values of
 * its own.
 */
using Galbenia.Web.Script;
using Galbenia.Web;

using TelriDor.Web.ReportModules.Common;
using Galbenia.Web.Script.UI;
using TelriDor.Web.CoreModules.UI; 
using TelriDor.Web.Core;

using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.ReportModules.Sale.SaleOrderNotCompleteQuery
{
	public class SaleOrderToBillInput : Galbenia.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
