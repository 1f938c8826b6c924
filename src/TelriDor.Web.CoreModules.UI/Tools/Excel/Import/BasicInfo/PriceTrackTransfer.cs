/*
 * Imports price-tracking rows from an Excel sheet. LoadVerify runs the shared pre-check and turns
 * the resulting table into row objects. SaveExcelData converts each error-free row into a
 * PriceTrackModel through Detail.Process, keeps only the last row for each combination of Sid,
 * Bid, Pid, Uid and Cid, and then sends the whole list in one table-valued call to
 * GP_ImportPriceTrackDetail. The constructor's baseinfokey and priceobj are passed to
 * Detail.Process for every row, and the price-track type is stored on Detail for the procedure
 * call.
 */
using Galbenia.Web.Script;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfoModel;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class PriceTrackTransfer : BaseExcelTransfer, IExcelTransfer
    {
        protected int baseinfokey { get; set; }
        protected int priceobj { get; set; }
        protected int _billtype { get; set; }
        /// <summary>
        /// Detail does the per-row conversion and carries the price-track type, and one instance is
        /// shared by every row of a save.
        /// </summary>
        public PriceTrackDetail Detail = new PriceTrackDetail();
        public PriceTrackTransfer(string connectionString, string priceTrackType, int baseinfokey,int priceobj)
            : base(connectionString,"-1")
        {
            this.baseinfokey = baseinfokey;
            this.priceobj = priceobj;
            Detail.PriceTrackType = priceTrackType;
        }
        public void AfterLoad() { }

        public List<IHashObject> LoadVerify(DataTable excelData, List<Excel.Column> columns)
        {
            var dtResult = DataPreCheck(excelData, columns);
            return ExcelDataConvert.DataTabelToList(dtResult);
        }
        public List<ResultData> SaveExcelData(List<IHashObject> excelData)
        {
            var productIndex = new Dictionary<string, int>();
            var result = new List<ResultData>();
            var priceBaseList = new List<PriceTrackModel>();
            var i = 0;
            using (this.IDbContext = DbContextFacotry.Create())
            {
                foreach (IHashObject row in excelData)
                {
                    #region 执行导入
                    PriceTrackModel priceBase = new PriceTrackModel();
                    // 读取行信息
                    string ErrMsg = row.GetValue<string>("ErrMsg", string.Empty);
                    // Rows that already carry a check error get -2 and are not queued for saving.
                    int returnID = string.IsNullOrEmpty(ErrMsg) ? 0 : -2;
                    try
                    {
                        // continue still runs the finally block, so a row that was flagged earlier
                        // gets its -2 result and the row counter advances.
                        if (returnID != 0)
                        {
                            continue;
                        }
                        // 预写入导入信息
                        Detail.Process(row, IDbContext, priceBase, baseinfokey, priceobj);
                        // Rows with the same key replace each other. If rows 2 and 5 share Sid,
                        // Bid, Pid, Uid and Cid, row 2's model is removed and only row 5's is
                        // saved, although row 2 still reports success.
                        var key = string.Format("{0}-{1}-{2}-{3}-{4}", priceBase.Sid,priceBase.Bid, priceBase.Pid,priceBase.Uid, priceBase.Cid);
                        if (productIndex.ContainsKey(key))
                        {
                            //重复情况,删除原有信息
                            productIndex.Remove(key);
                            priceBaseList.RemoveAll(o=> 
                                    o.Sid == priceBase.Sid
                                && o.Bid == priceBase.Bid
                                && o.Pid == priceBase.Pid
                                && o.Uid == priceBase.Uid
                                && o.Cid == priceBase.Cid);
                            productIndex.Add(key, i);
                        }
                        else
                        {
                            productIndex.Add(key, i);
                        }
                        priceBaseList.Add(priceBase);
                    }
                    catch (Exception exc)
                    {
                        // A failure in Process marks only this row, and because its model was
                        // never queued the rest of the batch continues.
                        ErrMsg = "导入失败：" + exc.Message;
                        returnID = -2;
                    }
                    finally
                    {
                        // 记录结果
                        ResultData rd = new ResultData { RowID = i, ReturnID = returnID, ErrMsg = ErrMsg };
                        result.Add(rd);
                        i++;
                    }
                    #endregion
                }
                // The procedure runs once for all queued rows. A failure adds one extra result
                // whose RowID is one past the last sheet row, while the per-row results already
                // recorded keep ReturnID 0.
                string errmsg = ImportPriceTrack(priceBaseList, IDbContext, Detail);
                if (!string.IsNullOrEmpty(errmsg))
                {
                    string ErrMsg = errmsg;
                    int returnID = -2;
                    ResultData rd = new ResultData { RowID = i, ReturnID = returnID, ErrMsg = ErrMsg };
                    result.Add(rd);
                    i++;
                }
            }
            return result;
        }

        private string ImportPriceTrack(List<PriceTrackModel> priceInfo, IDbContext dbContext, PriceTrackDetail priceTrack)
        {
            using (this.IDbContext = DbContextFacotry.Create())
            {
                string err = string.Empty;
                string[] columns = new string[]{
                    "BID", "BTypeFlag", "PID", "SID", "Price", "DiscountRate", "DiscountPrice", "UID"
                    , "CID"
                    , "Tax", "TaxPrice", "IsFirstInput"
                };
                // The table's columns are untyped, and each model becomes one row in list order.
                System.Data.DataTable table = new System.Data.DataTable();
                for (int i = 0; i < columns.Length; i++)
                {
                    table.Columns.Add(columns[i]);
                }
                foreach (var item in priceInfo)
                {
                    var row = table.NewRow();
                    row["BID"] = item.Bid;
                    row["BTypeFlag"] = item.BtypeFlag;
                    row["PID"] = item.Pid;
                    row["SID"] = item.Sid;
                    row["Price"] = item.Price;
                    row["DiscountRate"] = item.Discount;
                    // DiscountPrice is Price times Discount: for example 10 × 0.9 = 9, then
                    // rounded by ToPrice.
                    row["DiscountPrice"] = (item.Price * item.Discount).ToPrice();
                    row["UID"] = item.Uid;
                    row["CID"] = item.Cid;
                    row["Tax"] = item.Tax;
                    // TaxPrice applies Tax as a percentage on top of the discounted price. With
                    // Price 10, Discount 0.9 and a decimal Tax of 13, the value is 9 × 1.13 =
                    // 10.17 before ToPrice.
                    row["TaxPrice"] = (item.Price * item.Discount * (item.Tax / 100 + 1)).ToPrice();
                    // Every imported row is flagged as a first input.
                    row["IsFirstInput"] = 1;
                    table.Rows.Add(row);
                }
                try
                {
                    var parm = new SqlDbParameters();
                    parm.Add("@tb", table);
                    parm.Add("@PriceTrackType", priceTrack.PriceTrackType);
                    this.IDbContext.Execute("GP_ImportPriceTrackDetail", parm, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch(Exception ex)
                {
                    // Exceptions become a message instead of propagating, and an empty string
                    // means success.
                    err = "导入失败：" + ex.Message;
                }
                return err;
            }
        }
    }
}
