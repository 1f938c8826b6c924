/*
 * Serves the expense type picker list and its AJAX calls. Initialize passes the bill type, the
 * multi-select flag and a list data provider to the view. It masks account text and hides the add
 * action together when finance mode is on without account view permission. GetMaxUsercode,
 * CheckTypeIsUsed and Delete each open their own db context from the IoC factory and run one
 * parameterized statement.
 */
using System;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.FrameWorks;
using TelriDor;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ExpensesTypeSelector : ParamsPagerController<ExpensesTypeSelectorPageParams>
    {
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>("");

        public override void Initialize()
        {
            base.Initialize();
            Context["billtype"] = (int)pageParams.BillType;
            Context["IfMult"] = pageParams.IfMult;
            Context["PagerDataSource"] = new ExpensesTypeSelectorDataProvider(pageParams);
            // Both values come from the same condition. With Finance on and
            // LIMIT_ALLOWACCOUNT_VIEW off, text is "****" and Isadd is false; in every other
            // combination, text is empty and Isadd is true.
            Context["text"] = UserConfigSetting.Finance && !LimitSetting.LIMIT_ALLOWACCOUNT_VIEW ? "****" : "";
            Context["Isadd"] = !(UserConfigSetting.Finance && !LimitSetting.LIMIT_ALLOWACCOUNT_VIEW);
        }
        [WebMethod]
        public string GetMaxUsercode(string  partypeId)
        {
            // Takes the single highest UserCode among Ac_Items rows under the given parent, by the
            // column's own sort order.
            var sql = "select top 1 UserCode from Ac_Items where ParId=@partypeId order by UserCode desc";
            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@partypeId", partypeId);
            var maxcode = "";
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                maxcode = dbcontext.ExecuteScalar<string>(sql, parameter);
            }
            // When nothing comes back, maxcode is null and fails the is-string test, so the caller
            // gets an empty string instead of null.
            if (maxcode is string)
            {
                return maxcode;
            }
            return "";
        }

        [WebMethod]
        public bool CheckTypeIsUsed(int type, int aid,int billtype,string edittype)
        {
            try
            {
                using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    string sql = "";
                    // A type and account pair counts as used when it appears on a subcontract
                    // processing fee bill or a self-made fee bill that also has a share fee index
                    // row with the same bill number and bill type. The SQL yields 1 or 0, and any
                    // non-zero result means in use.
                    sql = @"IF EXISTS (SELECT TOP 1 1 FROM Bill_Subcontract_ProcessingFeeBill A
                                            INNER JOIN  Bill_SubcontractShareFeeIndex B ON B.BillNumberId = A.BillNumberId AND B.BillType = A.BillType
                                            WHERE A.FeeType = @Type AND A.AID=@AID AND A.BillType = @BillType
                                            UNION ALL
                                            SELECT TOP 1 1 FROM Bill_SelfMadeFeeBill A
                                            INNER JOIN  Bill_SelfMadeShareFeeIndex B ON B.BillNumberId = A.BillNumberId AND B.BillType = A.BillType
                                            WHERE A.FeeType = @Type AND A.AID=@AID AND A.BillType = @BillType)
                                    BEGIN
                                        SELECT 1
                                    END
                                    ELSE
                                    BEGIN
                                        SELECT 0
                                    END ";
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@Type", type);
                    parameters.Add("@AID", aid);
                    parameters.Add("@BillType", billtype);
                    int bResult = dbcontext.ExecuteScalar<int>(sql, parameters);
                    return bResult == 0 ? false:true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged by message and rethrown, so the page sees the failure instead
                // of a false answer.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Failures here do not propagate. The caller gets "SUCCESS" or the exception message and
        /// has to compare the string.
        /// </summary>
        [WebMethod]
        public string Delete(int id,int billtype)
        {
            try
            {
                using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    // Rows must match on both ID and BillType, so a record with the same ID under
                    // another bill type is left untouched.
                    string sql = "DELETE FROM Sys_ExpensesType WHERE ID=@ID AND BillType=@BillType";
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@ID", id);
                    parameters.Add("@BillType", billtype);
                    dbcontext.Execute(sql, parameters);
                }
                return "SUCCESS";
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return ex.Message;
            }
        }
    }
}
