/*
 * Imports product brand rows from Excel into the database one row at a time. SaveExcelData first
 * runs each row through the base class's custom-data step and checks the optional sale discount.
 * It then calls the Gp_ImportBrand stored procedure with the brand fields, the import and drop
 * modes from the constructor, and fifty user-defined values. It returns one ResultData per input
 * row: ReturnID 0 for success, or -2 with a message for failure. LoadVerify turns a sheet into row
 * objects through the base pre-check, and AfterLoad removes user-defined brand rows whose fields
 * all hold default values.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Import.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// 系统商品品牌导入对象
    /// </summary>
    public class PtypeBrandImport : BaseExcelTransfer, IExcelTransfer
    {
        int importmode;
        int dropmode;
        /// <summary>
        /// 构造方法
        /// </summary> 
        public PtypeBrandImport(String connectionString, int importmode, int dropmode)
            : base(connectionString, "3")
        {
            this.importmode = importmode;
            this.dropmode = dropmode;
        }

        /// <summary>
        /// 中间验证完成后
        /// </summary>
        public void AfterLoad()
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // Deletes every Bas_Brand_UserDefine row in which the numeric fields UD1–UD10 and
                // UD31–UD50 are all 0 and the text fields UD11–UD30 are all empty; a row with even
                // one non-default field is kept.
                IDbContext.Execute(@"                    
                    DELETE FROM Bas_Brand_UserDefine WHERE UD1 = 0 AND UD2 = 0 AND UD3 = 0 AND UD4 = 0 AND UD5 = 0 AND UD6 = 0 AND UD7 = 0
AND UD8 = 0 AND UD9 = 0 AND UD10 = 0 AND UD11 = '' AND UD12 = '' AND UD13 = '' AND UD14 = '' AND UD15 = '' AND UD16 = ''
AND UD17 = '' AND UD18 = '' AND UD19 = '' AND UD20 = '' AND UD21 = '' AND UD22 = '' AND UD23 = '' AND UD24 = '' AND UD25 = '' AND UD26 = '' AND UD27 = '' AND UD28 = '' AND UD29 = '' AND UD30 = '' AND UD31 = 0 AND UD32 = 0 AND UD33 = 0 AND UD34 = 0 AND UD35 = 0 AND UD36 = 0
AND UD37 = 0 AND UD38 = 0 AND UD39 = 0 AND UD40 = 0 AND UD41 = 0 AND UD42 = 0 AND UD43 = 0 AND UD44 = 0 AND UD45 = 0 AND UD46 = 0 AND UD47 = 0 AND UD48 = 0 AND UD49 = 0 AND UD50 = 0");
            }
        }

        /// <summary>
        /// 加载验证
        /// </summary>
        public List<IHashObject> LoadVerify(DataTable excelData, List<Column> columns)
        {
            // DataPreCheck from the base class validates the sheet against the column definitions,
            // and the checked table is converted into the list of hash objects that SaveExcelData
            // consumes.
            return ExcelDataConvert.DataTabelToList(DataPreCheck(excelData, columns));
        }

        /// <summary>
        /// 保存EXCEL的数据
        /// </summary>
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            // result gets exactly one entry per input row, in input order, because the add happens
            // in finally; rowid is the zero-based position of the row in excelData.
            var result = new List<ResultData>();
            var rowid = 0;
            // One context is shared by all rows, and each procedure call passes its Transaction; a
            // failure on one row is caught below, so later rows still run.
            using (IDbContext = DbContextFacotry.Create())
            {

                foreach (var item in excelData)
                {
                    // The row first goes through the base class's CustomDataDeal with the same
                    // code "3" that the constructor gave the base; every later read uses the
                    // returned object, not the raw item.
                    var newItem = base.CustomDataDeal(item, "3");
                    var errMsg = newItem.GetValue<String>("ErrMsg", string.Empty);
                    // 0 means the row is still eligible and -2 marks it failed; a row that arrives
                    // with an ErrMsg never reaches the database but still gets a result carrying
                    // that message.
                    int returnID = string.IsNullOrEmpty(errMsg) ? 0 : -2;
                    // The discount check runs only when the row has no error yet and the discount
                    // cell is non-empty, so a blank discount is not rejected here.
                    if (string.IsNullOrEmpty(errMsg) && !string.IsNullOrEmpty(newItem.GetValue<String>("SaleDiscount")))
                    {
                        var val = newItem.GetValue<decimal?>("SaleDiscount");
                        // Rejects the row when the text yields no decimal value or the value is
                        // below zero; for example "-1" fails while "0" passes.
                        if (!val.HasValue || (val = newItem.GetValue<decimal?>("SaleDiscount")) < 0)
                        {
                            errMsg = "商品品牌销售扣率必须是大于等于0的自然数，请确认后重试！";
                            returnID = -2;
                        }
                    }
                    // Rows rejected above skip the database step inside this try and fall straight
                    // through to finally, which records them.
                    try
                    {
                        var parameters = new SqlDbParameters();
                        if (string.IsNullOrEmpty(errMsg))
                        {

                            // Missing cells fall back to empty strings, except FullName, which
                            // defaults to "0".
                            parameters.Add("@ParentUserCode", newItem.GetValue<String>("FUserCode", ""));
                            parameters.Add("@UserCode", newItem.GetValue<String>("UserCode", ""));
                            parameters.Add("@FullName", newItem.GetValue<String>("FullName", "0"));
                            parameters.Add("@Comment", newItem.GetValue<String>("Comment", ""));
                            parameters.Add("@PictureName", newItem.GetValue<String>("PictureName", ""));
                            //商品品牌
                            parameters.Add("@Name", newItem.GetValue<String>("Name", ""));
                            parameters.Add("@PyCode", newItem.GetValue<String>("PyCode", ""));
                            parameters.Add("@SaleDiscount", newItem.GetValue<decimal?>("SaleDiscount"));

                            parameters.Add("@ImportMode", importmode);
                            parameters.Add("@DropMode", dropmode);

                            //自定义属性
                            parameters.Add("@UD1", newItem.GetValue<String>("costom1", "").Trim());
                            // Keys costom1 to costom50 map in order to @UD1 to @UD50; each value
                            // is trimmed, and a missing key becomes an empty string.
                            parameters.Add("@UD2", newItem.GetValue<String>("costom2", "").Trim());
                            parameters.Add("@UD3", newItem.GetValue<String>("costom3", "").Trim());
                            parameters.Add("@UD4", newItem.GetValue<String>("costom4", "").Trim());
                            parameters.Add("@UD5", newItem.GetValue<String>("costom5", "").Trim());
                            parameters.Add("@UD6", newItem.GetValue<String>("costom6", "").Trim());
                            parameters.Add("@UD7", newItem.GetValue<String>("costom7", "").Trim());
                            parameters.Add("@UD8", newItem.GetValue<String>("costom8", "").Trim());
                            parameters.Add("@UD9", newItem.GetValue<String>("costom9", "").Trim());
                            parameters.Add("@UD10", newItem.GetValue<String>("costom10", "").Trim());
                            parameters.Add("@UD11", newItem.GetValue<String>("costom11", "").Trim());
                            parameters.Add("@UD12", newItem.GetValue<String>("costom12", "").Trim());
                            parameters.Add("@UD13", newItem.GetValue<String>("costom13", "").Trim());
                            parameters.Add("@UD14", newItem.GetValue<String>("costom14", "").Trim());
                            parameters.Add("@UD15", newItem.GetValue<String>("costom15", "").Trim());
                            parameters.Add("@UD16", newItem.GetValue<String>("costom16", "").Trim());
                            parameters.Add("@UD17", newItem.GetValue<String>("costom17", "").Trim());
                            parameters.Add("@UD18", newItem.GetValue<String>("costom18", "").Trim());
                            parameters.Add("@UD19", newItem.GetValue<String>("costom19", "").Trim());
                            parameters.Add("@UD20", newItem.GetValue<String>("costom20", "").Trim());
                            parameters.Add("@UD21", newItem.GetValue<String>("costom21", "").Trim());
                            parameters.Add("@UD22", newItem.GetValue<String>("costom22", "").Trim());
                            parameters.Add("@UD23", newItem.GetValue<String>("costom23", "").Trim());
                            parameters.Add("@UD24", newItem.GetValue<String>("costom24", "").Trim());
                            parameters.Add("@UD25", newItem.GetValue<String>("costom25", "").Trim());
                            parameters.Add("@UD26", newItem.GetValue<String>("costom26", "").Trim());
                            parameters.Add("@UD27", newItem.GetValue<String>("costom27", "").Trim());
                            parameters.Add("@UD28", newItem.GetValue<String>("costom28", "").Trim());
                            parameters.Add("@UD29", newItem.GetValue<String>("costom29", "").Trim());
                            parameters.Add("@UD30", newItem.GetValue<String>("costom30", "").Trim());
                            parameters.Add("@UD31", newItem.GetValue<String>("costom31", "").Trim());
                            parameters.Add("@UD32", newItem.GetValue<String>("costom32", "").Trim());
                            parameters.Add("@UD33", newItem.GetValue<String>("costom33", "").Trim());
                            parameters.Add("@UD34", newItem.GetValue<String>("costom34", "").Trim());
                            parameters.Add("@UD35", newItem.GetValue<String>("costom35", "").Trim());
                            parameters.Add("@UD36", newItem.GetValue<String>("costom36", "").Trim());
                            parameters.Add("@UD37", newItem.GetValue<String>("costom37", "").Trim());
                            parameters.Add("@UD38", newItem.GetValue<String>("costom38", "").Trim());
                            parameters.Add("@UD39", newItem.GetValue<String>("costom39", "").Trim());
                            parameters.Add("@UD40", newItem.GetValue<String>("costom40", "").Trim());
                            parameters.Add("@UD41", newItem.GetValue<String>("costom41", "").Trim());
                            parameters.Add("@UD42", newItem.GetValue<String>("costom42", "").Trim());
                            parameters.Add("@UD43", newItem.GetValue<String>("costom43", "").Trim());
                            parameters.Add("@UD44", newItem.GetValue<String>("costom44", "").Trim());
                            parameters.Add("@UD45", newItem.GetValue<String>("costom45", "").Trim());
                            parameters.Add("@UD46", newItem.GetValue<String>("costom46", "").Trim());
                            parameters.Add("@UD47", newItem.GetValue<String>("costom47", "").Trim());
                            parameters.Add("@UD48", newItem.GetValue<String>("costom48", "").Trim());
                            parameters.Add("@UD49", newItem.GetValue<String>("costom49", "").Trim());
                            parameters.Add("@UD50", newItem.GetValue<String>("costom50", "").Trim());

                            // Output parameter through which Gp_ImportBrand reports a rejection of
                            // this row; an empty value after the call leaves the row counted as a
                            // success.
                            parameters.Add("@ErrMsg", "", DbType.String, ParameterDirection.Output);

                            IDbContext.Execute("Gp_ImportBrand", parameters,
                          IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                            // A non-empty message gets the same failure prefix used for
                            // exceptions, so callers see one format for both kinds of failure.
                            errMsg = parameters.Get<string>("@ErrMsg");
                            if (!string.IsNullOrEmpty(errMsg)) { errMsg = "导入失败：" + errMsg; returnID = -2; }
                        }
                    }
                    catch (Exception ex)
                    {

                        // Any exception from building parameters or executing the procedure fails
                        // this row only, and the loop continues with the next row.
                        errMsg = "导入失败：" + ex.Message;
                        returnID = -2;
                    }
                    finally
                    {
                        result.Add(new ResultData() { RowID = rowid, ReturnID = returnID, ErrMsg = errMsg });
                        rowid++;
                    }
                }
            }
            // Entries carry RowID 0 to n-1 in input order; for example, three rows where only the
            // second fails give ReturnIDs 0, -2, 0.
            return result;
        }
    }
}
