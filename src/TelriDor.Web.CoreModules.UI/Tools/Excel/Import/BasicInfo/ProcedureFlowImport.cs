/*
 * Imports process flows from an Excel template: each flow has header fields, a list of detail
 * steps and a list of product types, all spread over several sheet rows. LoadVerify runs the base
 * pre-check and the procedure check on the sheet, then folds the rows into one IHashObject per
 * flow holding "Detail" and "ProcPtype" lists. SaveExcelData takes those objects apart into four
 * DataTables (base, detail, ptype and user-defined values), which are linked by the flow's index
 * in "rowid". It then sends all four tables to the stored procedure GP_ProcedureFlow_Import inside
 * one transaction and returns the procedure's ResultData rows.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 工序流-excel模板导入
    /// </summary>
    public class ProcedureFlowImport : BaseExcelTransfer, IExcelTransfer
    {
        readonly int infomode;
        readonly string _configModule;
        int importmode;
        int dropmode;
        /// <summary>
        /// The base class always gets "-1" here, because this constructor takes no config-module
        /// argument.
        /// </summary>
        public ProcedureFlowImport(string connectionString, int importmode, int dropmode, int infomode) : base(connectionString, "-1")
        {
            this.infomode = infomode;
            _configModule = configModule;
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        #region 读取excel数据
        public void AfterLoad()
        {
        }

        /// <summary>
        /// 数据预加载检查
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<TelriDor.Web.CoreModules.UI.Tools.Excel.Column> columns)
        {
            // DataPreCheck comes first, and the procedure check then runs on the table it returns.
            DataTable datapre = DataPreCheck(excelData, columns);
            CheckProcedureDefinee(datapre,columns, "");
         
            // Rows that belong to one flow are merged into one object, with its step rows under
            // "Detail" and its product rows under "ProcPtype"; SaveExcelData reads those two keys.
            return ExcelDataConvert.MultiRowToSingleRow<ProcedureFlowDetail, ProcedureFlowPtype>(excelData, "Detail", "ProcPtype", ExcelType.ProcedureFlowMode);
        }
        #endregion
        /// <summary>
        /// 保存excel数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // Each array becomes the column list of one DataTable sent to the procedure; "rowid"
            // appears in every array so that child rows can be joined back to their flow.
            string[] field_base = { "rowid", "usercode", "fullname", "ProcedureType", "Comment", "Explain", "error" };
            string[] field_detail = { "rowid", 
                "detailrowid", "ProcedureInfo", "NextProcedureInfo", "WorkgroupInfo", "WtypeInfo", "PricingType", "SalaryHor"
                , "Salary", "AllowOverMove", "EtypeInfo", "EquipmentInfo", "Remarks" 
            };
            string[] field_ptype = { "rowid", "ptyperowid", "PtypeInfo" };
            // The table has 50 UD columns, but the loop below fills only Ud1 to Ud25, so UD26 to
            // UD50 stay DBNull.
            string[] field_udefine = { "rowid",
                    "UD1","UD2","UD3","UD4","UD5","UD6","UD7","UD8","UD9","UD10","UD11","UD12","UD13","UD14","UD15","UD16","UD17","UD18",
                    "UD19","UD20","UD21","UD22","UD23","UD24","UD25","UD26","UD27","UD28","UD29","UD30","UD31","UD32","UD33","UD34",
                    "UD35","UD36","UD37","UD38","UD39","UD40","UD41","UD42","UD43","UD44","UD45","UD46","UD47","UD48","UD49","UD50",
            };
            // The columns are built with no type, so each one is a string column, and values such
            // as Salary are stored as text.
            var tb_base = new DataTable();
            var tb_detail = new DataTable();
            var tb_ptype = new DataTable();
            var tb_define = new DataTable();
            foreach (var col_name in field_base)
            {
                var col = new DataColumn(col_name);
                tb_base.Columns.Add(col);
            }
            foreach (var col_name in field_detail)
            {
                var col = new DataColumn(col_name);
                tb_detail.Columns.Add(col);
            }
            foreach (var col_name in field_udefine)
            {
                var col = new DataColumn(col_name);
                tb_define.Columns.Add(col);
            }
            foreach (var col_name in field_ptype)
            {
                var col = new DataColumn(col_name);
                tb_ptype.Columns.Add(col);
            }

            // Reflection metadata is read once here and then reused for every detail row's Ud
            // lookups.
            var detailProps = typeof(ProcedureFlowDetail).GetProperties();
            for (int i = 0; i < excelData.Count; i++)
            {
                IHashObject procedure = excelData[i];
                DataRow row_b = tb_base.NewRow();
                // The flow's position in excelData becomes its key. For example, the third flow
                // gets rowid 2, and its detail and ptype rows also get rowid 2.
                row_b["rowid"] = i;
                row_b["usercode"] = procedure.GetValue<string>("UserCode", "");
                row_b["fullname"] = procedure.GetValue<string>("FullName", "");
                row_b["ProcedureType"] = procedure.GetValue<string>("ProcedureType", "");
                row_b["Comment"] = procedure.GetValue<string>("Comment", "");
                row_b["Explain"] = procedure.GetValue<string>("Explain", "");
                // Any error text gathered while loading is sent to the procedure with the row
                // rather than stopping the import.
                row_b["error"] = procedure.GetValue<string>("ErrMsg", "");

                tb_base.Rows.Add(row_b);
                var detais = procedure.GetValue<List<ProcedureFlowDetail>>("Detail");
                for (int j = 0; j < detais.Count; j++)
                {
                    var detai = detais[j];
                    if (string.IsNullOrEmpty(detai.ProcedureInfo)
                        && string.IsNullOrEmpty(detai.NextProcedureInfo)
                        && string.IsNullOrEmpty(detai.WorkgroupInfo)
                        && string.IsNullOrEmpty(detai.WtypeInfo)
                        && string.IsNullOrEmpty(detai.PricingType)
                        && detai.SalaryHor == null
                        && detai.Salary == null
                        && string.IsNullOrEmpty(detai.AllowOverMove)
                        && string.IsNullOrEmpty(detai.EtypeInfo)
                        && string.IsNullOrEmpty(detai.EquipmentInfo)
                        && string.IsNullOrEmpty(detai.Remarks)
                        )
                    {
                        continue;
                    }
                    DataRow row_detail = tb_detail.NewRow();
                    row_detail["rowid"] = i;
                    row_detail["detailrowid"] = j;
                    row_detail["ProcedureInfo"] = detai.ProcedureInfo;
                    row_detail["NextProcedureInfo"] = detai.NextProcedureInfo;
                    row_detail["WorkgroupInfo"] = detai.WorkgroupInfo;
                    row_detail["WtypeInfo"] = detai.WtypeInfo;
                    row_detail["PricingType"] = detai.PricingType;
                    row_detail["SalaryHor"] = detai.SalaryHor;
                    row_detail["Salary"] = detai.Salary;
                    row_detail["AllowOverMove"] = detai.AllowOverMove;
                    row_detail["EtypeInfo"] = detai.EtypeInfo;
                    row_detail["EquipmentInfo"] = detai.EquipmentInfo;
                    row_detail["Remarks"] = detai.Remarks;

                    bool haveUd = false;
                    for (int k = 1; k <= 25; k++)
                    {
                        // Convert.ToString turns null into "", so a null Ud property counts as
                        // empty. The scan stops at the first filled value among Ud1 to Ud25.
                        if (Convert.ToString(detailProps.FirstOrDefault(v => v.Name == "Ud" + k).GetValue(detai)) != "")
                        {
                            haveUd = true;
                            break;
                        }
                    }
                    if (haveUd)
                    {
                        // One user-defined row is added per detail that has at least one Ud value,
                        // and all 25 values are copied, empty ones included.
                        DataRow row_define = tb_define.NewRow();
                        row_define["rowid"] = j;
                        for (int k = 1; k <= 25; k++)
                        {
                            row_define["Ud" + k] = detailProps.FirstOrDefault(v => v.Name == "Ud" + k).GetValue(detai);
                        }
                        tb_define.Rows.Add(row_define);
                    }
                    tb_detail.Rows.Add(row_detail);                    
                }
                // Only product entries with a non-empty PtypeInfo are sent, and ptyperowid keeps
                // the entry's original index in the list.
                var ptypes = procedure.GetValue<List<ProcedureFlowPtype>>("ProcPtype");
                for(int j=0;j<ptypes.Count;j++)
                {
                    var ptype = ptypes[j];
                    if(!string.IsNullOrEmpty(ptype.PtypeInfo))
                    {
                        DataRow row_p = tb_ptype.NewRow();
                        row_p["rowid"] = i;
                        row_p["ptyperowid"] = j;
                        row_p["PtypeInfo"] = ptype.PtypeInfo;
                        tb_ptype.Rows.Add(row_p);
                    }
                }
               
            }

            // All four tables go to the database in one call inside one transaction, so the
            // procedure's writes are either all committed or all rolled back.
            using (IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    IDbContext.BeginTransaction();
                    var paras = new SqlDbParameters();
                    paras.Add("@infomode", infomode);
                    paras.Add("@dropmode", dropmode);
                    paras.Add("@importmode", importmode);
                    paras.Add("@operatorid", SessionManager.EID);
                    paras.Add("@TB_Procedureflow_base", tb_base);
                    paras.Add("@TB_Procedureflow_detail", tb_detail);
                    paras.Add("@TB_Procedureflow_ptype", tb_ptype);
                    paras.Add("@TB_UserDefine", tb_define);
                    // ToList reads every result row before Commit, so the reader is finished
                    // before the transaction ends.
                    var result = IDbContext.Query<ResultData>("GP_ProcedureFlow_Import", paras, IDbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    IDbContext.Commit();
                    return result;
                }
                catch (Exception ex)
                {
                    // On any failure the transaction is rolled back and the exception is passed on
                    // to the caller.
                    IDbContext.Rollback();
                    throw ex;
                }
            }
        }
    }
}
