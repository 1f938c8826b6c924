/*
 * Turns parsed Excel work-group rows into three in-memory tables and passes them, with the three
 * mode values, to one stored procedure call that does the import and returns the per-row results.
 * SaveExcelData first runs each row through CustomDataDeal. It then adds a base row for every
 * input row, carrying any error text. For rows without an error it also adds one member row per
 * non-empty entry of the comma-separated EtypeInfo value, and one user-defined row when any UD
 * cell is filled. The three tables are linked only by the input index stored in rowid. LoadVerify
 * builds the row list that SaveExcelData consumes, and AfterLoad does nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    ///  班组导入
    /// </summary>
    public class WorkGroupImport : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// infomode, importmode and dropmode are only stored here and later forwarded unchanged as
        /// procedure parameters; this class never branches on them, so any int value passes
        /// through.
        /// </summary>
        private readonly int infomode;
        private readonly string _configModule;
        /// <summary>
        /// importmode and dropmode are assigned only in the constructor and are read only when the
        /// parameters for GP_WorkGroup_Import are built.
        /// </summary>
        private int importmode;
        private int dropmode;

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="importmode">导入方式0：excel缺少的补入，1删除覆盖excel原有的，2跳过excel有的自动补入excel没有的 </param>
        /// <param name="dropmode">删除方式0：共用不覆盖1：多次使用2：时时更新 </param>
        /// <param name="infomode">导入方式0：按编号导入1：按码表导入</param>
        /// <param name="configModule"></param>
        public WorkGroupImport(string connectionString, int importmode, int dropmode, int infomode, string configModule = "-1") : base(connectionString, configModule)
        {
            // No range check is done on the mode numbers; whatever the caller passes reaches the
            // stored procedure as is.
            this.infomode = infomode;
            _configModule = configModule;
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        /// <summary>
        ///  班组信息保存
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Columns of the base table sent as @TB_WorkGroup_Base. The procedure reads these
            // tables, so renaming, adding or reordering a column changes what it receives.
            string[] cWorkGroupName = new string[]
            {
            "rowid",
            "pusercode",
            "usercode",
            "fullname",
            "name",
            "pycode",
            "remarks",
            "error"
            };
            // Columns of the member table: rowid points back to the base row, erowid is the
            // entry's position in the comma list, and eid is always written as 0.
            string[] cWorkGroupInfo = new string[]
            {
            "rowid",
            "erowid",
            "eid",
            "etypeinfo",
            "comment"
            };
            // Columns of the user-defined table. DataRow lookup by name falls back to a
            // case-insensitive match, so the lowercase "ud1" indexers below resolve to these "UD1"
            // columns.
            string[] cWorkGroupUD = new string[]
            {
            "rowid",
                    "UD1",
                    "UD2",
                    "UD3",
                    "UD4",
                    "UD5",
                    "UD6",
                    "UD7",
                    "UD8",
                    "UD9",
                    "UD10",
                    "UD11",
                    "UD12",
                    "UD13",
                    "UD14",
                    "UD15",
                    "UD16",
                    "UD17",
                    "UD18",
                    "UD19",
                    "UD20",
                    "UD21",
                    "UD22",
                    "UD23",
                    "UD24",
                    "UD25",
                    "UD26",
                    "UD27",
                    "UD28",
                    "UD29",
                    "UD30",
                    "UD31",
                    "UD32",
                    "UD33",
                    "UD34",
                    "UD35",
                    "UD36",
                    "UD37",
                    "UD38",
                    "UD39",
                    "UD40",
                    "UD41",
                    "UD42",
                    "UD43",
                    "UD44",
                    "UD45",
                    "UD46",
                    "UD47",
                    "UD48",
                    "UD49",
                    "UD50",
            };
            // The columns are created without a type, so they default to string, and values such
            // as the int rowid are stored as their string form.
            DataTable dtWorkGroup = new DataTable();
            DataTable dtWorkGroupInfo = new DataTable();
            DataTable dtWorkGroupUD = new DataTable();
            foreach (string colName in cWorkGroupName)
            {
                DataColumn dtColumn = new DataColumn(colName);
                dtWorkGroup.Columns.Add(dtColumn);
            }
            foreach (string colName in cWorkGroupInfo)
            {
                DataColumn dtColumn2 = new DataColumn(colName);
                dtWorkGroupInfo.Columns.Add(dtColumn2);
            }
            foreach (string colName in cWorkGroupUD)
            {
                DataColumn dtColumn3 = new DataColumn(colName);
                dtWorkGroupUD.Columns.Add(dtColumn3);
            }
            // Rows are handled in input order and i becomes rowid, so results can be matched back
            // to Excel rows by this index. An empty list still produces three empty tables and one
            // procedure call.
            for (int i = 0; i < excelData.Count; i++)
            {
                // Only the ErrMsg of the CustomDataDeal result is used; every field value written
                // below is taken from the unmodified excelObj.
                IHashObject targetValue = CustomDataDeal(excelData[i], configModule);
                IHashObject excelObj = excelData[i];
                // A non-empty errMsg marks the row as failed, but the row still goes into the base
                // table with this text in its error column.
                string errMsg = targetValue.GetValue<string>("ErrMsg", string.Empty);
                // Split keeps empty pieces, so "a,,b" gives three entries and a missing EtypeInfo
                // gives one empty entry; empty entries are skipped later but keep their index.
                string[] etypeinfolist = excelObj.GetValue<string>("EtypeInfo", "").Split(new char[]
                {
                ','
                });
                string[] commentlist = excelObj.GetValue<string>("Comment", "").Split(new char[]
                {
                ','
                });
                // The length check runs only when Comment is filled. For example, EtypeInfo
                // "a,b,c" with Comment "x,y" gives counts of 3 and 2, and the mismatch message
                // replaces any error already returned by the custom check.
                if (!string.IsNullOrEmpty(excelObj.GetValue<string>("Comment", "")) && etypeinfolist.Count<string>() != commentlist.Count<string>())
                {
                    errMsg = "职员信息和职员备注都要以逗号隔开后的长度不一致！";
                }
                // Every input row gets a base row whether or not it failed, so the procedure sees
                // all rows and can report on each of them.
                DataRow dtWorkGroupName = dtWorkGroup.NewRow();
                dtWorkGroupName["rowid"] = i;
                dtWorkGroupName["pusercode"] = excelObj["PUserCode"];
                dtWorkGroupName["usercode"] = excelObj["UserCode"];
                dtWorkGroupName["fullname"] = excelObj["FullName"];
                dtWorkGroupName["name"] = excelObj["Name"];
                dtWorkGroupName["pycode"] = excelObj["PyCode"];
                dtWorkGroupName["remarks"] = excelObj["Remarks"];
                dtWorkGroupName["error"] = errMsg;
                dtWorkGroup.Rows.Add(dtWorkGroupName);
                // Failed rows get no member or user-defined rows; the procedure receives only
                // their base data and error text.
                if (string.IsNullOrEmpty(errMsg))
                {
                    for (int j = 0; j < etypeinfolist.Count<string>(); j++)
                    {
                        // Entries left empty by doubled or trailing commas are skipped, so erowid
                        // values can have gaps: "a,,b" gives erowid 0 and 2.
                        if (!string.IsNullOrEmpty(etypeinfolist[j]))
                        {
                            DataRow dtWorkGroupInfo2 = dtWorkGroupInfo.NewRow();
                            dtWorkGroupInfo2["rowid"] = i;
                            dtWorkGroupInfo2["erowid"] = j;
                            dtWorkGroupInfo2["eid"] = 0;
                            dtWorkGroupInfo2["etypeinfo"] = etypeinfolist[j];
                            // When Comment is empty no indexing is done. Otherwise the earlier
                            // length check has ensured that commentlist holds an element for every
                            // j.
                            dtWorkGroupInfo2["comment"] = (string.IsNullOrEmpty(excelObj.GetValue<string>("Comment", "")) ? "" : commentlist[j]);
                            dtWorkGroupInfo.Rows.Add(dtWorkGroupInfo2);
                        }
                    }
                    // A user-defined row is added only if at least one of the UD1 to UD50 cells is
                    // non-empty. The values written into that row are read from the keys costom1
                    // to costom50.
                    if (!string.IsNullOrEmpty(excelObj["UD1"].ToString()) || !string.IsNullOrEmpty(excelObj["UD2"].ToString()) || !string.IsNullOrEmpty(excelObj["UD3"].ToString()) || !string.IsNullOrEmpty(excelObj["UD4"].ToString()) || !string.IsNullOrEmpty(excelObj["UD5"].ToString()) || !string.IsNullOrEmpty(excelObj["UD6"].ToString()) || !string.IsNullOrEmpty(excelObj["UD7"].ToString()) || !string.IsNullOrEmpty(excelObj["UD8"].ToString()) || !string.IsNullOrEmpty(excelObj["UD9"].ToString()) || !string.IsNullOrEmpty(excelObj["UD10"].ToString()) || !string.IsNullOrEmpty(excelObj["UD11"].ToString()) || !string.IsNullOrEmpty(excelObj["UD12"].ToString()) || !string.IsNullOrEmpty(excelObj["UD13"].ToString()) || !string.IsNullOrEmpty(excelObj["UD14"].ToString()) || !string.IsNullOrEmpty(excelObj["UD15"].ToString()) || !string.IsNullOrEmpty(excelObj["UD16"].ToString()) || !string.IsNullOrEmpty(excelObj["UD17"].ToString()) || !string.IsNullOrEmpty(excelObj["UD18"].ToString()) || !string.IsNullOrEmpty(excelObj["UD19"].ToString()) || !string.IsNullOrEmpty(excelObj["UD20"].ToString()) || !string.IsNullOrEmpty(excelObj["UD21"].ToString()) || !string.IsNullOrEmpty(excelObj["UD22"].ToString()) || !string.IsNullOrEmpty(excelObj["UD23"].ToString()) || !string.IsNullOrEmpty(excelObj["UD24"].ToString()) || !string.IsNullOrEmpty(excelObj["UD25"].ToString()) || !string.IsNullOrEmpty(excelObj["UD26"].ToString()) || !string.IsNullOrEmpty(excelObj["UD27"].ToString()) || !string.IsNullOrEmpty(excelObj["UD28"].ToString()) || !string.IsNullOrEmpty(excelObj["UD29"].ToString()) || !string.IsNullOrEmpty(excelObj["UD30"].ToString()) || !string.IsNullOrEmpty(excelObj["UD31"].ToString()) || !string.IsNullOrEmpty(excelObj["UD32"].ToString()) || !string.IsNullOrEmpty(excelObj["UD33"].ToString()) || !string.IsNullOrEmpty(excelObj["UD34"].ToString()) || !string.IsNullOrEmpty(excelObj["UD35"].ToString()) || !string.IsNullOrEmpty(excelObj["UD36"].ToString()) || !string.IsNullOrEmpty(excelObj["UD37"].ToString()) || !string.IsNullOrEmpty(excelObj["UD38"].ToString()) || !string.IsNullOrEmpty(excelObj["UD39"].ToString()) || !string.IsNullOrEmpty(excelObj["UD40"].ToString()) || !string.IsNullOrEmpty(excelObj["UD41"].ToString()) || !string.IsNullOrEmpty(excelObj["UD42"].ToString()) || !string.IsNullOrEmpty(excelObj["UD43"].ToString()) || !string.IsNullOrEmpty(excelObj["UD44"].ToString()) || !string.IsNullOrEmpty(excelObj["UD45"].ToString()) || !string.IsNullOrEmpty(excelObj["UD46"].ToString()) || !string.IsNullOrEmpty(excelObj["UD47"].ToString()) || !string.IsNullOrEmpty(excelObj["UD48"].ToString()) || !string.IsNullOrEmpty(excelObj["UD49"].ToString()) || !string.IsNullOrEmpty(excelObj["UD50"].ToString()))
                    {
                        DataRow dtWorkGroupUD2 = dtWorkGroupUD.NewRow();
                        dtWorkGroupUD2["rowid"] = i;
                        // Fallbacks differ by block: costom1 to costom10 and costom31 to costom50
                        // default to "0", while costom11 to costom30 default to an empty string.
                        dtWorkGroupUD2["ud1"] = excelObj.GetValue<string>("costom1", "0");
                        dtWorkGroupUD2["ud2"] = excelObj.GetValue<string>("costom2", "0");
                        dtWorkGroupUD2["ud3"] = excelObj.GetValue<string>("costom3", "0");
                        dtWorkGroupUD2["ud4"] = excelObj.GetValue<string>("costom4", "0");
                        dtWorkGroupUD2["ud5"] = excelObj.GetValue<string>("costom5", "0");
                        dtWorkGroupUD2["ud6"] = excelObj.GetValue<string>("costom6", "0");
                        dtWorkGroupUD2["ud7"] = excelObj.GetValue<string>("costom7", "0");
                        dtWorkGroupUD2["ud8"] = excelObj.GetValue<string>("costom8", "0");
                        dtWorkGroupUD2["ud9"] = excelObj.GetValue<string>("costom9", "0");
                        dtWorkGroupUD2["ud10"] = excelObj.GetValue<string>("costom10", "0");
                        dtWorkGroupUD2["ud11"] = excelObj.GetValue<string>("costom11", "");
                        dtWorkGroupUD2["ud12"] = excelObj.GetValue<string>("costom12", "");
                        dtWorkGroupUD2["ud13"] = excelObj.GetValue<string>("costom13", "");
                        dtWorkGroupUD2["ud14"] = excelObj.GetValue<string>("costom14", "");
                        dtWorkGroupUD2["ud15"] = excelObj.GetValue<string>("costom15", "");
                        dtWorkGroupUD2["ud16"] = excelObj.GetValue<string>("costom16", "");
                        dtWorkGroupUD2["ud17"] = excelObj.GetValue<string>("costom17", "");
                        dtWorkGroupUD2["ud18"] = excelObj.GetValue<string>("costom18", "");
                        dtWorkGroupUD2["ud19"] = excelObj.GetValue<string>("costom19", "");
                        dtWorkGroupUD2["ud20"] = excelObj.GetValue<string>("costom20", "");
                        dtWorkGroupUD2["ud21"] = excelObj.GetValue<string>("costom21", "");
                        dtWorkGroupUD2["ud22"] = excelObj.GetValue<string>("costom22", "");
                        dtWorkGroupUD2["ud23"] = excelObj.GetValue<string>("costom23", "");
                        dtWorkGroupUD2["ud24"] = excelObj.GetValue<string>("costom24", "");
                        dtWorkGroupUD2["ud25"] = excelObj.GetValue<string>("costom25", "");
                        dtWorkGroupUD2["ud26"] = excelObj.GetValue<string>("costom26", "");
                        dtWorkGroupUD2["ud27"] = excelObj.GetValue<string>("costom27", "");
                        dtWorkGroupUD2["ud28"] = excelObj.GetValue<string>("costom28", "");
                        dtWorkGroupUD2["ud29"] = excelObj.GetValue<string>("costom29", "");
                        dtWorkGroupUD2["ud30"] = excelObj.GetValue<string>("costom30", "");

                        dtWorkGroupUD2["ud31"] = excelObj.GetValue<string>("costom31", "0");
                        dtWorkGroupUD2["ud32"] = excelObj.GetValue<string>("costom32", "0");
                        dtWorkGroupUD2["ud33"] = excelObj.GetValue<string>("costom33", "0");
                        dtWorkGroupUD2["ud34"] = excelObj.GetValue<string>("costom34", "0");
                        dtWorkGroupUD2["ud35"] = excelObj.GetValue<string>("costom35", "0");
                        dtWorkGroupUD2["ud36"] = excelObj.GetValue<string>("costom36", "0");
                        dtWorkGroupUD2["ud37"] = excelObj.GetValue<string>("costom37", "0");
                        dtWorkGroupUD2["ud38"] = excelObj.GetValue<string>("costom38", "0");
                        dtWorkGroupUD2["ud39"] = excelObj.GetValue<string>("costom39", "0");
                        dtWorkGroupUD2["ud40"] = excelObj.GetValue<string>("costom40", "0");
                        dtWorkGroupUD2["ud41"] = excelObj.GetValue<string>("costom41", "0");
                        dtWorkGroupUD2["ud42"] = excelObj.GetValue<string>("costom42", "0");
                        dtWorkGroupUD2["ud43"] = excelObj.GetValue<string>("costom43", "0");
                        dtWorkGroupUD2["ud44"] = excelObj.GetValue<string>("costom44", "0");
                        dtWorkGroupUD2["ud45"] = excelObj.GetValue<string>("costom45", "0");
                        dtWorkGroupUD2["ud46"] = excelObj.GetValue<string>("costom46", "0");
                        dtWorkGroupUD2["ud47"] = excelObj.GetValue<string>("costom47", "0");
                        dtWorkGroupUD2["ud48"] = excelObj.GetValue<string>("costom48", "0");
                        dtWorkGroupUD2["ud49"] = excelObj.GetValue<string>("costom49", "0");
                        dtWorkGroupUD2["ud50"] = excelObj.GetValue<string>("costom50", "0");
                        dtWorkGroupUD.Rows.Add(dtWorkGroupUD2);
                    }
                }
            }
            // A new context is created and also assigned to the inherited IDbContext property,
            // which the query below uses; keeping the local copy lets finally dispose it.
            var _IDbContext = IDbContext = DbContextFacotry.Create();
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@infomode", infomode);
                param.Add("@dropmode", dropmode);
                param.Add("@importmode", importmode);
                param.Add("@TB_WorkGroup_Base", dtWorkGroup);
                param.Add("@TB_WorkGroup_Emp", dtWorkGroupInfo);
                param.Add("@TB_UserDefine", dtWorkGroupUD);

                // All three tables and the three modes go to GP_WorkGroup_Import in a single call.
                // No transaction is begun in this method, so IDbContext.Transaction is whatever
                // the new context holds. The returned rows, mapped to ResultData, are the method's
                // result.
                return this.IDbContext.Query<ResultData>("GP_WorkGroup_Import", param, this.IDbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            }
            finally
            {
                if (_IDbContext != null) _IDbContext.Dispose();
            }
        }
        /// <summary>
        /// Runs the base DataPreCheck on the sheet using the column definitions, then converts the
        /// checked table into the hash rows that SaveExcelData receives.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }
        /// <summary>
        /// Does nothing; a work-group import has no step after loading.
        /// </summary>
        public void AfterLoad()
        {

        }
    }
}
