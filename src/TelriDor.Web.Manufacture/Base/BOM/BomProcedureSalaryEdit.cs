/*
 * Backs the batch edit page for BOM procedure salaries. Initialize puts a data provider built from
 * the page parameters and a salary price mask into Context. BatchUpdate sends the posted values to
 * a stored procedure.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    public class BomProcedureSalaryEdit : ParamsPagerController<BomProcedureSalaryEditParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["datasource"] = new BomProcedureSalaryEditDataProvider(this.pageParams);
            // When LIMIT_CHECKPROCEDURESALARY is off, "****" is stored as the salary price value;
            // otherwise an empty string is stored.
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "":"****";
        }

        /// <summary>
        /// Returns an empty string on success and the exception message on failure, so a caller
        /// should treat any non-empty text as an error.
        /// </summary>
        [WebMethod]
        public string BatchUpdate(IHashObject data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var Parameters = new SqlDbParameters();
                    // Missing keys take defaults: ids becomes "", pricingtype -1, and the salary
                    // types and calculate modes 0; number1 and number2 stay null when absent.
                    Parameters.Add("@ids", data.GetValue("ids", ""));
                    Parameters.Add("@pricingtype", data.GetValue("pricingtype", -1));
                    Parameters.Add("@salarytype1", data.GetValue("salarytype1", 0));
                    Parameters.Add("@calculate1", data.GetValue("calculate1", 0));
                    Parameters.Add("@number1", data.GetValue<decimal?>("number1"));
                    Parameters.Add("@salarytype2", data.GetValue("salarytype2", 0));
                    Parameters.Add("@calculate2", data.GetValue("calculate2", 0));
                    Parameters.Add("@number2", data.GetValue<decimal?>("number2"));
                    Parameters.Add("@OperatorId", SessionManager.EID);
                    // The update is a single stored procedure call, and the using block disposes
                    // the context after either return.
                    db.Execute("Gp_BatchUpdateBomProcedureSalary", Parameters, commandType: CommandType.StoredProcedure);

                    return "";
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }


    }
}
