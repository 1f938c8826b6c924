/*
 * Turns the product rows in the query parameters into an in-memory DataTable, then binds it, the
 * filter values and the session's EID to the stored procedure WEB_SubcontractDoneCompute and
 * returns the procedure's result table. The constructor and SetQueryParams store the parameter
 * object that Query reads each time it runs, so new filters or rows must be set before the next
 * query. AddSummaryItems registers the quantity columns to be totalled.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TelriDor.Web.Core.DataProviderQuery;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.Manufacture.Reports.SubcontractMadeReports.SubcontractDoneCompute;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using TelriDor.Web.Config;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SubcontractDoneCompute
{
    /// <summary>
    /// Marked serializable, as is the parameter type it holds, so an instance can be serialized
    /// together with its queryParams.
    /// </summary>
    [System.Serializable]
    public class SubcontractDoneDataProvider : ReportMemoryDataSource<SubcontractDoneComputeParam>
    {
        /// <summary>
        /// Hands the session connection-string source and the parameters to the base class; no
        /// database work happens until Query runs.
        /// </summary>
        public SubcontractDoneDataProvider(SubcontractDoneComputeParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams) { }

        /// <summary>
        /// Fixed report title, the same text that the material provider returns.
        /// </summary>
        public override string reportName()
        {
            return "委外加工任务齐套计算";
        }

        /// <summary>
        /// Replaces the stored parameters, so the next Query call reads the new product list and
        /// filters.
        /// </summary>
        public override void SetQueryParams(SubcontractDoneComputeParam queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// Registers five quantity keys in lower case, then hands the collection to the base class
        /// twice; the second call passes two true flags and the user-config setting
        /// IsUseDefineTextSum.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("reachqty");
            items.Add("unreachqty");
            items.Add("accountqty");
            items.Add("doneqty");
            base.AddSummaryItems(items);

            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Returns whatever table the procedure returns, with no further processing here.
        /// </summary>
        protected override DataTable Query()
        {
            // Each entry is a column name and its CLR type; the array order becomes the table's
            // column order, which is the shape the procedure receives as
            // @SubcontractDoneProductResult.
            object[][] arrays = new object[][] {
                new object[] {"ShowOrder",typeof(int)},
                new object[] {"RowIndex",typeof(int)},
                new object[] {"Selected",typeof(bool)},
                new object[] {"PID",typeof(int)},
                new object[] {"ProductFullName",typeof(string)},
                new object[] {"ProductUserCode",typeof(string)},
                new object[] {"BomID",typeof(int)},
                new object[] {"ItemID",typeof(int)},
                new object[] {"Qty",typeof(decimal)},
                new object[] {"TotalQty",typeof(decimal)},
                new object[] {"AccountQty",typeof(decimal)},
                new object[] {"WorkShopQty",typeof(decimal)},
                new object[] {"SubcontractQty",typeof(decimal)},
                new object[] {"DoneQty",typeof(decimal)},
                new object[] {"BillNumberID",typeof(long)},
                new object[] {"BillType",typeof(int)},
                new object[] {"ID",typeof(long)},
                new object[] {"RelativeProductRowID",typeof(int)},
                new object[] {"DealBID",typeof(int)},
                new object[] {"ClientBID",typeof(int)},
                new object[] {"StartDate",typeof(DateTime)},
                new object[] {"EndDate",typeof(DateTime)},
                new object[] {"TaskTime",typeof(decimal)},
                new object[] {"Remarks",typeof(string)},
                new object[] {"ReachQty",typeof(decimal)},
                new object[] {"UnReachQty",typeof(decimal)},
                new object[] {"UID",typeof(int)},
                new object[] {"BomVersion",typeof(string)}
            };

            DataTable dtM = new DataTable();
            foreach (object[] m in arrays)
            {
                string mName = m[0] as String;
                Type mType = m[1] as Type;
                dtM.Columns.Add(mName, mType);
            }
            List<SubcontractDoneProduct> SubcontractDoneProductList = new List<SubcontractDoneProduct>();
            SubcontractDoneProductList = queryParams.SubcontractDoneProduct;
            // A null list leaves the table with all its columns and no rows, and that empty table
            // is still bound to the procedure.
            if (SubcontractDoneProductList != null)
            {
                for (int i = 0; i < SubcontractDoneProductList.Count; i++)
                {
                    DataRow dr = dtM.NewRow();
                    // ShowOrder and RowIndex both take the list position, so three products get 0,
                    // 1 and 2 in both columns whatever the entities hold.
                    dr["ShowOrder"] = i;
                    dr["RowIndex"] = i;
                    dr["Selected"] = SubcontractDoneProductList[i].Selected;
                    dr["PID"] = SubcontractDoneProductList[i].PID;
                    dr["ProductFullName"] = SubcontractDoneProductList[i].ProductFullName;
                    dr["ProductUserCode"] = SubcontractDoneProductList[i].ProductUserCode;
                    dr["BomID"] = SubcontractDoneProductList[i].BomID;
                    dr["ItemID"] = SubcontractDoneProductList[i].ItemID;
                    dr["Qty"] = SubcontractDoneProductList[i].Qty;
                    dr["TotalQty"] = SubcontractDoneProductList[i].TotalQty;
                    dr["AccountQty"] = SubcontractDoneProductList[i].AccountQty;
                    dr["WorkShopQty"] = SubcontractDoneProductList[i].WorkShopQty;
                    dr["SubcontractQty"] = SubcontractDoneProductList[i].SubcontractQty;
                    dr["DoneQty"] = SubcontractDoneProductList[i].DoneQty;
                    dr["BillNumberID"] = SubcontractDoneProductList[i].BillNumberID;
                    dr["BillType"] = SubcontractDoneProductList[i].BillType;
                    dr["ID"] = SubcontractDoneProductList[i].ID;
                    dr["RelativeProductRowID"] = SubcontractDoneProductList[i].RelativeProductRowID;
                    dr["DealBID"] = SubcontractDoneProductList[i].DealBID;
                    dr["UID"] = SubcontractDoneProductList[i].UID;
                    dr["ClientBID"] = SubcontractDoneProductList[i].ClientBID;
                    dr["TaskTime"] = SubcontractDoneProductList[i].TaskTime;
                    dr["Remarks"] = SubcontractDoneProductList[i].Remarks;
                    dr["ReachQty"] = SubcontractDoneProductList[i].ReachQty;
                    dr["UnReachQty"] = SubcontractDoneProductList[i].UnReachQty;
                    dr["BomVersion"] = SubcontractDoneProductList[i].BomVersion;
                    // The StartDate and EndDate columns are never filled here, so each row keeps
                    // DBNull in them.
                    dtM.Rows.Add(dr);
                }
            }


            SqlDbParameters param = new SqlDbParameters();
            // Each string filter is read from queryParams and passed through AsEmptyIfNull before
            // it is bound.
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            param.Add("@DealBIDS", queryParams.DealBIDS.AsEmptyIfNull());
            param.Add("@EIDS", queryParams.EIDS.AsEmptyIfNull());
            param.Add("@DIDS", queryParams.DIDS.AsEmptyIfNull());
            param.Add("@PIDs", queryParams.PIDS.AsEmptyIfNull());
            param.Add("@Makers", queryParams.Makers.AsEmptyIfNull());
            param.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            param.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            param.Add("@diyconditon", queryParams.DiyConditon.AsEmptyIfNull());
            // The operator id comes from the current session, not from the parameter object.
            param.Add("@intOPID", SessionManager.EID);
            param.Add("@ShowData", queryParams.ShowData);
            // The whole product table is bound as a single parameter value.
            param.Add("@SubcontractDoneProductResult", dtM);


            // The context is created from the factory resolved with an empty key and is disposed
            // as soon as the query returns.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                return db.QueryDataTable("WEB_SubcontractDoneCompute", param);
        }
    }
}
