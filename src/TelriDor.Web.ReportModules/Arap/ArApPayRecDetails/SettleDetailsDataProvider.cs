/*
 * Provides the two queries behind the settlement detail page. Query runs the
 * Web_QueryCompleteDetails stored procedure for the bill number id and bill type held in
 * queryParams. GetData runs inline SQL for a single bill's header and takes the id as an argument
 * instead of reading queryParams.
 */
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using System.Web;
using System.Data.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Arap.ArApPayRecDetails
{
    ///<summary> 提供结算明细Datatable  </summary>
    [Serializable]
    public class SettleDetailsDataProvider : MemoryDataProviderBase<SettleDetailsPageParam>
    {
        #region 构造函数
        public SettleDetailsDataProvider(SettleDetailsPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }
        #endregion
                
        ///<summary> 重载datatable  </summary>
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", this.queryParams.Billnumberid.AsEmptyIfNull());
            parameters.Add("@billtype", this.queryParams.BillType);

            DataTable dt = new DataTable();
            using (var db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QueryCompleteDetails", parameters, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }

        ///<summary> 获取指定的参数 ，查询概要信息  </summary>
        public DataTable GetData(string billnumberid)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@billnumberid", billnumberid.AsEmptyIfNull());
            // Reads the bill's index row and left-joins the employee, unit, business type, dealing
            // unit, department and currency names, so a missing lookup gives a null name and keeps
            // the row. CONVERT style 23 formats BillDate as yyyy-mm-dd. The derived table t is a
            // single row holding the sum of nCompleteTotal over the bill_CompleteTotal rows whose
            // MoneyBillID matches, and it is cross-joined to the index row; when no rows match,
            // that sum is NULL.
            string strSql = @"SELECT CONVERT(varchar(10), BillDate, 23) as newbilldate,billcode as newbillcode,ntotalmoney as newtotalmoney,t.ncompletetotal as newcompletetotal, 
                                                                        e.fullname as newefullname,b.fullname as bfullname,s.fullname as sfullname,a.Comment,DEAL.FullName AS dealbfullname,d.FullName AS dfullname,c.fullname AS cfullname
                                                            FROM dbo.Bill_ARAPIndex a LEFT JOIN dbo.bas_employee e ON e.eid=a.eid
                                                                 LEFT JOIN dbo.bas_btype b ON b.bId=a.bid
                                                                 LEFT JOIN dbo.bas_SType s ON s.sId=a.Sid 
                                                                                   LEFT JOIN dbo.bas_btype DEAL ON DEAL.bid=a.DealBTypeID
                                                                 LEFT JOIN dbo.bas_Department d ON d.did=a.DId
                                                                 LEFT JOIN ac_currency c ON c.cid=a.cid ,     
            ( SELECT SUM(ncompletetotal) AS ncompletetotal FROM (SELECT SUM(nCompleteTotal) AS ncompletetotal FROM dbo.bill_CompleteTotal WHERE MoneyBillID=@billnumberid
                          )a) t                               
                        WHERE BillNumberId=@billnumberid";
            DataTable dt = new DataTable();
            using (var db = this.DbContextFactory.Create())
            {
                // Any query failure surfaces as one generic exception with the message 查询出错！ in
                // place of the database error.
                try
                {
                    dt = db.QueryDataTable(strSql, parameters, null, null, CommandType.Text);
                }
                catch
                {
                    throw new Exception("查询出错！");
                }
            }
            // If no index row matches, the returned table has no rows.
            return dt;
        }
        /// <summary>
        /// Only Billnumberid and BillType are copied, the two values Query sends.
        /// </summary>
        public override void SetQueryParams(SettleDetailsPageParam argument)
        {
            this.queryParams.Billnumberid = argument.Billnumberid;
            this.queryParams.BillType = argument.BillType;
        }
    }
}
