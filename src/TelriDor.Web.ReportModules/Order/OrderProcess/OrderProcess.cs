/*
 * Builds the data and page settings for an order execution detail report that serves both sale and
 * purchase orders. The controller fills the view context from the bill type and permission flags,
 * and it creates the data provider from the same page parameters. The provider runs a stored
 * procedure and passes the flat rows to GernerGroupBYFunction, which groups them by the pid column
 * into a header row, the member rows, a subtotal row and a blank row for each group. It then
 * writes the grouped rows back into the original table. Footer totals are summed over that grouped
 * table and halved, because every amount appears both in its own row and in its group's subtotal.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.ReportModules.Order.OrderProcess
{
    /// <summary>
    /// Turns a flat table into groups. For each distinct group id it writes a header row, the
    /// member rows, a subtotal row and a blank separator. It keeps its state in per-thread static
    /// fields, so calls running at the same time on different threads do not overwrite each other.
    /// </summary>
    public class GernerGroupBYFunction
    {
        [ThreadStatic]
        static string _GroupTypeId;
        [ThreadStatic]
        static string _GroupName;
        [ThreadStatic]
        static string _CountFields;

        [ThreadStatic]
        static string _GroupColumnName;
        [ThreadStatic]
        static DataTable _MyDataTable;
        /// <summary>
        /// Works in two passes. The first collects each distinct group id, with the name from the
        /// first row that has it, in order of first appearance. The second asks SelectGroupData for
        /// each group's block and appends it. The fields are set before the passes because
        /// SelectGroupData reads _GroupColumnName from them. The result has the source schema. An
        /// exception in either pass ends that pass, and the rows built so far are returned.
        /// </summary>
        public static DataTable ProcessDataTable(string GroupTypeId,  string GroupName,  string CountFields,  string GroupColumnName,  DataTable MyDataTable)
        {
            _GroupTypeId = GroupTypeId;
            _GroupName = GroupName;
            _CountFields = CountFields;
            _MyDataTable = MyDataTable;
            _GroupColumnName = GroupColumnName;
            // CountFields is a comma list such as "qty,total,taxtotal", which gives three column
            // names to subtotal; empty entries from stray commas are skipped in SelectGroupData.
            IList<string> aarrystring = _CountFields.Split(',');
            // Scratch list of distinct groups; only its ID and Name columns are used.
            DataTable dt_Main = new DataTable();
            dt_Main.Columns.Add("ID", typeof(string));
            dt_Main.Columns.Add("Name", typeof(string));
            // Clone copies only the schema, so the result starts empty but accepts every source
            // column.
            DataTable dt_result = _MyDataTable.Clone();
            try
            {
                foreach (DataRow drsource in _MyDataTable.Rows)
                {
                    // A row whose trimmed group id is already listed is skipped, so a group of
                    // three source rows yields one entry.
                    if (CheckRowIsHas(drsource, dt_Main, _GroupTypeId) != true)
                    {
                        DataRow dr = dt_Main.NewRow();
                        dr["ID"] = drsource[_GroupTypeId];
                        dr["Name"] = drsource[_GroupName];
                        dt_Main.Rows.Add(dr);
                        dt_Main.AcceptChanges();
                    }
                }
            }
            catch { }
            try
            {
                foreach (DataRow druvid in dt_Main.Rows)
                {
                    // The block and dt_result share the source schema, so copying each value by
                    // column name keeps every field.
                    DataTable dtgrou = SelectGroupData(_GroupTypeId, druvid["ID"].ToString(), _GroupName, druvid["Name"].ToString(), _MyDataTable, aarrystring).Copy();
                    foreach (DataRow dritem in dtgrou.Rows)
                    {
                        DataRow dr = dt_result.NewRow();
                        foreach (DataColumn djeum in dritem.Table.Columns)
                        {
                            dr[djeum.ColumnName] = dritem[djeum.ColumnName];
                        }
                        dt_result.Rows.Add(dr);
                        dt_result.AcceptChanges();
                    }

                }
            }
            catch { }
            return dt_result;
        }
        /// <summary>
        /// Scans every listed group and compares ids as trimmed strings, so each source row costs
        /// one full pass over dt_Main. It does not stop at the first match, but the result is the
        /// same.
        /// </summary>
        private static bool CheckRowIsHas(DataRow dr, DataTable dtmain, string groupId)
        {
            bool bol = false;
            foreach (DataRow drsource in dtmain.Rows)
            {
                if (drsource["ID"].ToString().Trim() == dr[groupId].ToString().Trim())
                {
                    bol = true;
                }
            }

            return bol;
        }
        /// <summary>
        /// Builds one group's block in the source schema: a header row holding only the group name
        /// in the label column, then every source row whose group column equals the id, then a
        /// subtotal row and a blank row. The id goes into a DataTable.Select filter as a quoted
        /// literal, with each single quote doubled so that a value such as 12'3 still parses.
        /// </summary>
        private static DataTable SelectGroupData(string GroupId, string GroupIdInfo, string GroupName, string GroupNameInfo, DataTable dtsouce, IList<string> aarrystring)
        {
            DataTable dtmain = dtsouce.Clone();
            DataRow dr = dtmain.NewRow();
            dr[_GroupColumnName] = GroupNameInfo;
            dtmain.Rows.Add(dr);
            dtmain.AcceptChanges();
            try
            {
                foreach (DataRow drsource in dtsouce.Select(GroupId + "='" + GroupIdInfo.Replace("'", "''") + "'"))
                {
                    DataRow drInRow = dtmain.NewRow();
                    foreach (DataColumn dj in drsource.Table.Columns)
                    {
                        drInRow[dj.ColumnName] = drsource[dj.ColumnName];
                    }
                    dtmain.Rows.Add(drInRow);
                    dtmain.AcceptChanges();
                }
            }
            catch { }

            DataRow drc = dtmain.NewRow();
            // The subtotal row carries a fixed label in the label column, and the summed count
            // fields are added below.
            drc[_GroupColumnName] = "小计";
            try
            {
                if (aarrystring != null)
                {
                    foreach (string str in aarrystring)
                    {
                        if (str != null && str != "")
                        {
                            double dlInfo = 0.0;
                            // The header row is included in this loop, but its count fields are
                            // DBNull, whose text is empty, so it adds nothing. For example, member
                            // rows with qty 3 and 5 give a subtotal of 8, which is written back as
                            // text into the qty column.
                            foreach (DataRow drinfoCount in dtmain.Rows)
                            {
                                if (drinfoCount[str] != null && drinfoCount[str].ToString() != "")
                                {
                                    dlInfo += Convert.ToDouble(drinfoCount[str]);
                                }
                            }
                            drc[str] = dlInfo.ToString();
                        }
                    }
                }
                // If a field cannot be converted to a number, the exception skips adding the
                // subtotal row, but the blank row below is still added.
                dtmain.Rows.Add(drc);
                dtmain.AcceptChanges();
            }
            catch { }
            // Blank separator row whose fields are all DBNull.
            DataRow drend = dtmain.NewRow();
            dtmain.Rows.Add(drend);
            dtmain.AcceptChanges();


            return dtmain;
        }
    }

    /// <summary>
    /// Report page controller for both sale and purchase orders. The bill type in the page
    /// parameters picks the title, the type label, the price mask and which permissions apply.
    /// </summary>
    public class OrderProcess : TelriDor.Web.Core.Pages.ReportBaseController<OrderProcessPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["billcode"] = pageParams.BillCode;
            this.Context["type"] = this.pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "发" : "收";
            if (this.pageParams.BillType == BillType.SALEORDER_VCHTYPE)
            {
                // With the permission, ReplaceText is empty; without it, ReplaceText is a mask of
                // four asterisks. Sale orders check the sale price permission, and every other
                // bill type checks the cost price permission.
                this.Context["ReplaceText"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            }
            else
            {
                this.Context["ReplaceText"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            }
            this.Context["title"] = this.pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "销售订单执行明细表" : "采购订单执行明细表";

            // The provider is built from the same page parameters, so it queries the bill shown on
            // this page.
            this.Context["OrderProcess"] = new OrderProcessDataProvider(pageParams);

            this.Context["isShowBill"] = this.pageParams.BillType == BillType.SALEORDER_VCHTYPE ? LimitSetting.LIMIT_SALE_VIEW : LimitSetting.LIMIT_BUY_VIEW;
            this.Context["isPrint"] = this.pageParams.BillType == BillType.SALEORDER_VCHTYPE ? LimitSetting.LIMIT_SALE_ORDER_GROUPMX_PRINT : LimitSetting.LIMIT_BUYORDER_MXINFO_PRINT;
            this.Context["isExport"] = this.pageParams.BillType == BillType.SALEORDER_VCHTYPE ? LimitSetting.LIMIT_SALE_ORDER_GROUPMX_EXPORT : LimitSetting.LIMIT_BUYORDER_MXINFO_EXPORT;
        }

        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new TelriDor.Web.Core.Pages.ReportPageInfo()
            {
                PageTitle = this.pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "销售订单执行明细表" : "采购订单执行明细表"
            };
        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var pp = Request.QueryString;
            var config = base.GetPageConfigID(pageConfigID);
            // Both the raw query string and the parsed parameter are checked, so either one
            // selects the substitution. The value for key 375 is replaced only if the base config
            // already contains that key.
            if ((pp.AllKeys.Contains("billtype") && pp["billtype"].ToString() == "301") || (this.pageParams.BillType == BillType.BUYORDER_VCHTYPE))
            {
                if (config.Keys.Contains("375"))
                {
                    config["375"] = "382";
                }
            }
            return config;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }
    [Serializable]
    public class OrderProcessDataProvider : MemoryDataProviderBase<OrderProcessPageParam>
    {
        /// <summary>
        /// Footer totals filled by SetSummary during Query and read by AddSummaryItems, so they
        /// hold meaningful values only after a query has run.
        /// </summary>
        private decimal qty;
        private decimal total;
        private decimal taxtotal;

        public OrderProcessDataProvider(OrderProcessPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, false)
        {
           
        }

        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorID", this.queryParams.OperatorID);
            parameters.Add("@billnumberid", this.queryParams.BillNumberID);
            parameters.Add("@billtype", this.queryParams.BillType);

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The procedure returns flat rows. They are grouped before the totals are taken,
                // because the halving in SetSummary relies on the subtotal rows being present.
                DataTable table = db.QueryDataTable("Web_SaleOrderProcess", parameters, null, null, CommandType.StoredProcedure, true);
                DataTable newtable = DoAfterJoin(table);
                SetSummary(newtable);
                return newtable;
            }
        }

        public override void SetQueryParams(OrderProcessPageParam argument)
        {
        }
        private void SetSummary(DataTable dt)
        {
            this.qty = 0;
            this.total = 0;
            this.taxtotal = 0;
            foreach (DataRow drinfo in dt.Rows)
            {
                if (drinfo["qty"] != DBNull.Value)
                {
                    this.qty += Convert.ToDecimal(drinfo["qty"]);
                }
                if (drinfo["total"] != DBNull.Value)
                {
                    this.total += Convert.ToDecimal(drinfo["total"]);
                }
                if (drinfo["taxtotal"] != DBNull.Value)
                {
                    this.taxtotal += Convert.ToDecimal(drinfo["taxtotal"]);
                }
            }
            // Every amount is counted once in its own row and once in its group's subtotal row,
            // while header and blank rows hold DBNull, so halving gives the real total. For
            // example, a group with totals 10 and 30 has a subtotal of 40; the sum over all its
            // rows is 80, and half of that is 40.
            qty = qty / 2;
            total = total / 2;
            taxtotal = taxtotal / 2;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty", this.qty);
            items.Add("total", this.total);
            items.Add("taxtotal", this.taxtotal);
        }
        /// <summary>
        /// Groups by pid with names from pfullname, subtotals qty, total and taxtotal, and puts the
        /// group names and the subtotal label in billcode. The table is then cleared and refilled
        /// with the grouped rows, so the returned table keeps the procedure's schema and instance.
        /// </summary>
        private DataTable DoAfterJoin(DataTable table)
        {
            var gernertable = GernerGroupBYFunction.ProcessDataTable("pid", "pfullname", "qty,total,taxtotal", "billcode", table).Copy();
            table.Clear();
            foreach (DataRow drinfo in gernertable.Rows)
            {
                DataRow dr = table.NewRow();
                foreach (DataColumn dj in dr.Table.Columns)
                {
                    dr[dj.ColumnName] = drinfo[dj.ColumnName];
                }
                table.Rows.Add(dr);
                table.AcceptChanges();
            }
            return table;
        }

    }

    [Serializable]
    public class OrderProcessPageParam : PageBaseParams
    {
        public OrderProcessPageParam()
        {
            // OperatorID defaults to the session's EID, so the query uses the current user unless
            // the property is set later.
            this.OperatorID = SessionManager.EID;
        }

        /// <summary>
        /// 操作人
        /// </summary>
        public int OperatorID { get; set; }

        ///<summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据编号id
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
    }
}
