/*
 * Loads promotion rows from Web_QueryPromoList and adds a readable promotion name to each row. The
 * Sid, Kid, Pid, VipId, DealBid, Bid and Eid values come from queryParams, which SetQueryParams
 * refreshes field by field. The date, HH:mm time and weekday are read from the server clock at
 * query time, and the operator comes from the session. The whole result is returned at once, with
 * no paging window.
 */
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;
using System.Data;
using System.Data.SqlClient;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 通用选择器-促销单:促销选择器数据提供器
    /// </summary>
    [Serializable]
    public class PromoListSelectorDataProvider : MemoryDataProviderBase<PromoListSelectorPageParam>
    {
        public PromoListSelectorDataProvider(PromoListSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }
        protected override DataTable Query()
        {
            var parms = new SqlDbParameters();
            string symbol = ":";
            // Builds a zero-padded 24-hour HH:mm string, so 9:05 becomes "09:05" and 14:30 stays
            // "14:30".
            string PromoTime = (DateTime.Now.Hour >= 10 ? DateTime.Now.Hour.ToString() : "0" + DateTime.Now.Hour.ToString()) + symbol + (DateTime.Now.Minute >= 10 ? DateTime.Now.Minute.ToString() : "0" + DateTime.Now.Minute.ToString());
            parms.Add("@OperatorID ", SessionManager.EID);
            parms.Add("@sid ", queryParams.Sid); 
            parms.Add("@kid", queryParams.Kid);
            parms.Add("@pid ", queryParams.Pid);
            // ToShortDateString follows the current culture's short date pattern, so the text sent
            // depends on the server's culture settings.
            parms.Add("@PromoDate", DateTime.Now.ToShortDateString());
            parms.Add("@PromoTime", PromoTime);
            // Casting DayOfWeek to int gives 0 for Sunday through 6 for Saturday.
            parms.Add("@WeekTime ", Convert.ToInt32(DateTime.Now.DayOfWeek));
            parms.Add("@vipid ", queryParams.VipId);
            parms.Add("@dealbid ", queryParams.DealBid);
            parms.Add("@bid  ", queryParams.Bid);
            parms.Add("@eid  ", queryParams.Eid);

            using (var dbContext = DbContextFactory.Create())
            {
                DataTable dt = dbContext.QueryDataTable("Web_QueryPromoList", parms, null, null, CommandType.StoredProcedure);
                // The column is added before the rows are examined, so it exists even when the
                // result has no rows.
                dt.Columns.Add("promoname", typeof(string));
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        // Each row must hold promostyleptype and promostylediscount values that
                        // convert to int, because Convert.ToInt32 throws on DBNull. The two
                        // numbers together select the name returned by
                        // PromoTypeHelper.GetPromoName.
                        item["promoname"] = PromoTypeHelper.GetPromoName(Convert.ToInt32(item["promostyleptype"]), Convert.ToInt32(item["promostylediscount"]));
                    }
                }
                return dt;
            }

        }

        /// <summary>
        /// Copies every field onto the held instance rather than replacing it, so the object the
        /// base class already holds keeps its identity.
        /// </summary>
        public override void SetQueryParams(PromoListSelectorPageParam queryParams)
        {
            this.queryParams.OperatorID=queryParams.OperatorID;
            this.queryParams.Sid = queryParams.Sid;
            this.queryParams.Kid = queryParams.Kid;
            this.queryParams.Pid = queryParams.Pid;
            this.queryParams.PromoDate = queryParams.PromoDate;
            this.queryParams.PromoTime = queryParams.PromoTime;
            this.queryParams.WeekTime = queryParams.WeekTime;
            this.queryParams.VipId = queryParams.VipId;
            this.queryParams.DealBid = queryParams.DealBid;
            this.queryParams.Bid = queryParams.Bid;
            this.queryParams.Eid = queryParams.Eid;
        }
    }
}
