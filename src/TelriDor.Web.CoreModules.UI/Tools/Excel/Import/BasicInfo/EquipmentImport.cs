/*
 * Imports equipment records from Excel: rows are checked on load, then each row is split into a
 * base record and an optional block of fifty user-defined values, and both sets go to one stored
 * procedure. LoadVerify runs the base class's DataPreCheck and turns the checked table into hash
 * objects, which SaveExcelData then takes as input. SaveExcelData builds two DataTables that share
 * a rowid key. It passes them as table-valued parameters to GP_Equipment_Import, together with the
 * three mode flags given to the constructor. The procedure's rows come back as ResultData.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// The base class supplies DataPreCheck, CustomDataDeal, configModule and the IDbContext member
    /// that this class uses.
    /// </summary>
    public class EquipmentImport : BaseExcelTransfer, IExcelTransfer
    {
        private readonly int infomode;
        private readonly string _configModule;
        private int importmode;
        private int dropmode;
        /// <summary>
        /// configModule defaults to "-1" and goes to the base constructor with the connection
        /// string.
        /// </summary>
        public EquipmentImport(string connectionString, int importmode,int dropmode,int infomode, string configModule = "-1") : base(connectionString, configModule)
        {
            this.infomode = infomode;
            _configModule = configModule;
            this.importmode = importmode;
            this.dropmode = dropmode;
        }
        /// <summary>
        /// No work is needed after loading, so this method is empty.
        /// </summary>
        public void AfterLoad()
        {
        }

        /// <summary>
        /// The pre-check returns a DataTable, and DataTabelToList turns it into the IHashObject
        /// list that SaveExcelData later takes.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }

        /// <summary>
        /// Builds the two parameter tables in one pass over the rows, then runs one stored
        /// procedure call for the whole batch.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // There are fifteen column names here. Their order and names make up the
            // @TB_Equipment_base table, so the procedure's table type has to match them.
            string[] arr = new string[] {  "rowid", "pusercode", "usercode", "fullname",
                "equipmentstandard", "equipmenttype", "etypeinfo", "dtypeinfo","equipmentstatusname", "location",
                "passtime", "remarks", "name", "pycode","error"};
            // rowid plus UD1 to UD50 make fifty-one columns for @TB_UserDefine. Here rowid links
            // each row back to its base row.
            string[] udarr = new string[] { "rowid","UD1","UD2","UD3","UD4","UD5","UD6","UD7","UD8","UD9","UD10","UD11","UD12","UD13","UD14","UD15","UD16","UD17","UD18","UD19","UD20","UD21","UD22","UD23","UD24","UD25"
            ,"UD26","UD27","UD28","UD29","UD30","UD31","UD32","UD33","UD34","UD35","UD36","UD37","UD38","UD39","UD40","UD41","UD42","UD43","UD44","UD45","UD46","UD47","UD48","UD49","UD50"
            };
            var dtoriginal = new DataTable();
            var udtoriginal = new DataTable();
            foreach (var src in arr)
            {
                var col = new DataColumn(src);
                dtoriginal.Columns.Add(col);
            }
              foreach (var src in udarr)
            {
                var col = new DataColumn(src);
                udtoriginal.Columns.Add(col);
            }

            // The loop index i is the rowid in both tables, so the procedure can join them.
            for (int i = 0; i < excelData.Count; i++)
            {
                // CustomDataDeal runs per row with configModule. Only its ErrMsg value is kept,
                // and it falls back to an empty string when no message is present.
                var errmsg = CustomDataDeal(excelData[i], configModule).GetValue<string>("ErrMsg", string.Empty);
                var row = excelData[i];
                var newrow1 = dtoriginal.NewRow();
                // The rowid is the position in excelData, not an Excel line number. The third
                // input row gets rowid 2.
                newrow1["rowid"] = i;
                newrow1["pusercode"] = row["PUserCode"];
                newrow1["usercode"] = row["UserCode"];
                newrow1["fullname"] = row["FullName"];
              
                newrow1["equipmentstandard"] = row["equipmentstandard"];
                newrow1["equipmenttype"] = row["equipmenttype"];
                newrow1["etypeinfo"] = row["etypeinfo"];
                newrow1["dtypeinfo"] = row["dtypeinfo"];
                newrow1["equipmentstatusname"] = row["equipmentstatusname"];
                newrow1["location"] = row["location"];
                newrow1["passtime"] = row["passtime"];
                newrow1["remarks"] = row["Remarks"];
                newrow1["name"] = row["Name"];
                newrow1["pycode"] = row["PyCode"];
                // Every row reaches dtoriginal, including rows that carry an error message. The
                // error travels in this column for the procedure to handle.
                newrow1["error"] = errmsg;
                dtoriginal.Rows.Add(newrow1);
                // A user-defined row is written only when at least one of UD1 to UD50 is
                // non-empty. For example, with three input rows where only the second has UD data,
                // dtoriginal gets rowids 0, 1 and 2, but udtoriginal gets only rowid 1.
                if (!string.IsNullOrEmpty(row["UD1"].ToString()) || !string.IsNullOrEmpty(row["UD2"].ToString()) || !string.IsNullOrEmpty(row["UD3"].ToString())
                     || !string.IsNullOrEmpty(row["UD4"].ToString()) || !string.IsNullOrEmpty(row["UD5"].ToString()) || !string.IsNullOrEmpty(row["UD6"].ToString())
                     || !string.IsNullOrEmpty(row["UD7"].ToString()) || !string.IsNullOrEmpty(row["UD8"].ToString()) || !string.IsNullOrEmpty(row["UD9"].ToString())
                     || !string.IsNullOrEmpty(row["UD10"].ToString()) || !string.IsNullOrEmpty(row["UD11"].ToString()) || !string.IsNullOrEmpty(row["UD12"].ToString())
                     || !string.IsNullOrEmpty(row["UD13"].ToString()) || !string.IsNullOrEmpty(row["UD14"].ToString()) || !string.IsNullOrEmpty(row["UD15"].ToString())
                     || !string.IsNullOrEmpty(row["UD16"].ToString()) || !string.IsNullOrEmpty(row["UD17"].ToString()) || !string.IsNullOrEmpty(row["UD18"].ToString())
                     || !string.IsNullOrEmpty(row["UD19"].ToString()) || !string.IsNullOrEmpty(row["UD20"].ToString()) || !string.IsNullOrEmpty(row["UD21"].ToString())
                     || !string.IsNullOrEmpty(row["UD22"].ToString()) || !string.IsNullOrEmpty(row["UD23"].ToString()) || !string.IsNullOrEmpty(row["UD24"].ToString())
                     || !string.IsNullOrEmpty(row["UD25"].ToString()) 
                     || !string.IsNullOrEmpty(row["UD26"].ToString()) || !string.IsNullOrEmpty(row["UD27"].ToString()) || !string.IsNullOrEmpty(row["UD28"].ToString())
                     || !string.IsNullOrEmpty(row["UD29"].ToString()) || !string.IsNullOrEmpty(row["UD30"].ToString()) || !string.IsNullOrEmpty(row["UD31"].ToString())
                     || !string.IsNullOrEmpty(row["UD32"].ToString()) || !string.IsNullOrEmpty(row["UD33"].ToString()) || !string.IsNullOrEmpty(row["UD34"].ToString())
                     || !string.IsNullOrEmpty(row["UD35"].ToString()) || !string.IsNullOrEmpty(row["UD36"].ToString()) || !string.IsNullOrEmpty(row["UD37"].ToString())
                     || !string.IsNullOrEmpty(row["UD38"].ToString()) || !string.IsNullOrEmpty(row["UD39"].ToString()) || !string.IsNullOrEmpty(row["UD40"].ToString())
                     || !string.IsNullOrEmpty(row["UD41"].ToString()) || !string.IsNullOrEmpty(row["UD42"].ToString()) || !string.IsNullOrEmpty(row["UD43"].ToString())
                     || !string.IsNullOrEmpty(row["UD44"].ToString()) || !string.IsNullOrEmpty(row["UD45"].ToString()) || !string.IsNullOrEmpty(row["UD46"].ToString())
                     || !string.IsNullOrEmpty(row["UD47"].ToString()) || !string.IsNullOrEmpty(row["UD48"].ToString()) || !string.IsNullOrEmpty(row["UD49"].ToString())
                     || !string.IsNullOrEmpty(row["UD50"].ToString()) 
                    )
                {
                    // The test above reads the UDn keys, while the values below come from the
                    // costom1 to costom50 keys of the same row.
                    var newrow = udtoriginal.NewRow();
                    newrow["rowid"] = i;
                    // The lowercase names such as ud1 still find the UD1 column, because DataRow
                    // lookup by column name ignores case when no exact match exists. For ud1 to
                    // ud10 the fallback value is "0".
                    newrow["ud1"] = row.GetValue<string>("costom1", "0");
                    newrow["ud2"] = row.GetValue<string>("costom2", "0");
                    newrow["ud3"] = row.GetValue<string>("costom3", "0");
                    newrow["ud4"] = row.GetValue<string>("costom4", "0");
                    newrow["ud5"] = row.GetValue<string>("costom5", "0");
                    newrow["ud6"] = row.GetValue<string>("costom6", "0");
                    newrow["ud7"] = row.GetValue<string>("costom7", "0");
                    newrow["ud8"] = row.GetValue<string>("costom8", "0");
                    newrow["ud9"] = row.GetValue<string>("costom9", "0");
                    newrow["ud10"] = row.GetValue<string>("costom10", "0");
                    // For ud11 to ud30 the fallback is an empty string instead of "0".
                    newrow["ud11"] = row.GetValue<string>("costom11", "");
                    newrow["ud12"] = row.GetValue<string>("costom12", "");
                    newrow["ud13"] = row.GetValue<string>("costom13", "");
                    newrow["ud14"] = row.GetValue<string>("costom14", "");

                    newrow["ud15"] = row.GetValue<string>("costom15", "");

                    newrow["ud16"] = row.GetValue<string>("costom16", "");
                    newrow["ud17"] = row.GetValue<string>("costom17", "");
                    newrow["ud18"] = row.GetValue<string>("costom18", "");
                    newrow["ud19"] = row.GetValue<string>("costom19", "");
                    newrow["ud20"] = row.GetValue<string>("costom20", "");
                    newrow["ud21"] = row.GetValue<string>("costom21", "");
                    newrow["ud22"] = row.GetValue<string>("costom22", "");
                    newrow["ud23"] = row.GetValue<string>("costom23", "");
                    newrow["ud24"] = row.GetValue<string>("costom24", "");
                    newrow["ud25"] = row.GetValue<string>("costom25", "");

                    newrow["ud26"] = row.GetValue<string>("costom26", "");
                    newrow["ud27"] = row.GetValue<string>("costom27", "");
                    newrow["ud28"] = row.GetValue<string>("costom28", "");
                    newrow["ud29"] = row.GetValue<string>("costom29", "");
                    newrow["ud30"] = row.GetValue<string>("costom30", "");
                    // For ud31 to ud50 the fallback is "0" again, as it is for the first ten.
                    newrow["ud31"] = row.GetValue<string>("costom31", "0");
                    newrow["ud32"] = row.GetValue<string>("costom32", "0");
                    newrow["ud33"] = row.GetValue<string>("costom33", "0");
                    newrow["ud34"] = row.GetValue<string>("costom34", "0");
                    newrow["ud35"] = row.GetValue<string>("costom35", "0");
                    newrow["ud36"] = row.GetValue<string>("costom36", "0");
                    newrow["ud37"] = row.GetValue<string>("costom37", "0");
                    newrow["ud38"] = row.GetValue<string>("costom38", "0");
                    newrow["ud39"] = row.GetValue<string>("costom39", "0");
                    newrow["ud40"] = row.GetValue<string>("costom40", "0");

                    newrow["ud41"] = row.GetValue<string>("costom41", "0");
                    newrow["ud42"] = row.GetValue<string>("costom42", "0");
                    newrow["ud43"] = row.GetValue<string>("costom43", "0");
                    newrow["ud44"] = row.GetValue<string>("costom44", "0");
                    newrow["ud45"] = row.GetValue<string>("costom45", "0");
                    newrow["ud46"] = row.GetValue<string>("costom46", "0");
                    newrow["ud47"] = row.GetValue<string>("costom47", "0");
                    newrow["ud48"] = row.GetValue<string>("costom48", "0");
                    newrow["ud49"] = row.GetValue<string>("costom49", "0");
                    newrow["ud50"] = row.GetValue<string>("costom50", "0");
                    // This row is added only inside the check, so udtoriginal can have fewer rows
                    // than dtoriginal and may even be empty.
                    udtoriginal.Rows.Add(newrow);
                }


            }
            // The context is assigned to the inherited IDbContext member and disposed when the
            // block ends, so it lives only for this one call.
            using (IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@infomode", infomode);
                parameters.Add("@dropmode", dropmode);
                parameters.Add("@importmode", importmode);
                // The DataTables are passed whole as table parameters, so all rows reach the
                // procedure in a single round trip.
                parameters.Add("@TB_Equipment_base", dtoriginal);
                parameters.Add("@TB_UserDefine", udtoriginal);

                // ToList reads every result before the using block disposes the context. A
                // deferred sequence returned from here would be read after disposal.
                return IDbContext.Query<ResultData>("GP_Equipment_Import", parameters, IDbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            }
        }
    }
}
