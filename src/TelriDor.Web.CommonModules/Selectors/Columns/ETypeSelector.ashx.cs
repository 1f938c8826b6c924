/*
 * Sets up a paged employee selector and three web methods that the page calls. Initialize
 * publishes the multi-select flag, the add permission and an ETypeSelectorDataProvider built from
 * pageParams. Each web method opens its own database context from the container and disposes it
 * before returning. They load the grid column configuration as JSON, list the leaf employees under
 * a type-id prefix, and fetch the highest UserCode under a parent.
 */
using System.Data;
using System.Linq;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

using Newtonsoft.Json;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class ETypeSelector : ParamsPagerController<ETypeSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["ifmult"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ETypeSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["CanAddEType"] = LimitSetting.LIMIT_EMPLOYEE_BASE_ADD;
        }


        [WebMethod]
        public string GetGridColumnConfig()
        {
            DataTable dt = new DataTable();


            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The operator id comes from the session, so the column configuration returned is
                // the one stored for the current user.
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@IsReport", 0);
                parameters.Add("@BaseInfoType", 4);

                dt = context.QueryDataTable("Web_SearchSelectorConfig", parameters, null, null, CommandType.StoredProcedure);
            }

            // Newtonsoft serializes a DataTable as a JSON array with one object per row, keyed by
            // column name.
            return JsonConvert.SerializeObject(dt);
        }


        [WebMethod]
        public IHashObjectList GetAllEtypeSon(string typeid)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The appended % turns the match into a prefix search, so typeid "00001" also
                // matches "0000100002". An empty typeid matches every TypeId.
                parameters.Add("@typeid", typeid + "%");

                // Only leaf employees (sonnum 0) that are not deleted are returned. The left joins
                // keep employees with no assist or department row, with Tel, Mob and dfullname
                // left null.
                string sql = "select e.*,ea.Tel,ea.Mob,d.fullname as dfullname from Bas_Employee e left join Bas_Employee_Assist ea on e.eid=ea.eid left join Bas_Department d on e.did=d.did where e.Typeid like @typeid and e.sonnum=0 and e.Deleted=0";
                return context.Select(sql, parameters);

            }
        }


        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            string sql = @"select top 1 UserCode from Bas_Employee where ParId=@partypeId order by UserCode desc";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);

            string usercode = "";
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = context.ExecuteScalar<string>(sql, parameters);
            }

            // Null means no employee exists under that parent; an empty string is returned
            // instead.
            if (usercode != null)
            {
                return usercode;
            }
            else
            {
                return "";
            }
        }



    }
}
