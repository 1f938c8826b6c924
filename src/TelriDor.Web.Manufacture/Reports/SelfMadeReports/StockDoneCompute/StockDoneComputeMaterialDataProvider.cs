/*
 * Feeds the material grid of the stock matching report. The product and material rows held in the
 * parameter object are copied into two DataTables and sent, with the BOM level, compute mode and
 * session operator, to the WEB_StockDoneMaterialCompute stored procedure. The procedure's result
 * table becomes the grid data. The parameters are handed to the base constructor or replaced by
 * SetQueryParams, and Query reads them from the queryParams field only when it runs.
 * AddSummaryItems registers the quantity columns the grid totals, and reportName and GetType
 * identify this source to the report framework.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    /// <summary>
    /// 库存配套计算查询物料数据
    /// </summary>
    [Serializable]
    public class StockDoneComputeMaterialDataProvider : ReportMemoryDataSource<StockDoneComputeMaterialParam>
    {
        /// <summary>
        /// The base receives ConnectionUtils.GetSessionConnectionString as its connection source,
        /// which ties this data source to the current session's connection.
        /// </summary>
        public StockDoneComputeMaterialDataProvider(StockDoneComputeMaterialParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        public override string reportName()
        {
            // A fixed title for the material part of the stock matching report, the same on every
            // call.
            string aryReportNames = "库存配套计算-物料";
            return aryReportNames;
        }

        public override void SetQueryParams(StockDoneComputeMaterialParam queryParams)
        {
            // Replaces the whole parameter object, including both row lists and BomLevel, so the
            // next Query sends only what this object holds.
            this.queryParams = queryParams;
        }

        /// <summary>
        /// The report framework uses 3 to identify this memory-backed data source type.
        /// </summary>
        public override int GetType()
        {
            return 3;
        }

        /// <summary>
        /// 完成品查询绑定Summary
        /// </summary>
        /// <param name="items"></param>
        public override void AddSummaryItems(SummaryItemCollection items)
        {

            // Summary field names are lowercase versions of the result columns returned by the
            // stored procedure.
            items.Add("accountqty");
            items.Add("workshopqty");
            items.Add("subcontractqty");
            items.Add("totalqty");
            items.Add("qty");
            items.Add("requiredqty");

            // The base overload may add further summary items; the flags false and true and
            // UserConfigSetting.IsUseDefineTextSum are passed to it as they stand.
            AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);


            // The base class's own items are added after the six quantity columns and after the
            // overload's items.
            base.AddSummaryItems(items);
        }

        /// <summary>
        /// Builds two in-memory tables from the rows the client sent and passes them to
        /// WEB_StockDoneMaterialCompute as table-valued parameters. Column names and order must
        /// match the table types the procedure expects, otherwise the call fails.
        /// </summary>
        protected override DataTable Query()
        {
            // Each entry is a column name paired with its CLR type. The loop below adds them in
            // this order, which sets the column order of the product table-valued parameter.
            object[][] aryMemoryTables = new object[][]
            {
                 //绑定子物料配套计划表结构
                 new object[]{"RowIndex",typeof(int)},
                new object[]{"Selected",typeof(bool)},
                new object[]{"PID",typeof(int)},
                new object[]{"ProductFullName",typeof(string)},
                new object[]{"ProductUserCode",typeof(string)},
                new object[]{"BomID",typeof(int)},
                new object[]{"ItemID",typeof(int)},
                new object[]{"Qty",typeof(decimal)},
                new object[]{"TotalQty",typeof(decimal)},
                new object[]{"AccountQty",typeof(decimal)},
                new object[]{"WorkShopQty",typeof(decimal)},
                new object[]{"SubcontractQty",typeof(decimal)},
                new object[]{"DoneQty",typeof(decimal)}
            };
            DataTable dtOne = new DataTable();
            // Builds the empty product table from the name and type pairs, so adding, removing or
            // reordering an entry above changes the table shape the procedure receives.
            foreach (var aryTB in aryMemoryTables)
            {
                string strTbName = (string)aryTB[0];
                Type tbType = (Type)aryTB[1];
                dtOne.Columns.Add(strTbName, tbType);
            }
            //传入产品信息
            List<StockDoneProduct> productResult = new List<StockDoneProduct>();
            productResult = queryParams.StockDoneProduct;
            // A null product list sends an empty table, not a missing parameter.
            if (productResult != null)
            {
                // Adds one row per product, in the order of the list. RowIndex and Selected are
                // copied exactly as the client sent them.
                for (int i = 0; i < productResult.Count; i++)
                {
                    DataRow drNew = dtOne.NewRow();
                    drNew["RowIndex"] = productResult[i].RowIndex;
                    drNew["Selected"] = productResult[i].Selected;
                    drNew["PID"] = productResult[i].PID;
                    drNew["ProductFullName"] = productResult[i].ProductFullName;
                    drNew["ProductUserCode"] = productResult[i].ProductUserCode;
                    drNew["BomID"] = productResult[i].BomID;
                    drNew["ItemID"] = productResult[i].ItemID;
                    drNew["Qty"] = productResult[i].Qty;
                    drNew["TotalQty"] = productResult[i].TotalQty;
                    drNew["AccountQty"] = productResult[i].AccountQty;
                    drNew["WorkShopQty"] = productResult[i].WorkShopQty;
                    drNew["SubcontractQty"] = productResult[i].SubcontractQty;
                    drNew["DoneQty"] = productResult[i].DoneQty;
                    dtOne.Rows.Add(drNew);
                }
            }
            // This is the second column set, for the material table. The columns prefixed with
            // Product hold the product keys copied from each material row, next to the material's
            // own PID, BomID and ItemID.
            object[][] aryMemoryTables2 = new object[][]
            {
                //绑定物料信息库存配套物料计算明细表
                new object[]{"ShowOrder",typeof(int)},
                new object[]{"ID",typeof(long)},
                new object[]{"PID",typeof(int)},
                new object[]{"ProductPID",typeof(int)},
                new object[]{"ProductBomID",typeof(int)},
                new object[]{"ProductItemID",typeof(int)},
                new object[]{"BomID",typeof(int)},
                new object[]{"ItemID",typeof(int)},
                new object[]{"IniTotalQty",typeof(decimal)},
                new object[]{"TotalQty",typeof(decimal)},
                new object[]{"AccountQty",typeof(decimal)},
                new object[]{"WorkShopQty",typeof(decimal)},
                new object[]{"SubcontractQty",typeof(decimal)},
                new object[]{"RequiredQty",typeof(decimal)},
                new object[]{"DoneQty",typeof(decimal)},
                new object[]{"ProductQty",typeof(decimal)},
                new object[]{"ProductDoneQty",typeof(decimal)},
                new object[]{"UsedQty",typeof(decimal)},
                new object[]{"RemainedQty",typeof(decimal)},
                new object[]{"Level",typeof(int)},
                new object[]{"ProductBomVersion",typeof(string)},
                new object[]{"Qty",typeof(decimal)},
                new object[]{"LossRate",typeof(decimal)},
                new object[]{"Remarks",typeof(string)}
            };
            DataTable dtTwo = new DataTable();
            foreach (var aryTB in aryMemoryTables2)
            {
                string strTbName = (string)aryTB[0];
                Type tbType = (Type)aryTB[1];
                dtTwo.Columns.Add(strTbName, tbType);
            }
            List<StockDoneMaterial> materialResult = new List<StockDoneMaterial>();
            materialResult = queryParams.StockDoneMaterial;
            // Null material rows likewise produce an empty table.
            if (materialResult != null)
            {
                // Copies every material row field by field. A misspelled or missing column name
                // here throws when the row is filled, because indexing a DataRow by an unknown
                // column name raises an exception.
                for (int i = 0; i < materialResult.Count; i++)
                {
                    DataRow drNew = dtTwo.NewRow();

                    drNew["ShowOrder"] = materialResult[i].ShowOrder;
                    drNew["ID"] = materialResult[i].ID;
                    drNew["PID"] = materialResult[i].PID;
                    drNew["ProductPID"] = materialResult[i].ProductPID;
                    drNew["ProductBomID"] = materialResult[i].ProductBomID;
                    drNew["ProductItemID"] = materialResult[i].ProductItemID;
                    drNew["BomID"] = materialResult[i].BomID;
                    drNew["ItemID"] = materialResult[i].ItemID;
                    drNew["IniTotalQty"] = materialResult[i].IniTotalQty;
                    drNew["TotalQty"] = materialResult[i].TotalQty;
                    drNew["AccountQty"] = materialResult[i].AccountQty;
                    drNew["WorkShopQty"] = materialResult[i].WorkShopQty;
                    drNew["SubcontractQty"] = materialResult[i].SubcontractQty;
                    drNew["RequiredQty"] = materialResult[i].RequiredQty;
                    drNew["DoneQty"] = materialResult[i].DoneQty;
                    drNew["ProductQty"] = materialResult[i].ProductQty;
                    drNew["ProductDoneQty"] = materialResult[i].ProductDoneQty;
                    drNew["UsedQty"] = materialResult[i].UsedQty;
                    drNew["RemainedQty"] = materialResult[i].RemainedQty;
                    drNew["Level"] = materialResult[i].Level;
                    drNew["ProductBomVersion"] = materialResult[i].ProductBomVersion;
                    drNew["Qty"] = materialResult[i].Qty;
                    drNew["LossRate"] = materialResult[i].LossRate;
                    drNew["Remarks"] = materialResult[i].Remarks;
                    dtTwo.Rows.Add(drNew);
                }
            }

            //调用存储过程处理数据并返回
            var parameters = new SqlDbParameters();
            // BomLevel is passed unchanged. On the page it is the value Initialize copies from
            // pageParams.BomLevel.
            parameters.Add("@BomLevel", queryParams.BomLevel);
            // ComputeMode is never set by the page Initialize, so unless something else fills it,
            // it stays 0.
            parameters.Add("@ComputeMode", queryParams.ComputeMode);
            // The procedure receives the session operator, not the OperatorID property.
            parameters.Add("@OperatorID", SessionManager.EID);
            // These names must match the parameter names declared by WEB_StockDoneMaterialCompute,
            // and the tables must match its table types column for column.
            parameters.Add("@StockDoneProductResult", dtOne);
            parameters.Add("@StockDoneMaterialResult", dtTwo);
            // The context comes from the factory resolved through IocInstance, and the using block
            // disposes it after the query call returns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure's result set is returned as the grid's table with no further
                // shaping. The summary field names registered in AddSummaryItems must appear among
                // its columns.
                DataTable resultData = dbContext.QueryDataTable("WEB_StockDoneMaterialCompute", parameters, commandType: CommandType.StoredProcedure);
                return resultData;
            }
        }
    }
}
