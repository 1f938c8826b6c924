/*
 * Imports products in one batch. SaveExcelData copies every row into a main DataTable, including
 * rows that already carry an error message. It copies the fifty user-defined fields of error-free
 * rows only into a second DataTable. Both tables use the row's position as rowid, so the two sets
 * can be matched. The tables, the info type, and the drop and import modes go to the
 * GP_BatchImportQcItemDT stored procedure in a single call, and the rows it returns become the
 * result list as they are.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 商品导入
    /// </summary>
    public class QcItemExcelImport : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// 覆盖方式
        /// </summary>
        private int importmode;

        private int dropmode;

        /// <summary>
        /// 导入方式
        /// </summary>
        private int importtype;

        /// <summary>
        /// 账号类型
        /// </summary>
        private int infotype;

        /// <summary>
        /// Handed to CustomDataDeal for every row and also passed to the base constructor.
        /// </summary>
        private readonly string _configModule;

        /// <summary>
        /// 基础信息
        /// </summary>
        public QcItemExcelImport(string connectionString, int importmode, int importtype, int dropmode, int infotype, string configModule = "-1") : base(connectionString, configModule)
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
            this.importtype = importtype;
            this.infotype = infotype;
            _configModule = configModule;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="excelData"></param>
        /// <returns></returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            //创建存储过程参数
            var dtColumns = new string[] {
                "rowid",
                "parentusercode",
                "usercode",
                "fullname",
                "name",
                "pycode",
                "efullname",
                "pqnorm",
                "comment",
                "isbuy",
                "isselfmade",
                "issubcontract",
                "error"
            };
            // Holds rowid plus fifty user-defined columns; the "UD" names differ in case from the
            // "ud" names used when filling them, which DataTable column lookup accepts because it
            // ignores case when no two names differ only by case.
            var ddlBasicColumns = new string[]
            {
                "rowid",
                "UD1",
                "UD2","UD3","UD4","UD5","UD6","UD7","UD8","UD9","UD10",
                "UD11","UD12","UD13","UD14","UD15","UD16","UD17","UD18","UD19","UD20",
                "UD21","UD22","UD23","UD24","UD25","UD26","UD27","UD28","UD29","UD30",
                "UD31","UD32","UD33","UD34","UD35","UD36","UD37","UD38","UD39","UD40",
                "UD41", "UD42", "UD43", "UD44", "UD45", "UD46", "UD47", "UD48", "UD49", "UD50"
            };
            var dt = new DataTable();
            var ddlBasic = new DataTable();
            foreach (var item in dtColumns)
            {
                DataColumn dc = new DataColumn(item);
                dt.Columns.Add(dc);
            }
            foreach (var item in ddlBasicColumns)
            {
                DataColumn dc = new DataColumn(item);
                ddlBasic.Columns.Add(dc);
            }
            // Builds both tables in memory before any database work; nothing is sent until every
            // row has been copied.
            for (int i = 0; i < excelData.Count; i++)
            {
                // The result of CustomDataDeal is used only for its error message; every other
                // value below is copied from the original row object.
                var row = CustomDataDeal(excelData[i], _configModule);

                var hashObject = excelData[i];
                var errorMessage = row.GetValue<string>(ExcelDataConvert.ErrMsgName, string.Empty);
                DataRow drNew = dt.NewRow();
                // rowid is the zero-based position in excelData, the same value given to this
                // row's user-defined row below.
                drNew["rowid"] = i;
                drNew["parentusercode"] = hashObject["ParentUserCode"];
                drNew["usercode"] = hashObject["UserCode"];
                drNew["fullname"] = hashObject["FullName"];
                drNew["name"] = hashObject["Name"];
                drNew["pycode"] = hashObject["PyCode"];
                //新增商品简称
                drNew["efullname"] = hashObject["EFullName"];
                drNew["pqnorm"] = hashObject["PQNorm"];
                drNew["comment"] = hashObject["Comment"];
                // When the product classification setting is "0", or none of AllowBuyQC,
                // AllowSelfMadeQC and AllowSubcontractQC is true, all three flags are set to "是"
                // whatever the sheet says; for example, with the setting "1" and AllowBuyQC true,
                // the sheet's IsBuy, IsSelfMade and IsSubcontract values are used.
                if (SysDataSetting.ProdcutClassify == "0" || (UserConfigSetting.AllowBuyQC == false && UserConfigSetting.AllowSelfMadeQC == false && UserConfigSetting.AllowSubcontractQC == false))
                {
                    drNew["isbuy"] = "是";
                    drNew["isselfmade"] = "是";
                    drNew["issubcontract"] = "是";
                }
                else
                {
                    drNew["isbuy"] = hashObject["IsBuy"];
                    drNew["isselfmade"] = hashObject["IsSelfMade"];
                    drNew["issubcontract"] = hashObject["IsSubcontract"];
                }
                // The error text travels to the procedure with the row; it is empty for rows that
                // passed the checks.
                drNew["error"] = errorMessage;
                dt.Rows.Add(drNew);
                // Rows with an error get no user-defined row, so the second table can hold fewer
                // rows than the first.
                if (string.IsNullOrEmpty(errorMessage))
                {
                    DataRow drJob = ddlBasic.NewRow();
                    drJob["rowid"] = i;
                    // Values are read from the "costomN" keys; missing fields 1 to 10 and 31 to 50
                    // default to "0", and fields 11 to 30 default to an empty string.
                    drJob["ud1"] = hashObject.GetValue<string>("costom1", "0");
                    drJob["ud2"] = hashObject.GetValue<string>("costom2", "0");
                    drJob["ud3"] = hashObject.GetValue<string>("costom3", "0");
                    drJob["ud4"] = hashObject.GetValue<string>("costom4", "0");
                    drJob["ud5"] = hashObject.GetValue<string>("costom5", "0");
                    drJob["ud6"] = hashObject.GetValue<string>("costom6", "0");
                    drJob["ud7"] = hashObject.GetValue<string>("costom7", "0");
                    drJob["ud8"] = hashObject.GetValue<string>("costom8", "0");
                    drJob["ud9"] = hashObject.GetValue<string>("costom9", "0");
                    drJob["ud10"] = hashObject.GetValue<string>("costom10", "0");
                    drJob["ud11"] = hashObject.GetValue<string>("costom11", "");
                    drJob["ud12"] = hashObject.GetValue<string>("costom12", "");
                    drJob["ud13"] = hashObject.GetValue<string>("costom13", "");
                    drJob["ud14"] = hashObject.GetValue<string>("costom14", "");
                    drJob["ud15"] = hashObject.GetValue<string>("costom15", "");
                    drJob["ud16"] = hashObject.GetValue<string>("costom16", "");
                    drJob["ud17"] = hashObject.GetValue<string>("costom17", "");
                    drJob["ud18"] = hashObject.GetValue<string>("costom18", "");
                    drJob["ud19"] = hashObject.GetValue<string>("costom19", "");
                    drJob["ud20"] = hashObject.GetValue<string>("costom20", "");
                    drJob["ud21"] = hashObject.GetValue<string>("costom21", "");
                    drJob["ud22"] = hashObject.GetValue<string>("costom22", "");
                    drJob["ud23"] = hashObject.GetValue<string>("costom23", "");
                    drJob["ud24"] = hashObject.GetValue<string>("costom24", "");
                    drJob["ud25"] = hashObject.GetValue<string>("costom25", "");
                    drJob["ud26"] = hashObject.GetValue<string>("costom26", "");
                    drJob["ud27"] = hashObject.GetValue<string>("costom27", "");
                    drJob["ud28"] = hashObject.GetValue<string>("costom28", "");
                    drJob["ud29"] = hashObject.GetValue<string>("costom29", "");
                    drJob["ud30"] = hashObject.GetValue<string>("costom30", "");
                    drJob["ud31"] = hashObject.GetValue<string>("costom31", "0");
                    drJob["ud32"] = hashObject.GetValue<string>("costom32", "0");
                    drJob["ud33"] = hashObject.GetValue<string>("costom33", "0");
                    drJob["ud34"] = hashObject.GetValue<string>("costom34", "0");
                    drJob["ud35"] = hashObject.GetValue<string>("costom35", "0");
                    drJob["ud36"] = hashObject.GetValue<string>("costom36", "0");
                    drJob["ud37"] = hashObject.GetValue<string>("costom37", "0");
                    drJob["ud38"] = hashObject.GetValue<string>("costom38", "0");
                    drJob["ud39"] = hashObject.GetValue<string>("costom39", "0");
                    drJob["ud40"] = hashObject.GetValue<string>("costom40", "0");
                    drJob["ud41"] = hashObject.GetValue<string>("costom41", "0");
                    drJob["ud42"] = hashObject.GetValue<string>("costom42", "0");
                    drJob["ud43"] = hashObject.GetValue<string>("costom43", "0");
                    drJob["ud44"] = hashObject.GetValue<string>("costom44", "0");
                    drJob["ud45"] = hashObject.GetValue<string>("costom45", "0");
                    drJob["ud46"] = hashObject.GetValue<string>("costom46", "0");
                    drJob["ud47"] = hashObject.GetValue<string>("costom47", "0");
                    drJob["ud48"] = hashObject.GetValue<string>("costom48", "0");
                    drJob["ud49"] = hashObject.GetValue<string>("costom49", "0");
                    drJob["ud50"] = hashObject.GetValue<string>("costom50", "0");

                    ddlBasic.Rows.Add(drJob);
                }
            }
            // A new context is created and also stored in the base IDbContext property, which the
            // Query call below uses; it is disposed when this block ends.
            using (IDbContext dbContext = base.IDbContext = base.DbContextFacotry.Create())
            {
                //调用存储过程
                var p = new SqlDbParameters();
                // @infomode receives the infotype given to the constructor.
                p.Add("@infomode", infotype);
                p.Add("@dropmode", dropmode);
                p.Add("@importmode", importmode);
                p.Add("@tb_QcItemType_Basic", dt);
                p.Add("@TB_UserDefine", ddlBasic);

                // ToList runs inside the using block, so all returned rows are read before the
                // context is disposed.
                return IDbContext.Query<ResultData>("GP_BatchImportQcItemDT", p, IDbContext.Transaction, true, null, CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// 保存前进行数据合法性验证
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable row, List<Column> columns)
        {
            // Pre-checks the sheet and converts it to row objects; CustomDataDeal is applied
            // later, at save time.
            return ExcelDataConvert.DataTabelToList(DataPreCheck(row, columns));
        }

        public void AfterLoad()
        {

        }
    }
}
