/*
 * Looks up bill codes for comma-separated id lists. Each method opens its own database context,
 * passes the list as a single parameter, and lets f_split break it into values inside the query.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Order.SaleOrderToBuy;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy
{
    public class SaleorderToSalebillHelper
    {
        public List<string> GetBillCode(string billnumberids)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                // Only rows with billtype 11 are returned. An id with no matching row is simply
                // absent, so the list can be shorter than the input.
                var sql = @"select billcode from Bill_SaleIndex where billtype = 11 and billnumberid in (select * from f_split(@billnumberids,','))";
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberids", billnumberids);
                return db.Query<string>(sql, parameter).ToList();
            }
        }
        public List<BillInfoModel> GetBillERROR(string billnumberids,string ids)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var exc = "";
                // With no billnumberids the extra clause is left out and every listed id is
                // matched. Otherwise the id list is narrowed by a not-in test against orderbillid
                // of the Bill_Salebill rows for those bill numbers.
                if (!string.IsNullOrEmpty(billnumberids))
                {
                    exc = @" where  a not in (select orderbillid from Bill_Salebill
                                where billnumberid in (select * from f_split(@billnumberids,',')))";
                }
                // exc is placed inside the parentheses of the id subquery, so it filters the ids
                // before they are matched to order detail rows and their product codes.
                var sql = @" select a.billcode,p.UserCode from bill_orderindex a inner join bill_orderbill b 
                                  on a.billnumberid = b.billnumberid and a.billtype = 300
                                  inner join bas_ptype p on b.pid = p.pid where
                                b.id in (select * from f_split(@ids,',')" + exc + " )";
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberids", billnumberids);
                parameter.Add("@ids", ids);
                
                return db.Query<BillInfoModel>(sql,parameter).ToList();
            }
        }
    }

    public class BillInfoModel
    {
        public string Billcode { get; set; }
        public string UserCode { get; set; }
    }
}
