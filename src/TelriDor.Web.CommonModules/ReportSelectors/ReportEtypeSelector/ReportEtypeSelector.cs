/*
 * Sets up the employee picker page and answers its client calls. Initialize places the page
 * parameters, a ReportETypeSelectorDataProvider built from them and the display flags into Context
 * for the pager. The web methods return the saved grid column setup as JSON, a paged list from
 * Web_SearchOneE with its total, and an unpaged list limited through F_EType_Line that puts work
 * group members first.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportEtypeSelector
{
    /// <summary>
    /// Employee picker; it also offers a work group view in which the group's members are listed
    /// first.
    /// </summary>
    public class ReportEtypeSelector : ParamsPagerController<ReportETypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            AddClientContext("parid", pageParams.ParId, true);
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ReportETypeSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            // Whether the add button appears follows the user's employee add permission.
            Context["CanAddEType"] = LimitSetting.LIMIT_EMPLOYEE_BASE_ADD;
            // Context menu is turned off in data view mode.
            Context["allowContextMenu"] = !pageParams.IsDataView;
            Context["ispic"] = pageParams.IsPic;
        }

        /// <summary>
        /// Loads the column setup for BaseInfoType 4 with IsReport 1 for the session operator; the
        /// table is returned as JSON text, so the client receives a string rather than an object.
        /// </summary>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters()
                    .Add("@OperatorID", SessionManager.EID)  
                    .Add("@IsReport", 1)
                    .Add("@BaseInfoType", 4);
                dt = dbcontext.QueryDataTable("Web_SearchSelectorConfig", parameters);
            }
            return JsonConvert.SerializeObject(dt);
        }

        [WebMethod]
        public object GetEtypeTree(int EID, int pageNo, int pageSize, string parId, string filter, int IsStop,int IsLimit)
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters()
                    .Add("@EID", SessionManager.EID)
                    .Add("@Parid", parId.AsEmptyIfNull())
                    .Add("@Filter", filter.AsEmptyIfNull())
                    .Add("@intPageNo", pageNo)
                    .Add("@intPageSize", pageSize)
                    .Add("@IfStop", IsStop)
                    .Add("@mode", string.IsNullOrEmpty(filter) ? "" : "FullNameOrUserCode")
                    .Add("@IsLimit", IsLimit)
                    .Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output); ;
                // The array of tables from ExecuteProcedureEx is passed whole to the client as
                // dataSource.
                DataTable[] dts = dbcontext.ExecuteProcedureEx("Web_SearchOneE", parameters);
                // This is read after execution, once the procedure has written the total; the full
                // count, not the page length, becomes recordCount.
                var count = parameters.Get<int>("@intRowCount");
                return new { dataSource = dts, recordCount = count };
            }
        }

        /// <summary>
        /// Not paged: pageNo and pageSize are passed in but the SQL does not use them, so all
        /// matching rows come back.
        /// </summary>
        [WebMethod]
        public object GetWorkGroupEtypeTree(int EID, int pageNo, int pageSize, string parId, string filter, int IsStop,int IsLimit,int WorkGroupID)
        {
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters()
                    .Add("@EID", SessionManager.EID)
                    .Add("@Parid", parId.AsEmptyIfNull())
                    .Add("@Filter", filter.AsEmptyIfNull())
                    .Add("@intPageNo", pageNo)
                    .Add("@intPageSize", pageSize)
                    .Add("@IfStop", IsStop)
                    .Add("@IsLimit", IsLimit)
                    .Add("@WorkGroupID", WorkGroupID);
                // Work group members are tagged IsWorkGroup 1 and all other employees 0, and the
                // NOT IN branch keeps anyone from appearing twice. Rows stay only if
                // F_EType_Line(@EID) lists them for the session operator and they have Deleted = 0
                // and sonnum = 0. A null or empty filter skips the name test; a filter of 'an'
                // keeps names or user codes containing 'an'. Sorting IsWorkGroup descending puts
                // members first.
                string sql = @"SELECT E.* 
                               From (SELECT *,1 as IsWorkGroup FROM Bas_Employee A 
                               Where A.EID IN (SELECT EID From Bas_WorkGroup_Employee WE WHERE WE.WorkGroupID = @WorkGroupID)
                               UNION ALL
                               SELECT *,0 as IsWorkGroup FROM Bas_Employee B 
                               Where B.EID NOT IN (SELECT EID From Bas_WorkGroup_Employee WE WHERE WE.WorkGroupID = @WorkGroupID)  
                               ) E 
                               inner join (select EID FROM F_EType_Line(@EID)) L ON E.EID = L.EID
                               where E.Deleted = 0 and E.sonnum = 0 and (ISNULL(@Filter, '')='' or E.FullName like '%'+@Filter+'%' or E.UserCode like '%'+@Filter+'%')
                               order by E.IsWorkGroup desc ";
                // Select runs the SQL above as text, using the parameter set built before it.
                var retDt = dbcontext.Select(sql, parameters);
                // recordCount equals the rows returned because the whole list is sent at once.
                return new { dataSource = retDt, recordCount = retDt.Count };
            }
        }
    }
}
