/*
 * Supplies a report table from the stored procedure Web_QueryArApWldz_Gsqh_YH_TY, filtered by the
 * date range, the ids and the flags in DetailQhPageParam. Unlike the receivable detail provider,
 * it returns the procedure's rows unchanged, with no running balance. SetQueryParams copies the
 * client's date range and id filters into queryParams ahead of the next query.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Detail
{
    [Serializable]
    public class DetailQhDataProvider : MemoryDataProviderBase<DetailQhPageParam>
    {
        public DetailQhDataProvider(DetailQhPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@ENDDate", this.queryParams.EndDate);
            // @nTYpe takes the lower-case nType property. NType is a separate property that this
            // query does not read.
            parameters.Add("@nTYpe", this.queryParams.nType);
            parameters.Add("@bid", this.queryParams.BId.AsEmptyIfNull());
            parameters.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@did", this.queryParams.Did.AsEmptyIfNull());
            parameters.Add("@showRedWord", this.queryParams.ShowRedWord);
            parameters.Add("@IncludePre", this.queryParams.Includepre);
            parameters.Add("@orderby", this.queryParams.OrderBy);
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@showRedWord", this.queryParams.ShowRedWord == null ? 1 : this.queryParams.ShowRedWord);
            // @CID is fixed at 1 here, and @DtypeIsVisible and @expensetoar at 0, whatever the
            // page parameters hold.
            parameters.Add("@CID", 1);
            parameters.Add("@DtypeIsVisible", 0);
            parameters.Add("@expensetoar", 0);

            DataTable table = new DataTable();
            using (var dbContext = this.DbContextFactory.Create())
            {
                table = dbContext.QueryDataTable("Web_QueryArApWldz_Gsqh_YH_TY", parameters, commandType: CommandType.StoredProcedure);
                return table;
            }
        }
        /// <summary>
        /// Only the fields assigned here change between queries. nType, OrderBy and ShowRedWord
        /// keep the values the provider was built with.
        /// </summary>
        public override void SetQueryParams(DetailQhPageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.BId = argument.BId;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.Includepre = argument.Includepre;
            this.queryParams.Option = argument.Option;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
        }

    }


    [Serializable]
    public class DetailQhPageParam : PageBaseParams
    {
        public DetailQhPageParam()
        {
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public string BId { get; set; }

        public int? Option { get; set; }

        public string Eid { get; set; }

        public string Sid { get; set; }

        public string Did { get; set; }

        public string Cid { get; set; }

        public int? Unit { get; set; }

        public int? nType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public bool? IsShowAll { get; set; }

        /// <summary>
        /// Here Includepre and ShowRedWord are nullable integers, unlike the booleans in
        /// ArApAccountReceivableDetailPageParam.
        /// </summary>
        public int? Includepre { get; set; }
        public int? NType { get; set; }
        public int? DtypeIsVisible { get; set; }
        public int? ShowRedWord { get; set; }
    }
}
