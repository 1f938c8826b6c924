/*
 * Loads the VipBirthday report in one stored procedure call. Query passes the session's EID and
 * the filters in queryParams to Web_QueryVipBirthdayNew and returns the table. SetQueryParams
 * keeps the caller's parameter object instead of copying it.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.VipBirthday
{
    [Serializable]
    public class VipBirthdayDataProvider : MemoryDataProviderBase<VipBirthdayPageParam>
    {
        public VipBirthdayDataProvider(VipBirthdayPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(VipBirthdayPageParam argument)
        {
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();

            // The session's EID is sent here, not queryParams.OperatorID.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@Bname", this.queryParams.Bname);
            parameters.Add("@bid", this.queryParams.bid);
             // Both dates are sent as yyyy-MM-dd strings, so the time of day from the DateTime.Now
             // defaults is dropped.
             parameters.Add("@StartDate", this.queryParams.StartDate.ToString("yyyy-MM-dd"));
             parameters.Add("@EndDate", this.queryParams.EndDate.ToString("yyyy-MM-dd")); 
            parameters.Add("@Rdis", this.queryParams.Rdis);
            parameters.Add("@VipCardCode", this.queryParams.VipCardCode);
            parameters.Add("@vipcardtypename",this.queryParams.vipcardtypename);
            parameters.Add("@Viptel", this.queryParams.Viptel);

            using (IDbContext context = this.DbContextFactory.Create())
            {
                return context.QueryDataTable("Web_QueryVipBirthdayNew" , parameters, commandType: CommandType.StoredProcedure);
            }
           
        }
    }

  
}
