/*
 * Imports products from spreadsheet rows in three stages. LoadVerify marks repeated barcodes and
 * forbidden characters, builds each product's price units (from one row through GetPriceList, or
 * by merging several rows), and flags whether a given parent product already exists. SaveExcelData
 * checks every product through PtypeImport on a task scheduler limited to ten at a time. The
 * results go into a failure list and a valid list under one static lock, and BatchImportPType then
 * writes all valid products in a single transaction. AfterLoad finishes with cleanup, a follow-up
 * procedure and a cache refresh. The constructor's four mode values steer every stage.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using TelriDor.PushMessageSDK;
using System.Threading.Tasks;
using System.Diagnostics;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// The four mode fields are set once in the constructor and are only read afterwards. Whichever
    /// instance runs LoadVerify, SaveExcelData and AfterLoad therefore applies the same settings in
    /// every stage and to every row.
    /// </summary>
    public class PtypeExcelTransfer : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// Being static, this lock serializes list writes across every instance in the process, not
        /// only within one import. AddItemToList and AddItemToReturnList both take it, so a failure
        /// and a valid row are never added at the same moment.
        /// </summary>
        private static object m_objLock = new object();
        private static object sqlLock = new object();
        int importmode;
        int dropmode;
        /// <summary>
        /// 0 means one sheet row per product, with units built row by row in LoadVerify. Any other
        /// value merges rows into products and lets a "message;rowId" error from the price-unit
        /// check name that row. The value 1 also changes which row PtypeImport reports, and it
        /// limits CheckEncode to the EntryCode column.
        /// </summary>
        int importtype;
        int infotype;
        int EID = TelriDor.Web.SessionManager.EID;
        object lockobj = new object();
        /// <summary>
        /// The connection string and configModule go to the base class. This class reads them back
        /// as connectionString for its own database contexts and as configModule when PtypeImport
        /// calls CustomDataDeal.
        /// </summary>
        public PtypeExcelTransfer(string connectionString, int importmode, int dropmode,int importtype ,int infotype, string configModule = "-1")
          : base(connectionString, configModule)
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
            this.importtype = importtype;
            this.infotype = infotype;
        }


        /// <summary>
        /// Rows are validated in parallel. All valid ones are then saved in one batch. The returned
        /// list holds only the failures.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> ExcelData)
        {
            // Collects the failures. Many tasks add to it at once, so every write goes through
            // AddItemToList and its lock, never a direct Add.
            List<ResultData> resultData = new List<ResultData>();
            // Collects the rows that passed every check, through AddItemToReturnList. Its order
            // follows task completion, not sheet order.
            var returnData = new List<IHashObject>();
            // The tasks are created but not started. The scheduler runs them with the concurrency
            // of 10 it is given.
            var ctl = new TaskScheduler.AsyncTaskScheduler<ResultData>(10);
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // One task per input row. An empty input gives an empty array, so nothing is queued,
            // nothing is saved and an empty failure list is returned.
            Task<ResultData>[] tasks = new Task<ResultData>[ExcelData.Count];
            for (int i = 0; i < ExcelData.Count; i++)
            {
                // The row is copied into a local inside the loop because the lambda runs later. If
                // it read ExcelData[i] instead, it would see the shared loop variable after the
                // loop ended, where i equals ExcelData.Count.
                var row = ExcelData[i];

                // The lambda's return value is never read. Only the side effects on resultData and
                // returnData reach the caller.
                tasks[i] = new Task<ResultData>(() =>
                {
                    // Each task reports through the shared lists, which is why it returns null.
                    PtypeImport(resultData, returnData, row);
                    return null;
                }, TaskCreationOptions.AttachedToParent);
            }
            // The whole array is handed over in one call. No task has run before this point, so
            // both shared lists are still empty here.
            ctl.QueueTask(tasks, null);

            // Both waits must finish before the batch save, so returnData holds every valid row.
            Task.WaitAll(tasks);

            // After this wait no task can still be adding to the lists, so reading
            // returnData.Count below sees the final set of valid rows.
            ctl.WaitTaskSchdulerComplited();

            sw.Stop();
            // Only rows that passed every check reach the batch save. If none passed, nothing is
            // written.
            if (returnData.Count > 0)
            {
                // Any error from the batch procedure or from the database is thrown out of this
                // call. SaveExcelData then ends with that exception, and the collected failure
                // list is not returned.
                BatchImportPType(returnData);
            }



            // Holds only failures, in the order the tasks added them. An empty list means every
            // row passed and, when there was at least one row, was saved.
            return resultData;

        }


        /// <summary>
        /// Saves all validated products, their units and their user-defined fields in one
        /// transaction. If the procedure reports an error, everything is rolled back and the
        /// procedure's message is thrown.
        /// </summary>
        public bool BatchImportPType(List<IHashObject> returnData)
        {
            // Never changes. The method either returns true after commit or throws.
            bool flag = true;
            // The column names and order must match the table type the batch procedure expects.
            string[] Properties = new string[] {"ParentUserCode", "UserCode", "FullName", "Name", "PyCode", "Standard", "Type", "ProducingArea", "IfUseGoodsNum",
                    "IsService", "PCID", "CostingMethod", "ItemTypeid", "KID", "CargoID", "ValidDays", "UsefulLifeDay", "BID", "Integral", "IfSerial", "SerialCount",
                    "Comment", "BuyTax", "SaleTax", "PicIds", "BrandId", "PQType", "PQRatio", "SubcontractTax", "IsOutBuy", "BuyPeriod", "IsSelfMade", "ProductionPeriod",
                    "IsSubcontract", "SubcontractPeriod", "WID", "FixedCostPrice", "SubcontractPrice", "WorkBID", "TurnoverDays", "ShowOrder", "StocktypeID", "GainitemID", "CostitemID" };

            // One row per valid product. It is sent as @tb_PType_Basic together with the unit and
            // user-defined tables, which link back to it by UserCode.
            DataTable PtypeDt = new DataTable();


            foreach (string item in Properties)
            {
                // Columns added by name alone default to the string type, so every value put into
                // these tables is held in a string column.
                PtypeDt.Columns.Add(item);
            }

            // One row per price unit of every product. A product with three units adds three rows
            // here, each carrying that product's UserCode.
            string[] PtypeUnitProperties = new string[] { "UserCode", "UID", "RateType", "UnitRate", "MinBuyQty", "IsBaseUnitID", "EntryCode", "PreBuyPrice1", "PreBuyPrice2",
                    "PreBuyPrice3",  "PreBuyPrice4",  "PreBuyPrice5",  "TopBuyPrice",  "PreSalePrice1" ,  "PreSalePrice2",  "PreSalePrice3",  "PreSalePrice4",  "PreSalePrice5" ,
                    "PreSalePrice6",  "PreSalePrice7",  "PreSalePrice8",  "PreSalePrice9",  "PreSalePrice10",  "RetailPrice",  "TopSalePrice",  "LowSalePrice", "ReferCostPrice", "IsSaleUnitId", "IsBuyUnitId",
                     "IsStockUnitId", "ShowOrder" };

            // Sent as @tb_PType_Price. Its column order must match the procedure's table type just
            // as the product table's does.
            var PtypeUnitDt = new DataTable();

            foreach (string item in PtypeUnitProperties)
            {
                PtypeUnitDt.Columns.Add(item);
            }

            // UserCode plus fifty user-defined fields, one row per product, sent as
            // @tb_PType_UserDefine.
            string[] PtypeUserDefineProperties = new string[] {"UserCode", "UD1", "UD2", "UD3", "UD4", "UD5", "UD6", "UD7", "UD8", "UD9", "UD10", "UD11", "UD12", "UD13",
                "UD14", "UD15", "UD16", "UD17", "UD18", "UD19", "UD20", "UD21", "UD22", "UD23", "UD24", "UD25", "UD26", "UD27", "UD28", "UD29", "UD30", "UD31", "UD32", "UD33",
                "UD34", "UD35", "UD36", "UD37", "UD38", "UD39", "UD40", "UD41", "UD42", "UD43", "UD44", "UD45", "UD46", "UD47", "UD48", "UD49", "UD50"};
            var PtypeUserDefineDt = new DataTable();

            foreach (string item in PtypeUserDefineProperties)
            {
                PtypeUserDefineDt.Columns.Add(item);
            }




            // Each valid row adds exactly one product row, one user-defined row and as many unit
            // rows as its processed unit list holds.
            for (int i = 0; i < returnData.Count; i++)
            {
                // Both rows are created from their own tables up front. They are added to those
                // tables only after all their fields are set.
                var dtRow = PtypeDt.NewRow();
                var dtUserRow = PtypeUserDefineDt.NewRow();

                var entity = returnData[i];
                // The keys are lower-case because the entity is the result row of the product
                // check procedure, which DataPreCheck put in place of the sheet row. A column
                // missing from that procedure's result would show up here.
                dtRow["ParentUserCode"] = entity["parentusercode"];
                dtRow["UserCode"] = entity["usercode"];
                dtRow["FullName"] = entity["fullname"];
                dtRow["Name"] = entity["name"];
                dtRow["PyCode"] = entity["pycode"];
                dtRow["Standard"] = entity["standard"];
                dtRow["Type"] = entity["type"];
                dtRow["ProducingArea"] = entity["producingarea"];
                dtRow["IfUseGoodsNum"] = entity["ifusegoodsnum"];
                dtRow["IsService"] = entity["isservice"];
                dtRow["PCID"] = entity["pcid"];
                dtRow["CostingMethod"] = entity["costingmethod"];
                dtRow["ItemTypeid"] = entity["itemtypeid"];
                dtRow["KID"] = entity["kid"];
                dtRow["CargoID"] = entity["cargoid"];
                dtRow["ValidDays"] = entity["validdays"];
                dtRow["UsefulLifeDay"] = entity["usefullifeday"];
                dtRow["BID"] = entity["bid"];
                dtRow["Integral"] = entity["integral"];
                dtRow["IfSerial"] = entity["ifserial"];
                dtRow["SerialCount"] = entity["serialcount"];
                dtRow["Comment"] = entity["comment"];
                dtRow["BuyTax"] = entity["buytax"];
                dtRow["SaleTax"] = entity["saletax"];
                dtRow["PicIds"] = entity["picids"];
                dtRow["BrandId"] = entity["brandid"];
                dtRow["PQType"] = entity["pqtype"];
                dtRow["PQRatio"] = entity["pqratio"];
                dtRow["SubcontractTax"] = entity["subcontracttax"];
                dtRow["IsOutBuy"] = entity["isoutbuy"];
                dtRow["BuyPeriod"] = entity["buyperiod"];
                dtRow["IsSelfMade"] = entity["isselfmade"];
                dtRow["ProductionPeriod"] = entity["productionperiod"];
                dtRow["IsSubcontract"] = entity["issubcontract"];
                dtRow["SubcontractPeriod"] = entity["subcontractperiod"];
                dtRow["WID"] = entity["wid"];
                dtRow["FixedCostPrice"] = entity["fixedcostprice"];
                dtRow["SubcontractPrice"] = entity["subcontractprice"];
                dtRow["WorkBID"] = entity["workbid"];
                dtRow["TurnoverDays"] = entity["turnoverdays"];
                // The key is read as "ShowOrder", the name DataPreCheck writes, unlike the
                // lower-case keys around it.
                dtRow["ShowOrder"] = entity["ShowOrder"];
                dtRow["StocktypeID"] = entity["stocktypeid"];
                dtRow["GainitemID"] = entity["gainitemid"];
                dtRow["CostitemID"] = entity["costitemid"];

                // The product row is added before its units, but each table is sent whole, so the
                // order of adds across tables does not matter to the procedure.
                PtypeDt.Rows.Add(dtRow);



                // DataPreCheck stores the processed units under this key, so every valid row has
                // it.
                var PtypePriceUnits = (List<IHashObject>)entity["PtypePriceUnits"];


                // An empty unit list adds no unit rows, but the product and user-defined rows are
                // still written.
                for (int j = 0; j < PtypePriceUnits.Count; j++)
                {
                    var PtypePriceUnitRow = PtypeUnitDt.NewRow();
                    // Each unit is one result row of the price-unit procedure, so its keys are
                    // again that procedure's lower-case column names.
                    var unitEntity = PtypePriceUnits[j];

                    PtypePriceUnitRow["UserCode"] = unitEntity["usercode"];
                    PtypePriceUnitRow["UID"] = unitEntity["uid"];
                    PtypePriceUnitRow["RateType"] = unitEntity["ratetype"];
                    PtypePriceUnitRow["UnitRate"] = unitEntity["unitrate"];
                    PtypePriceUnitRow["MinBuyQty"] = unitEntity["minbuyqty"];
                    // The key and column names differ here: isbaseunit fills IsBaseUnitID, and the
                    // sale, buy and stock flags below do the same with an added "Id".
                    PtypePriceUnitRow["IsBaseUnitID"] = unitEntity["isbaseunit"];
                    PtypePriceUnitRow["EntryCode"] = unitEntity["entrycode"];
                    PtypePriceUnitRow["PreBuyPrice1"] = unitEntity["prebuyprice1"];
                    PtypePriceUnitRow["PreBuyPrice2"] = unitEntity["prebuyprice2"];
                    PtypePriceUnitRow["PreBuyPrice3"] = unitEntity["prebuyprice3"];
                    PtypePriceUnitRow["PreBuyPrice4"] = unitEntity["prebuyprice4"];
                    PtypePriceUnitRow["PreBuyPrice5"] = unitEntity["prebuyprice5"];
                    PtypePriceUnitRow["TopBuyPrice"] = unitEntity["topbuyprice"];
                    PtypePriceUnitRow["PreSalePrice1"] = unitEntity["presaleprice1"];
                    PtypePriceUnitRow["PreSalePrice2"] = unitEntity["presaleprice2"];
                    PtypePriceUnitRow["PreSalePrice3"] = unitEntity["presaleprice3"];
                    PtypePriceUnitRow["PreSalePrice4"] = unitEntity["presaleprice4"];
                    PtypePriceUnitRow["PreSalePrice5"] = unitEntity["presaleprice5"];
                    PtypePriceUnitRow["PreSalePrice6"] = unitEntity["presaleprice6"];
                    PtypePriceUnitRow["PreSalePrice7"] = unitEntity["presaleprice7"];
                    PtypePriceUnitRow["PreSalePrice8"] = unitEntity["presaleprice8"];
                    PtypePriceUnitRow["PreSalePrice9"] = unitEntity["presaleprice9"];
                    PtypePriceUnitRow["PreSalePrice10"] = unitEntity["presaleprice10"];
                    PtypePriceUnitRow["RetailPrice"] = unitEntity["retailprice"];
                    PtypePriceUnitRow["TopSalePrice"] = unitEntity["topsaleprice"];
                    PtypePriceUnitRow["LowSalePrice"] = unitEntity["lowsaleprice"];
                    PtypePriceUnitRow["ReferCostPrice"] = unitEntity["refercostprice"];
                    PtypePriceUnitRow["IsSaleUnitId"] = unitEntity["issaleunit"];
                    PtypePriceUnitRow["IsBuyUnitId"] = unitEntity["isbuyunit"];
                    PtypePriceUnitRow["IsStockUnitId"] = unitEntity["isstockunit"];
                    // Units are ordered as they appear in the list, starting at 1.
                    PtypePriceUnitRow["ShowOrder"] = j + 1;

                    // The unit row count can grow beyond the product count, and the procedure
                    // relates the two only through UserCode.
                    PtypeUnitDt.Rows.Add(PtypePriceUnitRow);
                }

                // DataTable column lookup ignores case when there is no exact match, so "Usercode"
                // finds the UserCode column.
                dtUserRow["Usercode"] = entity["usercode"];
                // The values come from the check result's lower-case ud keys. DataPreCheck sent
                // the sheet's costom values to the check as @UD parameters, so the procedure's
                // result is what supplies these.
                dtUserRow["UD1"] = entity["ud1"];
                dtUserRow["UD2"] = entity["ud2"];
                dtUserRow["UD3"] = entity["ud3"];
                dtUserRow["UD4"] = entity["ud4"];
                dtUserRow["UD5"] = entity["ud5"];
                dtUserRow["UD6"] = entity["ud6"];
                dtUserRow["UD7"] = entity["ud7"];
                dtUserRow["UD8"] = entity["ud8"];
                dtUserRow["UD9"] = entity["ud9"];
                dtUserRow["UD10"] = entity["ud10"];
                dtUserRow["UD11"] = entity["ud11"];
                dtUserRow["UD12"] = entity["ud12"];
                dtUserRow["UD13"] = entity["ud13"];
                dtUserRow["UD14"] = entity["ud14"];
                dtUserRow["UD15"] = entity["ud15"];
                dtUserRow["UD16"] = entity["ud16"];
                dtUserRow["UD17"] = entity["ud17"];
                dtUserRow["UD18"] = entity["ud18"];
                dtUserRow["UD19"] = entity["ud19"];
                dtUserRow["UD20"] = entity["ud20"];
                dtUserRow["UD21"] = entity["ud21"];
                dtUserRow["UD22"] = entity["ud22"];
                dtUserRow["UD23"] = entity["ud23"];
                dtUserRow["UD24"] = entity["ud24"];
                dtUserRow["UD25"] = entity["ud25"];
                dtUserRow["UD26"] = entity["ud26"];
                dtUserRow["UD27"] = entity["ud27"];
                dtUserRow["UD28"] = entity["ud28"];
                dtUserRow["UD29"] = entity["ud29"];
                dtUserRow["UD30"] = entity["ud30"];
                dtUserRow["UD31"] = entity["ud31"];
                dtUserRow["UD32"] = entity["ud32"];
                dtUserRow["UD33"] = entity["ud33"];
                dtUserRow["UD34"] = entity["ud34"];
                dtUserRow["UD35"] = entity["ud35"];
                dtUserRow["UD36"] = entity["ud36"];
                dtUserRow["UD37"] = entity["ud37"];
                dtUserRow["UD38"] = entity["ud38"];
                dtUserRow["UD39"] = entity["ud39"];
                dtUserRow["UD40"] = entity["ud40"];
                dtUserRow["UD41"] = entity["ud41"];
                dtUserRow["UD42"] = entity["ud42"];
                dtUserRow["UD43"] = entity["ud43"];
                dtUserRow["UD44"] = entity["ud44"];
                dtUserRow["UD45"] = entity["ud45"];
                dtUserRow["UD46"] = entity["ud46"];
                dtUserRow["UD47"] = entity["ud47"];
                dtUserRow["UD48"] = entity["ud48"];
                dtUserRow["UD49"] = entity["ud49"];
                dtUserRow["UD50"] = entity["ud50"];

                // After the loop, all three tables are complete, and they are sent together in one
                // procedure call.
                PtypeUserDefineDt.Rows.Add(dtUserRow);



            }


            // The lock is static, so batch saves from all instances in this process run one at a
            // time.
            lock (sqlLock)
            {
                // A fresh context is opened for the batch save, separate from the contexts each
                // validation task used.
                using (var dbContext = new TelriDor.DbConnection.DbContext(connectionString))
                {

                    try
                    {
                        // Starting the transaction first puts the procedure, the channel messages
                        // and the commit or rollback on one transaction.
                        dbContext.BeginTransaction();
                        var dbParam = new TelriDor.DbConnection.SqlDbParameters();
                        // importmode goes to @intIsAdd here, while the product check received it
                        // as @ImportMode.
                        dbParam.Add("@intDropMode", dropmode);
                        dbParam.Add("@intIsAdd", importmode);
                        // The DataTables are passed as table-valued parameters, so the procedure
                        // receives every product in one call instead of one call per row.
                        dbParam.Add("@tb_PType_Basic", PtypeDt);
                        dbParam.Add("@tb_PType_Price", PtypeUnitDt);
                        // EID was fixed when this instance was built, so the whole batch is
                        // written under that operator.
                        dbParam.Add("@eid", EID);
                        dbParam.Add("@tb_PType_UserDefine", PtypeUserDefineDt);
                        // The procedure signals failure with a negative return and puts the text
                        // in @strMsg.
                        dbParam.Add("@intReturn", value: 0, DbType.Int32, ParameterDirection.Output, null);
                        dbParam.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output, null);

                        // The result table lists the products the procedure touched. Its PID and
                        // type columns drive the channel messages below.
                        DataTable result = dbContext.QueryDataTable("GP_BatchImportPTypeDT", dbParam, dbContext.Transaction, 3600, CommandType.StoredProcedure, true);
                        // Output parameters are read only after the call has returned, so
                        // @intReturn reflects the finished procedure.
                        if (dbParam.Get<int>("@intReturn") < 0)
                        {
                            dbContext.Rollback();
                            throw new Exception(dbParam.Get<string>("@strMsg"));
                        }

                        // Channel messages are sent before Commit, inside the transaction.
                        if (UserConfigSetting.isallchannel == true && result.Rows.Count > 0)
                        {
                            // One sender instance serves every result row in this loop.
                            SendPostMessage smsp = new SendPostMessage();


                            foreach (DataRow dr in result.Rows)
                            {
                                // The PID is parsed from its string form, so a non-numeric value
                                // throws, which leads to the rollback below.
                                int PID = Convert.ToInt32(dr["PID"].ToString());
                                // Type "0" marks an added product. Its parent is also sent an
                                // update.
                                if (dr["type"].ToString() == "0")
                                {

                                    // A new product sends an add for itself and an update for its
                                    // parent, so a parent's view is refreshed when a child
                                    // appears.
                                    smsp.QQDSendMessage(PID, "goods", "add");
                                    // Parid yields 0 when the product has no parent row.
                                    int parid = this.Parid(PID);
                                    smsp.QQDSendMessage(parid, "goods", "update");

                                }
                                else
                                {
                                    // Any type other than "0" sends only an update for the product
                                    // itself.
                                    smsp.QQDSendMessage(PID, "goods", "update");
                                }
                            }
                        }

                        // Commit runs only after every message has been sent. An exception from a
                        // send rolls the whole batch back.
                        dbContext.Commit();

                        return flag;
                    }
                    catch (Exception ex)
                    {
                        // The catch handles both the procedure's own error and any database or
                        // message failure. Everything is rolled back and the exception goes to
                        // SaveExcelData's caller.
                        dbContext.Rollback();
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// The lock is static, so the lists stay consistent while the import tasks run in parallel.
        /// </summary>
        public void AddItemToList(List<ResultData> lst, ResultData info)
        {
            // Same static lock as AddItemToReturnList, so no two writes to the shared lists ever
            // overlap.
            lock (m_objLock)
            {
                lst.Add(info);
            }
        }


        /// <summary>
        /// Takes the same static lock as AddItemToList rather than a lock of its own.
        /// </summary>
        public void AddItemToReturnList(List<IHashObject> lst, IHashObject info)
        {
            lock (m_objLock)
            {
                lst.Add(info);
            }
        }


        /// <summary>
        /// Validates one row and adds it either to the failures or to the rows to save.
        /// </summary>
        private void PtypeImport(List<ResultData> resultData, List<IHashObject> Data, IHashObject row)
        {
            // Replaced below for a failure. A valid row never uses it.
            ResultData resultdata = new ResultData();
            IHashObject retRows = new HashObject();

            // A row that already failed the sheet checks skips the custom processing and keeps its
            // message.
            if (string.IsNullOrEmpty(row.GetValue<string>("ErrMsg")))
            {
                // CustomDataDeal returns a new object that replaces the row, so the sheet's RowId
                // is read from that result on the next line.
                retRows = CustomDataDeal(row, configModule);
                // ErrorRowId starts as the sheet row. DataPreCheck may change it.
                retRows["ErrorRowId"] = retRows.GetValue<int>("RowId", 0);
            }
            else
            {
                // A failed row keeps its original object, and with it the message from LoadVerify
                // or GetPriceList.
                retRows = row;
                if (!retRows.Keys.Contains("ReturnID"))
                {
                    // A ReturnID of -2 is what marks the row as failed below.
                    retRows["ReturnID"] = -2;
                }
            }

            // CustomDataDeal may itself set ErrMsg. Only rows that are still clean go on to the
            // database checks.
            if (string.IsNullOrEmpty(retRows.GetValue<string>("ErrMsg", "")))
            {
                // DataPreCheck always writes ErrMsg, ReturnID and ErrorRowId. After it, a clean
                // row has ReturnID 0 and goes to the valid list below.
                retRows = DataPreCheck(retRows);
            }

            // A missing ReturnID counts as a failure.
            if (retRows.GetValue<int>("ReturnID", -2) == -2)
            {
                // ErrorRowId -1 means the row had no RowId, so the sheet order saved in ShowOrder
                // is used.
                if (retRows.GetValue<int>("ErrorRowId", 0) == -1)
                {
                    retRows["ErrorRowId"] = retRows.GetValue<int>("ShowOrder", 0);
                }


                // Multi-row imports, and rows without RowId, report the row where the error was
                // found. Otherwise the product's own row is reported.
                if (importtype ==1 || !retRows.Keys.Contains("RowId"))
                {
                    // Example: in a multi-row import where the price-unit check reported row 12,
                    // RowID is 12, even if the product started on row 10.
                    resultdata = new ResultData()
                    {
                        RowID = retRows.GetValue<int>("ErrorRowId", 0),
                        ReturnID = retRows.GetValue<int>("ReturnID"),
                        ErrMsg = retRows.GetValue<string>("ErrMsg")
                    };
                }
                else
                {
                    // Single-row imports that do have a RowId report that RowId, even if a
                    // price-unit error named some other row.
                    resultdata = new ResultData()
                    {
                        RowID = retRows.GetValue<int>("RowId", 0),
                        ReturnID = retRows.GetValue<int>("ReturnID"),
                        ErrMsg = retRows.GetValue<string>("ErrMsg")
                    };
                }
                // The failure is recorded first. In multi-row imports the generic failures for the
                // product's other rows follow it.
                AddItemToList(resultData, resultdata);
                // The units are read from the original row, not from retRows. That is because
                // retRows may have been replaced by a check result whose units are hash objects
                // rather than PtypePriceUnits.
                var priceUnits = row.GetValue<List<PtypePriceUnits>>("PtypePriceUnits").ToList();


                // In multi-row imports a product spans several sheet rows. Every row other than
                // the failing one gets a generic failure, so the whole product is shown as
                // rejected.
                if (importtype == 1)
                {
                    // Example: units with RowId 5, 6 and 7 and ErrorRowId 6 give generic failures
                    // for rows 5 and 7. Row 6 already carries the real message.
                    priceUnits.ForEach(priceunit =>
                    {
                        // ErrorRowId is read inside the loop each time. It does not change during
                        // the loop, so every unit is compared against the same row.
                        if (priceunit.RowId != retRows.GetValue<int>("ErrorRowId"))
                        {
                            ResultData retdata = new ResultData()
                            {
                                RowID = priceunit.RowId,
                                ReturnID = -2,
                                ErrMsg = "导入验证失败！"
                            };
                            AddItemToList(resultData, retdata);
                        }
                    });
                }

            }
            else
            {
                // Only valid rows are collected for saving.
                AddItemToReturnList(Data, retRows);
            }
        }

        /// <summary>
        /// Builds a map from a unit key to that unit's barcode entry. The base barcode comes only
        /// from entrycode, and extra units 1 to 3 come from their extuniteid and entrycode pairs.
        /// </summary>
        private Dictionary<string, MultCodeEntity> EntryCodeTransfer(IHashObject data)
        {
            Dictionary<string, MultCodeEntity> rtn = new Dictionary<string, MultCodeEntity>();
            MultCodeEntity baseUnit;
            List<string> baseEntries;
            // The base entry is added only when the row has a non-empty entrycode. Without one the
            // map holds only extra units.
            if (!string.IsNullOrEmpty(data.GetValue<string>("entrycode", "")))
            {
                baseUnit = new MultCodeEntity();
                baseEntries = new List<string> { data.GetValue<string>("entrycode", "") };
                baseUnit.Codes = baseEntries;
                // The base unit's barcode is keyed as "-1". The extra units are keyed by their
                // UId.
                baseUnit.UId = -1;
                baseUnit.DefaultCode = data.GetValue<string>("entrycode", "");
                // The base key is the string "-1", matching the UId of -1 set above.
                rtn.Add("-1", baseUnit);
            }

            // An extra unit is added whenever its id is present, whatever its barcode. Codes and
            // DefaultCode then hold the same single value.
            if (data.GetValue<int?>("extuniteid1") != null)
            {
                MultCodeEntity entity = new MultCodeEntity();
                List<string> entryCode1 = new List<string> { data.GetValue<string>("entrycode1", "") };
                entity.Codes = entryCode1;
                entity.UId = data.GetValue<int>("extuniteid1");
                entity.DefaultCode = data.GetValue<string>("entrycode1", "");
                // Dictionary.Add throws if two extra units share a UId, or if a UId equals -1.
                rtn.Add(entity.UId.ToString(), entity);
            }

            if (data.GetValue<int?>("extuniteid2") != null)
            {
                MultCodeEntity entity = new MultCodeEntity();
                List<string> entryCode1 = new List<string> { data.GetValue<string>("entrycode2", "") };
                entity.Codes = entryCode1;
                entity.UId = data.GetValue<int>("extuniteid2");
                entity.DefaultCode = data.GetValue<string>("entrycode2", "");
                rtn.Add(entity.UId.ToString(), entity);
            }

            if (data.GetValue<int?>("extuniteid3") != null)
            {
                MultCodeEntity entity = new MultCodeEntity();
                List<string> entryCode1 = new List<string> { data.GetValue<string>("entrycode3", "") };
                entity.Codes = entryCode1;
                entity.UId = data.GetValue<int>("extuniteid3");
                entity.DefaultCode = data.GetValue<string>("entrycode3", "");
                rtn.Add(entity.UId.ToString(), entity);
            }

            return rtn;
        }

        /// <summary>
        /// Builds the assistant unit list. With double units on, each of assistant units 1 to 3 is
        /// added when its id is present. The rate falls back to 1 when GetValue supplies its
        /// default.
        /// </summary>
        private List<PTypeAssistUnitEntity> PTypeAssistUnitEntityTransfer(IHashObject data)
        {
            List<PTypeAssistUnitEntity> rtn = new List<PTypeAssistUnitEntity>();
            // With double units off, the three assistant columns are ignored entirely, and the
            // base unit fallback below is always used.
            if (UserConfigSetting.DoubleUnit)
            {
                if (data.GetValue<int?>("assistantuniteid1") != null)
                {

                    PTypeAssistUnitEntity entity = new PTypeAssistUnitEntity
                    {
                        UId = data.GetValue<int>("assistantuniteid1", 0),
                        UnitRate = data.GetValue<decimal>("assistantuniterate1", 1m)
                    };
                    rtn.Add(entity);
                }

                if (data.GetValue<int?>("assistantuniteid2") != null)
                {
                    PTypeAssistUnitEntity entity = new PTypeAssistUnitEntity
                    {
                        UId = data.GetValue<int>("assistantuniteid2", 0),
                        UnitRate = data.GetValue<decimal>("assistantuniterate2", 1m)
                    };
                    rtn.Add(entity);
                }

                if (data.GetValue<int?>("assistantuniteid3") != null)
                {
                    PTypeAssistUnitEntity entity = new PTypeAssistUnitEntity
                    {
                        UId = data.GetValue<int>("assistantuniteid3", 0),
                        UnitRate = data.GetValue<decimal>("assistantuniterate3", 1m)
                    };
                    rtn.Add(entity);
                }
            }

            // Without double units, or when none are given, the base unit with rate 1 is returned,
            // so the list is never empty.
            if (rtn.Count == 0)
            {
                PTypeAssistUnitEntity entity = new PTypeAssistUnitEntity();

                // The fallback uses the base unit's id, or 0 when GetValue supplies its default.
                entity.UId = data.GetValue<int>("baseunitid", 0);
                entity.UnitRate = 1m;
                rtn.Add(entity);
            }

            return rtn;
        }

        /// <summary>
        /// Builds the unit list. The base unit comes first, followed by the floating, sale, buy and
        /// stock units when double units are on, and then the extra units.
        /// </summary>
        private List<PTypeUnitEntity> PTypeUnitEntityTransfer(IHashObject data)
        {

            // rowindex numbers the units added after the base unit, starting at 1. Example: with
            // floating and sale units present, they get __rowIndex 1 and 2, and a buy unit would
            // get 3.
            int rowindex = 1;
            List<PTypeUnitEntity> rtn = new List<PTypeUnitEntity>();
            // The base unit's rate comes from rowindex, which is still 1 here, so the base rate is
            // always 1.
            PTypeUnitEntity baseUnit = new PTypeUnitEntity
            {
                __rowIndex = 0,
                UId = data.GetValue<int>("baseunitid", 0),
                UserCode = data.GetValue<string>("baseunitecode", ""),
                EntryCode = "",
                UnitRate = rowindex,
                RateType = 0,
                IsBaseUnitId = true,
                IsUse = true,
                PreBuyPrice1 = data.GetValue<decimal>("prebuyprice1", 0),
                PreBuyPrice2 = data.GetValue<decimal>("prebuyprice2", 0),
                PreBuyPrice3 = data.GetValue<decimal>("prebuyprice3", 0),
                PreBuyPrice4 = data.GetValue<decimal>("prebuyprice4", 0),
                PreBuyPrice5 = data.GetValue<decimal>("prebuyprice5", 0),
                LowSalePrice = data.GetValue<decimal>("lowsaleprice", 0),
                RetailPrice = data.GetValue<decimal>("retailprice", 0),
                TopBuyPrice = data.GetValue<decimal>("topbuyprice", 0),
                TopSalePrice = data.GetValue<decimal>("topsaleprice", 0),
                PreSalePrice1 = data.GetValue<decimal>("presaleprice1", 0),
                PreSalePrice2 = data.GetValue<decimal>("presaleprice2", 0),
                PreSalePrice3 = data.GetValue<decimal>("presaleprice3", 0),
                PreSalePrice4 = data.GetValue<decimal>("presaleprice4", 0),
                PreSalePrice5 = data.GetValue<decimal>("presaleprice5", 0),
                PreSalePrice6 = data.GetValue<decimal>("presaleprice6", 0),
                PreSalePrice7 = data.GetValue<decimal>("presaleprice7", 0),
                PreSalePrice8 = data.GetValue<decimal>("presaleprice8", 0),
                PreSalePrice9 = data.GetValue<decimal>("presaleprice9", 0),
                PreSalePrice10 = data.GetValue<decimal>("presaleprice10", 0)
            };

            // The base unit takes the barcode of the first extra unit whose code matches its own.
            if (baseUnit.UserCode == data.GetValue<string>("extunitecode1", ""))
            {
                baseUnit.EntryCode = data.GetValue<string>("entrycode1", "");
            }
            else if (baseUnit.UserCode == data.GetValue<string>("extunitecode2", ""))
            {
                baseUnit.EntryCode = data.GetValue<string>("entrycode2", "");
            }
            else if (baseUnit.UserCode == data.GetValue<string>("extunitecode3", ""))
            {
                baseUnit.EntryCode = data.GetValue<string>("entrycode3", "");
            }
            else
            {
                baseUnit.EntryCode = "";
            }
            // The base unit is always first in the list, whether or not double units are on.
            rtn.Add(baseUnit);

            // Without double units the method returns only the base unit, and the floating, sale,
            // buy, stock and extra columns are not read.
            if (UserConfigSetting.DoubleUnit)
            {
                // Only the floating unit uses rate type 1. The sale, buy, stock and extra units
                // use 0.
                int rateType = 1;
                // Each optional unit below is added only when its id is present, and rowindex
                // advances only for units actually added.
                if (data.GetValue<int?>("FloatUID") != null)
                {

                    // The floating unit takes its code and rate from the assistant columns, and
                    // its rate falls back to 1 when GetValue supplies its default.
                    PTypeUnitEntity floatUnit = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("FloatUID", 0),
                        UserCode = data.GetValue<string>("assistantunitecode", ""),
                        EntryCode = "",
                        UnitRate = data.GetValue<decimal>("assistantuniterate", 1m),
                        RateType = rateType,
                        IsUse = true,
                        __rowIndex = rowindex
                    };
                    rtn.Add(floatUnit);
                    rowindex++;
                }

                // Sale, buy and stock units carry no prices or barcode here. Prices are set only
                // on the base unit.
                if (data.GetValue<int?>("saleunitid") != null)
                {
                    PTypeUnitEntity saleunit = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("saleunitid", 0),
                        UserCode = data.GetValue<string>("saleunitecode", ""),
                        EntryCode = "",
                        UnitRate = data.GetValue<decimal>("saleuniterate", 1m),
                        RateType = 0,
                        IsUse = true,
                        __rowIndex = rowindex
                    };
                    rtn.Add(saleunit);
                    rowindex++;
                }

                // Same pattern as the sale unit, read from the buy columns.
                if (data.GetValue<int?>("buyunitid") != null)
                {

                    PTypeUnitEntity buyunit = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("buyunitid", 0),
                        UserCode = data.GetValue<string>("buyunitecode", ""),
                        EntryCode = "",
                        UnitRate = data.GetValue<decimal>("buyuniterate", 1m),
                        RateType = 0,
                        IsUse = true,
                        __rowIndex = rowindex
                    };
                    rtn.Add(buyunit);
                    rowindex++;
                }

                // Same pattern again, read from the stock columns.
                if (data.GetValue<int?>("stockunitid") != null)
                {
                    PTypeUnitEntity stockunit = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("stockunitid", 0),
                        UserCode = data.GetValue<string>("stockunitecode", ""),
                        EntryCode = "",
                        UnitRate = data.GetValue<decimal>("stockuniterate", 1m),
                        RateType = 0,
                        IsUse = true,
                        __rowIndex = rowindex
                    };
                    rtn.Add(stockunit);
                    rowindex++;
                }

                // Duplicates with the same UId, rate type and entry code collapse to the first
                // one. The base unit is added first, so it wins over an identical sale, buy or
                // stock unit.
                rtn = rtn.GroupBy(p => new { p.UId, p.RateType, p.EntryCode }).Select(g => g.First()).ToList<PTypeUnitEntity>();

                // The extra units are added after the grouping, so they are never collapsed into
                // earlier units. They replace earlier units by UId instead.
                if (data.GetValue<int?>("extuniteid1") != null)
                {
                    PTypeUnitEntity extUnit1 = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("extuniteid1", 0),
                        UserCode = data.GetValue<string>("extunitecode1", ""),
                        EntryCode = data.GetValue<string>("entrycode1", ""),
                        UnitRate = data.GetValue<decimal>("extuniterate1", 1m),
                        RateType = 0,
                        IsUse = true,
                        __rowIndex = rowindex
                    };
                    // An extra unit replaces every earlier unit with the same UId, the base unit
                    // included. Its entry code and rate then win.
                    List<PTypeUnitEntity> dlts = rtn.Where(it => it.UId == extUnit1.UId).ToList();
                    if (dlts.Count > 0)
                    {
                        foreach (var it in dlts)
                        {
                            rtn.Remove(it);
                        }
                    }
                    // The replacing unit is appended at the end, so removal moves that UId to the
                    // back of the list. Example: base 5, sale 7, ext1 7 gives the order base 5,
                    // ext1 7.
                    rtn.Add(extUnit1);
                    rowindex++;
                }

                if (data.GetValue<int?>("extuniteid2") != null)
                {

                    PTypeUnitEntity extUnit2 = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("extuniteid2", 0),
                        UserCode = data.GetValue<string>("extunitecode2", ""),
                        EntryCode = data.GetValue<string>("entrycode2", ""),
                        UnitRate = data.GetValue<decimal>("extuniterate2", 1m),
                        RateType = 0,
                        IsUse = true,
                        __rowIndex = rowindex
                    };

                    // The same replacement applies to the second extra unit, and it can also
                    // replace the first extra unit when their UIds match.
                    List<PTypeUnitEntity> dlts = rtn.Where(it => it.UId == extUnit2.UId).ToList();
                    if (dlts.Count > 0)
                    {
                        foreach (var it in dlts)
                        {
                            rtn.Remove(it);
                        }
                    }
                    rtn.Add(extUnit2);
                    rowindex++;
                }

                if (data.GetValue<int?>("extuniteid3") != null)
                {
                    PTypeUnitEntity extUnit3 = new PTypeUnitEntity
                    {
                        UId = data.GetValue<int>("extuniteid3", 0),
                        UserCode = data.GetValue<string>("extunitecode3", ""),
                        EntryCode = data.GetValue<string>("entrycode3", ""),
                        UnitRate = data.GetValue<decimal>("extuniterate3", 1m),
                        RateType = 0,
                        IsUse = true,
                        __rowIndex = rowindex
                    };
                    // The third extra unit follows the same replacement rule. rowindex is not
                    // advanced afterwards because no unit follows.
                    List<PTypeUnitEntity> dlts = rtn.Where(it => it.UId == extUnit3.UId).ToList();
                    if (dlts.Count > 0)
                    {
                        foreach (var it in dlts)
                        {
                            rtn.Remove(it);
                        }
                    }
                    // The third extra unit still takes the current rowindex, which is one past the
                    // last unit added.
                    rtn.Add(extUnit3);
                }
            }
            // The __rowIndex values keep their first numbering, so after duplicates are removed
            // they can skip numbers.
            return rtn;
        }

        /// <summary>
        /// Checks the product fields and then the price units in the database, and returns the
        /// procedure's row with the status fields.
        /// </summary>
        private IHashObject DataPreCheck(IHashObject excelData)
        {
            // Each validation task opens its own context, so the parallel checks do not share a
            // connection.
            using (var dbContext = new TelriDor.DbConnection.DbContext(connectionString))
            {
                string errmsg = string.Empty;
                int returnid = 0;
                // The units and the sheet row number are read before the check result replaces
                // excelData, because that result has no way to carry them.
                var priceUnitList = excelData.GetValue<List<PtypePriceUnits>>("PtypePriceUnits");
                // Starts as the sheet row, or -1 when the row has none. A price unit's own row may
                // replace it below.
                int orderNo = excelData.GetValue<int>("RowId", -1);
                try
                {

                    // The parameter names mostly mirror the sheet keys, and most values are
                    // trimmed before sending.
                    var dbParam = new TelriDor.DbConnection.SqlDbParameters();
                    // These keys use the sheet's mixed case, unlike the lower-case keys of the
                    // procedure's result that BatchImportPType reads later.
                    dbParam.Add("@ParentUserCode", excelData.GetValue<string>("ParentUserCode", "").Trim());
                    dbParam.Add("@UserCode", excelData.GetValue<string>("UserCode", "").Trim());
                    dbParam.Add("@FullName", excelData.GetValue<string>("FullName", "").Trim());
                    dbParam.Add("@Name", excelData.GetValue<string>("Name", "").Trim());
                    dbParam.Add("@Pycode", excelData.GetValue<string>("Pycode", "").Trim());
                    dbParam.Add("@Standard", excelData.GetValue<string>("Standard", "").Trim());
                    dbParam.Add("@Type", excelData.GetValue<string>("Type", "").Trim());
                    dbParam.Add("@ProducingArea", excelData.GetValue<string>("ProducingArea", "").Trim());
                    dbParam.Add("@IfUseGoodsNum", excelData.GetValue<string>("IfUseGoodsNum", "").Trim());
                    dbParam.Add("@PCategory", excelData.GetValue<string>("PCategory", "").Trim());
                    dbParam.Add("@BrandUsercode", excelData.GetValue<string>("BrandUsercode", "").Trim());
                    dbParam.Add("@CostingMethod", excelData.GetValue<string>("CostingMethod", "").Trim());
                    // A few parameters take their value from a key with a different name:
                    // @ItemFullname reads ItemTypeId, and @BUserCode reads BFullName.
                    dbParam.Add("@ItemFullname", excelData.GetValue<string>("ItemTypeId", "").Trim());
                    dbParam.Add("@KUserCode", excelData.GetValue<string>("KUserCode", "").Trim());
                    dbParam.Add("@CargoUserCode", excelData.GetValue<string>("CargoUserCode", "").Trim());
                    dbParam.Add("@ValidDays", excelData.GetValue<string>("ValidDays", "").Trim());
                    dbParam.Add("@turnoverdays", excelData.GetValue<string>("turnoverdays", "").Trim());
                    dbParam.Add("@UsefulLifeDay", excelData.GetValue<string>("UsefulLifeDay", "").AsEmptyIfNull().Trim());
                    // The procedure receives the BFullName value under the @BUserCode name.
                    dbParam.Add("@BUserCode", excelData.GetValue<string>("BFullName", "").Trim());
                    dbParam.Add("@integral", excelData.GetValue<string>("integral", "").AsEmptyIfNull().Trim());
                    dbParam.Add("@IfSerial", excelData.GetValue<string>("IfSerial", "").Trim());
                    dbParam.Add("@SerialCount", excelData.GetValue<string>("SerialCount", "").Trim());
                    dbParam.Add("@Comment", excelData.GetValue<string>("Comment", "").Trim());
                    dbParam.Add("@PictureName", excelData.GetValue<string>("PictureName", "").Trim());
                    dbParam.Add("@BuyDefaultRate", excelData.GetValue<string>("BuyDefaultRate", "").Trim());
                    dbParam.Add("@SaleDefaultRate", excelData.GetValue<string>("SaleDefaultRate", "").Trim());
                    dbParam.Add("@PQType", excelData.GetValue<string>("PQType", "").Trim());
                    dbParam.Add("@PQRatio", excelData.GetValue<string>("PQRatio", "").Trim());
                    dbParam.Add("@SubcontractTax", excelData.GetValue<string>("SubcontractTax", "").Trim());
                    dbParam.Add("@IsOutBuy", excelData.GetValue<string>("IsOutBuy", "").Trim());
                    dbParam.Add("@BuyPeriod", excelData.GetValue<string>("BuyPeriod", "").Trim());
                    dbParam.Add("@IsSelfMade", excelData.GetValue<string>("IsSelfMade", "").Trim());
                    dbParam.Add("@ProductionPeriod", excelData.GetValue<string>("ProductionPeriod", "").Trim());
                    dbParam.Add("@IsSubcontract", excelData.GetValue<string>("IsSubcontract", "").Trim());
                    dbParam.Add("@SubcontractPeriod", excelData.GetValue<string>("SubcontractPeriod", "").Trim());
                    dbParam.Add("@WUserCode", excelData.GetValue<string>("WUserCode", "").Trim());
                    dbParam.Add("@FixedCostPrice", excelData.GetValue<string>("FixedCostPrice", "").Trim());
                    dbParam.Add("@SubcontractPrice", excelData.GetValue<string>("SubcontractPrice", "").Trim());
                    dbParam.Add("@SubcontractUserCode", excelData.GetValue<string>("SubcontractUserCode", "").Trim());
                    // The three stock, gain and cost item values are sent untrimmed, unlike the
                    // fields above.
                    dbParam.Add("@stocktypeinfo", excelData.GetValue<string>("StockTypeInfo", ""));
                    dbParam.Add("@gainiteminfo", excelData.GetValue<string>("GainItemInfo", ""));
                    dbParam.Add("@costiteminfo", excelData.GetValue<string>("CostItemInfo", ""));
                    // The three mode values are the instance's own, so every row is checked under
                    // the same settings.
                    dbParam.Add("@infotype", infotype);
                    dbParam.Add("@ImportMode", importmode);
                    dbParam.Add("@DropMode", dropmode);
                    // LoadVerify sets this flag, to 1 only when the parent code matched an
                    // existing product. It defaults to 0 for rows that did not pass through it.
                    dbParam.Add("@NeedClassifyCheck", excelData.GetValue<int>("NeedClassifyCheck", 0));
                    // The sheet's costom1 to costom50 values are sent as @UD1 to @UD50.
                    dbParam.Add("@UD1", excelData.GetValue<string>("costom1", "").Trim());
                    dbParam.Add("@UD2", excelData.GetValue<string>("costom2", "").Trim());
                    dbParam.Add("@UD3", excelData.GetValue<string>("costom3", "").Trim());
                    dbParam.Add("@UD4", excelData.GetValue<string>("costom4", "").Trim());
                    dbParam.Add("@UD5", excelData.GetValue<string>("costom5", "").Trim());
                    dbParam.Add("@UD6", excelData.GetValue<string>("costom6", "").Trim());
                    dbParam.Add("@UD7", excelData.GetValue<string>("costom7", "").Trim());
                    dbParam.Add("@UD8", excelData.GetValue<string>("costom8", "").Trim());
                    dbParam.Add("@UD9", excelData.GetValue<string>("costom9", "").Trim());
                    dbParam.Add("@UD10", excelData.GetValue<string>("costom10", "").Trim());
                    dbParam.Add("@UD11", excelData.GetValue<string>("costom11", "").Trim());
                    dbParam.Add("@UD12", excelData.GetValue<string>("costom12", "").Trim());
                    dbParam.Add("@UD13", excelData.GetValue<string>("costom13", "").Trim());
                    dbParam.Add("@UD14", excelData.GetValue<string>("costom14", "").Trim());
                    dbParam.Add("@UD15", excelData.GetValue<string>("costom15", "").Trim());
                    dbParam.Add("@UD16", excelData.GetValue<string>("costom16", "").Trim());
                    dbParam.Add("@UD17", excelData.GetValue<string>("costom17", "").Trim());
                    dbParam.Add("@UD18", excelData.GetValue<string>("costom18", "").Trim());
                    dbParam.Add("@UD19", excelData.GetValue<string>("costom19", "").Trim());
                    dbParam.Add("@UD20", excelData.GetValue<string>("costom20", "").Trim());
                    dbParam.Add("@UD21", excelData.GetValue<string>("costom21", "").Trim());
                    dbParam.Add("@UD22", excelData.GetValue<string>("costom22", "").Trim());
                    dbParam.Add("@UD23", excelData.GetValue<string>("costom23", "").Trim());
                    dbParam.Add("@UD24", excelData.GetValue<string>("costom24", "").Trim());
                    dbParam.Add("@UD25", excelData.GetValue<string>("costom25", "").Trim());
                    dbParam.Add("@UD26", excelData.GetValue<string>("costom26", "").Trim());
                    dbParam.Add("@UD27", excelData.GetValue<string>("costom27", "").Trim());
                    dbParam.Add("@UD28", excelData.GetValue<string>("costom28", "").Trim());
                    dbParam.Add("@UD29", excelData.GetValue<string>("costom29", "").Trim());
                    dbParam.Add("@UD30", excelData.GetValue<string>("costom30", "").Trim());
                    dbParam.Add("@UD31", excelData.GetValue<string>("costom31", "").Trim());
                    dbParam.Add("@UD32", excelData.GetValue<string>("costom32", "").Trim());
                    dbParam.Add("@UD33", excelData.GetValue<string>("costom33", "").Trim());
                    dbParam.Add("@UD34", excelData.GetValue<string>("costom34", "").Trim());
                    dbParam.Add("@UD35", excelData.GetValue<string>("costom35", "").Trim());
                    dbParam.Add("@UD36", excelData.GetValue<string>("costom36", "").Trim());
                    dbParam.Add("@UD37", excelData.GetValue<string>("costom37", "").Trim());
                    dbParam.Add("@UD38", excelData.GetValue<string>("costom38", "").Trim());
                    dbParam.Add("@UD39", excelData.GetValue<string>("costom39", "").Trim());
                    dbParam.Add("@UD40", excelData.GetValue<string>("costom40", "").Trim());
                    dbParam.Add("@UD41", excelData.GetValue<string>("costom41", "").Trim());
                    dbParam.Add("@UD42", excelData.GetValue<string>("costom42", "").Trim());
                    dbParam.Add("@UD43", excelData.GetValue<string>("costom43", "").Trim());
                    dbParam.Add("@UD44", excelData.GetValue<string>("costom44", "").Trim());
                    dbParam.Add("@UD45", excelData.GetValue<string>("costom45", "").Trim());
                    dbParam.Add("@UD46", excelData.GetValue<string>("costom46", "").Trim());
                    dbParam.Add("@UD47", excelData.GetValue<string>("costom47", "").Trim());
                    dbParam.Add("@UD48", excelData.GetValue<string>("costom48", "").Trim());
                    dbParam.Add("@UD49", excelData.GetValue<string>("costom49", "").Trim());
                    dbParam.Add("@UD50", excelData.GetValue<string>("costom50", "").Trim());
                    // EID was captured at construction, so tasks on other threads still send the
                    // same operator.
                    dbParam.Add("@OperatorID", EID);
                    // The product check reports a failure only through this output, which is read
                    // after the call.
                    dbParam.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output, null);

                    // SelectFirstRow returns the procedure's first result row, which becomes the
                    // normalized product used for saving.
                    var result = dbContext.SelectFirstRow("Gp_ImportProductCheck", dbParam, dbContext.Transaction, null, CommandType.StoredProcedure);
                    // With no row returned, an empty object is used, so the finally block can
                    // still write the status fields.
                    if (result == null)
                    {
                        result = new HashObject();
                    }

                    // The procedure's result row replaces the input. Only fields it returns
                    // survive, plus what is added afterwards. That is why the price units and the
                    // row number are read beforehand.
                    excelData = result;
                    // ShowOrder keeps the sheet row number. PtypeImport falls back to it when
                    // ErrorRowId is -1.
                    excelData["ShowOrder"] = orderNo;

                    // A product check error skips the price-unit check entirely, so only one error
                    // is ever reported per row.
                    if (!string.IsNullOrEmpty(dbParam.Get<string>("@ErrMsg")))
                    {
                        // The procedure's text is given the same prefix that the other errors in
                        // this method use.
                        errmsg = "验证失败：" + dbParam.Get<string>("@ErrMsg");
                        returnid = -2;
                    }
                    else
                    {
                        // This table carries the sheet's units to the price-unit procedure. Its
                        // column names must match what that procedure reads from @details.
                        DataTable PriceTable = new DataTable();
                        foreach (string column in new string[] {"RowId" ,"UnitCode" ,"EntryCode" ,"RateType" ,"UnitRate" ,"IsBaseUnit" ,"IsSaleUnit" ,"IsBuyUnit" ,"IsStockUnit" ,"PreBuyPrice1" ,
                            "PreBuyPrice2" ,"PreBuyPrice3" ,"PreBuyPrice4" ,"PreBuyPrice5" ,"PreSalePrice1" ,"PreSalePrice2" ,"PreSalePrice3" ,"PreSalePrice4" ,"PreSalePrice5" ,
                            "PreSalePrice6" ,"PreSalePrice7" ,"PreSalePrice8" ,"PreSalePrice9" ,"PreSalePrice10" ,"RetailPrice" ,"TopBuyPrice" ,"TopSalePrice" ,"LowSalePrice" ,"ReferCostPrice" ,
                            "MinBuyQty"})
                        {
                            PriceTable.Columns.Add(column);
                        }

                        // Units are added in list order. The loop stops at the first unit that
                        // already carries an error, so later units are not sent.
                        foreach (var item in priceUnitList)
                        {
                            // The first price unit that already carries an error stops the loop.
                            // That unit's row becomes the reported row.
                            if (!string.IsNullOrEmpty(item.ErrMsg))
                            {
                                errmsg = item.ErrMsg;
                                orderNo = item.RowId;
                                returnid = -2;
                                break;
                            }
                            // Each unit's fields are copied as they are. GetPriceList stored most
                            // of them as strings.
                            var newrow = PriceTable.NewRow();
                            newrow["RowId"] = item.RowId;
                            newrow["UnitCode"] = item.UnitCode;
                            newrow["EntryCode"] = item.EntryCode;
                            newrow["RateType"] = item.RateType;
                            newrow["UnitRate"] = item.UnitRate;
                            newrow["MinBuyQty"] = item.MinBuyQty;
                            newrow["IsBaseUnit"] = item.IsBaseUnit;
                            newrow["IsSaleUnit"] = item.IsSaleUnit;
                            newrow["IsBuyUnit"] = item.IsBuyUnit;
                            newrow["IsStockUnit"] = item.IsStockUnit;
                            newrow["PreBuyPrice1"] = item.PreBuyPrice1;
                            newrow["PreBuyPrice2"] = item.PreBuyPrice2;
                            newrow["PreBuyPrice3"] = item.PreBuyPrice3;
                            newrow["PreBuyPrice4"] = item.PreBuyPrice4;
                            newrow["PreBuyPrice5"] = item.PreBuyPrice5;
                            newrow["PreSalePrice1"] = item.PreSalePrice1;
                            newrow["PreSalePrice2"] = item.PreSalePrice2;
                            newrow["PreSalePrice3"] = item.PreSalePrice3;
                            newrow["PreSalePrice4"] = item.PreSalePrice4;
                            newrow["PreSalePrice5"] = item.PreSalePrice5;
                            newrow["PreSalePrice6"] = item.PreSalePrice6;
                            newrow["PreSalePrice7"] = item.PreSalePrice7;
                            newrow["PreSalePrice8"] = item.PreSalePrice8;
                            newrow["PreSalePrice9"] = item.PreSalePrice9;
                            newrow["PreSalePrice10"] = item.PreSalePrice10;
                            newrow["RetailPrice"] = item.RetailPrice;
                            newrow["TopBuyPrice"] = item.TopBuyPrice;
                            newrow["TopSalePrice"] = item.TopSalePrice;
                            newrow["LowSalePrice"] = item.LowSalePrice;
                            newrow["ReferCostPrice"] = item.ReferCostPrice;
                            PriceTable.Rows.Add(newrow);
                        }

                        // The price-unit check runs only when the product check passed and no unit
                        // carried an error.
                        if (string.IsNullOrEmpty(errmsg))
                        {
                            // A separate parameter set is used for the second procedure, so its
                            // @ErrMsg output is independent of the first.
                            var priceUnitDealParam = new TelriDor.DbConnection.SqlDbParameters();
                            priceUnitDealParam.Add("@details", PriceTable);
                            priceUnitDealParam.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output, null);
                            // UserCode and FullName come from the product check's result, not from
                            // the sheet, so the procedure sees the normalized values.
                            priceUnitDealParam.Add("@UserCode", excelData.GetValue<string>("usercode", ""));
                            priceUnitDealParam.Add("@FullName", excelData.GetValue<string>("fullname", ""));
                            // The import mode sent here is the check result's importmode field as
                            // a string, not the instance's importmode.
                            priceUnitDealParam.Add("@ImportMode", excelData.GetValue<string>("importmode", ""));
                            priceUnitDealParam.Add("@infotype", infotype);
                            priceUnitDealParam.Add("@dropmode", dropmode);


                            // The result is a list of hash objects, one per processed unit, which
                            // BatchImportPType later reads with lower-case keys.
                            var result2 = dbContext.Select("Gp_ImportDealPriceUnits", priceUnitDealParam, this.IDbContext.Transaction, null, CommandType.StoredProcedure);

                            if (!string.IsNullOrEmpty(priceUnitDealParam.Get<string>("@ErrMsg")))
                            {
                                // Example: "bad rate;12" splits into two parts, so a multi-row
                                // import reports row 12. A message with no semicolon, or with two,
                                // keeps orderNo unchanged.
                                var strArray = priceUnitDealParam.Get<string>("@ErrMsg").Split(';');

                                if (strArray.Length == 2)
                                {
                                    // The price-unit procedure may report "message;rowId". With
                                    // two parts, multi-row imports (importtype other than 0) point
                                    // the error at that row. Single-row imports keep the product's
                                    // own row.
                                    orderNo = importtype == 0 ? orderNo : Convert.ToInt32(strArray[1]);
                                }



                                // Only the text before the first semicolon is shown, so the row
                                // number never appears in the message.
                                errmsg = "验证失败：" + strArray[0];
                                returnid = -2;
                            }

                            // On success the processed price units replace the sheet's units.
                            // BatchImportPType later reads them back as a list of hash objects.
                            excelData["PtypePriceUnits"] = result2;


                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from either check becomes a row error instead of stopping the
                    // whole import.
                    errmsg = "验证失败：" + ex.Message;
                    // Whatever orderNo held when the exception occurred becomes ErrorRowId. This
                    // is usually the sheet row.
                    returnid = -2;
                }
                finally
                {
                    // These three fields are written on every path, including exceptions, so
                    // callers can always read ReturnID (-2 on failure, 0 on success).
                    excelData["ErrMsg"] = errmsg;
                    excelData["ReturnID"] = returnid;
                    excelData["ErrorRowId"] = orderNo;
                }


                // If the product check threw before the result replaced excelData, the status
                // fields were written onto the input row itself, and that row is returned.
                return excelData;
            }
        }

        /// <summary>
        /// Turns one sheet row's unit, barcode, rate and price columns into a list of units keyed
        /// by unit number.
        /// </summary>
        private List<PtypePriceUnits> GetPriceList(DataRow row)
        {
            // Units are collected in the order their columns appear, after the base unit, which is
            // always first.
            var rtn = new List<PtypePriceUnits>();
            // The properties are read once per call and reused for every price column below.
            var props = typeof(PtypePriceUnits).GetProperties();

            // Collects the base code and every numbered unit code, so the default units can be
            // checked against them.
            List<string> UnitCodes = new List<string>();

            // The base unit always takes RowId 0 and rate "1". The other units are numbered from
            // their column prefixes.
            var baseUnit = new PtypePriceUnits
            {
                RowId = 0,
                UnitCode = row["UnitCode"].ToString(),
                EntryCode = row["EntryCode"].ToString(),
                IsBaseUnit = "是",
                RateType = "固定",
                MinBuyQty = row["MinBuyQty"].ToString(),
                UnitRate = "1"
            };
            // The base unit's code is in the list even when it is empty.
            UnitCodes.Add(row["UnitCode"].ToString());
            rtn.Add(baseUnit);

            // The first pass fills codes, barcodes, minimum quantities and rates. Prices and the
            // floating unit wait for the second pass.
            foreach (System.Data.DataColumn column in row.Table.Columns)
            {
                // Lower-casing makes "2UnitCode" and "2unitcode" match the same suffix tests.
                string columnName = column.ColumnName.ToLowerInvariant();
                // Unit-rate columns pass this test even when empty. That lets an empty rate for a
                // unit that already exists be reported below rather than silently skipped.
                if (!String.IsNullOrEmpty(Convert.ToString(row[column])) || columnName.EndsWith("unitrate"))
                {
                    // Example: "2unitcode" gives rowId 2 and creates or updates unit 2. A prefix
                    // that is not a number makes Convert.ToInt32 throw.
                    if (columnName.EndsWith("unitcode") && columnName != "unitcode")
                    {
                        // The unit number is the column name without "unitcode". For "3unitcode"
                        // that is 3. The bare "unitcode" column belongs to the base unit and is
                        // excluded above.
                        var rowId = Convert.ToInt32(columnName.Replace("unitcode", ""));
                        var unitCode = Convert.ToString(row[column]);
                        // A unit is created only when no unit has both this RowId and this code.
                        // Otherwise the existing one is updated by RowId alone.
                        if (!rtn.Exists(t => t.RowId == rowId && t.UnitCode == unitCode))
                        {
                            var newUnit = new PtypePriceUnits { RowId = rowId, UnitCode = unitCode, RateType = "固定" };
                            rtn.Add(newUnit);
                        }
                        else
                        {
                            // This updates the first unit with this RowId, whatever its current
                            // code is.
                            rtn.FirstOrDefault(t => t.RowId == rowId).UnitCode = unitCode;
                        }
                        // Every unit code seen is collected, so the default sale, buy and stock
                        // units can be checked against them.
                        UnitCodes.Add(row[column].ToString());
                    }
                    else if (columnName.EndsWith("entrycode") && columnName != "entrycode")
                    {
                        // Example: "3entrycode" sets the barcode of unit 3, creating that unit if
                        // no earlier column made it.
                        var rowId = Convert.ToInt32(columnName.Replace("entrycode", ""));
                        var entryCode = Convert.ToString(row[column]);
                        if (!rtn.Exists(t => t.RowId == rowId))
                        {
                            var newUnit = new PtypePriceUnits { RowId = rowId, EntryCode = entryCode, RateType = "固定" };
                            rtn.Add(newUnit);
                        }
                        else
                        {
                            rtn.FirstOrDefault(t => t.RowId == rowId).EntryCode = entryCode;
                        }
                    }
                    else if (columnName.EndsWith("minbuyqty") && columnName != "minbuyqty")
                    {
                        // Same numbering as the other columns. "2minbuyqty" sets unit 2's minimum
                        // buy quantity.
                        var rowId = Convert.ToInt32(columnName.Replace("minbuyqty", ""));
                        var entryCode = Convert.ToString(row[column]);
                        if (!rtn.Exists(t => t.RowId == rowId))
                        {
                            var newUnit = new PtypePriceUnits { RowId = rowId, MinBuyQty = entryCode, RateType = "固定" };
                            rtn.Add(newUnit);
                        }
                        else
                        {
                            rtn.FirstOrDefault(t => t.RowId == rowId).MinBuyQty = entryCode;
                        }
                    }
                    else if (columnName.EndsWith("unitrate") && columnName != "unitrate")
                    {
                        // Example: "2unitrate" holding "12" gives unit 2 a rate of "12". The rate
                        // is kept as a string.
                        var rowId = Convert.ToInt32(columnName.Replace("unitrate", ""));
                        var unitRate = Convert.ToString(row[column]);
                        // A rate with no unit yet only creates a unit when the rate is non-empty.
                        // This keeps empty rate columns from adding blank units.
                        if (!rtn.Exists(t => t.RowId == rowId))
                        {
                            // An empty rate for a unit that does not yet exist is skipped without
                            // error. Only an empty rate on an existing unit fails below.
                            if (!String.IsNullOrEmpty(unitRate))
                            {
                                var newUnit = new PtypePriceUnits { RowId = rowId, UnitRate = unitRate, RateType = "固定" };
                                rtn.Add(newUnit);
                            }
                        }
                        else
                        {
                            // The empty rate is stored before the check, so the returned list
                            // shows the unit with no rate.
                            rtn.FirstOrDefault(t => t.RowId == rowId).UnitRate = unitRate;
                            if (String.IsNullOrEmpty(unitRate))
                            {
                                // Returning early leaves the list partly built. The row's ErrMsg
                                // marks it as failed for the later steps.
                                row["ErrMsg"] = "验证失败：大单位" + rowId + "换算率不能为空，请确认后重试";
                                return rtn;
                            }
                        }
                    }
                }
            }

            // Missing SaleUnit, BuyUnit or StockUnit columns count as empty, so sheets without
            // them fall through to the import mode defaults.
            string saleunit = row.Table.Columns.Contains("SaleUnit") ? row["SaleUnit"].ToString() : "";
            string buyunit = row.Table.Columns.Contains("BuyUnit") ? row["BuyUnit"].ToString() : "";
            string stockunit = row.Table.Columns.Contains("StockUnit") ? row["StockUnit"].ToString() : "";

            // A given sale unit must match a collected code. Otherwise the row fails and the rest
            // of the unit setup is skipped.
            if (!String.IsNullOrEmpty(saleunit))
            {
                // The default unit must be one of the collected codes before First is called
                // below.
                if (!UnitCodes.Contains(saleunit))
                {
                    row["ErrMsg"] = "验证失败：销售默认单位错误";
                    return rtn;
                }

                // When two units share a code, only the first one in list order is flagged.
                rtn.First(t => t.UnitCode == saleunit).IsSaleUnit = "是";
            }
            else if (String.IsNullOrEmpty(saleunit) && importmode == 0)
            {
                // Example: with importmode 0 and an empty SaleUnit, the base unit at RowId 0
                // becomes the sale unit. With any other mode no unit is flagged.
                rtn.FirstOrDefault(t => t.RowId == 0).IsSaleUnit = "是";
            }

            // The buy unit follows the same rules as the sale unit, with its own error message.
            if (!String.IsNullOrEmpty(buyunit))
            {
                if (!UnitCodes.Contains(buyunit))
                {
                    row["ErrMsg"] = "验证失败：采购默认单位错误";
                    return rtn;
                }
                rtn.First(t => t.UnitCode == buyunit).IsBuyUnit = "是";
            }
            else if (String.IsNullOrEmpty(buyunit) && importmode == 0)
            {
                rtn.FirstOrDefault(t => t.RowId == 0).IsBuyUnit = "是";
            }

            // The stock unit follows the same rules, so a sheet can fail on any one of the three
            // default units.
            if (!String.IsNullOrEmpty(stockunit))
            {
                if (!UnitCodes.Contains(stockunit))
                {
                    row["ErrMsg"] = "验证失败：仓储默认单位错误";
                    return rtn;
                }

                rtn.First(t => t.UnitCode == stockunit).IsStockUnit = "是";
            }
            else if (String.IsNullOrEmpty(stockunit) && importmode == 0)
            {
                rtn.FirstOrDefault(t => t.RowId == 0).IsStockUnit = "是";
            }

            // The second pass runs only after the default units passed, so prices are never read
            // for a row that already failed there.
            foreach (System.Data.DataColumn column in row.Table.Columns)
            {
                string columnName = column.ColumnName.ToLowerInvariant();
                // Every column whose name contains "price" is treated as a unit price, except the
                // two product-level price fields named here.
                if (columnName.Contains("price") && columnName != "fixedcostprice" && columnName != "subcontractprice")
                {
                    // Price columns are expected as a one-character unit number followed by the
                    // field name, lower-cased here. For "2retailprice", priceFieldName is
                    // "retailprice", and removing it leaves "2" as the rowId.
                    var priceFieldName = columnName.Substring(1, columnName.Length - 1);
                    // The rowId comes from whatever the field name leaves behind, so the prefix
                    // must be numeric or Convert.ToInt32 throws.
                    var rowId = Convert.ToInt32(columnName.Replace(priceFieldName, ""));
                    var fieldValue = Convert.ToString(row[column]);
                    // Empty price cells are skipped, so the property keeps its previous value.
                    if (!String.IsNullOrEmpty(fieldValue))
                    {
                        // Prices attach to the first unit with that number, which can be one the
                        // first pass created.
                        var unit = rtn.FirstOrDefault(t => t.RowId == rowId);
                        if (unit == null)
                        {
                            // A price for a unit number with no code or rate creates a unit that
                            // holds only prices.
                            unit = new PtypePriceUnits() { RowId = rowId };
                            rtn.Add(unit);
                        }
                        // The property is matched by name ignoring case, so the column's field
                        // part must equal a PtypePriceUnits property name. The value is stored as
                        // the raw string.
                        props.FirstOrDefault(t => t.Name.Equals(priceFieldName, StringComparison.InvariantCultureIgnoreCase)).SetValue(unit, fieldValue);
                    }
                }
                else if (columnName == "floatcode")
                {
                    // A floating unit is added only when the float code is filled. It then needs a
                    // FloatRate column, because the DataRow indexer throws for an unknown column.
                    if (!String.IsNullOrEmpty(row[column].ToString()))
                    {
                        // RowId -999 keeps the floating unit apart from the numbered units and the
                        // base unit at 0.
                        var floatUnit = new PtypePriceUnits()
                        {
                            RowId = -999,
                            UnitCode = row[column].ToString(),
                            UnitRate = row["FloatRate"].ToString(),
                            RateType = "浮动"
                        };
                        // The floating unit is appended last, after every numbered unit.
                        rtn.Add(floatUnit);
                    }
                }
            }

            // On success ErrMsg is left untouched. Failures are reported only by the early returns
            // that set it.
            return rtn;
        }


        /// <summary>
        /// Marks rows whose barcodes were already used by an earlier row.
        /// </summary>
        public void CheckEncode(DataTable excelData)
        {
            // One list spans the whole table, so a barcode repeated in any later row is caught,
            // and the first row that uses it always passes.
            List<String> codes = new List<String>();

            // When equal barcodes are allowed between products, no duplicate check is made.
            if (!UserConfigSetting.EqualEntryCode)
            {
                // Rows are checked in table order, so which row is marked depends on which comes
                // first.
                foreach (DataRow row in excelData.Rows)
                {
                    // Single-unit rows only carry the base barcode. Other imports check every
                    // barcode column.
                    if (importtype == 1)
                    {
                        // This path needs an EntryCode column, because the DataRow indexer throws
                        // when it is absent.
                        var entryCode = row["EntryCode"].ToString();
                        if (!String.IsNullOrEmpty(entryCode))
                        {
                            // Example: rows 1 and 3 both hold the same barcode, so row 3 is marked
                            // and row 1 passes.
                            if (codes.Contains(entryCode))
                            {
                                row["ErrMsg"] = "验证失败：商品间条码重复，不能导入，请确认后重试！";
                                // A repeated code is not added again, so only the first row that
                                // uses a barcode passes.
                                continue;
                            }
                            // Only new codes are added, so the list holds each barcode once.
                            codes.Add(entryCode);
                        }
                    }
                    else
                    {
                        // Every column whose lower-cased name contains "entrycode" is checked, the
                        // base EntryCode column included.
                        foreach (System.Data.DataColumn columns in row.Table.Columns)
                        {
                            // The name test is on the whole column name, so numbered barcode
                            // columns such as "2EntryCode" also match.
                            if (columns.ColumnName.ToLowerInvariant().Contains("entrycode"))
                            {
                                if (!String.IsNullOrEmpty(row[columns.ColumnName].ToString()))
                                {
                                    // Codes are shared across all rows and columns, so a repeat
                                    // within one product is also reported.
                                    if (codes.Contains(row[columns.ColumnName].ToString()))
                                    {
                                        // Marking a row does not stop the loop, so its later
                                        // columns are still checked and their codes are still
                                        // added to the list.
                                        row["ErrMsg"] = "验证失败：商品间条码重复，不能导入，请确认后重试！";
                                    }
                                    else
                                    {
                                        // Only the first use of a code is stored, and any later
                                        // repeat marks its own row.
                                        codes.Add(row[columns.ColumnName].ToString());
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

            /// <summary>
            /// Checks characters and barcodes, builds the units, and sets the classification flag
            /// for each product.
            /// </summary>
            public List<IHashObject> LoadVerify(DataTable excelData, List<Excel.Column> columns)
            {

                // Returns one hash object per product. That is one per sheet row when importtype
                // is 0, and one per merged product otherwise.
                List<IHashObject> rtn = new List<IHashObject>();
                // Barcode duplicates are marked first, so the marks travel with each row into the
                // results.
                CheckEncode(excelData);

                // A 1-based counter over every row, used only in the forbidden-character message.
                int orderID = 1;
                // All rows are visited, including those CheckEncode marked, so their messages
                // travel on with the returned rows.
                foreach (System.Data.DataRow row in excelData.Rows)
                {
                    // Reset for each row, so it always counts cells from that row's first cell.
                    int i = 0;
                    // Any stops at the first cell that holds a forbidden character, so at that
                    // point i equals that cell's 1-based position and i - 1 is its index. This
                    // only names the right column while the columns list is in the same order as
                    // the table's columns. Example: a quote in the third cell stops the scan with
                    // i = 3, and columns[2].Caption is reported.
                    if (row.ItemArray.Any(it => { i++; return it.ToString().Trim().Contains("\\") || it.ToString().Trim().Contains("[") || it.ToString().Trim().Contains("\'") || it.ToString().Trim().Contains("<") || it.ToString().Trim().Contains(">") || it.ToString().Trim().Contains("×") || it.ToString().Trim().Contains("&") || it.ToString().Trim().Contains("]") || it.ToString().Trim().Contains("%") || it.ToString().Trim().Contains("\""); }))
                    {
                        string columnname = columns[i - 1].Caption;
                        // This overwrites any barcode message that CheckEncode set on the same
                        // row.
                        row["ErrMsg"] = "验证失败：第" + orderID + "行" + columnname + "中不能包含特殊字符[''\"\\<>×&]% ,不支持导入";
                    }
                    // GetPriceList runs even on rows that already failed a check, and it may
                    // overwrite their ErrMsg too.
                    if (importtype == 0)
                    {
                        // Single-row imports build the units per row. Other imports merge several
                        // rows into one product below.
                        var priceResult = GetPriceList(row);
                        // The hash object is built after GetPriceList, so any ErrMsg it wrote onto
                        // the row is carried over.
                        var resultRow = ExcelDataConvert.RowToHashObject(row);
                        resultRow.Add("PtypePriceUnits", priceResult);
                        rtn.Add(resultRow);
                    }
                    orderID++;
                }

                // Multi-row imports discard nothing built above, because rtn stayed empty in that
                // mode and is replaced by the merged rows here.
                if (importtype != 0)
                {
                    // A null merge result becomes an empty list, so the loop below is safe.
                    rtn= ExcelDataConvert.MultiRowToSingleRow<PtypePriceUnits>(excelData, "PtypePriceUnits", ExcelType.Ptype) ?? new List<IHashObject>();
                }


                // The property and the local share one new context, and it is disposed when the
                // block ends.
                using (IDbContext db = IDbContext = DbContextFacotry.Create())
                {
                    // Every product gets NeedClassifyCheck set here, so DataPreCheck always finds
                    // the key on rows that came through LoadVerify.
                    foreach (var item in rtn)
                    {
                        // NeedClassifyCheck becomes 1 only when the parent code matches an
                        // existing product. It is passed on to the product check.
                        if (!string.IsNullOrEmpty(item.GetValue<string>("ParentUserCode", "")))
                        {
                            // The parent value is sent as a parameter, whichever column it is
                            // compared against.
                            var dbparam = new TelriDor.DbConnection.SqlDbParameters();
                              dbparam.Add("@UserCode", item.GetValue<string>("ParentUserCode", ""));
                             // infotype 0 matches the parent by UserCode, otherwise by FullName.
                             // The column name comes only from these two literals.
                             var codeName = infotype == 0 ? "UserCode" : "FullName";

                             string sql = $"SELECT UserCode FROM dbo.Bas_PType WHERE {codeName} = @UserCode";

                            // Any returned row counts as a match. An empty parent code never
                            // reaches this query and gets 0 below.
                            if (this.IDbContext.SelectFirstRow(sql, dbparam) != null)
                            {
                                item["NeedClassifyCheck"] = 1;
                            }
                            else
                            {
                                item["NeedClassifyCheck"] = 0;
                            }
                        }
                        else
                        {
                            item["NeedClassifyCheck"] = 0;
                        }
                    }
                }

                // The merged or per-row products go to SaveExcelData with their unit lists and any
                // error messages attached.
                return rtn;
            }


            /// <summary>
            /// Returns the caller's IPv4 address from the current request. It returns an empty
            /// string when there is no request, and the loopback address otherwise.
            /// </summary>
            private string GetIP()
            {
                // Outside a web request there is no context, so the method returns an empty string
                // instead of an address.
                if (HttpContext.Current == null)
                {
                    return string.Empty;
                }
                HttpRequest request = HttpContext.Current.Request;
                if (request == null)
                {
                    return string.Empty;
                }
                // The forwarded header is tried first, then the remote address, then the host
                // address.
                string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                // Each fallback is tried only when the previous source gave nothing.
                if (string.IsNullOrEmpty(ip))
                {
                    ip = request.ServerVariables["REMOTE_ADDR"];
                }
                if (string.IsNullOrEmpty(ip))
                {
                    ip = request.UserHostAddress;
                }
                // Matches four dot-separated numbers from 0 to 255 and nothing else. A forwarded
                // header that lists two addresses separated by a comma fails and falls back to
                // loopback.
                string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
                // An empty value also ends in the loopback fallback, because the match is tried
                // only on non-empty input.
                if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, pattern))
                {
                    return ip;
                }
                else
                {
                    // Anything that is not a plain IPv4 address falls back to loopback.
                    return "127.0.0.1";
                }
            }


            /// <summary>
            /// Runs the base-unit update procedure with the given operator and IP. It opens its own
            /// context from the container's factory and starts no transaction of its own.
            /// </summary>
            public void BatchUpdateBillBaseUnit(string constr, int eid, string ip)
            {
                // The connection string is passed in, not taken from this instance, so the caller
                // chooses the database.
                using (var db = Galbenia.Dependency.IocManager.Instance.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateDbContext(constr))
                {
                    var parameters = new TelriDor.DbConnection.SqlDbParameters();
                    parameters.Add("@operatorid", eid);
                    parameters.Add("@ip", ip);
                    // The procedure is run once, with no result read back.
                    db.ExecuteNonQueryProcedure("GP_BatchModifyBaseUnit", parameters);
                }
            }

            /// <summary>
            /// Runs after loading. It cleans up, runs the follow-up procedure, then refreshes the
            /// cache.
            /// </summary>
            public void AfterLoad()
            {

                // The cleanup runs on its own context, outside the follow-up procedure's
                // transaction, so it is not undone if that procedure fails.
                using (IDbContext db = IDbContext = DbContextFacotry.Create())
                {
                    // This clears the classification marks for products and removes user-defined
                    // rows where every field still holds its default.
                    this.IDbContext.Execute(@" DELETE FROM dbo.BaseInfoClassifyChecked WHERE BaseType = 1;
DELETE FROM Bas_Ptype_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0");
                }

                // A fresh context is used for the procedure, separate from the cleanup context
                // above.
                using (var dbContext = new TelriDor.DbConnection.DbContext(connectionString))
                {

                    try
                    {
                        // Transaction, execute and commit follow the same order as in
                        // BatchImportPType.
                        dbContext.BeginTransaction();
                        var dbParam = new TelriDor.DbConnection.SqlDbParameters();
                        // The follow-up processing runs in its own transaction and is rolled back
                        // on any error.
                        dbContext.Execute("GP_BatchDealPTypeOtherInfo", dbParam, dbContext.Transaction, commandType: CommandType.StoredProcedure);
                        dbContext.Commit();
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown after the rollback, so the cache refresh below
                        // does not run when the procedure fails.
                        dbContext.Rollback();
                        throw ex;
                    }
                }

                // The product cache is refreshed after the database changes so lookups see the
                // imported data.
                PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
            }

            /// <summary>
            /// Returns the parent product's Pid for a product Pid. BatchImportPType uses it to send
            /// the parent an update.
            /// </summary>
            public int Parid(int Id)
            {
                // Each call opens and disposes its own context, so every newly added product in a
                // batch costs one extra query.
                using (IDbContext db = IDbContext = DbContextFacotry.Create())
                {
                    // The product id is passed as a parameter rather than written into the query
                    // text.
                    var dbParam = new TelriDor.DbConnection.SqlDbParameters();
                    dbParam.Add("@Pid", Id);
                    // This returns the parent's Pid through parid to typeid, or 0 when there is no
                    // match.
                    return this.IDbContext.Query<int>($@" select  b.Pid from  Bas_Ptype a inner join  
                Bas_Ptype b on a.parid = b.typeid where a.Pid = @Pid", dbParam).FirstOrDefault();

                }
            }
        }
    }
