/*
 * Imports stock and product rows from an Excel sheet into the database. LoadVerify runs the base
 * pre-check on the sheet and converts the result to hash objects. SaveExcelData copies five fields
 * of each object into a DataTable and passes that table, with the two mode values fixed at
 * construction, to the GP_BatchImportLimitWarn stored procedure, returning the rows it reports
 * back.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.CoreModules.UI.Tools.Excel;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class LimitWarnImport : BaseExcelTransfer, IExcelTransfer
    {
        private int infomodel=0;
        private int stockmodel = 0;

        public LimitWarnImport(string connectionString,int infomodel,int stockmodel) : base(connectionString, "-1")
        {
            // These values are stored here and sent unchanged as @infomodel and @stockmodel on
            // every save.
            this.infomodel = infomodel;
            this.stockmodel = stockmodel;
        }

        public void AfterLoad()
        {

        }

        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }

        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var importResult = new List<ResultData>();
            // Columns added by name only are typed as string, so each copied value is held as a
            // string in the table.
            string[] coulums = new string[] { "rowid", "stockinfo", "ptypeinfo", "topline", "downline", "orderline" };
            var tb_stockptypstock = new DataTable();
            foreach (var coulum in coulums)
            {
                tb_stockptypstock.Columns.Add(coulum);
            }

            for (int i = 0; i < excelData.Count; i++)
            {
                var row = tb_stockptypstock.NewRow();
                // rowid is the zero-based list position, so the third object gets 2.
                row["rowid"] = i;
                row["stockinfo"] = excelData[i]["stockinfo"];
                row["ptypeinfo"] = excelData[i]["ptypeinfo"];
                row["topline"] = excelData[i]["topline"];
                row["downline"] = excelData[i]["downline"];
                row["orderline"] = excelData[i]["orderline"];
                tb_stockptypstock.Rows.Add(row);
            }
            
            // The new context is also stored in IDbContext so its Transaction can be passed to the
            // query; the context is disposed when the block ends, after ToList has read all
            // results.
            using (var dbcontext = this.IDbContext = DbContextFacotry.Create())
            {

                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@infomodel", infomodel);
                parameters.Add("@stockmodel", stockmodel);
                parameters.Add("@tb_infotable", tb_stockptypstock);
                return dbcontext.Query<ResultData>("GP_BatchImportLimitWarn", parameters, this.IDbContext.Transaction, true, commandType: CommandType.StoredProcedure).ToList();
            }
        }
    }
}
