/*
 * Page that adds nothing beyond the base page's own initialization.
 */
using System.Web;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
	public class AccountTeamNoSort : Galbenia.Web.Script.Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}

	}
}
