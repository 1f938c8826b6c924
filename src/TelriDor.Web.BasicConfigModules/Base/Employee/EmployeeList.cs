/*
 * Serves the employee list page. On start-up it puts into the page context the permission flags, a
 * paged list data source and an employee category tree. It also exposes web methods the client
 * calls later: reading the highest employee code in a category, rebuilding the tree, and running
 * category checks through stored procedures. Both checks return an empty string on success and the
 * error text otherwise. Each database method opens its own context from the resolved factory and
 * disposes it before returning.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Employee.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using JalviTec.ORM;

using static TelriDor.DbConnection.CustomDapperExtensions;
using static TelriDor.Web.BasicConfigModules.Base.Common.BaseUtils;
using static TelriDor.Web.FrameWorks.IocInstance;

namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    /// <summary>
    /// 职员资料列表
    /// </summary>
    [NeedLogin, AuthorityProvider(typeof(EmployeeLimitValidator), EmployeePagePowerItem.SeePage)]
    public class EmployeeList : ETypePage<ETypeListPageParams>
    {
        /// <summary>
        /// Fills every context entry the page reads: eight permission flags copied from
        /// LimitSetting, the custom flag, the tree, whether the tree is shown, the starting
        /// category and the list source.
        /// </summary>
        public override void Initialize()
        {
            // The base page initializes first, so the context entries set below overwrite any it
            // set with the same keys.
            base.Initialize();
            Context["isAdd"] = LimitSetting.LIMIT_EMPLOYEE_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_EMPLOYEE_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_EMPLOYEE_BASE_CLASSIFY;
            Context["isStop"] = LimitSetting.LIMIT_EMPLOYEE_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_EMPLOYEE_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_EMPLOYEE_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_EMPLOYEE_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_EMPLOYEE_BASE_EXPORT;

            // The list source is built from pageParams, which the base page supplies. It is stored
            // under "list" only after the other entries are set.
            var dataSource = new ETypeListPagerDataSource(pageParams);
            // Only the operator with EID 1 gets the custom flag.
            Context["isCustom"] = SessionManager.EID == 1 ? true : false;
            // The tree is rooted at category "00001", with "00000" as the parent value marking
            // top-level nodes.
            Context["tre1"] = new DbTreeDataSource(GetTreeViewData("00001", "Bas_Employee"), "fullname", "typeid", "parid", "00000");
            Context["IsShowTree"] = GetTreeIsShow("emlpoyee");
            // The list starts on the root category, matching the tree root above.
            Context["parid"] = "00001";
            Context["list"] = dataSource;
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            // The base call still runs before its result is replaced, so anything it does besides
            // returning a value still happens.
            string configId = base.InitConfigId(entity);
            // The base result is discarded; the config id is always "EmployeeList_0".
            configId = "EmployeeList";
            return $"{configId}_0";
        }

        /// <summary>
        /// 获取编码
        /// </summary>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Same string-ordered lookup as the single-record page: the top code in lexical order,
            // or an empty string when the category has no staff.
            string sql = @"select top 1 UserCode from Bas_Employee where ParId=@partypeId order by UserCode desc";
            // The category id goes in as a bound parameter rather than being spliced into the SQL
            // text.
            var sqlparams = new SqlDbParameters();
            sqlparams.Add("@partypeId", partypeId);
            string resCode = "";
            using (var context = Resolve<IDbContextFactory>().Create())
            {
                resCode = context.ExecuteScalar<string>(sql, sqlparams);
            }
            // ExecuteScalar gives null when the query finds no row. Mapping null to "" means the
            // client always receives a string.
            return resCode == null ? "" : resCode;
        }

        /// <summary>
        /// The operator id sent to the procedure comes from the session, not from the client, so
        /// the caller only controls the category, type name and type number.
        /// </summary>
        [WebMethod]
        public string CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // The context is created outside the try block, so a failure to open it is not turned
            // into a message. It propagates to the caller instead.
            using (var context = Resolve<IDbContextFactory>().Create())
            {
                // Any error from the procedure is turned into its message text; an empty string
                // means the check passed.
                try
                {
                    var sqlparams = new SqlDbParameters
                    {
                        {"@parid", parid},
                        {"@baseType", typeName},
                        {"@Type", type },
                        {"@OperatorID", SessionManager.EID },
                    };
                    // No result set or return value is read; the answer depends only on whether
                    // this call throws.
                    context.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", sqlparams);
                    return "";
                }
                catch (System.Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// 获取树相关信息
        /// </summary>
        [WebMethod]
        public object TreeView()
        {
            // Rebuilds the same tree as Initialize so a client refresh sees current categories.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(new DbTreeDataSource(GetTreeViewData("00001", "Bas_Employee"), "fullname", "typeid", "parid", "00000"));
        }

        /// <summary>
        /// Unlike CheckLimitAddCopyCategory, this check reads its inputs from a client hash object
        /// and sends no operator id.
        /// </summary>
        [WebMethod]
        public string BaseInfoCategoryCheck(IHashObject obj)
        {
            using (var context = Resolve<IDbContextFactory>().Create())
            {
                // Missing keys default to empty strings, so the procedure always receives both
                // parameters.
                var sqlparams = new SqlDbParameters
                {
                    { "@parid", obj.GetValue("parid", "") },
                    { "@type", obj.GetValue("type", "") }
                };
                // Only the procedure call is guarded. Errors while opening the context or reading
                // obj propagate rather than being returned as text.
                try
                {
                    // As above, an empty return means success and any other string is the
                    // procedure's error message.
                    context.ExecuteNonQueryProcedure("Gp_BaseInfoCategoryCheck", sqlparams);
                    return "";
                }
                catch (System.Exception ex)
                {
                    return ex.Message;
                }
            }
        }
    }
}
