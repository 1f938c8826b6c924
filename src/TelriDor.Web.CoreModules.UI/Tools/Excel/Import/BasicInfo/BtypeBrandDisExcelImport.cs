/*
 * Imports discount rows for pairs of BUserCode and BBUserCode. Each row without a pre-check error
 * has its Discount checked as a number and is then sent to the Gp_ImportBtypeBDiscount stored
 * procedure, with one result recorded per input row. The infoModel chosen at construction goes
 * along with every row as @InfoModel, and AfterLoad does nothing.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class BtypeBrandDisExcelImport : BaseExcelTransfer, IExcelTransfer
    {
        protected int infoModel { get; set; }
        public BtypeBrandDisExcelImport(string connectionString, int infoModel)
            : base(connectionString, "-1")
        {
            this.infoModel = infoModel;
        }

        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var returndata = new List<ResultData>();
            int index = 0;
            foreach (var row in excelData)
            {
                string errmsg = row.GetValue("ErrMsg", string.Empty);
                int retnr = string.IsNullOrEmpty(errmsg) ? 0 : -2;
                try
                {
                    if (string.IsNullOrEmpty(row.GetValue("ErrMsg", string.Empty)))
                    {
                        float discount = 0;
                        // float.TryParse follows the current culture; text such as "abc" throws
                        // here, and the row's result then reads "导入失败：折扣必须是数值" with ReturnID -2.
                        if (!float.TryParse(row.GetValue("Discount", ""), out discount))
                        {
                            errmsg = "折扣必须是数值";
                            throw new Exception(errmsg);
                        }
                        // Opens a fresh context for each row; no transaction is begun here, so the
                        // call gets whatever the new context holds in Transaction.
                        using (this.IDbContext = this.DbContextFacotry.Create())
                        {
                            var parameters = new SqlDbParameters();
                            parameters.Add("@BUserCode", row.GetValue("BUserCode", ""));
                            parameters.Add("@BBUserCode", row.GetValue("BBUserCode", ""));
                            // The original text is sent, not the parsed float, and no value is
                            // trimmed; the parse above serves only as a check.
                            parameters.Add("@Discount", row.GetValue("Discount", "0"));
                            parameters.Add("@InfoModel", infoModel);

                            // The procedure returns no error message, so a row counts as imported
                            // whenever this call does not throw.
                            this.IDbContext.Execute("Gp_ImportBtypeBDiscount", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errmsg = "导入失败：" + ex.Message;
                    retnr = -2;
                }
                finally
                {
                    var rdata = new ResultData()
                    {
                        RowID = index,
                        ReturnID = retnr,
                        ErrMsg = errmsg
                    };
                    returndata.Add(rdata);
                    index++;
                }
            }
            return returndata;
        }



        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            var dataTable = this.DataPreCheck(excelData, columns);
            return ExcelDataConvert.DataTabelToList(dataTable);
        }

        public void AfterLoad()
        {
        }

    }
}
