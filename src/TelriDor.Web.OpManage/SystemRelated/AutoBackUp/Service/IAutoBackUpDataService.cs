/*
 * Declares a single service call that returns the auto-backup data source as an IHashObjectList
 * for callers that need it.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service
{
    public interface IAutoBackUpDataService
    {
        IHashObjectList getDatasource();
    }
}
