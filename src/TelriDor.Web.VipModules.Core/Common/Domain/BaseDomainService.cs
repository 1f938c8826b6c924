/*
 * Gives other domain services shared helpers for saving and loading bills, all running through one
 * injected database context. Writes stage their data in DataTables or parameter lists and pass
 * them to stored procedures or SQL batches. These cover multi-account lines, code seeds, custom
 * header and detail fields, dealt quantities, price tracking and attachment links. Most writes
 * pass IDbContext.Transaction, so they join whatever transaction the context holds. Reads fill the
 * caller's objects by reflection from the serial and custom-field queries. Several save steps log
 * database errors and report them through BillHandleResultException.ThrowError with a user-facing
 * message; other helpers split delimited serial strings or append VIP notices to a result message.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.VipModules.Core.Common.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.VipModules.Core.Common.Domain
{
    /// <summary>
    /// Base for domain services; holds the database context and logger that every helper below
    /// uses.
    /// </summary>
    public class BaseDomainService
    {
        /// <summary>
        /// The context every query and command goes through; most writes also pass its Transaction
        /// so they run in the same unit of work as the caller.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Defaults to the shared IocInstance.Log but has a public setter, so it can be replaced
        /// after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public BaseDomainService(IDbContext dbContext)
        {
            this.IDbContext = dbContext;
        }

        /// <summary>
        /// 保存多账户
        /// </summary>
        /// <param name="atypeInfo"></param>
        public void SaveMultAtype(List<BillPublicService.MultipleAccount.ATypeDetailEntity> atypeInfo, long billnumberid, BillType billtype)
        {
            // These names must match the table that Gp_InsertMultAtype reads from @Details.
            // Columns added by name only are string-typed, so every cell holds its value as text.
            string[] columns = new string[] { "AID", "Comment", "TotalInMoney", "vipid", "NTotalInMoney", "tradeno", "paytype" };
            var dt = new DataTable();

            foreach (var item in columns)
            {
                dt.Columns.Add(item);
            }
            // A null list leaves the table empty, but the procedure is still called below with
            // zero detail rows.
            atypeInfo?.ForEach(detail =>
            {
                // A line is kept only if it has a nonzero NTotalInMoney, a nonzero AID and PayType
                // 0. For example, a line with NTotalInMoney 50, AID 3 and PayType 1 is skipped,
                // and so is any line with NTotalInMoney 0.
                if (detail.NTotalInMoney != 0 && detail.AID != 0 && detail.PayType == 0)
                {
                    var dr = dt.NewRow();
                    dr["AID"] = detail.AID;
                    dr["Comment"] = detail.Comment;
                    dr["TotalInMoney"] = detail.Total;
                    dr["vipid"] = detail.VipId;
                    dr["NTotalInMoney"] = detail.NTotalInMoney;
                    // A null TradeNo is stored as empty text rather than left unset.
                    dr["tradeno"] = detail.TradeNo ?? "";
                    dr["paytype"] = detail.PayType;
                    dt.Rows.Add(dr);
                }
            });
            // A database error is logged and then reported through ThrowError with one fixed
            // message, so the caller never sees the raw exception text.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BillNumberID", billnumberid);
                parameters.Add("@billtype", billtype);
                parameters.Add("@Details", dt);
                IDbContext.Execute("Gp_InsertMultAtype", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "多账户保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Splits a serial string on 'я' into SerialEntity rows for one bill line, pairing the i-th
        /// serial with the i-th piece of each remark string. Empty serial pieces are dropped before
        /// pairing, but remark pieces are not. So serial "AяяB" with remarks1 "xяyяz" gives A with
        /// x and B with y.
        /// </summary>
        public void AppendSerialToTable(List<SerialEntity> serialDt, string serial, string remarks1, string remarks2, long billNumberId, int rowNumber)
        {
            // A null or empty serial adds nothing, and the remark strings are not read in that
            // case.
            if (string.IsNullOrEmpty(serial)) return;

            var serialArray = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            // Remarks are split without filtering, so each piece keeps its raw position.
            var remarks1Array = remarks1.Split('я').ToList();
            var remarks2Array = remarks2.Split('я').ToList();
            // Missing remark pieces become empty strings when a remarks list is shorter than the
            // serial list. Every row gets BillDetailID 0 and uses the given rowNumber as its
            // ShowOrder.
            for (int i = 0; i < serialArray.Count(); i++)
            {
                serialDt.Add(new SerialEntity()
                {
                    BillNumberId = billNumberId,
                    BillDetailID = 0,
                    Serial = serialArray[i],
                    Remarks1 = remarks1Array.Count > i ? remarks1Array[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarks2Array.Count > i ? remarks2Array[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = rowNumber
                });
            }
        }

        /// <summary>
        /// Uses the same splitting and pairing as the SerialEntity overload, and also stamps each
        /// row with inOrOut, which is -1 when the caller gives none.
        /// </summary>
        public void AppendSerialToTable(List<SerialInOutEntity> serialDt, string serial, string remarks1, string remarks2, long billNumberId, int rowNumber, int inOrOut = -1)
        {

            if (string.IsNullOrEmpty(serial)) return;

            var serialArray = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            var remarks1Array = remarks1.Split('я').ToList();
            var remarks2Array = remarks2.Split('я').ToList();
            for (int i = 0; i < serialArray.Count(); i++)
            {
                serialDt.Add(new SerialInOutEntity()
                {
                    BillNumberId = billNumberId,
                    BillDetailID = 0,
                    Serial = serialArray[i],
                    Remarks1 = remarks1Array.Count > i ? remarks1Array[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarks2Array.Count > i ? remarks2Array[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = rowNumber,
                    InOrOut = inOrOut
                });
            }

        }
        /// <summary>
        /// Fills Serial, Remarks1 and Remarks2 on each item in the list from
        /// GP_QuerySerial_BillDetail, matching the item's ID property against a row's BillDetailID.
        /// It works on any T through reflection. Items that lack any of the four properties, or
        /// that have no matching row, are left unchanged.
        /// </summary>
        public void GetSerialColumns<T>(long billnumberid, BillType billtype, List<T> list)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billNumberID", billnumberid);
            parameters.Add("@BillType", billtype);
            // This read passes no transaction argument, unlike the writes in this class.
            var serialColumns = IDbContext.Query<SerialDto>("[GP_QuerySerial_BillDetail]", parameters, commandType: CommandType.StoredProcedure).ToList();
            // When the bill has no serial rows there is nothing to copy, so the list is not
            // walked.
            if (serialColumns.Count == 0) return;
            foreach (var item in list)
            {
                object dynamic = item;
                // Properties are looked up by exact name on each item's runtime type, once per
                // item.
                var idProp = dynamic.GetType().GetProperty("ID");
                var serialProp = dynamic.GetType().GetProperty("Serial");
                var remarks1Prop = dynamic.GetType().GetProperty("Remarks1");
                var remarks2Prop = dynamic.GetType().GetProperty("Remarks2");
                if (idProp != null && serialProp != null && remarks1Prop != null && remarks2Prop != null)
                {
                    // Convert.ToInt32 turns a null ID into 0 and throws if the value does not fit
                    // in an int.
                    var detailID = Convert.ToInt32(idProp.GetValue(dynamic));
                    // Find returns the first row with a matching detail and bill ID, so when
                    // several rows match, only the first is copied.
                    var serial = serialColumns.Find(k => k.BillDetailID == detailID && k.BillNumberId == billnumberid);
                    if (serial != null)
                    {
                        // The matched row's values overwrite whatever the item held, set one
                        // property at a time by name.
                        dynamic.GetType().InvokeMember(serialProp.Name, System.Reflection.BindingFlags.SetProperty, null, dynamic, new object[] { serial.Serial });
                        dynamic.GetType().InvokeMember(remarks1Prop.Name, System.Reflection.BindingFlags.SetProperty, null, dynamic, new object[] { serial.Remarks1 });
                        dynamic.GetType().InvokeMember(remarks2Prop.Name, System.Reflection.BindingFlags.SetProperty, null, dynamic, new object[] { serial.Remarks2 });
                    }
                }
            }
        }

        /// <summary>
        /// 处理已成交数量
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billnumberid"></param>
        public void BillDealQTY(bool isini, long billnumberid, BillType billtype)
        {
            // Quantities are adjusted only when virtual stock is switched on and isini is false;
            // otherwise the method does nothing.
            if (isini || !UserConfigSetting.isVirtualStock)
            {
                return;
            }

            // The two switches are independent. A bill type listed in both, such as 11, 34 or 12,
            // gets the draft update first and then the order-refer update.
            switch (billtype)
            {
                case (BillType)34:
                case (BillType)6:
                case (BillType)161:
                case (BillType)305:
                case (BillType)215:
                case (BillType)11:
                case (BillType)45:
                case (BillType)160:
                case (BillType)12:
                case (BillType)46:
                case (BillType)17:
                case (BillType)21:
                case (BillType)201:
                case (BillType)202:
                case (BillType)9:
                case (BillType)14:
                case (BillType)183:

                    BillDealDraftQTY(billnumberid, billtype);
                    break;
                default:
                    break;
            }
            switch (billtype)
            {
                case (BillType)11:
                case (BillType)34:
                case (BillType)12:
                case (BillType)144:
                case (BillType)140:
                case (BillType)400:
                case (BillType)402:
                    BillDealOrderReferQTY(billnumberid, billtype);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Runs GP_Deal_DraftQTY with caltype "+" inside the current transaction. There is no try
        /// block, so any failure reaches the caller as raised.
        /// </summary>
        private void BillDealDraftQTY(long billnumberid, BillType billtype)
        {
            IDbContext.Execute("GP_Deal_DraftQTY", new { billnumberid, billtype, caltype = "+" }, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// Runs GP_Deal_OrderReferQty the same way, also with caltype "+".
        /// </summary>
        private void BillDealOrderReferQTY(long billnumberid, BillType billtype)
        {
            IDbContext.Execute("GP_Deal_OrderReferQty", new { billnumberid, billtype, caltype = "+" }, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// 保存编码种子
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billdate"></param>
        /// <param name="billtype"></param>
        /// <param name="billcode"></param>
        public void SaveSeed(long billnumberid, string billdate, BillType billtype, string billcode)
        {
            // A billnumberid of -1 skips saving the seed. Any other value, including 0, goes on to
            // GP_SaveBillCode_Seed.
            if (billnumberid == -1) return;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@intBillNumberID", billnumberid);
                // billdate is passed on exactly as given; nothing here parses or checks its
                // format.
                parameters.Add("@dBillDate", billdate);
                parameters.Add("@intBillType", billtype);
                parameters.Add("@strBillCode", billcode);
                IDbContext.Execute("GP_SaveBillCode_Seed", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {

                // Unlike the other save helpers, this one logs through Logger.Log with the message
                // text and uses the one-argument ThrowError overload.
                Logger.Log(LogLevel.Error, ex.Message, ex);
                BillHandleResultException.ThrowError("单据编号种子数生成失败！");
            }
        }
        /// <summary>
        /// 删除之前的影响
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billtype"></param>
        public void DelIniBillEffect(long billNumberId, BillType billtype)
        {
            // Uses an anonymous object whose member names match the procedure parameters. There is
            // no try block, so errors reach the caller directly.
            IDbContext.Execute("Gp_DelIniBillEffect", new { billNumberId, billtype }, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// 保存新的影响
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billtype"></param>
        public void SaveIniBillEffect(long billNumberId, BillType billtype)
        {
            // Counterpart of DelIniBillEffect with the same parameter style, also run in the
            // current transaction.
            IDbContext.Execute("Gp_SaveIniBillEffect", new { billNumberId, billtype }, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
        }
        /// <summary>
        /// Saves the user-defined header fields, then the detail fields split by InOrOut 0 and 1.
        /// Each part is skipped when its input is null or has no rows. Besides exceptions, a return
        /// value of -5 from any of the procedures is also reported as a failure.
        /// </summary>
        public void CustomColumnsSave(long billnumberid, int billtype, BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity index, List<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> details)
        {
            #region 自定义表头
            if (index != null)
            {
                int returnValue = 0;
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    // Ud32 is normalised to yyyy-MM-dd, which drops any time part, and an empty
                    // value becomes null. The caller's index object keeps the normalised value.
                    // Text that DateTime.Parse cannot read throws inside the try and is reported
                    // as a header save failure.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");
                    parameters.Add("@BillnumberId", billnumberid);
                    parameters.Add("@BillType", billtype);
                    parameters.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    parameters.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    parameters.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    parameters.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    parameters.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    parameters.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    parameters.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    parameters.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    parameters.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    parameters.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    parameters.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    parameters.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    parameters.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    parameters.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    parameters.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    parameters.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    parameters.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    parameters.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    parameters.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    parameters.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    parameters.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    parameters.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    parameters.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    parameters.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    parameters.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    parameters.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    parameters.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    parameters.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    parameters.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    parameters.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    parameters.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    parameters.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    returnValue = IDbContext.Execute("GP_InsertCustom_BillIndex", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {

                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                // Checked after the try, so it reads the value Execute returned; -5 produces the
                // same message as an exception.
                if (returnValue == -5)
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
            }
            #endregion
            if (details != null)
            {

                #region 表体
                // Both detail tables use this one column layout. ID is filled from each item's
                // __RowIndex rather than from a database key.
                string[] columns = new string[] { "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25", "BillDIY_Ud26", "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32" };
                var tb = new DataTable();

                foreach (var item in columns)
                {
                    tb.Columns.Add(item);
                }
                int returnValue = 0;
                // Outgoing rows (InOrOut 0) are sent first, then incoming rows (InOrOut 1). Items
                // with any other InOrOut value are never sent.
                var detailOutcome = details.Where(item => item.InOrOut == 0);
                if (detailOutcome != null && detailOutcome.Count() > 0)
                {
                    foreach (var item in detailOutcome)
                    {
                        var dr = tb.NewRow();
                        // Ud32 is normalised as in the header, and the new value is written back
                        // onto the item in details.
                        item.BillDIY_Ud32 = string.IsNullOrEmpty(item.BillDIY_Ud32) ? null : DateTime.Parse(item.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        dr["ID"] = item.__RowIndex;
                        dr["InOrOut"] = 0;
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;
                        tb.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@BillnumberId", billnumberid);
                        parameters.Add("@BillType", billtype);
                        parameters.Add("@tb", tb);
                        parameters.Add("@InorOut", 0);
                        returnValue = IDbContext.Execute("GP_InsertCustom_BillDetail", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {

                        Logger.Error(ex);
                        // This message includes the exception text, whereas the header failure
                        // message is fixed.
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (returnValue == -5)
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                }
                var detailIncome = details.Where(item => item.InOrOut == 1);
                if (detailIncome != null && detailIncome.Count() > 0)
                {
                    // A fresh table with the same columns is built, so the second call carries
                    // only the InOrOut 1 rows.
                    tb = new DataTable();
                    foreach (var item in columns)
                    {
                        tb.Columns.Add(item);
                    }
                    foreach (var item in detailIncome)
                    {
                        var dr = tb.NewRow();
                        dr["ID"] = item.__RowIndex;
                        dr["InOrOut"] = 1;
                        dr["BillDIY_Ud1"] = item.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = item.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = item.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = item.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = item.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = item.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = item.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = item.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = item.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = item.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = item.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = item.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = item.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = item.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = item.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = item.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = item.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = item.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = item.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = item.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = item.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = item.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = item.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = item.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = item.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = item.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = item.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = item.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = item.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = item.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = item.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = item.BillDIY_Ud32;
                        tb.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@BillnumberId", billnumberid);
                        parameters.Add("@BillType", billtype);
                        parameters.Add("@tb", tb);
                        parameters.Add("@InorOut", 1);
                        returnValue = IDbContext.Execute("GP_InsertCustom_BillDetail", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {

                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (returnValue == -5)
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                }

                #endregion
            }
        }

        /// <summary>
        /// Reads the custom header through GP_QueryCustom_BillIndex and the detail rows for InOrOut
        /// 0 and 1. It then sets them on obj's UserDefineIndex and UserDefineDetail properties.
        /// </summary>
        public void GetCustomColumns<T>(long billnumberid, BillType billtype, T obj)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billNumberID", billnumberid);
            parameters.Add("@BillType", billtype);
            var userDefineIndex = IDbContext.QueryFirstOrDefault<BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity>("[GP_QueryCustom_BillIndex]", parameters, commandType: CommandType.StoredProcedure);
            // The same parameter set is reused for all three queries, with @InOrOut added before
            // each detail query.
            parameters.Add("@InOrOut", 0);
            var userDefineOutDetail = IDbContext.Query<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", parameters, commandType: CommandType.StoredProcedure).ToList();
            parameters.Add("@InOrOut", 1);
            // The list ends up holding the InOrOut 0 rows first, followed by the InOrOut 1 rows.
            userDefineOutDetail.AddRange(IDbContext.Query<BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", parameters, commandType: CommandType.StoredProcedure).ToList());
            object dynamic = obj;
            var prop1 = dynamic.GetType().GetProperty("UserDefineIndex");
            var prop2 = dynamic.GetType().GetProperty("UserDefineDetail");
            // If either property is missing, neither one is set, even though all three queries
            // have already run.
            if (prop1 != null && prop2 != null)
            {
                dynamic.GetType().InvokeMember(prop1.Name, System.Reflection.BindingFlags.SetProperty, null, dynamic, new object[] { userDefineIndex });
                dynamic.GetType().InvokeMember(prop2.Name, System.Reflection.BindingFlags.SetProperty, null, dynamic, new object[] { userDefineOutDetail });
            }
        }

        /// <summary>
        /// Sends a bill to Gp_AuditingPriceTrack. The BID sent depends on GetBtypeFlag: a flag of 0
        /// sends bid, and any other value, including -1, sends dealbid. For example, flag 1 with
        /// bid 5 and dealbid 8 sends 8.
        /// </summary>
        public void DealPromotePrice(int billtype, long billnumberid, string billdate, int bid, int dealbid, int kid, int cid, int sid, int eid)
        {

            try
            {
                // The flag lookup sits inside the try, so its failures get the same price-tracking
                // message.
                int BtypeFlag = GetBtypeFlag(billtype);
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@BillnumberID", billnumberid);
                parameters.Add("@BillType", billtype);
                parameters.Add("@BillDate", billdate);
                parameters.Add("@BID", BtypeFlag == 0 ? bid : dealbid);
                parameters.Add("@KID", kid);
                parameters.Add("@SID", sid);
                parameters.Add("@EID", eid);
                parameters.Add("@CID", cid);
                // The flag is sent as well, so the procedure receives -1 when no configuration row
                // applied.
                parameters.Add("@BtypeFlag", BtypeFlag);
                IDbContext.Execute("Gp_AuditingPriceTrack", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "价格跟踪处理失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 价格跟踪
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private int GetBtypeFlag(int billtype)
        {
            // Returns the BuyBtypeFlag value if the bill type is set up with BuySaleType 1, or the
            // SaleBtypeFlag value for BuySaleType 2; both cases need GetSetType 1. In SQL, AND
            // binds tighter than OR, so each Name test is paired with its own EXISTS.
            var strSql = @"SELECT Value as Type FROM dbo.Bas_PriceTrackConfig
                 WHERE Name='BuyBtypeFlag' AND EXISTS(SELECT 1 FROM dbo.Bas_PriceTrackNameBillSet WHERE billtype=@billtype AND GetSetType=1 AND BuySaleType=1)
                 OR Name='SaleBtypeFlag'AND EXISTS(SELECT 1 FROM dbo.Bas_PriceTrackNameBillSet WHERE billtype=@billtype AND GetSetType=1 AND BuySaleType=2)";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@billtype", billtype);
            var type = IDbContext.Query(strSql, parameters, IDbContext.Transaction, false, commandType: CommandType.Text).FirstOrDefault();
            // No row gives -1. If both conditions hold, FirstOrDefault takes whichever row comes
            // back first, since the query has no ORDER BY.
            return type==null? -1: Convert.ToInt32(type.Type);
        }
        /// <summary>
        /// 检测是否有积分或储值预警
        /// </summary>
        /// <param name="vipcardid"></param>
        /// <param name="multAtype"></param>
        /// <param name="okResultMsg"></param>
        public void CheckVipJF(int vipcardid, List<BillPublicService.MultipleAccount.ATypeDetailEntity> multAtype, ref string okResultMsg)
        {
            // Appends notices to okResultMsg: a points line for vipcardid when its card type has
            // ifPoint = 1, then a low-balance line for each qualifying multi-account entry.
            var msg = string.Empty;
            decimal VipJfChangeNumber = 0;
            decimal VipTotalPoint = 0;
            if (vipcardid > 0)
            {
                // TotalCent and BeginCent are added with nulls counted as 0, so 300 and 50 give
                // 350.
                var strSql = @"SELECT TOP 1 ISNULL(TotalCent,0)+ISNULL(BeginCent,0) AS TotalCent,VipCardCode FROM Bas_VipCard a,Bas_VipCardType b
                    WHERE a.ID=@vipcardid AND a.VipCardTypeID=b.VipCardTypeID AND b.ifPoint=1";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardid", vipcardid);
                var dataSet = IDbContext.QueryFirstOrDefault(strSql, parameters, IDbContext.Transaction);
                if (dataSet != null)
                {
                    strSql = @"select Value from Sys_Userconfig where ConfigName='VipJfChangeNumber' ";
                    var JfChangeNumber = IDbContext.QueryFirstOrDefault(strSql, null, IDbContext.Transaction);
                    // The points threshold is read from Sys_Userconfig on every call.
                    VipJfChangeNumber = Convert.ToDecimal(JfChangeNumber.Value);
                    VipTotalPoint = Convert.ToDecimal(dataSet.TotalCent);
                    // If VipJfChangeHip is on and the points reach the threshold, the message says
                    // they can be exchanged; otherwise it only states the total. N0 adds group
                    // separators and no decimals, so 1234 shows as "1,234" in an en-US culture.
                    msg = UserConfigSetting.VipJfChangeHip && VipTotalPoint >= VipJfChangeNumber ? $"\n〖您的会员卡（{dataSet.VipCardCode}）目前累计积分是：{VipTotalPoint:N0}，已满足积分兑换条件，请提醒客户！〗" : $"\n〖您的会员卡（{dataSet.VipCardCode}）目前累计积分是：{VipTotalPoint:N0}！〗";
                }
                // If the card is not found or is not point-enabled, msg stays empty and nothing is
                // appended.
                okResultMsg += msg;
            }
            foreach (var item in multAtype)
            {
                // A balance warning is added per qualifying account line. The balance is read for
                // the line's own card, item.VipId.
                if (!string.IsNullOrEmpty(item.VipCardCode) && item.VipId > 0 && UserConfigSetting.VipOverage)
                {
                    // The balance is queried once per qualifying line, so two lines with the same
                    // card run two queries.
                    var strSql = @"SELECT BalanceChargeMoney FROM dbo.Bas_VipCard where ID=@vipcardid";
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@vipcardid", item.VipId);
                    var dataSet = IDbContext.QueryFirstOrDefault(strSql, parameters, IDbContext.Transaction);
                    decimal BalanceChargeMoney = Convert.ToDecimal(dataSet.BalanceChargeMoney);
                    // Only a balance strictly below VipLowerNumber adds a warning. With a limit of
                    // 100, a balance of 99.5 warns and a balance of 100 does not.
                    if (BalanceChargeMoney < UserConfigSetting.VipLowerNumber)
                    {
                        okResultMsg += $"\n〖您的会员卡（{item.VipCardCode}）储值余额【{BalanceChargeMoney.ToTotalDiaplay()}】元低于【{UserConfigSetting.VipLowerNumber.ToTotalDiaplay()}】元，请及时充值！";
                    }
                }
            }
        }

        /// <summary>
        /// 保存附件信息
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="annexids"></param>
        /// <param name="billnumberid"></param>
        public void SaveAnnex(BillType billtype, string annexids, long billnumberid)
        {
            // Runs two updates in one batch. The attachment rows with this GUID, the session EID
            // and this bill type get the bill number, and so do the log rows whose FileGUID equals
            // the same value. The index flag is refreshed afterwards.
            string strSql = @"UPDATE Bill_AttachFiles SET BillNumberId=@BillNumberId WHERE BillGuid =@BillGuid AND EID =@EID  AND BillType =@BillType 
                         UPDATE Bill_AttachFiles_Log SET BillNumberId = @BillNumberId WHERE FileGUID =@BillGuid";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillType", (int)billtype);
            parameters.Add("@BillNumberId", billnumberid);
            parameters.Add("@BillGuid", annexids);
            // The EID filter comes from the current session, so only attachments under that EID
            // are linked.
            parameters.Add("@EID", SessionManager.EID);
            IDbContext.Execute(strSql, parameters, IDbContext.Transaction);
            UpdateTableFile(billtype, billnumberid);
        }
        /// <summary>
        /// 更新表附件标志
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        public void UpdateTableFile(BillType billtype, long billnumberid)
        {

            // The index table name comes from BillTypeOfTable and is placed into the SQL text,
            // because a table name cannot be passed as a parameter.
            var tableName = BillTypeOfTable.GetIndexTable(billtype);
            // WithFile is set to 1 if any attachment row exists for the bill and to 0 otherwise,
            // so the flag is also cleared once no attachments remain.
            var strSql = $@"IF EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillType = @BillType and BillNumberId =@BillNumberId)
                        begin
                            UPDATE {tableName} set WithFile = 1 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end
                        else
                        begin
                            UPDATE {tableName} set WithFile = 0 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end";
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@BillType", (int)billtype);
            parameters.Add("@BillNumberId", billnumberid);
            IDbContext.Execute(strSql, parameters, IDbContext.Transaction);
        }
    }
}
