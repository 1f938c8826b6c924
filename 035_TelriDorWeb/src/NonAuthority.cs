using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.UserModules.Security;
using Galbenia.Web.Script.UI.Configurations;
using Galbenia.Web.Common;
using TelriDor.Web.Core.BaseModels;
using Galbenia.Web.UI.Grid.Formula;
using TelriDor.Web.Core.SessionUtility;
using TelriDor.Web.FrameWorks.Logging;
using TelriDor.Web.Core.GalbeniaImplementaction;
using Galbenia.Web.Printer;
using TelriDor.Web.Accounts;
using TelriDor.GalbeniaProvider;
using Galbenia.Web.UI.Grid;
using Galbenia.Web.UI.Grid.Aggregates;
using Galbenia.Web.UI;

using Galbenia.Web.UI.Aggregates;
using TelriDor.Web.Core.Operator;
using TelriDor.GalbeniaProvider.BillPublicService;
using static TelriDor.PageConfigurations;
using TelriDor.Core.Printer;
using TelriDor.Web.UI.Grid;
using TelriDor.Web.Core.Operator.Events;
using Galbenia.AutoMappers;
using TelriDor.Web.UI.Grid.Column;
using TelriDor.Web.FrameWorks.Printer;
using TelriDor.Web.UI.Grid.Aggregates;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.BaseModel.Pages;

using Galbenia.Web.Script.UI.Events;
using TelriDor.Web.Logins.Events;
using TelriDor.Web.Logins;
using TelriDor.Web.Core.Configurations;
using TelriDor.Web.CommonModules.Grid.ColumnsConfig;
using TelriDor.Web.Core.Operator.Converters;
using Galbenia.System.Threading.Tasks;
using TelriDor.Web.Core.Operator.Events;
using TelriDor.Web.Core.Pages.BaseControllers;
using Galbenia.Dependency.TransitionExtensions;
using Galbenia.Annotations;
using TelriDor.BaseModel;
using TelriDor.Web.GalbeniaImp;
using TelriDor.Web.Core.Validations;
using TelriDor.Web.ExternalControllersProvider.FmdCustomer;
using TelriDor.Web.Dapper.ExtendModules;
using TelriDor.Web.Dapper;
using System.Data.SqlClient;
using System.Linq.Expressions;
using TelriDor.Cache;
using TelriDor.Web.Config.Kjmps;
using TelriDor.Web.Caches;
using TelriDor.Web.UserModules.Security.Internals;
using TelriDor.Web.Logins.Validation;
using System.Collections.Concurrent;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DataAccess;
using TelriDor.Web.BehaviorTrackings;
using TelriDor.Web.Main_Program.ttLogin;
using TelriDor.Web.Core.CacheAccess;
using TelriDor.FrameWorks.MultilingualInternals;
using TelriDor.FrameWorks.Maths;
using TelriDor.DbConnection.InternalExtension;
using TelriDor.Web.AfterSalesServices;
using TelriDor.Web.CommonModules.Grid.Search;
using TelriDor.Web.CommonModules.Grid.Context;
using TelriDor.Web.BillPublicService.DataSources;
using Galbenia.Web.Script.UI.Extensions;
using TelriDor.FrameWorks.Maths.Calculations.Query;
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
			this.Session.Abandon();
			this.Session.Clear();
		}
	}
}
