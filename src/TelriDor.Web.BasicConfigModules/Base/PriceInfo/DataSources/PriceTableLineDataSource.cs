/*
 * Loads price table lines into memory for MemoryDataProviderBase, using a PriceTableLineDto both
 * as the filter and as the row type. Query sends the current operator's EID and every filter field
 * to the Web_QueryPriceTableLine stored procedure. It then orders the returned rows by two columns
 * that GetOrderByString picks from the numeric Sort1 and Sort2 codes. SetQueryParams copies a new
 * DTO's fields onto the stored queryParams, so the next Query uses them.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using System.Data.SqlClient;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.DataSources
{
    [Serializable]
    public class PriceTableLineDataSource : MemoryDataProviderBase<PriceTableLineDto>
    {
        /// <summary>
        /// Hands the DTO and the session connection string to the base. No further setup happens
        /// here.
        /// </summary>
        public PriceTableLineDataSource(PriceTableLineDto pageParams)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, pageParams, true)
        {
        }

        /// <summary>
        /// Fills parameters from queryParams, reads the full result, then sorts it in memory
        /// instead of asking the procedure for an order.
        /// </summary>
        protected override System.Data.DataTable Query()
        {
            var sparams = new SqlDbParameters();
            // OperatorID comes from the session rather than from the DTO, so it cannot be set
            // through queryParams.
            sparams.Add("@OperatorID",SessionManager.EID);
            sparams.Add("@UserCode",this.queryParams.UserCode);
            sparams.Add("@FullName", this.queryParams.FullName);
            sparams.Add("@CID", this.queryParams.CID);
            sparams.Add("@Sid", this.queryParams.Sid);
            sparams.Add("@Vailding", this.queryParams.Vailding);
            sparams.Add("@vailded", this.queryParams.Vailded);
            sparams.Add("@deleted", this.queryParams.Deleted);
            sparams.Add("@Tvailding", this.queryParams.Tvailding);
            sparams.Add("@Pid", this.queryParams.Pid);
            sparams.Add("@PriceStype", this.queryParams.PriceStype);
            sparams.Add("@StartDate", this.queryParams.StartDate);
            sparams.Add("@EndDate", this.queryParams.EndDate);
            sparams.Add("@Maker", this.queryParams.Maker);
            sparams.Add("@Auditor", this.queryParams.Auditor);
            sparams.Add("@Vitiator", this.queryParams.Vitiator);
            sparams.Add("@Sort1", this.queryParams.Sort1);
            sparams.Add("@Sort2", this.queryParams.Sort2);
            sparams.Add("@OperType", this.queryParams.OperType);
            
                // The placeholder table is replaced by the procedure result. Sorting happens after
                // the context is disposed, which works because the DataTable is already in memory.
                var data=new DataTable();
                using (var dbContext = this.DbContextFactory.Create())
                {
                    // Unlike MemoPtypeLineDataSource, no commandTimeout is passed for this call.
                    data = dbContext.QueryDataTable("Web_QueryPriceTableLine", sparams, commandType: CommandType.StoredProcedure);
                }
            
           
            // Sort is set on the view and ToTable copies the rows in that order, so the returned
            // table is itself sorted. If the sort string names a column the result lacks, DataView
            // throws.
            data.DefaultView.Sort = GetOrderByString();
            return data.DefaultView.ToTable();
        }

        /// <summary>
        /// Builds a DataView sort string of two ascending column names joined by a comma. Each name
        /// is picked from Sort1 or Sort2 through the codes 0 to 18.
        /// </summary>
        private string GetOrderByString()
        {
            // Starts empty, so a Sort1 code that matches no branch adds nothing before the comma.
            string returnStr = string.Empty;
            // The conditional gives 0 either way, so sortId is just Sort1. An unset Sort1 of 0
            // sorts by UserCode.
            int sortId = this.queryParams.Sort1 == 0 ? 0 : this.queryParams.Sort1;
            // An unset Sort2 of 0 becomes 2 (FullName), so UserCode can never be the second key.
            // With both codes 0, the string is "UserCode,FullName".
            int sortId2 = this.queryParams.Sort2 == 0 ? 2 : this.queryParams.Sort2;

            // Each code maps to a result column name. Values outside 0 to 18 match no branch.
            if (sortId == 0)
            {
                returnStr = "UserCode";
            }
            else if (sortId == 1)
            {
                returnStr = "SortID";
            }
            else if (sortId == 2)
            {
                returnStr = "FullName";
            }
            else if (sortId == 3)
            {
                returnStr = "CFullName";
            }
            else if (sortId == 4)
            {
                returnStr = "state";
            }
            else if (sortId == 5)
            {
                returnStr = "pusercode";
            }
            else if (sortId == 6)
            {
                returnStr = "pfullname";
            }
            else if (sortId == 7)
            {
                returnStr = "price";
            }
            else if (sortId == 8)
            {
                returnStr = "discount";
            }
            else if (sortId == 9)
            {
                returnStr = "discountprice";
            }
            else if (sortId == 10)
            {
                returnStr = "comment";
            }
            else if (sortId == 11)
            {
                returnStr = "Checke";
            }
            else if (sortId == 12)
            {
                returnStr = "createdate";
            }
            else if (sortId == 13)
            {
                returnStr = "Checker";
            }
            else if (sortId == 14)
            {
                returnStr = "vailddate";
            }
            else if (sortId == 15)
            {
                returnStr = "DeletedR";
            }
            else if (sortId == 16)
            {
                returnStr = "deleteddate";
            }
            else if (sortId == 17)
            {
                returnStr = "tax";
            }
            else if (sortId == 18)
            {
                returnStr = "taxprice";
            }
            // The comma is added unconditionally. An unmatched Sort1 such as 25, with Sort2 0,
            // gives ",FullName".
            returnStr += ",";

            // Uses the same code-to-column table as the first key, so both chains must change
            // together when a column is added or renamed.
            if (sortId2 == 0)
            {
                returnStr += "UserCode";
            }
            else if (sortId2 == 1)
            {
                returnStr += "SortID";
            }
            else if (sortId2 == 2)
            {
                returnStr += "FullName";
            }
            else if (sortId2 == 3)
            {
                returnStr += "CFullName";
            }
            else if (sortId2 == 4)
            {
                returnStr += "state";
            }
            else if (sortId2 == 5)
            {
                returnStr += "pusercode";
            }
            else if (sortId2 == 6)
            {
                returnStr += "pfullname";
            }
            else if (sortId2 == 7)
            {
                returnStr += "price";
            }
            else if (sortId2 == 8)
            {
                returnStr += "discount";
            }
            else if (sortId2 == 9)
            {
                returnStr += "discountprice";
            }
            else if (sortId2 == 10)
            {
                returnStr += "comment";
            }
            else if (sortId2 == 11)
            {
                returnStr += "Checke";
            }
            else if (sortId2 == 12)
            {
                returnStr += "createdate";
            }
            else if (sortId2 == 13)
            {
                returnStr += "Checker";
            }
            else if (sortId2 == 14)
            {
                returnStr += "vailddate";
            }
            else if (sortId2 == 15)
            {
                returnStr += "DeletedR";
            }
            else if (sortId2 == 16)
            {
                returnStr += "deleteddate";
            }
            else if (sortId2 == 17)
            {
                returnStr += "tax";
            }
            else if (sortId2 == 18)
            {
                returnStr += "taxprice";
            }
            // Example: Sort1 3 and Sort2 16 give "CFullName,deleteddate". Sort1 7 with Sort2 0
            // gives "price,FullName".
            return returnStr;
        }

        /// <summary>
        /// Copies each filter and sort field onto the existing queryParams instead of replacing the
        /// object. A field missing from this list would keep its earlier value on the next Query.
        /// </summary>
        public override void SetQueryParams(PriceTableLineDto argument)
        {
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
            this.queryParams.CID = argument.CID;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Vailding = argument.Vailding;
            this.queryParams.Vailded = argument.Vailded;
            this.queryParams.Deleted = argument.Deleted;
            this.queryParams.Tvailding = argument.Tvailding;
            this.queryParams.Pid = argument.Pid;
            this.queryParams.PriceStype = argument.PriceStype;
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Maker = argument.Maker;
            this.queryParams.Auditor = argument.Auditor;
            this.queryParams.Vitiator = argument.Vitiator;
            this.queryParams.Sort1 = argument.Sort1;
            this.queryParams.Sort2 = argument.Sort2;
            this.queryParams.OperType = argument.OperType;
        }
    }


   

}
