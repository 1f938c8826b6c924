/*
 * Supplies the rows of the receivable detail report and defines the parameter object it shares
 * with the page. Query runs the stored procedure Gp_Wldz323 with the page filters. GetResultTable
 * then walks the rows in the order returned and appends two running-balance columns, seeded with
 * the opening totals held in Pretotal and nPretotal. SetQueryParams copies the client's filters
 * into queryParams, including the two opening totals, so a later query starts its balances from
 * the totals the client sends.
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
    public class ArApAccountReceivableDetailDataProvider : MemoryDataProviderBase<ArApAccountReceivableDetailPageParam>
    {
        public ArApAccountReceivableDetailDataProvider(ArApAccountReceivableDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@ENDDate", queryParams.EndDate);
            parameters.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@did", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@bid", queryParams.BId.AsEmptyIfNull());
            parameters.Add("@cid", queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@IncludePre", queryParams.Includepre);
            parameters.Add("@showRedWord", queryParams.ShowRedWord);
            parameters.Add("@nType", 1);
            parameters.Add("@DtypeIsVisible", 0);
            DataTable table = new DataTable();
            using (var dbContext = this.DbContextFactory.Create())
            {
                table = dbContext.QueryDataTable("Gp_Wldz323", parameters, commandType: CommandType.StoredProcedure);
                return GetResultTable(table, Convert.ToDecimal(queryParams.Pretotal), Convert.ToDecimal(queryParams.nPretotal));
            }
        }

        /// <summary>
        /// Each row's ystotal is pretotal plus the sum so far of addtotal minus rectotal. nystotal
        /// is built the same way from npretotal, naddtotal and nrectotal. For example, with
        /// pretotal 100, a first row with addtotal 50 and rectotal 20 gives 130, and a second row
        /// with addtotal 0 and rectotal 30 gives 100.
        /// </summary>
        public DataTable GetResultTable(DataTable table, decimal pretotal, decimal npretotal)
        {
            decimal ytotal = 0;
            decimal nytotal = 0;
            // Columns.Add throws if the result set already has a column with either name. The
            // casts below need non-null decimal values in addtotal, rectotal, naddtotal and
            // nrectotal, or the unboxing throws.
            table.Columns.Add("ystotal", typeof(decimal));
            table.Columns.Add("nystotal", typeof(decimal));
            foreach (DataRow dr in table.Rows)
            {
                ytotal = ytotal + (decimal)dr["addtotal"] - (decimal)dr["rectotal"];
                dr["ystotal"] = pretotal + ytotal;
                nytotal = nytotal + (decimal)dr["naddtotal"] - (decimal)dr["nrectotal"];
                dr["nystotal"] = npretotal + nytotal;
            }

            return table;
           
        }

        public override void SetQueryParams(ArApAccountReceivableDetailPageParam argument)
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
            this.queryParams.ShowRedWord = argument.ShowRedWord;
            this.queryParams.Pretotal = argument.Pretotal;
            this.queryParams.nPretotal = argument.nPretotal;
        }
    }
     [Serializable]
    public class ArApAccountReceivableDetailPageParam : PageBaseParams
    {
        public ArApAccountReceivableDetailPageParam()
        {
            // Every new parameter object starts with the current session's EID as OperatorId,
            // while the queries send SessionManager.EID directly.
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

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public bool? IsShowAll { get; set; }

        public bool Includepre { get; set; }

        public int? DtypeIsVisible { get; set; }
        public bool ShowRedWord { get; set; }
        public decimal Pretotal { get; set; }
        public decimal nPretotal { get; set; }
    }
}
