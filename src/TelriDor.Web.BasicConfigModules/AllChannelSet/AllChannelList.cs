/*
 * Pager controller for the API channel list. Initialize stores an AllChannelDataProvider built
 * from the page parameters in the context under "dataSource", the provider loads Api_Info rows
 * into a DataTable, and Delete removes selected rows by id. The base initializer runs before the
 * provider is created from pageParams.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia;

using Galbenia.Web.Ajax;

using Galbenia.Web.Script;

using Galbenia.Dependency;

using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Operator;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using Galbenia.Web.Models;
using System.Web;
namespace TelriDor.Web.BasicConfigModules.AllChannelSet
{
    public class AllChannelList : ParamsPagerController<AllChannelPageParam>
    {

        public IDependencyProvider Dependencies
        {
            get
            {
                return BasicConfigModuleDependencyProvider.Default;
            }
        }
        public override void Initialize()
        {
            base.Initialize();
            this.Context["dataSource"] = new AllChannelDataProvider(pageParams);

        }
        /// <summary>
        /// 删除API
        /// </summary>
        [WebMethod]
        public int Delete(int[] ids)
        {
            // An empty array returns 0 without opening a connection; a null array throws when
            // Length is read.
            if (ids.Length > 0)
            {
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Ids are ints, so the joined list holds only digits, minus signs and commas;
                    // e.g. {3, 7} gives "delete from Api_Info where id in (3,7)".
                    string idlist = string.Join(",", ids);
                    string sql = "delete from Api_Info where id in (" + idlist + ")";
                    return context.Execute(sql);
                }
            }
            else
            {
                return 0;
            }
        }

        [Serializable]
        public class AllChannelDataProvider : MemoryDataProviderBase<AllChannelPageParam>
        {
            public AllChannelDataProvider(AllChannelPageParam queryParams)
                : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
            {

            }
            /// <summary>
            /// Only Appid is copied from the incoming arguments.
            /// </summary>
            public override void SetQueryParams(AllChannelPageParam argument)
            {
                this.queryParams.Appid = argument.Appid;
            }
            /// <summary>
            /// 重载
            /// </summary>
            protected override DataTable Query()
            {

                // Rows with ApiUseID 3 are left out, matching the id 3 that GetApiUsageList also
                // excludes.
                string sql = @"SELECT * FROM Api_Info where ApiUseID !=3";
                using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parms = new SqlDbParameters();
                    var dt = context.QueryDataTable(sql, parms, null, null, System.Data.CommandType.Text);
                    return dt;
                }
            }
        }

    }

    [Serializable]
    public class AllChannelPageParam : PageBaseParams
    {
        public string Appid
        {
            get;
            set;
        }
    }



}
