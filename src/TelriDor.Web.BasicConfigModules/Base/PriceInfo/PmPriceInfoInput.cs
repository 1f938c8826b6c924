/*
 * Login-protected page for entering product price adjustment bills; its Initialize only runs the
 * base page setup and adds nothing to the Context.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations.Schema;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    /// <summary>
    /// 商品调价单录入
    /// </summary>
    [NeedLogin]
	public class PmPriceInfoInput : Page
	{
		public override void Initialize()
		{
		  	base.Initialize();
		}
	}
}
