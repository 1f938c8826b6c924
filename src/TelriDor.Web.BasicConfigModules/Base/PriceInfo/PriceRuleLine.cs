/*
 * Backs a login-protected price rule list page. Initialize loads the business-type name, packs the
 * page's filter values into the data source that fills the grid, and seeds default form values.
 * The web methods then change rule states in Bas_PriceRule or delete rules. doValid, doStop and
 * deletedAll follow one pattern: they join the selected rows' billnumberid values into a comma
 * list, ask CheckBillMsg whether any selected rule has a given state, and only then run one SQL
 * batch inside a transaction. Those three return 0 on success, -1 when the state check turns them
 * away, and -2 when the database call throws, after logging and rolling back; DeleteALL and
 * VaildALL return Chinese success or failure text instead.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;

using TelriDor.DbConnection;


using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSources;
using TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo;

using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    //后台控制器
    [NeedLogin]
    public class PriceRuleLine : ParamsPagerController<PriceRuleLineDto>
    {
        public IComplexRuleForPriceAppSevice complexRuleForPriceAppSevice { get; }

        public override void Initialize()
        {
            base.Initialize();

            // Looks up the business type named by Pstype, using type 2 when Pstype is zero or
            // negative, and takes the fullname column from the returned row.
            Context["sfullname"] = GetBaseFullName(pageParams.Pstype > 0 ? pageParams.Pstype : 2)["fullname"];

            /*查询参数*/

            IHashObject bo = new HashObject();
            // Text filters are turned from null into empty strings before they reach the data
            // source; the numeric and date filters are passed on as they arrive.
            bo["Pusercode"] = pageParams.Pusercode == null ? "" : pageParams.Pusercode; //编码参数
            bo["Pfullname"] = pageParams.Pfullname == null ? "" : pageParams.Pfullname; //名称参数
            bo["Pstype"] = pageParams.Pstype;  //业务类型参数
            bo["Ppricebillindexid"] = pageParams.Ppricebillindexid;  //价格单参数
            bo["Pstate"] = pageParams.Pstate;  //状态参数
            bo["Pcomment"] = pageParams.Pcomment == null ? "" : pageParams.Pcomment; //备注参数
            bo["Pmaker"] = pageParams.Pmaker;  //制单人参数
            bo["PmakerbeginDate"] = pageParams.PmakerbeginDate; //开始制单日期参数
            bo["PmakerendDate"] = pageParams.PmakerendDate; //截至制单日期参数
            bo["Pauditor"] = pageParams.Pauditor;  //审核人参数
            bo["PvaildbeginDate"] = pageParams.PvaildbeginDate;  //开始审核日期参数
            bo["PvaildendDate"] = pageParams.PvaildendDate;  //截至审核日期参数
            bo["Pvitiator"] = pageParams.Pvitiator; //作废人参数
            bo["PdeletedbaginDate"] = pageParams.PdeletedbaginDate;  //开始作废日期参数
            bo["PdeletedendDate"] = pageParams.PdeletedendDate; //截至作废日期参数

            // The grid data source gets the filter object and the session connection string, so
            // its queries run against the current session's database.
            Context["PriceRuleLineDataSource"] = new PriceRuleLineDataSource(bo, ConnectionUtils.GetSessionConnectionString);

            // Default form values are the signed-in user's type and a maker date range from the
            // first day of the current month to today; on 15 March, for example, the range is 1
            // March to 15 March. The start is a DateTime, while the end is already formatted as
            // yyyy-MM-dd text.
            var date = System.DateTime.Now;
            var obj = new HashObject();
            obj["sid"] = UserInfoSetting.SID;
            obj["sfullname"] = UserInfoSetting.SFullName;
            obj["makerbeginDate"] = new System.DateTime(date.Year, date.Month, 1);
            obj["makerendDate"] = System.DateTime.Now.ToString("yyyy-MM-dd");
          
            Context["obj"] = obj;

            Context["IsT9Version"] = VersionInfo.IsS9Version();
        }

        /// <summary>
        /// Returns the first Bas_SType row for the given SID that is not marked deleted, holding
        /// only the fullname column; the id is sent as a parameter.
        /// </summary>
        public IHashObject GetBaseFullName(int SID)
        {
            IHashObject ho = null;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@SID", SID);
                string strSql = "SELECT fullname FROM dbo.Bas_SType WHERE SID = @SID AND Deleted=0";
                ho = dbContext.SelectFirstRow(strSql, p);
            }
            return ho;
        }

        [WebMethod]
        public string DeleteALL(string billnumberid)
        {
            string ret = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@billindex", billnumberid);
                    p.Add("@deletestate", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    dbContext.Execute("Gp_DeletePriceRule", p, dbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    if (p.Get<int>("@deletestate") == 1)
                    {
                        ret = "删除成功";
                    }
                    else
                    {
                        ret = "删除失败";
                    }

                }
                catch (System.Exception e)
                {
                    ret = "删除失败";
                    Log.Log(LogLevel.Error, e.Message, e);
                    dbContext.Rollback();
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets state 2 on every listed rule, each in its own connection and transaction, so a
        /// failing row does not undo the rows before it. ret is overwritten on each pass, so the
        /// returned text describes only the last row, and an empty list returns an empty string.
        /// </summary>
        [WebMethod]
        public string VaildALL(HashObjectList data)
        {
            string ret = "";
            for (int i = 0; i < data.Count; i++)
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        SqlDbParameters p = new SqlDbParameters();
                        // Each row's billnumberid is sent as a parameter and matched against the
                        // ID column.
                        p.Add("@billnumberid", data[i]["billnumberid"]);
                        dbContext.BeginTransaction();
                        dbContext.Execute("UPDATE Bas_PriceRule SET state = 2 WHERE ID = @billnumberid", p, dbContext.Transaction, null, System.Data.CommandType.Text);
                        dbContext.Commit();
                        ret = "审核成功";
                    }
                    catch (System.Exception e)
                    {
                        ret = "审核失败";
                        Log.Log(LogLevel.Error, e.Message, e);
                        dbContext.Rollback();
                       
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 审核状态切换
        /// </summary>
        /// <param name="state">初始状态</param>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public int doValid(HashObjectList data,int state)
        {
            // billstate keeps the state the caller says the rules are in now, and state becomes
            // the target: 1 becomes 2 and 2 becomes 1. Any other value is left unchanged, so the
            // update would write the same state back.
            int ret = 0;
            string PriceRuleIDs = string.Empty;
            int billstate = state;
            if (state == 1)
            {
                state = 2;
            }
            else if (state == 2)
            {
                state = 1;
            }
            // Builds a comma list of the selected ids; rows 5 and 7, for example, give "5,7". A
            // row without billnumberid contributes "0", and an empty list leaves the string empty.
            // doStop and deletedAll build their lists the same way.
            foreach (var item in data)
            {
                if (string.IsNullOrEmpty(PriceRuleIDs))
                {
                    PriceRuleIDs = item.GetValue<string>("billnumberid", "0");
                }
                else
                {
                    PriceRuleIDs = PriceRuleIDs + "," + item.GetValue<string>("billnumberid", "0");
                }
            }
            // If none of the selected rules is currently in billstate, nothing is updated and -1
            // is returned.
            if (!CheckBillMsg(PriceRuleIDs, billstate))
            {
                ret = -1;
                return ret;
            }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string sql = string.Empty;
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@PriceRuleIDs", PriceRuleIDs);
                    p.Add("@billstate", billstate);
                    // Moving from state 1 stamps today's date as VaildDate and the session EID as
                    // auditor; moving from any other state clears both. The WHERE clause keeps
                    // only rows still in billstate, so selected rules in other states are left
                    // untouched.
                    if (billstate == 1)
                    {
                        p.Add("@VaildDate", System.DateTime.Today.ToShortDateString());
                        p.Add("@auditor", SessionManager.EID);
                        // The target state is formatted into the SQL text as an integer. The ids
                        // and the current state go in as parameters, and the id list is split on
                        // commas by dbo.f_split.
                        sql = string.Format(@"UPDATE Bas_PriceRule SET State = {0},VaildDate=@VaildDate,auditor=@auditor
                                            WHERE ID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,',')) AND State = @billstate",
                                           state);
                    }
                    else
                    {
                        sql = string.Format(@"UPDATE Bas_PriceRule SET State = {0},VaildDate=null,auditor=null WHERE ID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,',')) AND State = @billstate",
                                                                 state);
                    }
                    dbContext.BeginTransaction();
                    dbContext.Execute(sql, p, dbContext.Transaction, null, System.Data.CommandType.Text);
                    dbContext.Commit();
                    ret = 0;

                }
                catch (System.Exception e)
                {
                    ret = -2;
                    Log.Log(LogLevel.Error, e.Message, e);
                    dbContext.Rollback();
                }
            }
            return ret;
        }

        /// <summary>
        /// 判断当前单据的状态
        /// </summary>
        /// <param name="PriceRuleIDs"></param>
        /// <param name="billstate"></param>
        /// <returns></returns>
        private bool CheckBillMsg(string PriceRuleIDs, int billstate)
        {
            // Returns true when at least one id in the comma list has the given state, using a TOP
            // 1 query; a null or empty result means there is no such rule. The state is an int
            // formatted into the SQL text.
            IHashObjectList ho;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@PriceRuleIDs", PriceRuleIDs);
                string sql = string.Format(@"select  top 1 1 from Bas_PriceRule where ID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,',')) AND State ={0}",
                    billstate);
                ho = dbContext.Select(sql, p);
            }
            if (ho==null || ho.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 停用操作
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public int doStop(HashObjectList data)
        {
            int ret = 0;
            string PriceRuleIDs = string.Empty;
          
            foreach (var item in data)
            {
                if (string.IsNullOrEmpty(PriceRuleIDs))
                {
                    PriceRuleIDs = item.GetValue<string>("billnumberid", "0");
                }
                else
                {
                    PriceRuleIDs = PriceRuleIDs + "," + item.GetValue<string>("billnumberid", "0");
                }
            }
            // Stopping requires at least one selected rule in state 2; otherwise -1 is returned
            // before any change is made.
            if (!CheckBillMsg(PriceRuleIDs,2))
            {
                ret = -1;
                return ret;
            }

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@PriceRuleIDs", PriceRuleIDs);
                    p.Add("@DeletedDate", System.DateTime.Now.ToShortDateString());
                    p.Add("@Vitiator", SessionManager.EID);
                    // The update moves state-2 rules to state 3, recording the stop date and the
                    // session EID as Vitiator. The following DELETE then removes the
                    // Bas_PriceRule_Priority rows of those rules. The delete must come second
                    // because it picks rules by state 3, so selected rules that were already in
                    // state 3 also lose their priority rows.
                    string sql = @"UPDATE bas_PriceRule SET state = 3,DeletedDate=@DeletedDate,Vitiator=@Vitiator WHERE ID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,',')) AND state = 2
                                             DELETE Bas_PriceRule_Priority WHERE PriceRuleID  IN (SELECT ID FROM bas_PriceRule WHERE state = 3 AND ID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,',')))";
                    dbContext.BeginTransaction();
                    dbContext.Execute(sql, p, dbContext.Transaction, null, System.Data.CommandType.Text);
                    dbContext.Commit();
                    ret = 0;
                }
                catch (System.Exception e)
                {
                    ret = -2;
                    Log.Log(LogLevel.Error, e.Message, e);
                    dbContext.Rollback();
                }
            }
            return ret;
        }

        /// <summary>
        /// Deletes the selected rules and their rows in the Stype, VipConfig, KConfig, EConfig and
        /// Priority tables in one batch. oper "delete" checks against state 1 and any other value
        /// checks against state 3; the call is refused with -1 when any selected rule has that
        /// state.
        /// </summary>
        [WebMethod]
        public int deletedAll(HashObjectList data, string oper)
        {
            int ret = 0;
            string PriceRuleIDs = string.Empty;
            foreach (var item in data)
            {
                if (string.IsNullOrEmpty(PriceRuleIDs))
                {
                    PriceRuleIDs = item.GetValue<string>("billnumberid", "0");
                }
                else
                {
                    PriceRuleIDs = PriceRuleIDs + "," + item.GetValue<string>("billnumberid", "0");
                }
            }
            int state = oper == "delete" ? 1 : 3;
            if (CheckBillMsg(PriceRuleIDs, state))
            {
                ret = -1;
                return ret;
            }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    dbContext.BeginTransaction();
                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@PriceRuleIDs", PriceRuleIDs);
                    // Every statement filters by the same split id list, so the child rows are
                    // removed together with their parent rules, and the whole batch is rolled back
                    // if it throws.
                    string sql = @"delete bas_PriceRule where ID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,','))";
                    sql += @" delete bas_PriceRule_Stype where PriceRuleID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,','))";
                    sql += @" delete  bas_PriceRule_VipConfig where PriceRuleID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,','))";
                    sql += @" delete bas_PriceRule_KConfig where PriceRuleID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,','))";
                    sql += @" delete  bas_PriceRule_EConfig where PriceRuleID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,','))";
                    sql += @" delete  bas_PriceRule_Priority where PriceRuleID IN (SELECT * FROM dbo.f_split(@PriceRuleIDs,',')) ";

                    dbContext.BeginTransaction();
                    dbContext.Execute(sql, p, dbContext.Transaction, null, System.Data.CommandType.Text);
                    dbContext.Commit();
                    ret = 0;
                }
                catch (System.Exception e)
                {
                    ret = -2;
                    Log.Log(LogLevel.Error, e.Message, e);
                    dbContext.Rollback();
                }
            }
            return ret;
        }
    }
}
