/*
 * Pager data source for the credit grid. DoQuery runs Web_GetBtypeCredit with the current page
 * parameters and collects its output parameters into data. ExpandColumn and AddSummaryItems then
 * read QueryData to add one dynamic column and one summary per returned column.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    [Serializable]
    public class BTypeCreditPagerDataSource : DbPagerDataSource<BTypeCreditPageParamsDto>, IPagerDataColumnExpand
    {
        /// <summary>
        /// Column 0 of the result is skipped by both the expansion loop and the summary loop.
        /// </summary>
        private const int cCustomerColumnStartIndex = 1;

        /// <summary>
        /// Receives the procedure's output parameters and is carried along when the data source is
        /// serialized.
        /// </summary>
        [NeedSerialized]
        IHashObject data = new HashObject();

        public BTypeCreditPagerDataSource(BTypeCreditPageParamsDto qeryParams)
        {
            this.queryParams = qeryParams;
        }

        protected override System.Data.DataTable DoQuery()
        {
            if (IsReporting)
            {
                // The flag is written onto queryParams itself, so it stays at 1 for later queries
                // from this instance.
                queryParams.IsPrintAll = 1;
            }
            using (DbHelper db =  CreateDbHelper(ConnectionUtils.GetSessionConnectionString))
            {
                db.AddParameter("@Stypeid", queryParams.StypeId);
                db.AddParameter("@Btypeid", queryParams.BtypeId);
                db.AddParameter("@OperatorId", queryParams.OperatorId);
                db.AddParameter("@pageNo", queryParams.PageNo);
                db.AddParameter("@pageSize", queryParams.PageSize);
                db.AddParameter("@level", queryParams.Level);
                db.AddParameter("@isPrintall", queryParams.IsPrintAll);
                db.AddParameter("@colCount", queryParams.ColCount);

                return db.ExecuteProcedureAndOutputParameter("Web_GetBtypeCredit", ref data);
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            if (queryParams != null && queryParams.Count == 0)
            {
                return;
            }

            base.SetQueryParams(queryParams);

            this.queryParams = ConvertToType<BTypeCreditPageParamsDto>(queryParams);
        }

        public void ExpandColumn(ColumnExpandInfo info)
        {
            DataTable dataTable = QueryData;

            info.Name = "Customer";
            // Example with columns usercode, fullname, A, B, totalcredit: captions A and B are
            // added. The three named columns are excluded, and a caption already present is not
            // added twice.
            for (int i = cCustomerColumnStartIndex; i < dataTable.Columns.Count; i++)
            {
                string columnName = dataTable.Columns[i].ColumnName;

                if (!info.Captions.Contains(columnName) && columnName != "totalcredit" && columnName != "usercode" && columnName != "fullname")
                {
                    info.Captions.Add(columnName);
                    info.DataFields.Add(columnName);
                }
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable dataTable = QueryData;

            for (int i = cCustomerColumnStartIndex; i < dataTable.Columns.Count; i++)
            {
                items.Add(dataTable.Columns[i].ColumnName);
            }

            items.Add("totalcredit");
            // _customercount carries ColCount as its value.
            items.Add("_customercount", queryParams.ColCount);
        }
    }
}
