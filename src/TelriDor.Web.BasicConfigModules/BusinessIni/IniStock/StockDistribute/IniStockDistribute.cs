/*
 * Feeds a page with rows from the stored procedure GP_StockDisByP23_Ini for one PID. The
 * controller's Initialize builds an IniStockDestributeProvider over its page parameters and stores
 * it in Context beside two display settings. The provider copies PID, EndDatePoint and SID into
 * queryParams, and its Query sends those, plus the current session's operator, to the procedure.
 */
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.StockDistribute
{
    [Serializable]
    public class IniStockDestributePageParam : PageBaseParams
    {
        public Int32 PID { get; set; }

        public string EndDatePoint { get; set; }
        public string SID { get; set; }
    }
    [Serializable]
    public  class IniStockDestributeProvider : MemoryDataProviderBase<IniStockDestributePageParam>
    {

        public IniStockDestributeProvider(IniStockDestributePageParam pageparam) :
            base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(IniStockDestributePageParam argument)
        {
            queryParams.PID = argument.PID;
            queryParams.EndDatePoint = argument.EndDatePoint;
            queryParams.SID = argument.SID;

        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();

            // The operator id is read from the session when Query runs rather than kept in the
            // page parameters, so it reflects the session that executes the query.
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@PID", queryParams.PID);
            param.Add("@EndDatePoint", queryParams.EndDatePoint.AsEmptyIfNull());
            param.Add("@SID", queryParams.SID.AsEmptyIfNull());                        
            DataTable data = null;

            using (var context = this.DbContextFactory.Create())
            {
                data = context
                        .QueryDataTable("GP_StockDisByP23_Ini", param, commandType: CommandType.StoredProcedure);
            }

            return data;
        }


    }
    public class IniStockDistribute : ParamsPagerController<IniStockDestributePageParam>
    {       
        public override void Initialize()
        {
            base.Initialize();

            this.Context["IniStockDistributeDataSource"] = new IniStockDestributeProvider(this.pageParams);
            // Holds an empty string when LIMIT_CHECKCOSTPRICE is true and the mask "****" when it
            // is false.
            this.Context["ReportSettings_CostPrice"] =
                           Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            this.Context["ReportSettings_DoubleUnit"] = Config.UserConfigSetting.DoubleUnit;

        }
    }
}
