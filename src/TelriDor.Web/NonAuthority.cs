/*
 * A page that requires login and offers one action, ReLogin, which ends the current session so the
 * user can sign in again.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using Galbenia.Web.Script.UI.Configurations;
using Galbenia.Web.Common;
using Galbenia.Web.UI.Grid.Formula;
using TelriDor.Web.Core.GalbeniaImplementaction;
using Galbenia.Web.Printer;
using TelriDor.Web.Accounts;
using Galbenia.Web.UI.Grid;
using Galbenia.Web.UI;

using TelriDor.Web.Core.Operator;
using Galbenia.AutoMappers;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

using TelriDor.Web.Logins;
using System.Data.SqlClient;
using System.Linq.Expressions;
using TelriDor.Web.Caches;
using TelriDor.Web.Logins.Validation;
using System.Collections.Concurrent;
using TelriDor.Web.BaseModules.Utils;
using MySqlConnector;

namespace TelriDor.Web
{
	[NeedLogin]
	public class NonAuthority : Core.GalbeniaImplementaction.PageController
	{
		public override void Initialize()
		{
			base.Initialize();




		}

		[WebMethod]
		public void ReLogin()
		{
			// Abandon discards the session once the request finishes, and Clear empties its values
			// at once. Together they ensure nothing from the old session can be read for the rest
			// of this request.
			this.Session.Abandon();
			this.Session.Clear();
		}
	}
}
