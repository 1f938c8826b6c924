/*
 * Imports self-made task bills from an Excel sheet, where one order spans one or more sheet rows
 * carrying its header, finished-product (产成品) lines, material (物料) lines and procedure (工序) lines.
 * LoadVerify runs first on the raw table: CopyDataTable fills continuation rows from the row
 * above, CheckUserDefine flags required custom fields, and the rows come back as hash objects.
 * SaveExcelData takes those hash objects and groups them into order models with GetDataFromTable.
 * It sends every line to the GP_WholeDataSelfCheck procedure in one call, maps the returned IDs
 * and errors back, and runs the per-line and cross-line checks. It then hands each returned order
 * to the resolved IWholeBillImportManager. The constructor's bill type, info mode, price selection
 * and product code flags feed both configInfo, used by CalculationProcess and ProcProcess, and the
 * procedure's parameters.
 */
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ICSharpCode.SharpZipLib.Core;
using Galbenia.AutoMappers;
using System.Text.RegularExpressions;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo.SelfMade;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public partial class WholeBillSelfMadeTaskImport : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// 单据业务
        /// </summary>
        private int billmodel { get; set; }

        private ICreateMapper mapper { get; set; }
        /// <summary>
        /// Built once by the constructor and shared by the CalculationProcess and every ProcProcess
        /// created during a save, so the bill type, code flags and price selection it holds apply
        /// to all orders of one import.
        /// </summary>
        public ConfigInfo configInfo { get; set; }

        /// <summary>
        /// Replaced with a new ProcProcess for each order that has no error after the check
        /// procedure; it computes the currency values of that order's product and material lines.
        /// </summary>
        public ProcProcess proc { get; set; }

        private int infomodel, salemodel;

        private bool isPtypeUserCode, isPtypeEntrycode;

        private int packetdiff;

        public void test()
        {
        }

        /// <summary>
        /// Copies the import options into fields and configInfo; configModule, "-1" when omitted,
        /// goes to the base class together with the connection string.
        /// </summary>
        public WholeBillSelfMadeTaskImport(string connectionString, int billmodel, int infomodel, int salemodel, bool isPtypeUserCode, bool isPtypeEntrycode, int packetdiff, string configModule="-1") : base(connectionString, configModule)
        {

            // billmodel is read here as an ExcelType and later as a WholeBillType and as the
            // @BillType and @billType parameters, so one integer selects the bill kind everywhere.
            configInfo = new ConfigInfo()
            {
                billtype = (ExcelType)billmodel,
                Bybtypemulticode = isPtypeUserCode,
                Bybtypeentrycode = isPtypeEntrycode,
                PriceSelect = (PriceSelect)salemodel
            };
            this.infomodel = infomodel;
            this.salemodel = salemodel;
            this.isPtypeUserCode = isPtypeUserCode;
            this.isPtypeEntrycode = isPtypeEntrycode;
            this.billmodel = billmodel;
            this.packetdiff = packetdiff;
            mapper = Manger.Resolve<ICreateMapper>();
        }

        public void AfterLoad()
        {

        }

        /// <summary>
        /// 加载检查
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns">EXCEL列表</param>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // Prepares the raw sheet before any save. CopyDataTable runs first, blanking
            // switched-off fields and filling continuation rows from the row above, so the
            // custom-field check after it sees the copied header and product values. The rows
            // return as hash objects, the form SaveExcelData later takes, with any ErrMsg already
            // set.
            var dt = CopyDataTable(excelData, columns);
            CheckUserDefine(dt, columns);
            // The table returned by DataPreCheckWhole replaces dt, so the list is built from that
            // returned table.
            dt = DataPreCheckWhole(dt, columns);
            return ExcelDataConvert.DataTabelToList(dt);
        }

        /// <summary>
        /// Loads the visible custom fields for the bill type in four groups and, for each sheet
        /// row, writes an ErrMsg when a required visible field is blank. Afterwards every
        /// user-defined column that matches no visible field in any group is cleared on that row.
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns)
        {
            List<UserDefineColumn> updefine = new List<UserDefineColumn>();
            List<UserDefineColumn> lxdefine = new List<UserDefineColumn>();
            List<UserDefineColumn> ondefine = new List<UserDefineColumn>();
            List<UserDefineColumn> ordefine = new List<UserDefineColumn>();
            // The context is assigned to the shared IDbContext property and disposed when this
            // block ends; SaveExcelData creates its own.
            using (IDbContext = DbContextFacotry.Create())
            {

                // The four queries differ only in DetailPart: 0 feeds the header check, 1 the
                // finished-product check, 2 the material check and 4 the procedure check, as the
                // error texts below show.
                string bomSql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=0";
                // One parameter set, holding only @billType, is reused for all four queries.
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@billType", billmodel);

                updefine = IDbContext.Query<UserDefineColumn>(bomSql, sqlDbParameters).ToList();

                string lxSql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=1";
                lxdefine = IDbContext.Query<UserDefineColumn>(lxSql, sqlDbParameters).ToList();

                string onSql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=2";
                ondefine = IDbContext.Query<UserDefineColumn>(onSql, sqlDbParameters).ToList();

                string orSql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=4";
                ordefine = IDbContext.Query<UserDefineColumn>(orSql, sqlDbParameters).ToList();
                // Each sheet row is tested against every required visible field; a later failure
                // overwrites an earlier ErrMsg, including one set by CopyDataTable, so a row
                // reports only the last missing field found.
                foreach (DataRow excel in excelData.Rows)
                {
                    foreach (var index in updefine.Where(t => t.IsMustInput == true && t.IsDisplay == true))
                    {
                        // Header fields match the sheet column whose caption equals the field's
                        // default name; the line groups below prefix that name with 产成品, 物料 or 工序,
                        // so a product field named X is looked up by the caption 产成品X.
                        Column col = columns.Find(delegate (Column t) { return t.Caption == index.ColumnName; });
                        if (string.IsNullOrEmpty(excel[col.DataField].ToString()))
                        {
                            excel["ErrMsg"] = "表头自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    foreach (var bill in lxdefine.Where(t => t.IsMustInput == true && t.IsDisplay == true))
                    {
                        Column col = columns.Find(delegate (Column t) { return t.Caption == "产成品" + bill.ColumnName; });
                        if (string.IsNullOrEmpty(excel[col.DataField].ToString()))
                        {
                            excel["ErrMsg"] = "产成品表体自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    foreach (var bill in ondefine.Where(t => t.IsMustInput == true && t.IsDisplay == true))
                    {
                        Column col = columns.Find(t => t.Caption == "物料" + bill.ColumnName);
                        if (string.IsNullOrEmpty(excel[col.DataField].ToString()))
                        {
                            excel["ErrMsg"] = "物料表体自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    foreach (var bill in ordefine.Where(t => t.IsMustInput == true && t.IsDisplay == true))
                    {
                        Column col = columns.Find(t => t.Caption == "工序" + bill.ColumnName);
                        if (string.IsNullOrEmpty(excel[col.DataField].ToString()))
                        {
                            excel["ErrMsg"] = "工序表体自定义：" + col.Caption + "为必填项!";
                        }
                    }
                    // User-defined columns that match no visible custom field are cleared: decimal
                    // columns to DBNull, all others to an empty string.
                    foreach (var col in columns.Where(t => t.IsUserDefine))
                    {
                        //没有对应的列！
                        if (updefine.Where(t => t.IsDisplay).FirstOrDefault(t => t.ColumnName == col.Caption) == null && lxdefine.Where(t => t.IsDisplay).FirstOrDefault(t => "产成品" + t.ColumnName == col.Caption) == null && ondefine.Where(t => t.IsDisplay).FirstOrDefault(t => "物料" + t.ColumnName == col.Caption) == null && ordefine.Where(t => t.IsDisplay).FirstOrDefault(t => "工序" + t.ColumnName == col.Caption) == null)
                        {
                            // An empty string cannot be stored in a decimal DataColumn, so decimal
                            // columns get DBNull and every other type gets an empty string.
                            if (col.DataType == "System.Decimal")
                            {
                                excel[col.DataField] = DBNull.Value;
                            }
                            else
                            {
                                excel[col.DataField] = "";
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Groups the hash rows into orders and sends all their header, product, material and
        /// procedure lines to GP_WholeDataSelfCheck in one call. It then applies the returned rows,
        /// runs the line and cross-line checks, and passes each returned order, failed or not, to
        /// the import manager. It returns the manager's results numbered from 0, or null when the
        /// procedure returns fewer than four tables.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            //先转为对象列表
            List<WholeSelfMadeTaskIndexModel> models = GetDataFromTable(excelData);


            // Stays null, and is returned as null, when the check procedure yields fewer than four
            // tables.
            List<ResultData> results = null;

            List<WholeSelfMadeTaskIndexModel> bllModels = new List<WholeSelfMadeTaskIndexModel>();

            try
            {
                // Not wrapped in using because the same context is passed to CalculationProcess,
                // ProcProcess and the import manager; the finally block closes and disposes it on
                // every exit, including the early return below.
                IDbContext = DbContextFacotry.Create();

                DataTable dt1 = new DataTable();


                DataTable dt2 = new DataTable();
                // dt1 carries one row per order; RowId is the key the procedure echoes back and
                // the result loop uses to find the model again.
                foreach (string str in new string[] { "RowId", "ErrMsg", "ErrNum", "DetailNum", "WtypeInfo",
                "EtypeInfo", "DtypeInfo", "DealBtypeInfo","CtypeInfo",
                "RateExc",
                "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28", "BillDIYFullname_Ud29", "BillDIYFullname_Ud30",

                })
                {
                    dt1.Columns.Add(str);
                }
                // dt2 carries one row per finished-product line, keyed by WRowId, the order's
                // RowId, and BRowId, the line's 1-based position in Details.
                foreach (string str in new string[] { "WRowId", "BRowId", "WtypeInfo", "PtypeInfo", "ItemInfo",
                "ETypeInfo", "BTypeInfo", "DealBtypeInfo",
                "TaxExc",
                    "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28", "BillDIYFullname_Ud29", "BillDIYFullname_Ud30",
                })
                {
                    dt2.Columns.Add(str);
                }
                DataTable dt3 = new DataTable();
                // dt3 carries the material lines under the same WRowId and BRowId keys.
                foreach (string str in new string[] { "WRowId","BRowId","WProcedureInfo", "PtypeInfo", "KtypeInfo", "CargoInfo",
                "WtypeInfo","ItemInfo","UnitInfo",
                    "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28", "BillDIYFullname_Ud29", "BillDIYFullname_Ud30",
                })
                {
                    dt3.Columns.Add(str);
                }

                // dt4 carries the procedure lines under the same keys; each of the four tables
                // sends only the five BillDIYFullname custom fields.
                DataTable dt4 = new DataTable();
                foreach (string str in new string[] { 
                    "WRowId","BRowId",
                    "ProcedureInfo", "NextProcedureInfo", "WorkGroupInfo",
                    "PWtypeInfo", "PEtypeInfo","EQtypeInfo",
                       "BillDIYFullname_Ud26", "BillDIYFullname_Ud27", "BillDIYFullname_Ud28", "BillDIYFullname_Ud29", "BillDIYFullname_Ud30",
                })
                {
                    dt4.Columns.Add(str);
                }

                // i starts at 1 so RowId is 1-based; the result loop subtracts 1 to index models.
                // Example: the third order gets RowId 3 and is models[2].
                for (int i = 1; i <= models.Count; i++)
                {
                    DataRow dr = dt1.NewRow();
                    dr["RowId"] = i;
                    // ErrNum and ErrMsg set by GetDataFromTable travel to the procedure with the
                    // header row.
                    dr["ErrNum"] = models[i - 1].ErrNum;
                    dr["ErrMsg"] = models[i - 1].ErrMsg;
                    dr["DetailNum"] = models[i - 1].DetailNum;
                    dr["WtypeInfo"] = models[i - 1].WtypeInfo;
                    dr["EtypeInfo"] = models[i - 1].EtypeInfo;
                    dr["DtypeInfo"] = models[i - 1].DtypeInfo;
                    dr["DealBtypeInfo"] = "";//往来单位【供应商 客户 员工】
                    dr["CtypeInfo"] = models[i - 1].CtypeInfo;
                    dr["RateExc"] = models[i - 1].RateExc;
                    dr["BillDIYFullname_Ud26"] = models[i - 1].UserDefineIndex.BillDIYFullname_Ud26;
                    dr["BillDIYFullname_Ud27"] = models[i - 1].UserDefineIndex.BillDIYFullname_Ud27;
                    dr["BillDIYFullname_Ud28"] = models[i - 1].UserDefineIndex.BillDIYFullname_Ud28;
                    dr["BillDIYFullname_Ud29"] = models[i - 1].UserDefineIndex.BillDIYFullname_Ud29;
                    dr["BillDIYFullname_Ud30"] = models[i - 1].UserDefineIndex.BillDIYFullname_Ud30;

                    dt1.Rows.Add(dr);


                    // BRowId restarts at 1 in each order and for each line kind, and must equal
                    // the list index plus one, because the result loop selects rows with browid =
                    // j + 1.
                    int bomdetailrowid = 1;
                    foreach (var detail in models[i - 1].Details)
                    {
                        DataRow dr2 = dt2.NewRow();
                        dr2["WRowId"] = i;
                        dr2["BRowId"] = bomdetailrowid;
                        dr2["WtypeInfo"] = detail.PWtypeInfo;
                        dr2["PtypeInfo"] = detail.PtypeInfo;
                        dr2["ItemInfo"] = detail.ItemInfo;
                        dr2["EtypeInfo"] = detail.PETypeInfo;
                        dr2["BtypeInfo"] = detail.BTypeInfo;
                        dr2["DealBtypeInfo"] = "";//往来单位【供应商 客户 员工】
                        dr2["TaxExc"] = detail.TaxExc;
                        //用户定义商品明细
                        if (models[i - 1].UserDefineDetail != null && models[i - 1].UserDefineDetail.Count>0)
                        {
                            // Custom values are matched by position: the nth entry tagged InOrOut
                            // 0 belongs to the nth product line. GetDataFromTable adds exactly one
                            // such entry with every product line, so the two lists have equal
                            // length.
                            var user = models[i - 1].UserDefineDetail.Where(s=>s.InOrOut==0).ToList();
                            if (user.Count>0)
                            {
                                dr2["BillDIYFullname_Ud26"] = user[bomdetailrowid -1].BillDIYFullname_Ud26;
                                dr2["BillDIYFullname_Ud27"] = user[bomdetailrowid - 1].BillDIYFullname_Ud27;
                                dr2["BillDIYFullname_Ud28"] = user[bomdetailrowid - 1].BillDIYFullname_Ud28;
                                dr2["BillDIYFullname_Ud29"] = user[bomdetailrowid - 1].BillDIYFullname_Ud29;
                                dr2["BillDIYFullname_Ud30"] = user[bomdetailrowid - 1].BillDIYFullname_Ud30;
                            }
                        }
                        dt2.Rows.Add(dr2);
                        bomdetailrowid++;
                    }
                    //物料
                    bomdetailrowid = 1;
                    foreach (var detail in models[i - 1].Material)
                    {
                        DataRow dr2 = dt3.NewRow();
                        dr2["WRowId"] = i;
                        dr2["BRowId"] = bomdetailrowid;//行序号
                        dr2["WProcedureInfo"] = detail.WProcedureInfo;
                        dr2["PtypeInfo"] = detail.PtypeInfo_Material;
                        dr2["KtypeInfo"] = detail.KtypeInfo;
                        dr2["CargoInfo"] = detail.CargoInfo;
                        dr2["WtypeInfo"] = detail.WtypeInfo_Material;
                        dr2["ItemInfo"] = detail.ItemInfo_Material;
                        dr2["UnitInfo"] = detail.UnitInfo;
                        //用户定义商品明细
                        if (models[i - 1].MaterialUserDefineDetail != null && models[i - 1].MaterialUserDefineDetail.Count > 0)
                        {
                            // Material custom entries carry InOrOut 1 from ConvertUserDefine and
                            // are added one per material line, so the same positional match holds.
                            var user = models[i - 1].MaterialUserDefineDetail.Where(s => s.InOrOut == 1).ToList();
                            if (user.Count > 0)
                            {
                                dr2["BillDIYFullname_Ud26"] = user[bomdetailrowid - 1].BillDIYFullname_Ud26;
                                dr2["BillDIYFullname_Ud27"] = user[bomdetailrowid - 1].BillDIYFullname_Ud27;
                                dr2["BillDIYFullname_Ud28"] = user[bomdetailrowid - 1].BillDIYFullname_Ud28;
                                dr2["BillDIYFullname_Ud29"] = user[bomdetailrowid - 1].BillDIYFullname_Ud29;
                                dr2["BillDIYFullname_Ud30"] = user[bomdetailrowid - 1].BillDIYFullname_Ud30;
                            }
                        }
                        dt3.Rows.Add(dr2);
                        bomdetailrowid++;
                    }
                    //工序
                    int procedurerowid = 1;
                    foreach (var detail in models[i - 1].Procedure)
                    {
                        DataRow dr2 = dt4.NewRow();
                        dr2["WRowId"] = i;
                        dr2["BRowId"] = procedurerowid;//行序号
                        dr2["ProcedureInfo"] = detail.ProcedureInfo;
                        dr2["NextProcedureInfo"] = detail.NextProcedureInfo;
                        dr2["WorkGroupInfo"] = detail.WorkGroupInfo;
                        dr2["PWtypeInfo"] = detail.WtypeInfo_Procedure;
                        dr2["PEtypeInfo"] = detail.EtypeInfo_Procedure;
                        dr2["EQtypeInfo"] = detail.EQtypeInfo;
                        //用户定义商品明细
                        if (models[i - 1].ProcedureUserDefineDetail != null && models[i - 1].ProcedureUserDefineDetail.Count > 0)
                        {
                            // Procedure custom entries carry InOrOut 2 from
                            // ConvertProcedureUserDefine and are added one per procedure line.
                            var user = models[i - 1].ProcedureUserDefineDetail.Where(s => s.InOrOut == 2).ToList();
                            if (user.Count > 0)
                            {
                                dr2["BillDIYFullname_Ud26"] = user[procedurerowid - 1].BillDIYFullname_Ud26;
                                dr2["BillDIYFullname_Ud27"] = user[procedurerowid - 1].BillDIYFullname_Ud27;
                                dr2["BillDIYFullname_Ud28"] = user[procedurerowid - 1].BillDIYFullname_Ud28;
                                dr2["BillDIYFullname_Ud29"] = user[procedurerowid - 1].BillDIYFullname_Ud29;
                                dr2["BillDIYFullname_Ud30"] = user[procedurerowid - 1].BillDIYFullname_Ud30;
                            }
                        }
                        dt4.Rows.Add(dr2);
                        procedurerowid++;
                    }
                }

                // Besides the four tables, the procedure receives the info mode, the bill type and
                // the two product code flags.
                SqlDbParameters dbParameters = new SqlDbParameters();
                dbParameters.Add("@InfoModel", infomodel);
                dbParameters.Add("@BillType", billmodel);
                dbParameters.Add("@isPtypeUserCode", isPtypeUserCode);
                dbParameters.Add("@isPtypeEntrycode", isPtypeEntrycode);
                dbParameters.Add("@TB_WholeSelfIndex", dt1);
                dbParameters.Add("@TB_WholeSelfProductBill", dt2);
                dbParameters.Add("@TB_WholeSelfMaterialBill", dt3);
                dbParameters.Add("@TB_WholeSelfProcedureBill", dt4);
                // Runs on the context's current transaction with a timeout of 3600; the code below
                // reads the header, product, material and procedure results as resultTables[0] to
                // resultTables[3].
                var resultTables = IDbContext.ExecuteProcedureEx("GP_WholeDataSelfCheck", dbParameters, IDbContext.Transaction, 3600);

                if (resultTables == null || resultTables.Count() < 4)
                    return results;
                // One CalculationProcess serves all orders; it performs the decimal-place checks
                // in CheckProductData, CheckProcedureData and CheckData.
                CalculationProcess cp = new CalculationProcess(IDbContext, configInfo);


                // Each returned header row names its order by RowId; an order that has no row here
                // is not passed to the import manager.
                foreach (DataRow dr in resultTables[0].Rows)
                {
                    var model = models[Convert.ToInt32(dr["RowId"]) - 1];
                    // The returned row is applied to both the order and its custom header; after
                    // that, model.ErrMsg holds whatever error the order carries.
                    ExcelDataConvert.DataRowInsertEntity<WholeSelfMadeTaskIndexModel>(model, dr);
                    ExcelDataConvert.DataRowInsertEntity<WholeUserDefineIndex>(model.UserDefineIndex, dr);
                    // Only orders without an error get line checks; the rest go straight to
                    // bllModels.
                    if (string.IsNullOrEmpty(model.ErrMsg))
                    {
                        // A fresh ProcProcess for each order, sharing configInfo and the open
                        // context.
                        proc = new ProcProcess(IDbContext, configInfo);
                        //1商品明细转换
                        for (int j = 0; j < model.Details.Count; j++)
                        {
                            var item = model.Details[j];
                            // Result rows are found by WRowId and BRowId; j + 1 relies on BRowId
                            // having been numbered from 1 in list order.
                            DataRow[] drs = resultTables[1].Select("Wrowid=" + Convert.ToInt32(dr["rowId"]) + " and browid=" + (j + 1).ToString());
                            // A line with no returned row is left as read from the sheet and gets
                            // no checks.
                            if (drs.Length >= 1)
                            {
                                ExcelDataConvert.DataRowInsertEntity(item, drs[0]);
                                // The matching custom entry is passed, or null when there are
                                // fewer custom entries than lines.
                                ExcelDataConvert.DataRowInsertEntity(model.UserDefineDetail.Count >j ? model.UserDefineDetail[j]:null, drs[0]);
                                string errMsg = item.ErrMsg;
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    // Errors name the line's DetailNum, its 1-based sheet row
                                    // within the order, and ErrNum is that row minus 1; the first
                                    // failing line ends this loop. Example: a fault on the third
                                    // sheet row of an order gives DetailNum 3 and ErrNum 2.
                                    model.ErrMsg = $"产成品明细表中第{model.Details[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Details[j].DetailNum - 1;
                                    break;
                                }
                                // This is the same object as item, since model is models[RowId -
                                // 1].
                                var detail = models[Convert.ToInt32(dr["RowId"]) - 1].Details[j];
                                detail.DetailType = "Product";

                                // Besides checking, this sets SelfMadeTypeID, ProcedureType and
                                // the quality check fields on the line, which the material loop
                                // and the cross-line rules read.
                                errMsg = CheckProductData(item, cp);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"产成品明细表中第{model.Details[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Details[j].DetailNum - 1;
                                    break;
                                }
                                // Currency values are computed only once the line has passed its
                                // own checks.
                                errMsg = proc.CalculationDetailCurrency(item);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"产成品明细表中第{model.Details[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Details[j].DetailNum - 1;
                                    break;
                                }
                            }
                        }
                        //2物料明细转换
                        for (int j = 0; j < model.Material.Count; j++)
                        {
                            var item = model.Material[j];
                            DataRow[] drs = resultTables[2].Select("Wrowid=" + Convert.ToInt32(dr["rowId"]) + " and browid=" + (j + 1).ToString());
                            if (drs.Length >= 1)
                            {
                                ExcelDataConvert.DataRowInsertEntity(item, drs[0]);
                                ExcelDataConvert.DataRowInsertEntity(model.MaterialUserDefineDetail.Count>j ? model.MaterialUserDefineDetail[j] : null, drs[0]);
                                string errMsg = item.ErrMsg;
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"物料明细表中第{model.Material[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Material[j].DetailNum - 1;
                                    break;
                                }

                                // A material line's MQty starts as its own MQty_Material value.
                                item.MQty = item.MQty_Material;
                                // When the product line this material belongs to has
                                // SelfMadeTypeID other than 1 and the same PID, the material takes
                                // that product line's MQty. Example: a rework product line with
                                // PID 8 and MQty 5 makes its PID 8 material line take MQty 5.
                                var dmodel = model.Details.FirstOrDefault(s => s.RelativeProductRowID == model.Material[j].RelativeProductRowID);
                                if (dmodel != null && dmodel.SelfMadeTypeID!=1 && dmodel.PID == model.Material[j].PID)
                                {
                                    item.MQty = dmodel.MQty;
                                }
                                item.DetailType = "Material";

                                // Material dates are checked and normalised before the currency
                                // calculation.
                                errMsg = CheckkMaterialDateProcess(item);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"物料明细表中第{model.Material[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Material[j].DetailNum - 1;
                                    break;
                                }
                                errMsg = proc.CalculationDetailCurrency(item);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"物料明细表中第{model.Material[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Material[j].DetailNum - 1;
                                    break;
                                }
                            }
                        }
                        //3工序明细转换
                        for (int j = 0; j < model.Procedure.Count; j++)
                        {
                            var item = model.Procedure[j];
                            DataRow[] drs = resultTables[3].Select("Wrowid=" + Convert.ToInt32(dr["rowId"]) + " and browid=" + (j + 1).ToString());
                            if (drs.Length >= 1)
                            {
                                ExcelDataConvert.DataRowInsertEntity(item, drs[0]);
                                ExcelDataConvert.DataRowInsertEntity(model.ProcedureUserDefineDetail.Count>j ? model.ProcedureUserDefineDetail[j] :null, drs[0]);
                                string errMsg = item.ErrMsg;
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"工序明细表中第{model.Procedure[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Procedure[j].DetailNum - 1;
                                    break;
                                }

                                // Procedure lines get only their own checks, with no currency
                                // calculation.
                                errMsg = CheckProcedureData(item, cp);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    model.ErrMsg = $"工序明细表中第{model.Procedure[j].DetailNum}行表体信息错误：" + errMsg;
                                    model.ErrNum = model.Procedure[j].DetailNum - 1;
                                    break;
                                }
                            }
                        }
                        // Cross-line rules run only when every header and line check passed; each
                        // product line is judged against the material and procedure lines sharing
                        // its RelativeProductRowID.
                        if (string.IsNullOrEmpty(model.ErrMsg))
                        {
                            for (int j = 0; j < model.Details.Count; j++)
                            {
                                var item = model.Details[j];
                                // Taken as a list before any material line is added below, so a
                                // material line created in this pass is not seen by the material
                                // rules further down.
                                var bommodel = model.Material.Where(s => s.RelativeProductRowID == item.RelativeProductRowID).ToList();

                                // For rework (2) and procedure processing (3) the finished product
                                // must also appear as a material: existing materials with the same
                                // PID take the product's Qty as both Qty and MQty, otherwise a
                                // material line is built from the product line.
                                if (item.SelfMadeTypeID == 2 || item.SelfMadeTypeID == 3)
                                {
                                    if (bommodel.Any(s=>s.PID==item.PID))
                                    {
                                        // Every material of this product with the same PID is
                                        // updated, not only the first.
                                        foreach (var mitem in model.Material)
                                        {
                                            if (mitem.RelativeProductRowID == item.RelativeProductRowID && mitem.PID == item.PID)
                                            {
                                                mitem.Qty = item.Qty;
                                                mitem.MQty = item.Qty;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The built line copies PID, ItemID, the unit fields, WID,
                                        // KID, CargoID and the goods number from the product line
                                        // and joins model.Material under the same
                                        // RelativeProductRowID.
                                        WholeSelfMadeTaskMaterialBillModel mBillModel = new WholeSelfMadeTaskMaterialBillModel();
                                        mBillModel.PID = item.PID;
                                        mBillModel.ItemID = item.ItemID;
                                        mBillModel.Qty = item.Qty;
                                        mBillModel.MQty = item.Qty;
                                        mBillModel.UID = item.UID;
                                        mBillModel.MUID = item.MUID;
                                        mBillModel.MUnitRate = item.MUnitRate;
                                        mBillModel.WID = item.WID;
                                        mBillModel.KID = item.KID;
                                        mBillModel.CargoID = item.CargoID;
                                        mBillModel.GoodsNumber_Material = item.GoodsNumber;
                                        // A missing FloatUID becomes -1.
                                        mBillModel.FloatUID = item.FloatUID ?? -1;
                                        mBillModel.FloatUnitRate = item.FloatUnitRate;
                                        mBillModel.FloatQty = 0;
                                        // FloatQty stays 0 unless FloatUID and FloatUnitRate are
                                        // both positive; then it is Qty divided by the rate,
                                        // rounded by ToTranslateRateDecimal. Example: Qty 12 and
                                        // FloatUnitRate 4 give 3.
                                        if (item.FloatUID > 0)
                                        {
                                            if (item.FloatUnitRate <= 0)
                                            {
                                                mBillModel.FloatQty = 0;
                                            }
                                            else
                                            {
                                                mBillModel.FloatQty = DigitConfigExtension.ToTranslateRateDecimal((item.Qty / item.FloatUnitRate).Value);
                                            }
                                        } 
                                        // The built line carries no production or validity date.
                                        mBillModel.ProduceDate = "";
                                        mBillModel.ValidDate = "";
                                        mBillModel.Remarks_Material = item.Remarks;
                                        mBillModel.RelativeProductRowID = item.RelativeProductRowID;
                                        model.Material.Add(mBillModel);
                                    }
                                }

                                // Procedure lines of this product, found by the same
                                // RelativeProductRowID.
                                var plmodel = model.Procedure.Where(s => s.RelativeProductRowID == item.RelativeProductRowID).ToList();


                                // ProcedureType 1 (无工序流程) forbids procedure lines for this
                                // product; break ends the product loop at the first such product.
                                if (item.ProcedureType==1 && plmodel.Count > 0)//工序任务单
                                {
                                    model.ErrMsg = $"产成品明细表中第{item.DetailNum}行表体信息错误：存在加工工序，“工序流程管理”请录入：严格工序流程 或者 非严格工序流程！";
                                    model.ErrNum = item.DetailNum - 1;
                                    break;
                                }

                                // Only a normal product (SelfMadeTypeID 1) must have material
                                // lines of its own.
                                if (bommodel.Count==0 && item.SelfMadeTypeID==1)
                                {
                                    model.ErrMsg = $"产成品明细表中第{item.DetailNum}行表体信息错误：物料信息未填写，请确认！";
                                    model.ErrNum = item.DetailNum - 1;
                                    break;
                                }
                                // Strict (2) and non-strict (3) flows need at least one procedure
                                // line.
                                if (item.ProcedureType == 2 || item.ProcedureType == 3)
                                {
                                    if (plmodel.Count==0)
                                    {
                                        model.ErrMsg = $"产成品明细表中第{item.DetailNum}行表体信息错误：产成品已启用工序流程管理，必须录入工序流程信息，请确认！";
                                        model.ErrNum = item.DetailNum - 1;
                                        break;
                                    }
                                }

                                // This product's procedure IDs form the set that material steps
                                // and next-step links must point into.
                                var allProcedureList = plmodel.Select(s => s.ProcedureID).ToList();
                                foreach (var mitem in bommodel)
                                {
                                    // A material's ProcedureID, when above 0, must be one of this
                                    // product's procedure IDs, and is refused altogether under
                                    // ProcedureType 1.
                                    if (!allProcedureList.Contains(mitem.ProcedureID) && mitem.ProcedureID>0)
                                    {
                                        model.ErrMsg = $"物料明细表中第{mitem.DetailNum}行表体信息错误：加工工序不在工序流程加工工序范围内，请确认！";
                                        model.ErrNum = mitem.DetailNum - 1;
                                        break;
                                    }
                                    if (item.ProcedureType == 1 && mitem.ProcedureID > 0)
                                    {
                                        model.ErrMsg = $"物料明细表中第{mitem.DetailNum}行表体信息错误：存在加工工序信息，“工序流程管理”请录入：严格工序流程 或者 非严格工序流程，请确认！";
                                        model.ErrNum = mitem.DetailNum - 1;
                                        break;
                                    }
                                    // A normal product may not list itself as a material; rework
                                    // and procedure processing need it, as handled above.
                                    if (mitem.PID==item.PID && item.SelfMadeTypeID == 1)
                                    {
                                        model.ErrMsg = $"物料明细表中第{mitem.DetailNum}行表体信息错误：商品已作为产成品，系统不允许产成品和物料相同！";
                                        model.ErrNum = mitem.DetailNum - 1;
                                        break;
                                    }
                                }
                                // With a single procedure line, that line must end the flow, so
                                // its NextProcedureID must be 0.
                                if (plmodel.Count==1 && plmodel[0].NextProcedureID >0)
                                {
                                    model.ErrMsg = $"工序明细表中第{plmodel[0].DetailNum}行表体信息错误：下一道工序必须为空！";
                                    model.ErrNum = plmodel[0].DetailNum - 1;
                                    break;
                                }
                                // Records whether a line with NextProcedureID 0 has been seen, so
                                // that a second end of flow is rejected.
                                bool isNextIsEmpty = false;
                                foreach (var Procedure in plmodel)
                                {
                                    // Each link must point at a procedure of this product or be 0,
                                    // must not point at its own step, and each ProcedureID above 0
                                    // may appear only once.
                                    if (!allProcedureList.Contains(Procedure.NextProcedureID) && Procedure.NextProcedureID > 0)
                                    {
                                        model.ErrMsg = $"工序明细表中第{Procedure.DetailNum}行表体信息错误：下一道工序不在当前工序流程列表中，请确认！";
                                        model.ErrNum = Procedure.DetailNum - 1;
                                        break;
                                    }
                                    if(Procedure.ProcedureID == Procedure.NextProcedureID)
                                    {
                                        model.ErrMsg = $"工序工序明细表中第{Procedure.DetailNum}行表体信息错误：下一道工序不能为自己本身！";
                                        model.ErrNum = Procedure.DetailNum - 1;
                                        break;
                                    }
                                    if (isNextIsEmpty && Procedure.NextProcedureID == 0)
                                    {
                                        model.ErrMsg = $"工序明细表中第{Procedure.DetailNum}行表体信息错误：下一道工序只能有一行为空，请确认！";
                                        model.ErrNum = Procedure.DetailNum - 1;
                                        break;
                                    }
                                    if (Procedure.NextProcedureID == 0)
                                    {
                                      isNextIsEmpty = true;
                                    }
                                    //判断工序是否重复
                                    if (Procedure.ProcedureID>0 && plmodel.Where(s=>s.ProcedureID==Procedure.ProcedureID).Count()>1)
                                    {
                                        model.ErrMsg = $"工序明细表中第{Procedure.DetailNum}行表体信息错误：工序重复请确认！";
                                        model.ErrNum = Procedure.DetailNum - 1;
                                        break;
                                    }
                                }

                                // The cycle walk runs only when the link rules passed:
                                // ToDictionary throws on a repeated ProcedureID, and the walk
                                // looks up each next step in plmodel.
                                if (string.IsNullOrEmpty(model.ErrMsg))
                                {


                                    // Each procedure gets its own empty visited list, so every
                                    // step is walked forward on its own.
                                    var dicdata = plmodel.ToDictionary(a => a.ProcedureID, a => new List<int>());
                                    foreach (var item1 in dicdata)
                                    {
                                        // IsProcedureCircular returns false when the walk revisits
                                        // a step; the error points at the starting step.
                                        if (!IsProcedureCircular(plmodel,item1.Key, item1.Value))
                                        {
                                            // detailnum is the sheet row of the first procedure
                                            // line with that ID.
                                            var detailnum = plmodel.FirstOrDefault(a => a.ProcedureID == item1.Key).DetailNum;
                                            model.ErrMsg = $"工序明细表中第{detailnum}行表体信息错误：工序流程循环调用！无法保存！请重新更改流程调用！";
                                            model.ErrNum = detailnum - 1;
                                            break;
                                        }
                                    }
                                }


                            }
                        }
                        // Orders with an error still go to the import manager, but only error-free
                        // orders get BillType set.
                        if (!string.IsNullOrEmpty(model.ErrMsg))
                        {
                            bllModels.Add(model);
                            continue;
                        }
                        else
                        {
                            model.BillType = billmodel;
                        }
                    }
                    bllModels.Add(model);
                }

                // The manager shares the open context, runs under the session's operator ID and is
                // named after the WholeBillType value of billmodel.
                var importer = Manger.Resolve<IWholeBillImportManager>();
                WholeBillType tableDataType = (WholeBillType)billmodel;
                importer.Initialize(new WholeBillImportManagerConfiguration()
                {
                    ConnectionString=connectionString,
                    OperatorID= SessionManager.EID,
                    InstallName = tableDataType.ToString(),
                    RandomID="",

                    dbContext = IDbContext
                });
               
                // Receives each order returned by the procedure, each with or without an ErrMsg.
                results = importer.Save(bllModels, null);

                // Results are renumbered 0, 1, 2 and so on in the order the manager returned them.
                int BillIndex=0;
                results.ForEach(t => { t.RowID= BillIndex;BillIndex++; });

            }
            catch (Exception e)
            {
                // The exception message is logged before the exception is rethrown to the caller.
                LoggerExtension.Info(IocInstance.Log, "test:" + e.Message);
                throw e;
            }
            finally
            {
                // Runs on every exit, including the null return when too few tables come back.
                IDbContext.Close();
                IDbContext.Dispose();
            }

            return results;
        }

        /// <summary>
        /// 将excel列表数据转为模型列表
        /// 检查：1.跟上一行数据比较是否重复，如果重复不赋值，反之赋值
        /// 将每一个赋值为相同的，只不过detailrowid ++1；
        /// </summary>
        /// <param name="excellist">excel数据列表</param>
        /// <returns></returns>
        public List<WholeSelfMadeTaskIndexModel> GetDataFromTable(List<IHashObject> excellist)
        {
            // Folds consecutive sheet rows into orders. A row whose header fields and header
            // custom fields equal those of the last order continues it; otherwise it opens a new
            // order. Inside an order, mainLine counts sheet rows from 1 and becomes each line's
            // DetailNum. recordid counts finished products from 0 and becomes
            // RelativeProductRowID, the key tying material and procedure lines to their product.
            List<WholeSelfMadeTaskIndexModel> models = new List<WholeSelfMadeTaskIndexModel>();
            //主表
            WholeSelfMadeTaskIndexModel selfMadeTask = null;
            //商品行
            WholeSelfMadeTaskProductBillModel detailtask = null;
            WholeSelfMadeTaskMaterialBillModel billtask = null;
            WholeSelfMadeTaskProcedureBillModel prosstask = null;

            WholeUserDefineIndex userdefinetask = null;
            WholeUserDefineIndex_Material userdefineIndex_Materialtask = null;
            WholeUserDefineIndex_Procedure userdefineIndex_Proceduretask = null;
            // The current finished product is the last element; only that element is compared when
            // deciding whether a row starts a new product.
            List<WholeSelfMadeTaskProductBillModel> productlist = new List<WholeSelfMadeTaskProductBillModel>();

            int mainLine = 1;   //当前主表主序号
            int recordid = 0;

            for (int i = 0; i < excellist.Count; i++)
            {
                try
                {
                    // Each sheet row is read into all seven models at once; a conversion failure
                    // in any of them lands in the catch below.
                    selfMadeTask = ExcelDataConvert.HashObjectToModel<WholeSelfMadeTaskIndexModel>(excellist[i]);
                    selfMadeTask.Details = new List<WholeSelfMadeTaskProductBillModel>();
                    selfMadeTask.Material = new List<WholeSelfMadeTaskMaterialBillModel>();
                    selfMadeTask.Procedure = new List<WholeSelfMadeTaskProcedureBillModel>();
                    selfMadeTask.UserDefineDetail = new List<WholeUserDefineIndex>();
                    selfMadeTask.MaterialUserDefineDetail = new List<WholeUserDefineIndex>();
                    selfMadeTask.ProcedureUserDefineDetail = new List<WholeUserDefineIndex>();
                    detailtask = ExcelDataConvert.HashObjectToModel<WholeSelfMadeTaskProductBillModel>(excellist[i], true);
                    billtask = ExcelDataConvert.HashObjectToModel<WholeSelfMadeTaskMaterialBillModel>(excellist[i], true);
 
                    prosstask = ExcelDataConvert.HashObjectToModel<WholeSelfMadeTaskProcedureBillModel>(excellist[i], true);
                    userdefinetask = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], true);
                    userdefineIndex_Materialtask = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex_Material>(excellist[i], true);
                    userdefineIndex_Proceduretask = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex_Procedure>(excellist[i], true);
                }
                catch (Exception ex)
                {
                    // A row that cannot be converted still becomes its own order of one sheet row,
                    // carrying only the error, with the empty custom header and lines the check
                    // reads. This keeps the result list aligned with the orders that were read.
                    var selfMadeTask1 = new WholeSelfMadeTaskIndexModel() { ErrMsg = ex.Message, DetailNum = 1, UserDefineIndex = new WholeUserDefineIndex(),
                        Details = new List<WholeSelfMadeTaskProductBillModel>(), Material = new List<WholeSelfMadeTaskMaterialBillModel>(), Procedure = new List<WholeSelfMadeTaskProcedureBillModel>() };
                    models.Add(selfMadeTask1);
                    continue;
                }
                int isExist = 0;

                //判断与上一行是否重复，如果重复，取上一行的值
                selfMadeTask.UserDefineIndex = ExcelDataConvert.HashObjectToModel<WholeUserDefineIndex>(excellist[i], false);
                // Continuation is judged against the last model in the list, which may be a
                // failed-conversion order; for i > 0 the list is never empty, because every
                // earlier row either added an order or continued one.
                if (i > 0 && ExcelDataConvert.ModelEqualModel(selfMadeTask, models[models.Count - 1]) && ExcelDataConvert.ModelEqualModel(selfMadeTask.UserDefineIndex, models[models.Count - 1].UserDefineIndex))
                {
                    mainLine++;
                    // The first row-level error found inside an order is kept on the order, with
                    // ErrNum set to that row's 0-based offset. Example: if the second row of an
                    // order is the first to carry an error, mainLine is 2 and ErrNum becomes 1.
                    if (string.IsNullOrEmpty(models[models.Count - 1].ErrMsg) && !string.IsNullOrEmpty(selfMadeTask.ErrMsg))
                    {
                        models[models.Count - 1].ErrMsg = selfMadeTask.ErrMsg;
                        models[models.Count - 1].ErrNum = mainLine - 1;
                    }
                    // From here the row's data feeds the existing order; the header just read is
                    // dropped.
                    selfMadeTask = models[models.Count - 1];
                    isExist = 1;
                }
                else
                {
                    // A new order restarts both counters and clears ErrNum.
                    recordid = 0;
                    mainLine = 1;
                    selfMadeTask.ErrNum = 0;
                }
                int isExist1 = 0;
                //检查明细与上一行是否重复
                var datail = selfMadeTask.UserDefineDetail;
                // Inside an existing order, a row starts a new finished product when either its
                // product fields or its product custom fields differ from the last product.
                // Otherwise the row only adds material or step lines to the current product.
                if (isExist == 1 && productlist.Count > 0 && (!ExcelDataConvert.ImportModelEqualModel(detailtask, productlist[productlist.Count - 1]) || (datail.Count>0 && !ExcelDataConvert.ImportModelEqualModel(userdefinetask, datail[datail.Count-1]))))
                {
                    if (string.IsNullOrEmpty(productlist[productlist.Count - 1].ErrMsg) && !string.IsNullOrEmpty(detailtask.ErrMsg))
                    {
                        productlist[productlist.Count - 1].ErrMsg = detailtask.ErrMsg;
                    }
                    isExist1 = 1;
                    // recordid moves to the next product, and productlist restarts so that it
                    // holds only the new product once it is added below.
                    recordid++;
                    productlist = new List<WholeSelfMadeTaskProductBillModel>();
                }
                // Over the rows of one order this ends as the number of sheet rows it spans.
                // Example: header H on rows 1 to 3 with product P1 on rows 1 and 2 and P2 on row 3
                // gives the order DetailNum 3, P1 RelativeProductRowID 0 with DetailNum 1, P2
                // RelativeProductRowID 1 with DetailNum 3, and the rows' material lines tagged 0,
                // 0 and 1.
                selfMadeTask.DetailNum = mainLine;
                // A material line is recorded only when its product text is filled, along with its
                // custom values converted to the shared shape with InOrOut 1.
                if (!string.IsNullOrEmpty(billtask.PtypeInfo_Material))
                {
                    billtask.RelativeProductRowID = recordid;
                    billtask.DetailNum = mainLine;
                    selfMadeTask.Material.Add(billtask);
                    selfMadeTask.MaterialUserDefineDetail.Add(ConvertUserDefine(userdefineIndex_Materialtask));
                }
                // A procedure line is recorded only when ProcedureInfo is filled; its custom
                // values get InOrOut 2.
                if (!string.IsNullOrEmpty(prosstask.ProcedureInfo))
                {
                    prosstask.RelativeProductRowID = recordid;
                    prosstask.DetailNum = mainLine;
                    selfMadeTask.Procedure.Add(prosstask);
                    selfMadeTask.ProcedureUserDefineDetail.Add(ConvertProcedureUserDefine(userdefineIndex_Proceduretask));
                }
                // Product custom entries are tagged 0, the value SaveExcelData filters on when
                // building dt2.
                userdefinetask.InOrOut = 0;
                // A product line is added for the first row of an order and for each row that
                // starts a new product; other rows contribute only material and procedure lines.
                if (isExist1 == 1 || isExist == 0)
                {
                    detailtask.RelativeProductRowID = recordid;
                    detailtask.DetailNum = mainLine;
                    selfMadeTask.Details.Add(detailtask);
                    selfMadeTask.UserDefineDetail.Add(userdefinetask);
                    productlist.Add(detailtask);
                }
                // A continued order is already in the list, so only a new order is appended.
                if (isExist == 0)
                {
                    models.Add(selfMadeTask);
                }
            }
            return models;
        }

        /// <summary>
        /// Copies the material-suffixed custom fields into a WholeUserDefineIndex tagged InOrOut 1,
        /// so material custom values travel in the same list type as product ones and are told
        /// apart by that tag.
        /// </summary>
        public WholeUserDefineIndex ConvertUserDefine(WholeUserDefineIndex_Material model )
        {
            WholeUserDefineIndex userDefine = new WholeUserDefineIndex()
            {
                BillDIY_Ud1 = model.BillDIY_Ud1_Material,
                BillDIY_Ud2 = model.BillDIY_Ud2_Material,
                BillDIY_Ud3 = model.BillDIY_Ud3_Material,
                BillDIY_Ud4 = model.BillDIY_Ud4_Material,
                BillDIY_Ud5 = model.BillDIY_Ud5_Material,
                BillDIY_Ud6 = model.BillDIY_Ud6_Material,
                BillDIY_Ud7 = model.BillDIY_Ud7_Material,
                BillDIY_Ud8 = model.BillDIY_Ud8_Material,
                BillDIY_Ud9 = model.BillDIY_Ud9_Material,
                BillDIY_Ud10 = model.BillDIY_Ud10_Material,
                BillDIY_Ud11 = model.BillDIY_Ud11_Material,
                BillDIY_Ud12 = model.BillDIY_Ud12_Material,
                BillDIY_Ud13 = model.BillDIY_Ud13_Material,
                BillDIY_Ud14 = model.BillDIY_Ud14_Material,
                BillDIY_Ud15 = model.BillDIY_Ud15_Material,
                BillDIY_Ud16 = model.BillDIY_Ud16_Material,
                BillDIY_Ud17 = model.BillDIY_Ud17_Material,
                BillDIY_Ud18 = model.BillDIY_Ud18_Material,
                BillDIY_Ud19 = model.BillDIY_Ud19_Material,
                BillDIY_Ud20 = model.BillDIY_Ud20_Material,
                BillDIY_Ud21 = model.BillDIY_Ud21_Material,
                BillDIY_Ud22 = model.BillDIY_Ud22_Material,
                BillDIY_Ud23 = model.BillDIY_Ud23_Material,
                BillDIY_Ud24 = model.BillDIY_Ud24_Material,
                BillDIY_Ud25 = model.BillDIY_Ud25_Material,
                BillDIYFullname_Ud26 = model.BillDIYFullname_Ud26_Material,
                BillDIYFullname_Ud27 = model.BillDIYFullname_Ud27_Material,
                BillDIYFullname_Ud28 = model.BillDIYFullname_Ud28_Material,
                BillDIYFullname_Ud29 = model.BillDIYFullname_Ud29_Material,
                BillDIYFullname_Ud30 = model.BillDIYFullname_Ud30_Material,
                BillDIY_Ud32 = model.BillDIY_Ud32_Material,
                InOrOut =1
            };
            return userDefine;
        }
        /// <summary>
        /// The same conversion for procedure custom fields, tagged InOrOut 2.
        /// </summary>
        public WholeUserDefineIndex ConvertProcedureUserDefine(WholeUserDefineIndex_Procedure model)
        {
            WholeUserDefineIndex userDefine = new WholeUserDefineIndex()
            {
                BillDIY_Ud1 = model.BillDIY_Ud1_Procedure,
                BillDIY_Ud2 = model.BillDIY_Ud2_Procedure,
                BillDIY_Ud3 = model.BillDIY_Ud3_Procedure,
                BillDIY_Ud4 = model.BillDIY_Ud4_Procedure,
                BillDIY_Ud5 = model.BillDIY_Ud5_Procedure,
                BillDIY_Ud6 = model.BillDIY_Ud6_Procedure,
                BillDIY_Ud7 = model.BillDIY_Ud7_Procedure,
                BillDIY_Ud8 = model.BillDIY_Ud8_Procedure,
                BillDIY_Ud9 = model.BillDIY_Ud9_Procedure,
                BillDIY_Ud10 = model.BillDIY_Ud10_Procedure,
                BillDIY_Ud11 = model.BillDIY_Ud11_Procedure,
                BillDIY_Ud12 = model.BillDIY_Ud12_Procedure,
                BillDIY_Ud13 = model.BillDIY_Ud13_Procedure,
                BillDIY_Ud14 = model.BillDIY_Ud14_Procedure,
                BillDIY_Ud15 = model.BillDIY_Ud15_Procedure,
                BillDIY_Ud16 = model.BillDIY_Ud16_Procedure,
                BillDIY_Ud17 = model.BillDIY_Ud17_Procedure,
                BillDIY_Ud18 = model.BillDIY_Ud18_Procedure,
                BillDIY_Ud19 = model.BillDIY_Ud19_Procedure,
                BillDIY_Ud20 = model.BillDIY_Ud20_Procedure,
                BillDIY_Ud21 = model.BillDIY_Ud21_Procedure,
                BillDIY_Ud22 = model.BillDIY_Ud22_Procedure,
                BillDIY_Ud23 = model.BillDIY_Ud23_Procedure,
                BillDIY_Ud24 = model.BillDIY_Ud24_Procedure,
                BillDIY_Ud25 = model.BillDIY_Ud25_Procedure,
                BillDIYFullname_Ud26 = model.BillDIYFullname_Ud26_Procedure,
                BillDIYFullname_Ud27 = model.BillDIYFullname_Ud27_Procedure,
                BillDIYFullname_Ud28 = model.BillDIYFullname_Ud28_Procedure,
                BillDIYFullname_Ud29 = model.BillDIYFullname_Ud29_Procedure,
                BillDIYFullname_Ud30 = model.BillDIYFullname_Ud30_Procedure,
                BillDIY_Ud32 = model.BillDIY_Ud32_Procedure,
                InOrOut = 2
            };
            return userDefine;
        }

        /// <summary>
        /// 复制 DataTable 
        /// </summary>
        /// <param name="t"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public DataTable CopyDataTable(DataTable t, List<Column> columns)
        {
            // Fills continuation rows in place: a row whose first header cell is blank takes all
            // header cells from the row above, and one whose first checked product cell is blank
            // takes the product block from the row above. Mixed rows, blank first rows and rows
            // under an erroneous row get an ErrMsg instead. UpdateData runs first so that
            // switched-off fields are blank before any copy or check.
            UpdateData(t);
            // Once set by a product copy that met an error, it stays set for all later rows and
            // lifts the previous-row-error rule in the product section.
            bool isProductError = false;
            for (int i = 0; i < t.Rows.Count; i++)
            {
                // nflag is -1 while undecided, 0 when the first cell is blank and the row copies
                // from above, and 1 when the first cell is filled and every checked cell must be
                // filled.
                int nflag = -1;
                string caption;
                // Header columns are all columns before PWtypeInfo; the first five of them decide
                // whether the row is a continuation.
                int colIndex = t.Columns["PWtypeInfo"].Ordinal;
 
                #region 表头验证
                // Captions come from columns[j] by position, so the Column list must be in the
                // same order as the table.
                for (int j = 0; j < 5; j++)//商品信息
                {
                    
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        caption = columns[j].Caption;
                        // A blank cell on the first row, or under a row that already has an
                        // ErrMsg, cannot be filled from above and stops the scan.
                        if (i == 0 || !string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()))
                        {
                            // The first row names the blank column; later rows report that the row
                            // above is incomplete.
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行整单导入{0}不能为空", caption) : "上一行数据不完整不能复制";
                            break;
                        }
                        else if (j == 0)
                        {
                            nflag = 0;
                        }
                        else if (nflag == 1)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    else if (nflag == 0)
                    {
                        t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                        nflag = -1;
                        break;
                    }
                    else if (nflag == -1)
                    {
                        nflag = 1;
                    }
                }
                // nflag 0 is reached only when i > 0, since a blank first cell on row 0 breaks out
                // above; the remaining header cells must then also be blank before all header
                // cells are copied from the row above.
                if (nflag == 0)
                {
                    for (int j = 5; j < colIndex; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的表头或全填或全不填";
                            break;
                        }
                    }
                    for (int j = 0; j < colIndex; j++)
                    {
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                }
                #endregion

                #region 产成品信息
                nflag = -1;
                // The product block ends at WProcedureInfo, or at PtypeInfo_Material when the
                // sheet has no WProcedureInfo column.
                DataColumn dc = t.Columns["WProcedureInfo"];
                if (dc==null)
                {
                    dc=t.Columns["PtypeInfo_Material"];
                }
                int colNnum = dc.Ordinal;
                // Of the seven columns from PWtypeInfo on, only colIndex + 1 and colIndex + 2 are
                // examined. Example: with PWtypeInfo at ordinal 10, cells 11 and 12 decide, and a
                // blank cell 11 marks a continuation.
                for (int j = colIndex; j < colIndex + 7; j++)
                {
                    if (j > colIndex + 2 && j < colIndex + 7)
                    {
                        continue;
                    }
                    if (j == colIndex)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                    {
                        caption = columns[j].Caption;
                        // The previous-row error blocks copying only while no product-copy error
                        // has occurred yet.
                        if (i == 0 || (!string.IsNullOrEmpty(t.Rows[i - 1]["ErrMsg"].ToString()) && !isProductError))
                        {
                            t.Rows[i]["ErrMsg"] = i == 0 ? string.Format("第一行导入{0}不能为空", caption) : "上一行数据不完整不能复制";
                            break;
                        }
                        else if (j == colIndex + 1)
                        {
                            nflag = 0;
                        }
                        else if (nflag == 1)
                        {
                            t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                            break;
                        }
                    }
                    else if (nflag == 0)
                    {
                        t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                        nflag = -1;
                        break;
                    }
                    else if (nflag == -1)
                    {
                        nflag = 1;
                    }
                }
                if (nflag == 0)
                {
                    // In a continuation row every product cell except colIndex + 1, + 2 and + 6
                    // must be blank.
                    for (int j = colIndex; j < colNnum; j++)
                    {
                        if (j == colIndex + 1 || j == colIndex + 2 || j == colIndex + 6)
                        {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(t.Rows[i][j].ToString().Trim()))
                        {
                            t.Rows[i]["ErrMsg"] = "每行的产成品信息或全填或全不填";
                            break;
                        }
                    }
                    // The copy covers the whole product block; if the row already has an ErrMsg,
                    // nothing is copied and isProductError is set.
                    for (int j = colIndex; j < colNnum; j++)
                    {
                        if (!string.IsNullOrEmpty(t.Rows[i]["ErrMsg"].ToString()))
                        {
                            isProductError = true;
                            break;
                        }
                        t.Rows[i][j] = t.Rows[i - 1][j];
                    }
                } 
                #endregion
            }
            return t;
        }

        /// <summary>
        /// Blanks, on every row, the sheet fields of features switched off in UserConfigSetting:
        /// both ItemInfo columns, ProduceDate, ValidDate and both goods number columns. Every one
        /// of these columns must exist in the table, since they are addressed by name.
        /// </summary>
        public void UpdateData(DataTable t)
        {
            foreach (DataRow row in t.Rows)
            {
                if (!UserConfigSetting.IsFreeItem)
                {
                    row["ItemInfo"] = "";
                    row["ItemInfo_Material"] = "";
                }
                if (!UserConfigSetting.IfUseProduceDate)
                {
                    row["ProduceDate"] = "";
                }
                if (!UserConfigSetting.IfUseValidDate)
                {
                    row["ValidDate"] = "";
                }
                //20180820添加物料序列号
                if (!UserConfigSetting.IfUseGoodsNumber)
                {
                    row["GoodsNumber"] = "";
                    row["GoodsNumber_Material"] = "";
                }
            }
        }

        #region 检查模块
        /// <summary>
        /// 日期处理，将Excel中的日期类型转为 yyyy-MM-dd类型，然后检查日期与日期关系
        /// </summary>
        /// <param name="detail">表头信息</param>
        /// <returns></returns>

        public string StartDateEndDateProcess(WholeSelfMadeTaskProductBillModel detail)
        {
            // Parses the product line's start and end dates, treating blank text as absent, and
            // returns an error text or null. Start after end is rejected first; each date is then
            // compared with DefaultNumberValue.MiniDateTime and, when valid, written back as a
            // short date passed through FormatDateCN. Text that Convert.ToDateTime cannot parse
            // throws FormatException instead of returning a message.
            DateTime startDate = DateTime.MinValue, endDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(detail.StartDate))
            {
                startDate = Convert.ToDateTime(detail.StartDate);
            }
            if (!string.IsNullOrEmpty(detail.EndDate))
            {
                endDate = Convert.ToDateTime(detail.EndDate);
            }
            if (endDate != DateTime.MinValue && startDate != DateTime.MinValue && startDate > endDate)
            {
                return $"开工日期不能大于完工日期";
            }
            if (startDate != DateTime.MinValue && startDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return $"开工日期不能小于1900-01-01";
            }
            // The start date is written back before the end date is checked, so a failing end date
            // still leaves the start date reformatted.
            if (startDate != DateTime.MinValue)
            {
                detail.StartDate = startDate.ToShortDateString().FormatDateCN();
            }
            if (endDate != DateTime.MinValue && endDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return $"完工日期不能小于1900-01-01";
            }
            if (endDate != DateTime.MinValue)
            {
                detail.EndDate = endDate.ToShortDateString().FormatDateCN();
            }
            return null;
        }
        /// <summary>
        /// Same steps for a material line's production and validity dates; SaveExcelData calls it
        /// before the currency calculation.
        /// </summary>
        public string CheckkMaterialDateProcess(WholeSelfMadeTaskMaterialBillModel detail)
        {
            DateTime startDate = DateTime.MinValue, endDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(detail.ProduceDate))
            {
                startDate = Convert.ToDateTime(detail.ProduceDate);
            }
            if (!string.IsNullOrEmpty(detail.ValidDate))
            {
                endDate = Convert.ToDateTime(detail.ValidDate);
            }
            if (endDate != DateTime.MinValue && startDate != DateTime.MinValue && startDate > endDate)
            {
                return $"物料生产日期不能大于物料效期至";
            }
            if (startDate != DateTime.MinValue && startDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return $"物料生产日期不能小于1900-01-01";
            }
            if (startDate != DateTime.MinValue)
            {
                detail.ProduceDate = startDate.ToShortDateString().FormatDateCN();
            }
            if (endDate != DateTime.MinValue && endDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return $"物料效期至不能小于1900-01-01";
            }
            if (endDate != DateTime.MinValue)
            {
                detail.ValidDate = endDate.ToShortDateString().FormatDateCN();
            }
            return null;
        }


        //工序
        public string ProcedureDateProcess(WholeSelfMadeTaskProcedureBillModel detail)
        {
            // Same steps for a procedure line's planned start and finish times, called from
            // CheckProcedureData.
            DateTime startDate = DateTime.MinValue, endDate = DateTime.MinValue;
            if (!string.IsNullOrEmpty(detail.StartDate_Procedure))
            {
                startDate = Convert.ToDateTime(detail.StartDate_Procedure);
            }
            if (!string.IsNullOrEmpty(detail.EndDate_Procedure))
            {
                endDate = Convert.ToDateTime(detail.EndDate_Procedure);
            }
            if (endDate != DateTime.MinValue && startDate != DateTime.MinValue && startDate > endDate)
            {
                return $"计划开工时间不能大于计划完工时间";
            }
            if (startDate != DateTime.MinValue && startDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return $"计划开工时间不能小于1900-01-01";
            }
            if (startDate != DateTime.MinValue)
            {
                detail.StartDate_Procedure = startDate.ToShortDateString().FormatDateCN();
            }
            if (endDate != DateTime.MinValue && endDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return $"计划完工时间不能小于1900-01-01";
            }
            if (endDate != DateTime.MinValue)
            {
                detail.EndDate_Procedure = endDate.ToShortDateString().FormatDateCN();
            }
            return null;
        }
        /// <summary>
        /// 检查数量类字段
        /// </summary>
        /// <param name="data">数值</param>
        /// <param name="type">数据类型</param>
        /// <param name="message">报错字眼</param>
        /// <param name="calc">计算类</param>
        /// <returns></returns>
        public string CheckData(decimal data, DigitType type, string message, CalculationProcess calc)
        {
            // Returns an empty string when data is not negative and has no more decimal places
            // than the rounding digits configured for type, so zero passes; otherwise returns
            // message with the reason appended.
            if (data < 0)
            {
                return message + "必须为大于0的数值类型，请确认后重试！";
            }
            if (!calc.CheckNumberLength(data.ToString(), DigitConfigSetting.GetRountDigit(type)))
            {
                return message + "小数位数不能大于" + DigitConfigSetting.GetRountDigit(type) + "位!";
            }
            return string.Empty;
        }
        #region 表头部分
        /// <summary>
        /// Turns the text choices on a product line into codes and checks its numbers: blank or 正常
        /// gives SelfMadeTypeID 1, 返工 2, 工序加工 3; blank or 无工序流程 gives ProcedureType 1, 严格工序流程 2,
        /// 非严格工序流程 3. Then TaskTime, the dates and the quality check are checked; the first
        /// failure's message is returned, and null means the line passed.
        /// </summary>
        public string CheckProductData(WholeSelfMadeTaskProductBillModel detail, CalculationProcess calc)
        {
            //检查自制类型
            if (string.IsNullOrEmpty(detail.SelfMadeType) || detail.SelfMadeType == "正常")
            {
                detail.SelfMadeTypeID = 1;
            }
            else if (detail.SelfMadeType == "返工")
            {
                detail.SelfMadeTypeID = 2;
            }
            else if (detail.SelfMadeType == "工序加工")
            {
                detail.SelfMadeTypeID = 3;
            }
            else
            {
                return "生产类型必须为“正常、工序加工、返工”其中一种，请确认后重试！";
            }
            var proceduerType = detail.ProcedureflowInfo;
            if (string.IsNullOrEmpty(proceduerType) || proceduerType == "无工序流程")
            {
                detail.ProcedureType = 1;
            }
            else if (proceduerType == "严格工序流程")
            {
                detail.ProcedureType = 2;
            }
            else if (proceduerType == "非严格工序流程")
            {
                detail.ProcedureType = 3;
            }
            else
            {
                return "工序流程管理须为“无工序流程、严格工序流程、非严格工序流程”其中一种，请确认后重试！";
            }
            if (detail.TaskTime < 0)
            {
                return "计划耗用工时必须为大于等于0的数值类型，请确认后重试！";
            }
            // The TaskTime limit is a fixed 4 places, not a configured DigitType.
            if (!calc.CheckNumberLength(detail.TaskTime.ToString(), 4))
            {
                return "计划耗用工时小数位数不能大于4位!";
            }
            var result = StartDateEndDateProcess(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // The quality check runs last, so its fields are written only when everything before
            // it passed.
            return CheckPQtypeOrPQRatio(detail);
        }

        /// <summary>
        /// Resolves the quality check mode into PQType and PQRatio: 0 off, 1 full at 100, 2 sampled
        /// at the given ratio, 3 exempt at 0; returns an error text or null.
        /// </summary>
        public string CheckPQtypeOrPQRatio(WholeSelfMadeTaskProductBillModel detail)
        {
            int AllRatio = 100;
            string PQType = detail.PQTypeInfo;
            // A blank mode takes the PQPtype and PQPtypeValue already on the line, unchanged.
            if (string.IsNullOrEmpty(PQType))
            {
                detail.PQType = detail.PQPtype;
                detail.PQRatio = detail.PQPtypeValue;
                return null;
            }
            else if (!UserConfigSetting.AllowSelfMadeQC || PQType == "不启用")
            {
                //不启用
                detail.PQType = 0;
                // When AllowSelfMadeQC is off, any non-blank mode text, listed or not, ends here
                // as 0 with ratio 0.
                detail.PQRatio = 0;
            }
            else if (PQType == "全检")
            {
                //全检
                detail.PQType = 1;
                detail.PQRatio = AllRatio;
            }
            else if (PQType == "抽检")
            {
                // The sampled ratio text must match IsNumeric before it is converted, lie between
                // 0 and 100 inclusive, and have no more decimals than the configured Percentage
                // digits; the base class CheckNumberLength is used here rather than the
                // CalculationProcess one.
                var data = detail.PQRatioInfo;
                //先检查是否为数值类型
                if (!IsNumeric(data))
                {
                    return "抽检比率的值【" + data + "】必须为数值类型，请确认后重试！";
                }

                var ratio = Convert.ToDecimal(detail.PQRatioInfo);
                //值过大
                if (ratio < 0 || ratio > 100)
                {
                    return "抽检比率的值必须大于等于0小于等于100，请确认后重试！";
                }
                //检查小数位数
                int digit=DigitConfigSetting.GetRountDigit(DigitType.Percentage);
                if (!base.CheckNumberLength(data, digit))
                {
                    return "抽检比率小数位数不能超过系统配置"+ digit  + "小数位数，请确认后重试！";
                }
                detail.PQType = 2;
                detail.PQRatio = ratio;
            }
            else if (PQType == "免检")
            {
                detail.PQType = 3;
                detail.PQRatio = 0;
            }
            else
            {
                return "抽检方式必须填写不启用、全检、抽检、免检其中一种，请确认后重试！";
            }
            return null;
        }
        public bool IsNumeric(string str)
        {
            // Accepts an optional leading minus, at least one digit, an optional point and more
            // digits: "12", "-3.5" and "12." match, ".5" and "1e3" do not; a null string throws
            // ArgumentNullException.
            Regex reg1 = new Regex(@"^[-]?\d+[.]?\d*$");
            return reg1.IsMatch(str);
        }
        #endregion

        #region 工序部分

        /// <summary>
        /// Blank or 计件 gives PricingType 0 and 计时 gives 1, anything else is an error; then
        /// SalaryHor and Salary must be non-negative within the Total digits, and the planned times
        /// must pass ProcedureDateProcess.
        /// </summary>
        public string CheckProcedureData(WholeSelfMadeTaskProcedureBillModel detail, CalculationProcess calc)
        {
            //检查计价方式
            if (string.IsNullOrEmpty(detail.PricingTypeInfo) || detail.PricingTypeInfo == "计件")
            {
                detail.PricingType = 0;
            }
            else if (detail.PricingTypeInfo == "计时")
            {
                detail.PricingType = 1;
            }
            else
            {
                return "计价方式必须为“计件、计时”其中一种，请确认后重试！";
            }
            var result = CheckData(detail.SalaryHor, DigitType.Total, "单位工时工资", calc);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            result = CheckData(detail.Salary, DigitType.Total, "基本单位工资", calc);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            result = ProcedureDateProcess(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 检查工序流程是否存在循环调用
        /// </summary>
        /// <param name="procedureAll">一个生产单下所有的工序数据（工序ID和下一道工序ID）</param>
        /// <param name="procedureID">一个生产单下其中一个工序</param>
        /// <returns></returns>
        private bool IsProcedureCircular(List<WholeSelfMadeTaskProcedureBillModel> procedureAll, int procedureID,
            List<int> procedureIds)
        {
            //根据计算工序数据表中指向的下一道工序nNextProcedueID > 0 
            //如果为0证明是最后的工序nNextProcedueID = 0,不存在循环 
            //如果大于0证明为中间工序 继续递归findProcedure(nNextProcedueID) 作为参数
            int nextProcedureId = procedureAll.FirstOrDefault(a => a.ProcedureID == procedureID).NextProcedureID;
            // Follows NextProcedureID links from procedureID, recording each step reached in
            // procedureIds; reaching 0 ends the flow (true), and meeting a recorded step means a
            // loop (false). The start is not recorded first, so a loop is found one step after
            // returning to it. Example: links 5→7, 7→9, 9→0 from 5 record 7 and 9 and return true;
            // links 5→7, 7→5 record 7, then 5, then meet 7 again and return false.
            if (nextProcedureId == 0)
            {
                return true;
            }
            if (procedureIds.Any(a => a == nextProcedureId))
            {
                return false;
            }
            // Relies on the earlier link rule that every NextProcedureID above 0 is one of this
            // product's procedures, so the lookup finds a line.
            var procedureBillModel = procedureAll.FirstOrDefault(a => a.ProcedureID == nextProcedureId);
            procedureIds.Add(procedureBillModel.ProcedureID);
            return IsProcedureCircular(procedureAll, procedureBillModel.ProcedureID, procedureIds);
        }

        #endregion
    }
}
