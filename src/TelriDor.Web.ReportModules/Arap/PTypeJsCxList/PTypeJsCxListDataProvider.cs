/*
 * Runs the Web_QueryGoodCompleteTotal stored procedure over the filters held in
 * PTypeJsCxListPageParam. Query maps each filter to a procedure argument. Empty id filters become
 * "1", a null Cid or IncludeInit becomes 0, and QueryType picks one of two bill type lists.
 * SetQueryParams copies the fields of a new search into the stored parameters before the next
 * Query.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Arap.PTypeJsCxList
{
    [Serializable]
    public class PTypeJsCxListDataProvider : MemoryDataProviderBase<PTypeJsCxListPageParam>
    {
        /// <summary>
        /// The third base argument is fixed at true here, where the receivables provider takes it
        /// from its parameter object.
        /// </summary>
        public PTypeJsCxListDataProvider(PTypeJsCxListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override  System.Data.DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
            parameters.Add("@OperatorID", TelriDor.Web.SessionManager.EID);
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            // Null and empty are treated alike. For example, Eid null or "" sends "1", and Eid "5"
            // sends "5". The same rule applies to BId, Kid, Pid and Did.
            parameters.Add("@EId", this.queryParams.Eid.AsEmptyIfNull().Equals(string.Empty) ? "1" : this.queryParams.Eid);
            parameters.Add("@GBTypeId", this.queryParams.BId.AsEmptyIfNull().Equals(string.Empty) ? "1" : this.queryParams.BId);
            parameters.Add("@Kid", this.queryParams.Kid.AsEmptyIfNull().Equals(string.Empty) ? "1" : this.queryParams.Kid);
            parameters.Add("@Pid", this.queryParams.Pid.AsEmptyIfNull().Equals(string.Empty) ? "1" : this.queryParams.Pid);
            parameters.Add("@Did", this.queryParams.Did.AsEmptyIfNull().Equals(string.Empty) ? "1" : this.queryParams.Did);
            // Sid and BillCode fall back to an empty string rather than "1".
            parameters.Add("@STypeId", this.queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            // Reads the Cid property, not the separate CID property, and sends 0 when it has no
            // value.
            parameters.Add("@CID", this.queryParams.Cid.HasValue ? this.queryParams.Cid : 0);
            parameters.Add("@QueryType", this.queryParams.QueryType);
            parameters.Add("@Pageturning", this.queryParams.Pageturning);
            parameters.Add("@Typeid", this.queryParams.Typeid);
            parameters.Add("@IncludeInit", this.queryParams.IncludeInit.HasValue ? this.queryParams.IncludeInit : 0);
            // Only QueryType 1 selects the first list. Every other value, including the default 0,
            // selects the second. The first string is sent as written, leading space included.
            if (this.queryParams.QueryType == 1)
            {
                parameters.Add("@BillTypeId", " 34,6,145,161,404");
            }
            else
            {
                parameters.Add("@BillTypeId", "11,45,160,141,215,405,12,46");
            }
            System.Data.DataTable dt = new System.Data.DataTable();
            // The context is disposed after the call, and the table it returned is the method's
            // result.
            using (var db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QueryGoodCompleteTotal", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// GBTypeId, CID, Option and Type are not copied, so they keep their earlier values. Eid is
        /// assigned twice with the same value.
        /// </summary>
        public override void SetQueryParams(PTypeJsCxListPageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.BId = argument.BId;
            this.queryParams.Cid = argument.Cid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Kid = argument.Kid;
            this.queryParams.QueryType = argument.QueryType;
            this.queryParams.BillType = argument.BillType;
            this.queryParams.BillCode = argument.BillCode;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.IncludeInit = argument.IncludeInit;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Pid = argument.Pid;
            this.queryParams.Pageturning = argument.Pageturning;
            this.queryParams.Typeid = argument.Typeid;
        }
    }

    [Serializable]
    public class PTypeJsCxListPageParam : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public PTypeJsCxListPageParam()
            : base()
        {
            // Filled from the session at construction, and SetQueryParams overwrites it with the
            // argument's value. Query ignores it and reads the session EID directly.
            this.OperatorId = TelriDor.Web.SessionManager.EID;
        }

        public int OperatorId { get; set; }
        public string BId { get; set; }
        public Nullable<int> Option { get; set; }
        public string Eid { get; set; }
        public string Sid { get; set; }
        public Nullable<int> Cid { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string GBTypeId { get; set; }
        public string Kid { get; set; }
        public string Did { get; set; }
        public string Pid { get; set; }
        public string BillCode { get; set; }
        public string BillType { get; set; }
        /// <summary>
        /// This is separate from Cid, and only Cid reaches the procedure.
        /// </summary>
        public Nullable<int> CID { get; set; }
        public Nullable<int> IncludeInit { get; set; }
        /// <summary>
        /// This is a non-nullable int, so an unset value is 0, which leads Query to choose the
        /// second bill type list.
        /// </summary>
        public int QueryType { get; set; }
        public int Type { get; set; }
        public int Pageturning { get; set; }
        public string Typeid { get; set; }

    }
}
