/*
 * Serves the single employee page, which requires login and the see-page permission. Initialize
 * puts the operator's add, modify, delete, print and export limits and the path flag into the page
 * Context, together with a data source built from the page parameters. Web methods handle batch
 * delete, a stored-procedure check before adding or copying a category, and reading the highest
 * user code under a parent.
 */
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Employee.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;

using static TelriDor.DbConnection.CustomDapperExtensions;
using static TelriDor.Web.BasicConfigModules.Base.Common.BaseUtils;
using static TelriDor.Web.FrameWorks.IocInstance;
using TelriDor.Web.DataValidate.Bases;

namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    /// <summary>
    /// 职员资料单页面
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(EmployeeLimitValidator), EmployeePagePowerItem.SeePage)]
    public class EmployeeLine : ETypePage<ETyepLinePagePrams>
    {
        /// <summary>
        /// Dependency provider for this module, always the shared default instance.
        /// </summary>
        protected IDependencyProvider Dependecies => BasicConfigModuleDependencyProvider.Default;

        public override void Initialize()
        {
            Context["isAdd"] = LimitSetting.LIMIT_EMPLOYEE_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_EMPLOYEE_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_EMPLOYEE_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_EMPLOYEE_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_EMPLOYEE_BASE_EXPORT;
            Context["ShowPath"] = pageParams.ShowPath;
            // Copies the page's parent, code, name, deleted and path filters into the query
            // parameters the line data source uses.
            var queryParams = new EmployeeLinePageQueryParams
            {
                ParID = pageParams.ParId,
                UserCode = pageParams.UserCode,
                FullName = pageParams.FullName,
                ifDelete = pageParams.IsDeleted,
                ShowPath = pageParams.ShowPath,
            };
            var source = new EmployeeLinePageDataSourceProvider(queryParams);
            Context["list"] = source;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Deletion and its per-item results are handled entirely by EtypeAppService.
            return EtypeAppService.DeleteAll(list);
        }

        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // Passes the parent, base type, operation type and current operator to
            // Web_CheckLimitAddCopyCategory; the method returns nothing, so any refusal surfaces
            // from the procedure call itself.
            using (var context = Resolve<IDbContextFactory>().Create())
            {
                var sqlparams = new SqlDbParameters
                {
                    {"@parid", parid},
                    {"@baseType", typeName},
                    {"@Type", type },
                    {"@OperatorID", SessionManager.EID },
                };
                context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sqlparams);
            }
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Takes the single highest UserCode among employees with this parent, by the column's
            // descending sort order.
            string sql = @"select top 1 UserCode from Bas_Employee where ParId=@partypeId order by UserCode desc";
            var sqlparams = new SqlDbParameters();
            sqlparams.Add("@partypeId", partypeId);
            string resCode = "";
            using (var context = Resolve<IDbContextFactory>().Create())
            {
                resCode = context.ExecuteScalar<string>(sql, sqlparams);
            }
            // A missing row gives null from ExecuteScalar, which is turned into an empty string
            // for the client.
            return resCode == null ? "" : resCode;
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            string configId = base.InitConfigId(entity);
            // The base result is overwritten, so the config id is always "EmployeeLine_0" whatever
            // entity is passed.
            configId = "EmployeeLine";
            return $"{configId}_0";
        }
    }
}
