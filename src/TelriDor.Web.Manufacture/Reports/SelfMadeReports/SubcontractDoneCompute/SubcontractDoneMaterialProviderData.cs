/*
 * Runs the material-level computation: two in-memory DataTables are built from the product and
 * material lists in the query parameters and bound, with the filter values and the session's EID,
 * to the stored procedure WEB_SubcontractDoneMaterialCompute, whose result table is returned. The
 * constructor and SetQueryParams store the parameter object that Query reads, and AddSummaryItems
 * registers the quantity columns to total. The product table has the same columns as the one in
 * SubcontractDoneDataProvider, but ShowOrder and RowIndex are copied from each entity instead of
 * being set to the list position, so the ordering held on the product rows reaches the procedure
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using TelriDor.Web.Config;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SubcontractDoneCompute
{
    /// <summary>
    /// Serializable like its parameter type, so the provider can be serialized together with the
    /// lists it carries.
    /// </summary>
    [System.Serializable]
    public class SubcontractDoneMaterialProviderData : ReportMemoryDataSource<SubcontractDoneMaterialComputeParam>
    {
        /// <summary>
        /// Stores the session connection-string source and the parameters in the base class; no
        /// database work happens until Query runs.
        /// </summary>
        public SubcontractDoneMaterialProviderData(SubcontractDoneMaterialComputeParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams) { }

        /// <summary>
        /// Returns the same fixed text as the product provider's reportName.
        /// </summary>
        public override string reportName()
        {
            return "委外加工任务齐套计算";
        }

        /// <summary>
        /// Swapping the parameters here changes both input tables that the next Query call builds.
        /// </summary>
        public override void SetQueryParams(SubcontractDoneMaterialComputeParam queryParams)
        {
            this.queryParams = queryParams;
        }
        /// <summary>
        /// Totals four material quantity keys, given in lower case; the second base call passes two
        /// true flags and the user-config setting IsUseDefineTextSum.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("mqty");
            items.Add("reachqty");
            items.Add("unreachqty");
            items.Add("useqty");
            base.AddSummaryItems(items);
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Builds the product table, then the material table, then the parameters; the two tables
        /// are filled independently, so either list can be null or empty while the other has rows.
        /// </summary>
        protected override DataTable Query()
        {
            // Column names and types in the same order as the product provider's table, so the
            // procedure gets the same product shape from both reports.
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
            // With no product list the table keeps its columns and no rows, but it is still bound.
            if (SubcontractDoneProductList != null)
            {
                // Rows are added in list order, so three products give three rows in the same
                // sequence.
                for (int i = 0; i < SubcontractDoneProductList.Count; i++)
                {
                    DataRow dr = dtM.NewRow();
                    // Copied from the entity: a product at list position 0 with ShowOrder 5 keeps
                    // 5 here, where the product provider would write 0.
                    dr["ShowOrder"] = SubcontractDoneProductList[i].ShowOrder;
                    dr["RowIndex"] = SubcontractDoneProductList[i].RowIndex;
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
                    // StartDate and EndDate are not filled, so they stay DBNull in each row.
                    dtM.Rows.Add(dr);
                }
            }
            // Material columns as name and CLR type pairs; this order fixes the column order of
            // the table bound as @SubcontractDoneMaterialResult. ID is int in this table while the
            // product table's ID is long.
            object[][] arraysd = new object[][] {
                new object[] {"ShowOrder",typeof(int)},
                new object[] {"ID",typeof(int)},
                new object[] {"PID",typeof(int)},
                new object[] {"ProductPID",typeof(int)},
                new object[] {"ProductBomID",typeof(int)},
                new object[] {"ProductItemID",typeof(int)},
                new object[] {"BomID",typeof(int)},
                new object[] {"ItemID",typeof(int)},
                new object[] {"IniTotalQty",typeof(decimal)},
                new object[] {"TotalQty",typeof(decimal)},
                new object[] {"AccountQty",typeof(decimal)},
                new object[] {"WorkShopQty",typeof(decimal)},
                new object[] {"SubcontractQty",typeof(decimal)},
                new object[] {"RequiredQty",typeof(decimal)},
                new object[] {"DoneQty",typeof(decimal)},
                new object[] {"ProductQty",typeof(decimal)},
                new object[] {"ProductDoneQty",typeof(decimal)},
                new object[] {"UsedQty",typeof(decimal)},
                new object[] {"RemainedQty",typeof(decimal)},
                new object[] {"Level",typeof(int)},
                new object[] {"ProductBomVersion",typeof(string)},
                new object[] {"Qty",typeof(decimal)},
                new object[] {"LossRate",typeof(decimal)},
                new object[] {"Remarks",typeof(string)},
                new object[] {"BillNumberID",typeof(long)},
                new object[] {"BillType",typeof(int)},
                new object[] {"RelativeProductRowID",typeof(int)},
                new object[] {"DealBID",typeof(int)},
                new object[] {"ClientBID",typeof(int)},
                new object[] {"UID",typeof(int)},
                new object[] {"MQty",typeof(decimal)},
                new object[] {"ReachQty",typeof(decimal)},
                new object[] {"UnReachQty",typeof(decimal)},
                new object[] {"UseQty",typeof(decimal)},
                new object[] {"MUID",typeof(int)},
                new object[] {"ProductFullName",typeof(string)},
                new object[] {"ProductUserCode",typeof(string)},
                new object[] {"MaterialFullName",typeof(string)},
                new object[] {"MaterialUserCode",typeof(string)},
                new object[] {"IFullName",typeof(string)},
                new object[] {"ItemTypeID",typeof(int)},
                new object[] {"CreateQty",typeof(decimal)}
            };


            DataTable dt = new DataTable();
            foreach (object[] m in arraysd)
            {
                string mName = m[0] as String;
                Type mType = m[1] as Type;
                dt.Columns.Add(mName, mType);
            }
            List<SubcontractDoneMaterial> SubcontractDoneMaterialList = new List<SubcontractDoneMaterial>();
            SubcontractDoneMaterialList = queryParams.SubcontractDoneMaterial;
            // A null material list gives an empty table that still has the full schema.
            if (SubcontractDoneMaterialList != null)
            {
                for (int i = 0; i < SubcontractDoneMaterialList.Count; i++)
                {
                    DataRow dr = dt.NewRow();
                    // Material rows take the list position as ShowOrder, unlike the product rows
                    // above, so materials get 0, 1, 2 and so on in list order.
                    dr["ShowOrder"] = i;
                    dr["PID"] = SubcontractDoneMaterialList[i].PID;
                    dr["ProductFullName"] = SubcontractDoneMaterialList[i].ProductFullName;
                    dr["ProductUserCode"] = SubcontractDoneMaterialList[i].ProductUserCode;
                    dr["MaterialFullName"] = SubcontractDoneMaterialList[i].MaterialFullName;
                    dr["MaterialUserCode"] = SubcontractDoneMaterialList[i].MaterialUserCode;
                    dr["ProductQty"] = SubcontractDoneMaterialList[i].ProductQty;
                    dr["ProductDoneQty"] = SubcontractDoneMaterialList[i].ProductDoneQty;
                    dr["BomID"] = SubcontractDoneMaterialList[i].BomID;
                    dr["ItemID"] = SubcontractDoneMaterialList[i].ItemID;
                    dr["IFullName"] = SubcontractDoneMaterialList[i].IFullName;
                    dr["ItemTypeID"] = SubcontractDoneMaterialList[i].ItemTypeID;
                    dr["Qty"] = SubcontractDoneMaterialList[i].Qty;
                    dr["TotalQty"] = SubcontractDoneMaterialList[i].TotalQty;
                    dr["AccountQty"] = SubcontractDoneMaterialList[i].AccountQty;
                    dr["WorkShopQty"] = SubcontractDoneMaterialList[i].WorkShopQty;
                    dr["SubcontractQty"] = SubcontractDoneMaterialList[i].SubcontractQty;
                    dr["DoneQty"] = SubcontractDoneMaterialList[i].DoneQty;
                    dr["MQty"] = SubcontractDoneMaterialList[i].MQty;
                    dr["ReachQty"] = SubcontractDoneMaterialList[i].ReachQty;
                    dr["UnReachQty"] = SubcontractDoneMaterialList[i].UnReachQty;
                    dr["UseQty"] = SubcontractDoneMaterialList[i].UseQty;
                    dr["BillNumberID"] = SubcontractDoneMaterialList[i].BillNumberID;
                    dr["BillType"] = SubcontractDoneMaterialList[i].BillType;
                    dr["RelativeProductRowID"] = SubcontractDoneMaterialList[i].RelativeProductRowID;
                    dr["Remarks"] = SubcontractDoneMaterialList[i].Remarks;
                    dr["ID"] = SubcontractDoneMaterialList[i].ID;
                    dr["DealBID"] = SubcontractDoneMaterialList[i].DealBID;
                    dr["ClientBID"] = SubcontractDoneMaterialList[i].ClientBID;
                    dr["UID"] = SubcontractDoneMaterialList[i].UID;
                    // LossRate, the Product* links and Level are copied as held on the entity;
                    // nothing is derived here.
                    dr["LossRate"] = SubcontractDoneMaterialList[i].LossRate;
                    dr["ProductPID"] = SubcontractDoneMaterialList[i].ProductPID;
                    dr["ProductBomID"] = SubcontractDoneMaterialList[i].ProductBomID;
                    dr["ProductItemID"] = SubcontractDoneMaterialList[i].ProductItemID;
                    dr["Level"] = SubcontractDoneMaterialList[i].Level;
                    dr["MUID"] = SubcontractDoneMaterialList[i].MUID;
                    dr["CreateQty"] = SubcontractDoneMaterialList[i].CreateQty;

                    // IniTotalQty, RequiredQty, ProductBomVersion, UsedQty and RemainedQty are
                    // never filled, so those columns stay DBNull in every row.
                    dt.Rows.Add(dr);
                }
            }
            SqlDbParameters param = new SqlDbParameters();
            // The same filters as the product provider are read from queryParams and passed
            // through AsEmptyIfNull.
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
            // ShowData is an int and is bound as it stands.
            param.Add("@ShowData", queryParams.ShowData);
            // Both tables are bound whole, each as a single parameter value.
            param.Add("@SubcontractDoneProductResult", dtM);
            param.Add("@SubcontractDoneMaterialResult", dt);
            // The operator id comes from the session, not from the parameter object; here it is
            // added after the two tables.
            param.Add("@intOPID", SessionManager.EID);

            // The context from the factory resolved with an empty key is disposed once the result
            // table has been returned.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                return db.QueryDataTable("WEB_SubcontractDoneMaterialCompute", param);
        }
    }
}
