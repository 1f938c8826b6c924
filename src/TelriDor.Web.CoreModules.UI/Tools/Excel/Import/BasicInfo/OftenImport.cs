/*
 * Imports spreadsheet rows by calling the stored procedure Gp_ImportOfen once for each row that
 * passed the pre-check, and reports one ResultData per row. LoadVerify runs the base pre-check and
 * turns the table into hash rows. SaveExcelData then reads each row's ErrMsg to decide whether to
 * call the procedure. All calls share one database context, and the three constructor settings go
 * unchanged into every call.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class WorkGroupEmployee
    {
        public int RowId { set; get; }

        public string EtypeInfo { set; get; }

        public string Comment { set; get; }
    }

    /// <summary>
    /// Imports often-used entries one row at a time. It always returns exactly one result per input
    /// row, in input order.
    /// </summary>
    public class OftenImport : BaseExcelTransfer, IExcelTransfer
    {
        int importmode;
        int dropmode;
        int type;
        public OftenImport(string connectionString, int importmode, int dropmode, int type) : base(connectionString, "-1")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
            this.type = type;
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
            // Entries are added in the finally block, so a row whose call throws still gets its
            // result.
            var importResult = new List<ResultData>();

            // rowNo is the zero-based position in excelData. For example, the third row is
            // reported with RowID 2.
            int rowNo = 0;
            // One context and its transaction serve every row, and it is disposed only after the
            // whole loop ends.
            using (var dbcontext = this.IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject row in excelData)
                {
                    var errMsg = row.GetValue("ErrMsg", string.Empty);
                    // Rows that already failed the pre-check get -2 and keep their message. They
                    // never reach the procedure.
                    var returnId = string.IsNullOrEmpty(errMsg) ? 0 : -2;

                    try
                    {
                        SqlDbParameters parameters = new SqlDbParameters();

                        if (string.IsNullOrEmpty(row.GetValue("ErrMsg", string.Empty)))
                        {
                            parameters.Add("@UserCode", row.GetValue("UserCode", ""));
                            // A missing UserCode is sent as an empty string, and a missing
                            // FullName as "0".
                            parameters.Add("@FullName", row.GetValue("FullName", "0"));
                            parameters.Add("@Type", this.type);
                            parameters.Add("@ImportMode", this.importmode);
                            parameters.Add("@DropMode", this.dropmode);
                            // The procedure reports a failure through this output parameter, not
                            // by throwing.
                            parameters.Add("@ErrMsg", string.Empty, DbType.String, ParameterDirection.Output);
                            dbcontext.Execute("Gp_ImportOfen", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                            errMsg = parameters.Get<string>("@ErrMsg");
                            // The prefix is added only when the procedure returned a message, so
                            // an empty message still means success.
                            if (!string.IsNullOrEmpty(errMsg)) { errMsg = "导入失败：" + errMsg; returnId = -2; }
                        }
                    }
                    catch (Exception ee)
                    {
                        // The exception is caught for this row only, so the loop goes on with the
                        // next row.
                        errMsg = "导入失败：" + ee.Message;
                        returnId = -2;
                    }
                    finally
                    {
                        // ReturnID is 0 for success and -2 for any failure, whether it came from
                        // the pre-check, the output parameter or an exception.
                        var resultData = new ResultData
                        {
                            RowID = rowNo,
                            ReturnID = returnId,
                            ErrMsg = errMsg
                        };

                        importResult.Add(resultData);
                        rowNo++;

                    }
                }
            }

            // The list has one entry per input row. Empty input gives an empty list and makes no
            // procedure call.
            return importResult;
        }
    }
}
