/*
 * A page that adds nothing to the base Page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.PricePWD
{
	public class PriceControlPWD : Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
