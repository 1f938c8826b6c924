/*
 * Imports single-level process records from an Excel sheet, where each sheet row is one record.
 * LoadVerify runs the base pre-check and turns the table into a list of IHashObject rows.
 * SaveExcelData copies each row's fields into a base DataTable, adding the message from
 * CustomDataDeal as the row's error. It writes a second table of 50 user-defined values for rows
 * where any UD field is set. Both tables go to the stored procedure GP_Procedure_Import, and its
 * ResultData rows are returned to the caller.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 工序信息excel导入数据库
    /// </summary>
    public class ProcedureImport : BaseExcelTransfer, IExcelTransfer
    {

        readonly int infomode;
        readonly string _configModule;
        int importmode;
        int dropmode;
        /// <summary>
        /// configModule defaults to "-1". It is passed to the base class and also kept in
        /// _configModule.
        /// </summary>
        public ProcedureImport(string connectionString, int importmode, int dropmode, int infomode, string configModule = "-1") : base(connectionString, configModule)
        {
            this.infomode = infomode;
            _configModule = configModule;
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        /// <summary>
        /// 保存excel数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Each name is one column of the base table sent as @TB_Procedure_base; "error"
            // carries the per-row message worked out in the loop below.
            string[] field_proc_base = { "rowid", "pusercode", "usercode", "fullname", "WorkGroupInfo", "WorkShopInfo", "PrePareHours", "StandardHours", "Salary", "EquipmentInfo", "remarks", "SalaryHor","PricingType", "name", "pycode","error" };
            // These names become the columns of @TB_UserDefine; "rowid" ties each row to its
            // record in the base table.
            string[] field_udefine = { "rowid",
                    "UD1","UD2","UD3","UD4","UD5","UD6","UD7","UD8","UD9","UD10","UD11","UD12","UD13","UD14","UD15","UD16","UD17","UD18",
                    "UD19","UD20","UD21","UD22","UD23","UD24","UD25","UD26","UD27","UD28","UD29","UD30","UD31","UD32","UD33","UD34",
                    "UD35","UD36","UD37","UD38","UD39","UD40","UD41","UD42","UD43","UD44","UD45","UD46","UD47","UD48","UD49","UD50",
            };
            // The columns are built with no type, so each one is a string column and every value
            // is stored as text.
            var tb_proc_base = new DataTable();
            var tb_udefine = new DataTable();
            foreach (var col_name in field_proc_base)
            {
                var col = new DataColumn(col_name);
                tb_proc_base.Columns.Add(col);
            }
            foreach (var col_name in field_udefine)
            {
                var col = new DataColumn(col_name);
                tb_udefine.Columns.Add(col);
            }

            // The row's index in excelData is its rowid in both tables. For example, the fifth
            // record is rowid 4 in the base table and, if it has one, in the user-defined table.
            for (int i = 0; i < excelData.Count; i++)
            {
                // CustomDataDeal runs on the row with the configModule value, and its "ErrMsg"
                // entry becomes this row's error; when that entry is absent, the error is an empty
                // string.
                string message = CustomDataDeal(excelData[i],configModule).GetValue<string>("ErrMsg", string.Empty);
                IHashObject prc = excelData[i];
                DataRow row = tb_proc_base.NewRow();
                row["rowid"] = i;
                // Values are copied through the indexer as they are, without conversion, so their
                // text form is what lands in the string columns.
                row["pusercode"] = prc["PUserCode"];
                row["usercode"] = prc["UserCode"];
                row["fullname"] = prc["FullName"];
                row["WorkGroupInfo"] = prc["WorkGroupInfo"];
                row["WorkShopInfo"] = prc["WorkShopInfo"];
                row["PrePareHours"] = prc["PrePareHours"];
                row["StandardHours"] = prc["StandardHours"];
                row["Salary"] = prc["Salary"];
                row["EquipmentInfo"] = prc["EquipmentInfo"];
                row["PricingType"] = prc["PricingType"];
                row["SalaryHor"] = prc["SalaryHor"];
                row["remarks"] = prc["Remarks"];
                row["name"] = prc["Name"];
                row["pycode"] = prc["PyCode"];
                row["error"] = message;
                tb_proc_base.Rows.Add(row);
                // A user-defined row is written only when at least one of UD1 to UD50 has
                // non-empty text; rows where all 50 are empty produce no entry in @TB_UserDefine.
                if (!string.IsNullOrEmpty(prc["UD1"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD2"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD3"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD4"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD5"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD6"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD7"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD8"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD9"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD10"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD11"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD12"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD13"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD14"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD15"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD16"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD17"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD18"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD19"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD20"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD21"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD22"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD23"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD24"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD25"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD26"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD27"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD28"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD29"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD30"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD31"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD32"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD33"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD34"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD35"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD36"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD37"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD38"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD39"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD40"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD41"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD42"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD43"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD44"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD45"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD46"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD47"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD48"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD49"].ToString()) ||
                    !string.IsNullOrEmpty(prc["UD50"].ToString()))
                {
                    DataRow row2 = tb_udefine.NewRow();
                    row2["rowid"] = i;
                    // Although the check above reads the "UDn" keys, the values stored here come
                    // from the "costomN" keys. Fields 1 to 10 and 31 to 50 fall back to "0" when
                    // missing, and fields 11 to 30 fall back to "".
                    row2["ud1"] = prc.GetValue<string>("costom1", "0");
                    row2["ud2"] = prc.GetValue<string>("costom2", "0");
                    row2["ud3"] = prc.GetValue<string>("costom3", "0");
                    row2["ud4"] = prc.GetValue<string>("costom4", "0");
                    row2["ud5"] = prc.GetValue<string>("costom5", "0");
                    row2["ud6"] = prc.GetValue<string>("costom6", "0");
                    row2["ud7"] = prc.GetValue<string>("costom7", "0");
                    row2["ud8"] = prc.GetValue<string>("costom8", "0");
                    row2["ud9"] = prc.GetValue<string>("costom9", "0");
                    row2["ud10"] = prc.GetValue<string>("costom10", "0");
                    row2["ud11"] = prc.GetValue<string>("costom11", "");
                    row2["ud12"] = prc.GetValue<string>("costom12", "");
                    row2["ud13"] = prc.GetValue<string>("costom13", "");
                    row2["ud14"] = prc.GetValue<string>("costom14", "");
                    row2["ud15"] = prc.GetValue<string>("costom15", "");
                    row2["ud16"] = prc.GetValue<string>("costom16", "");
                    row2["ud17"] = prc.GetValue<string>("costom17", "");
                    row2["ud18"] = prc.GetValue<string>("costom18", "");
                    row2["ud19"] = prc.GetValue<string>("costom19", "");
                    row2["ud20"] = prc.GetValue<string>("costom20", "");
                    row2["ud21"] = prc.GetValue<string>("costom21", "");
                    row2["ud22"] = prc.GetValue<string>("costom22", "");
                    row2["ud23"] = prc.GetValue<string>("costom23", "");
                    row2["ud24"] = prc.GetValue<string>("costom24", "");
                    row2["ud25"] = prc.GetValue<string>("costom25", "");
                    row2["ud26"] = prc.GetValue<string>("costom26", "");
                    row2["ud27"] = prc.GetValue<string>("costom27", "");
                    row2["ud28"] = prc.GetValue<string>("costom28", "");
                    row2["ud29"] = prc.GetValue<string>("costom29", "");
                    row2["ud30"] = prc.GetValue<string>("costom30", "");
                    row2["ud31"] = prc.GetValue<string>("costom31", "0");
                    row2["ud32"] = prc.GetValue<string>("costom32", "0");
                    row2["ud33"] = prc.GetValue<string>("costom33", "0");
                    row2["ud34"] = prc.GetValue<string>("costom34", "0");
                    row2["ud35"] = prc.GetValue<string>("costom35", "0");
                    row2["ud36"] = prc.GetValue<string>("costom36", "0");
                    row2["ud37"] = prc.GetValue<string>("costom37", "0");
                    row2["ud38"] = prc.GetValue<string>("costom38", "0");
                    row2["ud39"] = prc.GetValue<string>("costom39", "0");
                    row2["ud40"] = prc.GetValue<string>("costom40", "0");
                    row2["ud41"] = prc.GetValue<string>("costom41", "0");
                    row2["ud42"] = prc.GetValue<string>("costom42", "0");
                    row2["ud43"] = prc.GetValue<string>("costom43", "0");
                    row2["ud44"] = prc.GetValue<string>("costom44", "0");
                    row2["ud45"] = prc.GetValue<string>("costom45", "0");
                    row2["ud46"] = prc.GetValue<string>("costom46", "0");
                    row2["ud47"] = prc.GetValue<string>("costom47", "0");
                    row2["ud48"] = prc.GetValue<string>("costom48", "0");
                    row2["ud49"] = prc.GetValue<string>("costom49", "0");
                    row2["ud50"] = prc.GetValue<string>("costom50", "0");
           
                    tb_udefine.Rows.Add(row2);
                }
            }
            // No transaction is started in this method, so whatever IDbContext.Transaction holds
            // for a new context is what the procedure call gets.
            using (IDbContext = DbContextFacotry.Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@infomode", infomode);
                paras.Add("@dropmode", dropmode);
                paras.Add("@importmode", importmode);
                paras.Add("@TB_Procedure_base", tb_proc_base);
                paras.Add("@TB_UserDefine", tb_udefine);

                // ToList reads every result row while the context is still open, before the using
                // block disposes it.
                return IDbContext.Query<ResultData>("GP_Procedure_Import", paras, IDbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();

            }
                
        }
        #region 读取excel数据
        /// <summary>
        /// 数据预加载检查
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Column> columns)
        {
            // This check runs only the base DataPreCheck. The checked table is then turned into
            // one IHashObject per row, which is the shape SaveExcelData reads.
            var datapre = DataPreCheck(excelData, columns);
            return ExcelDataConvert.DataTabelToList(datapre);
        }

        /// <summary>
        /// Left empty, so this class does no extra work after loading.
        /// </summary>
        public void AfterLoad()
        {
        }
        #endregion
    }
}
