/*
 * Loads the line report by calling the stored procedure Web_QueryMoneyBtypeLine with the filters
 * from queryParams. Before the table is returned, Gettable blanks every negative arlimit value.
 * AddSummaryItems lists the columns to be totalled, and SetQueryParams refreshes the code, name
 * and date filters from the page argument. The returned table is the same instance the stored
 * procedure produced, changed in place.
 */
using System;
using System.Data;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApDwHkList.Line
{
    [Serializable]
    public class ArApDwHkListLineDataProvider : MemoryDataProviderBase<ArApDwHkListLinePageParam>
    {
        public ArApDwHkListLineDataProvider(ArApDwHkListLinePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
		{

		}

		protected override DataTable Query()
		{
			var sqlParams = new SqlDbParameters();
            sqlParams.Add("@OperatorID", queryParams.OperatorID);
            sqlParams.Add("@BillTypes", queryParams.BillTypes.AsEmptyIfNull());
            sqlParams.Add("@CID", queryParams.CID);
            sqlParams.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            sqlParams.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            sqlParams.Add("@CStartDate", queryParams.CStartDate.AsEmptyIfNull());
            sqlParams.Add("@CEndDate", queryParams.CEndDate.AsEmptyIfNull());
            sqlParams.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            sqlParams.Add("@SIDS", queryParams.SIDS.AsEmptyIfNull());
            sqlParams.Add("@BTypeId", queryParams.TypeId);
            sqlParams.Add("@BTypeCode", queryParams.BTypeCode.AsEmptyIfNull());
            sqlParams.Add("@BTypeName", queryParams.BTypeName.AsEmptyIfNull());
            using (var dataContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var table = dataContext.QueryDataTable("Web_QueryMoneyBtypeLine", sqlParams, commandType: CommandType.StoredProcedure);
                // Post-processing runs while the data context is still open. It only touches the
                // already loaded DataTable.
                return Gettable(table);
            }
        }

        /// <summary>
        /// Walks every row and replaces a negative arlimit with DBNull, leaving zero and positive
        /// values untouched. For example, rows with arlimit -1, 0 and 500 come back as null, 0 and
        /// 500. The result needs an arlimit column, and the table is changed in place and returned.
        /// </summary>
        public DataTable Gettable(DataTable t)
        {
            
            for (int i = 0; i < t.Rows.Count;i++ )
            {
                // The cell is turned into text and parsed as a decimal, so the comparison works
                // whatever numeric type the column holds.
                if (Convert.ToDecimal(t.Rows[i]["arlimit"].ToString())<0)
                {
                    t.Rows[i]["arlimit"] = DBNull.Value;
                }                   
                
            }
            return t;
        }

        /// <summary>
        /// Copies BTypeCode, BTypeName and both dates from the argument, each passed through
        /// AsEmptyIfNull. The other filters in queryParams keep their existing values.
        /// </summary>
        public override void SetQueryParams(ArApDwHkListLinePageParam argument)
        {
            queryParams.BTypeCode = argument.BTypeCode.AsEmptyIfNull();
            queryParams.BTypeName = argument.BTypeName.AsEmptyIfNull();
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
        }

        /// <summary>
        /// Each name must match a column in the stored procedure result to be totalled. The
        /// n-prefixed names sit beside most of the plain names, and arlimit and times have no n
        /// counterpart. Because Gettable has nulled negative arlimit values, those rows no longer
        /// add to the arlimit total.
        /// </summary>
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("xs");
            items.Add("inxs");
            items.Add("backxs");
            items.Add("othertotal");
            items.Add("hk");
            items.Add("preferencemoney");
            items.Add("adar");
            items.Add("ar");
            items.Add("arp");
            items.Add("arlimit");
            items.Add("times");
            items.Add("lastar");
            items.Add("nxs");
            items.Add("ninxs");
            items.Add("nbackxs");
            items.Add("nothertotal");
            items.Add("nhk");
            items.Add("npreferencemoney");
            items.Add("nadar");
            items.Add("nar");
            items.Add("narp");
            items.Add("nlastar");
            items.Add("ninvoicemoney");
            items.Add("invoicemoney");
        }
    }
}
