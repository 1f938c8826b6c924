/*
 * Imports member-card rows from a spreadsheet by sending each one to the Gp_ImportVipCard stored
 * procedure. LoadVerify runs the shared pre-check and converts the table into hash rows.
 * SaveExcelData then calls ImportVipCard for each row and turns the returned message into a result
 * entry. No work is done after loading.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 会员卡模型
    /// </summary>
    public class VipCardTransfer : BaseExcelTransfer, IExcelTransfer
    {
        /// <summary>
        /// The config module is fixed at "-1" for this import.
        /// </summary>
        public VipCardTransfer(string connectionString) : base(connectionString, "-1")
        {
        }

        /// <summary>
        /// Left empty, so nothing runs after the rows are saved.
        /// </summary>
        public void AfterLoad()
        {
        }

        /// <summary>
        /// Same steps as the stock import: base pre-check against the columns, then conversion of
        /// the cleaned table into hash rows.
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            DataTable ClearRow = this.DataPreCheck(excelData, columns);
            return ExcelDataConvert.DataTabelToList(ClearRow);
        }

        /// <summary>
        /// Every row is sent to the database. Unlike the stock import, there is no check of a
        /// pre-check ErrMsg and no custom data step first.
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> ExcelData)
        {
            List<ResultData> retData = new List<ResultData>();
            int RowID = 0;
            foreach (IHashObject row in ExcelData)
            {
                string msg = string.Empty;
                int Rid = 0;
                try
                {
                    // ImportVipCard catches its own exceptions and always returns either the
                    // success text or a prefixed failure text.
                    string errmsg = ImportVipCard(row);

                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        msg = errmsg;
                        // Success is recognised only by an exact match with the success text
                        // returned by ImportVipCard. Any other text sets ReturnID to -2. For
                        // example, a procedure message "x" comes back as the failure prefix
                        // followed by "x", giving ReturnID -2.
                        if (errmsg != "导入成功！")
                        {
                            Rid = -2;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Rid = -2;
                    msg = "导入失败：" + ex.Message;
                }
                finally
                {
                    // RowID is reported one-based here, so the first row reports 1, unlike the
                    // zero-based numbering in the stock import.
                    ResultData result = new ResultData()
                    {
                        RowID = RowID + 1,
                        ReturnID = Rid,
                        ErrMsg = msg
                    };

                    retData.Add(result);
                    RowID++;
                }
            }
            return retData;
        }

        private string ImportVipCard(IHashObject row)
        {
            // The context is disposed when the block ends, and the same instance is stored in
            // IDbContext, which Execute uses below.
            using (IDbContext db = IDbContext = DbContextFacotry.Create())
            {
                string msg = string.Empty;
                try
                {
                    SqlDbParameters p = new SqlDbParameters();
                    // Values are passed as read, without trimming, and a missing column becomes an
                    // empty string.
                    p.Add("@OperatorID", row.GetValue<string>("OperatorID", ""));
                    p.Add("@StrVipCardCode", row.GetValue<string>("StrVipCardCode", ""));

                    p.Add("@StrVipCardType", row.GetValue<string>("StrVipCardType", ""));
                    p.Add("@StrBUserCode", row.GetValue<string>("StrBUserCode", ""));
                    p.Add("@StrBfullname", row.GetValue<string>("StrBfullname", ""));
                    p.Add("@StrBname", row.GetValue<string>("StrBname", ""));
                    p.Add("@StrPYcode", row.GetValue<string>("StrPYcode", ""));
                    p.Add("@StrBbirthday", row.GetValue<string>("StrBbirthday", ""));
                    p.Add("@StrBTel", row.GetValue<string>("StrBTel", ""));
                    p.Add("@StrBAddr", row.GetValue<string>("StrBAddr", ""));
                    p.Add("@StrBPostcode", row.GetValue<string>("StrBPostcode", ""));
                    p.Add("@StrBTrade", row.GetValue<string>("StrBTrade", ""));
                    p.Add("@StrBIDcard", row.GetValue<string>("StrBIDcard", ""));
                    p.Add("@StrBSex", row.GetValue<string>("StrBSex", ""));
                    p.Add("@StrVipStatus", row.GetValue<string>("StrVipStatus", ""));
                    p.Add("@StrEfullname", row.GetValue<string>("StrEfullname", ""));
                    p.Add("@StrEfullname", row.GetValue<string>("StrEfullname", ""));
                    p.Add("@StrEndDate", row.GetValue<string>("StrEndDate", ""));
                    p.Add("@StrBeginMoney", row.GetValue<string>("StrBeginMoney", ""));
                    p.Add("@StrBeginCent", row.GetValue<string>("StrBeginCent", ""));
                    p.Add("@StrIsCz", row.GetValue<string>("StrIsCz", ""));
                    p.Add("@StrIniChargeMoney", row.GetValue<string>("StrIniChargeMoney", ""));
                    p.Add("@StrComment", row.GetValue<string>("StrComment", ""));
                    p.Add("@StrSUserCode", row.GetValue<string>("StrSUserCode", ""));
                    p.Add("@StrCardpassword", row.GetValue<string>("StrCardpassword", ""));
                    // The creation date is passed through FormatString with the pattern yyyy-MM-dd
                    // before it is sent.
                    p.Add("@StrCreateDate", row.GetValue<string>("StrCreateDate").FormatString("yyyy-MM-dd"));
                    p.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);

                    IDbContext.Execute("Gp_ImportVipCard", p, IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);

                    // An empty @ErrMsg becomes the success text, and anything else is prefixed as
                    // a failure.
                    msg = p.Get<string>("@ErrMsg");
                    if (string.IsNullOrEmpty(msg))
                    {
                        msg = "导入成功！";
                    }
                    else
                    {
                        msg = "导入失败：" + msg;
                    }
                }
                catch (Exception ex)
                {
                    // A database exception is turned into a failure message here rather than
                    // reaching SaveExcelData's catch.
                    msg = "导入失败：" + ex.Message;
                }
                return msg;
            }
        }
    }
}
