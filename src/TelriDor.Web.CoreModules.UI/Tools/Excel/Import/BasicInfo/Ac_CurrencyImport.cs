/*
 * Imports currencies from a spreadsheet. LoadVerify pre-checks the sheet and turns it into row
 * objects. SaveExcelData then walks those rows in order, checks the conversion-method text of each
 * clean row, and passes the row to the Gp_ImportAC_Current stored procedure together with the
 * import and drop modes given to the constructor. Each row is recorded in a finally block as a
 * ResultData numbered from 0. Its ReturnID is 0 on success and -2 when the pre-check, the method
 * check, the procedure or an exception supplied a message.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System.Collections.Generic;
using System;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 币种
    /// </summary>
    public class Ac_CurrencyImport : BaseExcelTransfer, IExcelTransfer
    {
        private int importmode;
        private int dropmode;

        /// <summary>
        /// 基础信息
        /// </summary>
        public Ac_CurrencyImport(string connectionString, int importmode, int dropmode) : base(connectionString, "-1")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        /// <summary>
        /// 保存前进行数据合法性验证
        /// </summary>
        /// <param name="excelData"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // Pre-checks the sheet against the column definitions and converts the result to row
            // objects; SaveExcelData later reads each row's ErrMsgName value to decide whether to
            // save it.
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }


        /// <summary>
        /// 事务保存
        /// </summary>
        /// <returns>错误信息,没错时返回null</returns>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var resultDataList = new List<ResultData>();
            int RowId = 0;

            // Creates a new context and also assigns it to the base IDbContext property, which the
            // Execute call below uses; the using disposes it after the last row.
            using (IDbContext dbContext = IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject item in excelData)
                {
                    var errMsg = item.GetValue<string>(ExcelDataConvert.ErrMsgName, string.Empty);
                    // A row that already carries a pre-check message starts as failed (-2) and
                    // keeps that message, because the block below is skipped for it.
                    var returnId = string.IsNullOrEmpty(errMsg) ? 0 : -2;
                    try
                    {
                        if (string.IsNullOrEmpty(item.GetValue<string>(ExcelDataConvert.ErrMsgName, string.Empty)))
                        {
                            //折算方式
                            var basetype = item.GetValue<string>("BaseType", "");
                            if (basetype != "原币 ÷ 汇率 = 本位币" && basetype != "原币 × 汇率 = 本位币")
                            {
                                errMsg = "折算方式必须是“原币 ÷ 汇率 = 本位币”或“原币 × 汇率 = 本位币”中的任意一种";
                                returnId = -2;
                                // continue still runs the finally block, so the row is recorded
                                // with this message and -2 before the loop moves on.
                                continue;
                            }

                            var parameters = new SqlDbParameters();
                            parameters.Add("@UserCode", item.GetValue<string>("UserCode", ""));
                            parameters.Add("@FullName", item.GetValue<string>("FullName", "0"));
                            parameters.Add("@Rate", item.GetValue<decimal>("Rate"));
                            // The multiplication form is sent as 0 and the division form as 1; the
                            // check above leaves no other text.
                            parameters.Add("@BaseType", basetype == "原币 × 汇率 = 本位币" ? 0 : 1);
                            parameters.Add("@ImportMode", importmode);
                            parameters.Add("@DropMode", dropmode);
                            parameters.Add("@ErrMsg", "", DbType.String, System.Data.ParameterDirection.Output);
                            IDbContext.Execute("Gp_ImportAC_Current", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);

                            // The procedure rejects a row by filling this output; when it comes
                            // back empty, returnId stays 0.
                            errMsg = parameters.Get<string>("@ErrMsg");
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                errMsg = "导入失败：" + errMsg;
                                returnId = -2;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception fails only this row, and the loop continues with the next
                        // one.
                        errMsg = "导入失败：" + ex.Message;
                        returnId = -2;
                    }
                    finally
                    {
                        var resultData = new ResultData()
                        {
                            RowID = RowId,
                            ReturnID = returnId,
                            ErrMsg = errMsg
                        };
                        resultDataList.Add(resultData);
                        // RowId counts every row, failed or not, so result n lines up with input
                        // row n.
                        ++RowId;
                    }
                }
            }

            return resultDataList;
        }

        public void AfterLoad()
        {

        }
    }
}
