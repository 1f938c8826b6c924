/*
 * Backs the points-rule list page. Initialize publishes permission flags and an in-memory data
 * provider over Bas_VipPointRuleSet to the page context. Two web methods let the page count the
 * rules and add or change one through a stored procedure. VipCardDataProvider reads the whole
 * table on each query, and VipCardPageParam carries the page's filter fields.
 * VipCardPointSettingAction exposes a single "save" permission that needs both the page's own Save
 * power and the global rule-setting limit.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.VipCardPointSetting
{
    public class VipCardPointSetting : ParamsPagerController<VipCardPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["showbtn"] = LimitSetting.LIMIT_VIP_JF_RULE_SET;
            // The provider is built from this request's pageParams, so its query parameters start
            // from what the page was opened with.
            Context["VipCardPointDataSource"] = new VipCardDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_VIPJFSET_MANAGE_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_VIPJFSET_MANAGE_PRINT;
        }
        /// <summary>
        /// 统计积分规则
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int CountJf()
        {
            int i = 0;
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // count(*) always returns exactly one row, so Rows[0] exists even for an empty
                // table, where the value is 0.
                DataTable countDt = conn.QueryDataTable("select count(*) as count from Bas_VipPointRuleSet");
                i = int.Parse(countDt.Rows[0]["count"].ToString());
            }
            return i;
        }
        /// <summary>
        /// 处理积分设置
        /// </summary>
        /// <param name="ntype"></param>
        /// <param name="nid"></param>
        /// <param name="title"></param>
        /// <param name="total"></param>
        /// <param name="jf"></param>
        /// <param name="comment"></param>
        /// <param name="tvalue"></param>
        /// <returns></returns>
        [WebMethod]
        public int DealJfSet(string ntype, string nid, string title, string total, string jf, string comment, string tvalue)
        {
            int result = 0;
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@nType", ntype);
                parameter.Add("@nID", nid);
                parameter.Add("@strTitle", title);
                parameter.Add("@strXf", total);
                parameter.Add("@strJf", jf);
                parameter.Add("@strComment", comment);
                parameter.Add("@strTvalue", tvalue);
                // The output parameter is declared with an initial 0 so it is in the collection
                // before execution; the procedure writes its result here.
                parameter.Add("@OutValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                try
                {
                    // Every argument is passed as a string, and the procedure's result set is
                    // discarded; only @OutValue is returned.
                    conn.QueryFirstOrDefault<int>("Gp_DealVipJfSet", parameter, conn.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    // Output parameters are filled only after the command has run, so this read
                    // has to follow the call.
                    result = parameter.Get<int>("@OutValue");
                }
                catch (Exception ex)
                {
                    // The original exception is logged with its details. A new exception with a
                    // fixed message is then thrown, so the caller gets neither the original type
                    // nor its message.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行算法出错！");
                }
            }
            return result;
        }

    }

    /// <summary>
    /// Loads every points rule into memory for the base class to page; the filter fields set below
    /// do not enter the SQL.
    /// </summary>
    [Serializable]
    public class VipCardDataProvider : MemoryDataProviderBase<VipCardPageParam>
    {
        public VipCardDataProvider(VipCardPageParam queryParams)
                        : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        /// <summary>
        /// Copies only the four rule fields onto the provider's own queryParams; any other fields
        /// in the argument are not copied here.
        /// </summary>
        public override void SetQueryParams(VipCardPageParam argument)
        {
            queryParams.Title = argument.Title;
            queryParams.Total = argument.Total;
            queryParams.Point = argument.Point;
            queryParams.Comment = argument.Comment;
        }

        protected override DataTable Query()
        {
            using (var cnn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Reads the whole table sorted by Title; the connection is disposed when the using
                // block ends, after the DataTable has been filled.
                DataTable table = cnn.QueryDataTable("SELECT * FROM Bas_VipPointRuleSet ORDER BY Title");
                return table;
            }
        }
    }
    /// <summary>
    /// 积分设置页面参数
    /// </summary>

    [Serializable]
    public class VipCardPageParam : PageBaseParams
    {
        public string Title { get; set; }
        /// <summary>
        /// Total and Point are decimals here, while DealJfSet takes its amount and points as
        /// strings.
        /// </summary>
        public decimal Total { get; set; }
        public decimal Point { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// 会员积分设置菜单权限控制
    /// </summary>
    public class VipCardPointSettingAction : BasePageLimitAction<VipCardPointSettingPowerItem>
    {

        /// <summary>
        /// The condition is a lambda, so it is not evaluated while the list is built; "save" is
        /// true only when both the Save power item and LIMIT_VIP_JF_RULE_SET are true.
        /// </summary>
        public override System.Collections.Generic.List<LimitItem> GetLimitItem()
        {
            var limitList = new System.Collections.Generic.List<LimitItem>
                                    {
                                        new LogicItemAction(() => this[VipCardPointSettingPowerItem.Save] && LimitSetting.LIMIT_VIP_JF_RULE_SET)
                                        {
                                            ParamName = "save"
                                        },

                                    };
            return limitList;
        }
    }
}
