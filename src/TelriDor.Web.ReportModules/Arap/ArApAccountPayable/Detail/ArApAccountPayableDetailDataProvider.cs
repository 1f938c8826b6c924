/*
 * Supplies the payables detail rows for the report grid. Query sends the filter fields to the
 * Gp_Wldz323 procedure. GetResultTable then appends two running-balance columns that start from
 * the opening balances Pretotal and nPretotal held in queryParams. SetQueryParams copies a new
 * request's fields into queryParams, so those balances must come with each request for later
 * queries to start from them.
 */
using System;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
	[Serializable]
	public class ArApAccountPayableDetailDataProvider : MemoryDataProviderBase<ArApAccountPayableDetailPageParam>
	{
		public ArApAccountPayableDetailDataProvider(ArApAccountPayableDetailPageParam queryParams)
			: base(ConnectionUtils.GetSessionConnectionString, queryParams,true)
		{
			this.IsFirstSkipQuery = false;
		}

		protected override DataTable Query()
		{
			SqlDbParameters dbParams = new SqlDbParameters();

            dbParams.Add("@StartDate", this.queryParams.StartDate);
			dbParams.Add("@ENDDate", this.queryParams.EndDate);

			dbParams.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
			dbParams.Add("@did", this.queryParams.Did.AsEmptyIfNull());
			dbParams.Add("@bid", this.queryParams.BId.AsEmptyIfNull());
			dbParams.Add("@cid", this.queryParams.Cid.AsEmptyIfNull());
			dbParams.Add("@eid", this.queryParams.Eid.AsEmptyIfNull());
			dbParams.Add("@OperatorID", SessionManager.EID);
            dbParams.Add("@IncludePre", this.queryParams.Includepre);

            dbParams.Add("@showRedWord", this.queryParams.ShowRedWord);
            dbParams.Add("@nType", 2);

			dbParams.Add("@DtypeIsVisible", 0);

			DataTable dataTable = new DataTable();
			using (IDbContext dbContext = this.DbContextFactory.Create())
			{
                dataTable = dbContext.QueryDataTable("Gp_Wldz323", dbParams, commandType: System.Data.CommandType.StoredProcedure);
                return GetResultTable(dataTable, Convert.ToDecimal(this.queryParams.Pretotal), Convert.ToDecimal(this.queryParams.nPretotal));
            }
		}
        /// <summary>
        /// Each row's balance is the opening balance plus the running sum of addtotal minus
        /// rectotal up to and including that row, in the order the procedure returned the rows. For
        /// example, pretotal 100 with rows (50, 20) and (0, 40) gives 130, then 90. The n columns
        /// follow the same rule starting from npretotal. The four source columns must hold
        /// decimals, because a DBNull value fails the cast.
        /// </summary>
        public DataTable GetResultTable(DataTable table, decimal pretotal, decimal npretotal)
        {
            decimal ystotal = 0;
            decimal newystotal = 0;
            // Adding these columns a second time to the same table would throw, so each table can
            // pass through here only once.
            table.Columns.Add("ystotal", typeof(decimal));
            table.Columns.Add("nystotal", typeof(decimal));
            foreach (DataRow row in table.Rows)
            {
                //add和rec的差值累加
                ystotal += (decimal)(row["addtotal"]) - (decimal)(row["rectotal"]);
                row["ystotal"] = pretotal + ystotal;

                
                newystotal += (decimal)(row["naddtotal"]) - (decimal)(row["nrectotal"]);
                row["nystotal"] = npretotal + newystotal;
            }

            return table;
        }

		/// <summary>
		/// Only the listed fields are copied; others, such as FullName, keep their earlier values.
		/// </summary>
		public override void SetQueryParams(ArApAccountPayableDetailPageParam argument)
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
            // Whatever balances the argument carries, including zero, become the starting points
            // for the next running totals.
            this.queryParams.Pretotal = argument.Pretotal;
            this.queryParams.nPretotal = argument.nPretotal;
        }
    }
}
