/*
 * Employee column selector page and its web methods. Initialize puts a paged
 * ETypeSelectorDataProvider, the multi-select flag, the add permission and code/name masking text
 * into the page context. The web methods return column configuration as JSON, the leaf employees
 * under a type id, and the highest user code under a parent. GetLimitPageID names the page for
 * permission checks.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// 人员用的列选择器
    /// </summary>
    public class ColumnETypeSelector : ParamsPagerController<ETypeSelectorPageParam>, ILimitPageID
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // Calls base.Initialize first so pageParams is populated before the provider and flags
            // are read from it.
            base.Initialize();
            Context["ifmult"] = this.pageParams.IfMult;
            Context["PagerDataSource"] = new ETypeSelectorDataProvider(this.pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["CanAddEType"] = TelriDor.Web.Config.LimitSetting.LIMIT_EMPLOYEE_BASE_ADD;
            // An empty string when the user may view employee codes or names, and "****" when that
            // view permission is off.
            Context["EtypeCodeReplaceText"] = TelriDor.Web.Config.LimitSetting.LIMITCOLUMN_ETYPE_CODE_VIEV ? "" : "****";
            Context["EtypeNameReplaceText"] = TelriDor.Web.Config.LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****";
        }

        /// <summary>
        /// 获取列表显示列配置信息（默认page）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetGridColumnConfig()
        {
            // Calls Web_SearchSelectorConfig for the current operator with IsReport 0 and the
            // EType base-info type, then serializes the resulting table to a JSON string.
            var columInfo = new DataTable();
            using (var wCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                ///查询列信息
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@IsReport", 0);
                parameters.Add("@BaseInfoType", (int)DataProviders.BaseInfoTypeEnum.EType);
                columInfo = wCon.QueryDataTable("Web_SearchSelectorConfig", parameters);
            }
            var json = JsonConvert.SerializeObject(columInfo);
            return json;
        }
        /// <summary>
        /// 获取该组下的所有人员
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetAllEtypeSon(string typeid)
        {
            using (var wCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                // Appending % makes this a prefix match: typeid "0001" matches "0001" and every
                // longer type id that starts with it. Only rows with sonnum=0 and Deleted=0 are
                // returned.
                parameters.Add("@typeid", typeid + "%");
                string sql = "select e.*,ea.Tel,ea.Mob,d.fullname as dfullname from Bas_Employee e left join Bas_Employee_Assist ea on e.eid=ea.eid left join Bas_Department d on e.did=d.did where e.Typeid like @typeid and e.sonnum=0 and e.Deleted=0";
                return wCon.Select(sql, parameters);
            }
        }

        /// <summary>
        /// 获取通用方案编码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Order is on the UserCode string, so "9" ranks above "10". The result is the highest
            // code under the given ParId, or an empty string when there is none.
            var sql = $"select top 1 UserCode from Bas_Employee where ParId=@partypeId order by UserCode desc";
            var parameters = new SqlDbParameters();
            parameters.Add("@partypeId", partypeId);
            string result = "";
            using (var wCon = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                result = wCon.ExecuteScalar<string>(sql, parameters);
            }
            if (result != null)
                return result;
            return "";

        }

        public string GetLimitPageID()
        {
            // Permission page id for this selector.
            return "SELECTOR.EtypeSelector";
        }

    }
}
