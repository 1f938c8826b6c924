/*
 * Drives the production-task procedure tracking report, whose grid grows one group of columns per
 * procedure step. The data provider runs the dispatch procedure for a page of rows. From the
 * second result set it learns both the item count and how many step groups to show. ExpandColumns
 * then adds a caption and three data fields per step, and AddSummaryItems exposes every quantity
 * total. Query must run before those two, since both read the stored result sets and stop early
 * while they are still null. The controller publishes permissions and settings on load, and a web
 * method asks a separate procedure for a single integer using the same filters.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.ProcedureTrack
{
    [Serializable]
    public class ProcedureTrackDataProvider : SpExpandColumnListProvider<ProcedureTrackDataParam>
    {
        /// <summary>
        /// Both entries stay null until the first Query; ExpandColumns and AddSummaryItems check
        /// for that.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        public ProcedureTrackDataProvider(ProcedureTrackDataParam argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            queryParams = argument;
            
            // Fixed layout values for the base class. ColumnPageSize is overridden only when the
            // request gives a positive value, so 0 or a negative value keeps whatever the base
            // set.
            base.CustomerCount = 4;
            ColumnPageIndex = 0;
            CustomerStartIndex = 16;
            var columnPageSize = argument.ColumnPageSize;
            if (columnPageSize > 0)
            {
                ColumnPageSize = columnPageSize;
            }
        }

        /// <summary>
        /// Unlike the material-loss providers, there is no first-load guard, so every call runs the
        /// procedure. Filter values are passed as they are, without turning nulls into empty
        /// strings.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            var pageNo = 1M;
            if (count != 0)
            {
                // Offset 30 with count 15 gives ceil(31 / 15) = 3; a count of 0 keeps page 1.
                pageNo = Math.Ceiling((first + 1) / (decimal)(count));
            }

            parameters.Add("@StartDate", queryParams.StartDate);
            parameters.Add("@EndDate", queryParams.EndDate);
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@PIDs", queryParams.PID);
            parameters.Add("@PCIDs", queryParams.PCID);
            parameters.Add("@BrandIDs", queryParams.BrandID);
            parameters.Add("@DoneStatus", queryParams.DoneState);
            parameters.Add("@OrderBillCode", queryParams.OrderBillcode);
            parameters.Add("@TaskBillCode", queryParams.TaskBillcode);
            parameters.Add("@DispatchBillcode", queryParams.DispatchBillcode);
            parameters.Add("@PDoneState", queryParams.PDoneState);
            parameters.Add("@overdue", queryParams.Overdue);
            parameters.Add("@HasNoAudit", queryParams.HasNoAudit);
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = db.ExecuteProcedureEx("Web_SearchDispProcedure", parameters, null, null, CommandType.StoredProcedure);
            }

            // The second result set's first row carries the total row count in "count" and the
            // number of step groups in "mrowno", so the procedure must always return that row.
            SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));
            ColumnCount = Convert.ToInt32(table[1].Rows[0]["mrowno"]);
            return table[0];
        }

        public override void ExpandColumns(ColumnExpandInfoList list)
        {
            list.Add(new ColumnExpandInfo { Name = "Customer" });
           
            // Before any Query the array holds null, so only the "Customer" entry is added, with
            // no step columns.
            if (table[0] == null) return;

            foreach (var CF in list)
            {
                for (var i = 0; i < ColumnCount; i++)
                {
                    // Step numbers are padded to two digits: i 0 gives "工序01", i 8 gives "工序09",
                    // and i 9 gives "工序10". Field names keep the zero-based index, so "工序01" maps
                    // to procnamerow0, handoverqtyrow0 and scrapqtyrow0, which must match the
                    // column names the procedure returns.
                    CF.Captions.Add("工序" + (i < 9 ? ("0" + (i + 1)) : (i + 1).ToString()));
                    CF.DataFields.Add("procnamerow" + i);
                    CF.DataFields.Add("handoverqtyrow" + i);
                    CF.DataFields.Add("scrapqtyrow" + i);
                }
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            var sumDataRow = table[1];
            if (sumDataRow == null) return;

            foreach (DataColumn column in sumDataRow.Columns)
            {
                // The match is case-sensitive: any totals column whose name contains "qty" is
                // added with its first-row value, while a column named "QTY" would be skipped.
                if (column.ColumnName.Contains("qty"))
                {
                    items.Add(column.ColumnName, sumDataRow.Rows[0][column.ColumnName]);
                }
            }
            // Sent with the totals so the client also receives CustomerColCount from the base
            // class.
            items.Add("_customercount", CustomerColCount);
        }

        public override void SetQueryParams(ProcedureTrackDataParam argument)
        {
            var columnPageSize = argument.ColumnPageSize;
            if (columnPageSize > 0)
            {
                ColumnPageSize = columnPageSize;
            }
            queryParams.pageNo = argument.pageNo;
            queryParams = argument;
            // Records that parameters have now come from a search.
            IsFirstQuery = false;
        }
    }

    public class ProcedureTrackDetail : ReportBaseController<ProcedureTrackDataParam>
    {
     
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new ProcedureTrackDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_SELFMADEHANDOVERTRACK_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SELFMADEHANDOVERTRACK_PRINT;       
            Context["isuseitems"] = UserConfigSetting.IsFreeItem;
            // Goods numbers are shown only when that setting is on and the Costing setting is not
            // 1.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && UserConfigSetting.Costing != 1;

        }



        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SELFMADEHANDOVERTRACK_SEARCH",
                PageTitle = "生产任务工序跟踪表"
            };
        }

        #region 异步方法

        [WebMethod]
        public int GetMaxClumn(ProcedureTrackDataParam data)
        {
            // Opens its own database context, separate from the data provider's.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var para = new SqlDbParameters();
                para.Add("@OperatorId", SessionManager.EID);
                para.Add("@StartDate", data.StartDate);
                para.Add("@EndDate", data.EndDate);
                para.Add("@PIDs", data.PID);
                para.Add("@PCIDs", data.PCID);
                para.Add("@BrandIDs", data.BrandID);
                para.Add("@DoneStatus", data.DoneState);
                para.Add("@OrderBillCode", data.OrderBillcode);
                para.Add("@TaskBillCode", data.TaskBillcode);
                para.Add("@DispatchBillcode", data.DispatchBillcode);
                para.Add("@PDoneState", data.PDoneState);
                para.Add("@overdue", data.Overdue);


                // Sends the grid's filters, minus HasNoAudit and paging, and returns the first
                // integer the procedure yields.
                var result = db.QueryFirstOrDefault<int>("Web_SearchDispatchNum", para, commandType: CommandType.StoredProcedure);
                return result;
            }
        }
        #endregion

       


    }
}
