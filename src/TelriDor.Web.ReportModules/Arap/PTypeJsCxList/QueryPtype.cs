/*
 * Empty page class whose Initialize override only calls the base Page implementation.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
	public class QueryPtype : Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
