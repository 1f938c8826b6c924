/*
 * Collects shared save-time steps for bills and runs them against one DbContext, either through
 * stored procedures or through inline SQL. The steps cover multi-account payment lines,
 * user-defined header and detail columns (normal and before-promotion), bill code seeds, draft and
 * order-reference quantities, price tracking, promotion history cleanup, member card notices and
 * attachment links. The write calls pass DbContext.Transaction, so they join whatever transaction
 * the caller has begun on that context. The serial and promotion helpers only append entities to
 * lists the caller owns; the caller later persists those lists. Several save steps log the
 * exception and pass a user-facing message to BillHandleResultException.ThrowError. The read-back
 * methods use reflection to fill UserDefineIndex and UserDefineDetail on the caller's object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Core.Billings.Exceptions;
using System.Reflection;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.MultipleAccount;
using System.Data;

namespace TelriDor.Web.CoreModules.Core.Common.Domain
{
    /// <summary>
    /// Derived bill services reach the database through the protected DbContext property. The
    /// Logger can be replaced through its public setter, for example in tests.
    /// </summary>
    public class BaseDomainService
    {
        /// <summary>
        /// Set once by the constructor. Most methods read DbContext.Transaction at the moment they
        /// run, so a transaction begun on this context before a save makes all these steps part of
        /// the same unit of work.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The default logger is taken from the IoC container when the instance is constructed.
        /// Later changes to IocInstance.Log do not reach an existing instance unless the property
        /// is assigned again.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// The context is stored without a null check, so a null context shows up as a
        /// NullReferenceException on the first database call and not here.
        /// </summary>
        public BaseDomainService(DbContext dbContext)
        {
            DbContext = dbContext;
        }

        public void SaveMultAtype(List<ATypeDetailEntity> atypeInfo, long billnumberid, BillType billtype)
        {
            // These names give the DataTable its shape for @Details. The columns are added without
            // a type, so DataTable gives them the string type and every value below is stored as
            // its string form.
            string[] cols = { "AID", "Comment", "TotalInMoney", "vipid", "NTotalInMoney", "tradeno", "paytype" };
            //新建临时中间表，保存明细数据
            DataTable dt = new DataTable();
            foreach (var item in cols)
            {
                dt.Columns.Add(item);
            }
            // With a null atypeInfo the ?. skips the loop, and an empty table is still sent to the
            // procedure.
            atypeInfo?.ForEach(detail =>
            {
                // A line is kept only when all three tests pass. For example, NTotalInMoney 50
                // with AID 3 and PayType NoPay is added, while the same line with NTotalInMoney 0,
                // with AID 0, or with any other PayType is skipped.
                if (detail.NTotalInMoney != 0 && detail.AID != 0 && detail.PayType == (int)PayType.NoPay)
                {
                    DataRow dr = dt.NewRow();
                    dr["AID"] = detail.AID;
                    dr["Comment"] = detail.Comment;
                    // The TotalInMoney column is filled from detail.Total, while the NTotalInMoney
                    // column takes the property of the same name.
                    dr["TotalInMoney"] = detail.Total;
                    dr["vipid"] = detail.VipId;
                    dr["NTotalInMoney"] = detail.NTotalInMoney;
                    // A missing trade number becomes an empty string instead of DBNull.
                    dr["tradeno"] = detail.TradeNo ?? "";
                    dr["paytype"] = detail.PayType;
                    dt.Rows.Add(dr);
                }
            });
            // The table is built outside the try block, so only the parameter setup and the
            // procedure call are covered by the handler below.
            try
            {
                SqlDbParameters dbpa = new SqlDbParameters();
                dbpa.Add("@BillNumberID", billnumberid);
                dbpa.Add("@billtype", billtype);
                dbpa.Add("@Details", dt);
                DbContext.Execute("Gp_InsertMultAtype", dbpa, commandType: CommandType.StoredProcedure, transaction: DbContext.Transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The original exception reaches only the log; the caller receives the fixed
                // message.
                BillHandleResultException.ThrowError(true, "多账户保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 串号平铺处理
        /// </summary>
        public void AppendSerialToTable(List<SerialEntity> serialDt, string serial, string remarks1, string remarks2, long billNumberId, int rowNumber)
        {
            // A null or empty serial string exits before any Split, so the remarks strings are not
            // touched in that case.
            if (string.IsNullOrEmpty(serial))
                //串号信息为空时，该函数不作串号处理操作。
                return;
            // Serials are separated by the 'я' character and empty pieces are removed. For
            // example, "A1яяB2я" gives ["A1", "B2"], so a doubled or trailing separator adds no
            // serial.
            List<string> serialArr = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            // The remarks are split without removing empty pieces, and they pair with serials by
            // position in the filtered serial list. With remarks1 "xяy" the first serial gets "x"
            // and the second gets "y". When there are fewer pieces than serials, the extra serials
            // get string.Empty from the Count check below.
            List<string> remarks1Arr = remarks1.Split('я').ToList();
            List<string> remarks2Arr = remarks2.Split('я').ToList();
            //保存串号
            for (int i = 0; i < serialArr.Count; i++)
            {
                // All serials of one call share BillDetailID = rowNumber, which ties them to a
                // single detail line. ShowOrder starts at 1 and follows the order of the serials
                // in the string.
                serialDt.Add(new SerialEntity()
                {
                    BillNumberId = billNumberId,
                    BillDetailID = rowNumber,
                    Serial = serialArr[i],
                    Remarks1 = remarks1Arr.Count > i ? remarks1Arr[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarks2Arr.Count > i ? remarks2Arr[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = i + 1,
                });
            }
        }

        /// <summary>
        /// 进销存 串号平铺处理
        /// </summary>
        public void AppendSerialToTable(List<SerialInOutEntity> serialDt, string serial, string remarks1, string remarks2, long billNumberId, int rowNumber, int inOrOut = -1)
        {
            // Works the same way as the SerialEntity overload and adds an InOrOut marker, which
            // defaults to -1 when the caller omits it.
            if (string.IsNullOrEmpty(serial))
                //串号信息为空时，该函数不作串号处理操作。
                return;
            // The same 'я' split as above. Empty serial pieces are removed, and the remarks stay
            // aligned by position with the filtered list.
            List<string> serialArr = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            List<string> remarks1Arr = remarks1.Split('я').ToList();
            List<string> remarks2Arr = remarks2.Split('я').ToList();
            //保存串号
            for (int i = 0; i < serialArr.Count; i++)
            {
                // Each entity records the caller's inOrOut value unchanged, so one call tags all
                // of its serials with the same direction.
                serialDt.Add(new SerialInOutEntity()
                {
                    BillNumberId = billNumberId,
                    BillDetailID = rowNumber,
                    Serial = serialArr[i],
                    Remarks1 = remarks1Arr.Count > i ? remarks1Arr[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarks2Arr.Count > i ? remarks2Arr[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = i + 1,
                    InOrOut = inOrOut,
                });
            }
        }

        public void GetSerialColumns<T>(long billnumberid, BillType billtype, List<T> list)
        {
        }

        /// <summary>
        /// 是否动库存进出
        /// </summary>
        public void BillDealQTY(bool isini, long billnumberid, BillType billtype)
        {
            // Nothing is done for bills flagged as initialization (isini true) or when the
            // isVirtualStock user setting is off. Both quantity steps run only past this gate.
            if (!isini && UserConfigSetting.isVirtualStock)
            {
                #region 在单据保存时处理草稿数量的处理
                //在单据保存时处理草稿数量的处理
                if (billtype == BillType.SALEORDER_VCHTYPE || billtype == BillType.BuyOrder || billtype == BillType.BuyTransOrder 
                    || billtype == BillType.RETAILSALE_VCHTYPE || billtype == BillType.TransferOrder || billtype == BillType.SALE_VCHTYPE
                    || billtype == BillType.CustomerOffer || billtype == BillType.SupplierOffer || billtype == BillType.CombinSaleBill
                    || billtype == BillType.SaleReturnOrder || billtype == BillType.ReturnBuyRequestOrder || billtype == BillType.ReturnSaleRequestOrder
                    || billtype == BillType.CustomerOrderReceive || billtype == BillType.PayForReceive
                    || billtype == BillType.ProcessRetreatOrder || billtype == BillType.ScrapRequestOrder
                    || billtype == BillType.PurchasingContract || billtype == BillType.SaleContract)
                {
                    // The draft quantity is adjusted before the order-reference quantity. For
                    // SALE_VCHTYPE, SALEORDER_VCHTYPE and CombinSaleBill, which appear in both
                    // lists, both procedures run in that order within the same transaction.
                    BillDealDraftQTY(billnumberid, billtype);//处理草稿数量
                }
                #endregion
                #region 在单据审核时，处理引用下单数量
                // Only the listed cases call the order-reference procedure; the default case does
                // nothing.
                switch (billtype)
                {
                    case BillType.SALE_VCHTYPE://销售开单
                    case BillType.SALEORDER_VCHTYPE://销售订单
                    case BillType.CombinSaleBill://套装开单
                    case BillType.RetreatGoods://销售退货单
                    case BillType.CombRetreatGoods://套装退货单
                    case BillType.ProcessDrawBill://生产领料
                    case BillType.ProcessRetreatBill://生产退料
                        BillDealOrderReferQTY(billnumberid, billtype);//处理引用下单数量
                        break;
                    default:
                        break;
                }
                #endregion
            }
        }

        /// <summary>
        /// 处理单据草稿数量
        /// </summary>
        private void BillDealDraftQTY(long billnumberid, BillType billtype)
        {
            // The anonymous object sends the bill id and type along with a fixed cMode of "+". The
            // call runs on the context's current transaction, so it rolls back together with the
            // rest of the save.
            DbContext.Execute("GP_Deal_DraftQTY", new { intBillNumberID = billnumberid, intBillType = billtype, cMode = "+" }, commandType: CommandType.StoredProcedure, transaction: DbContext.Transaction);
        }

        /// <summary>
        /// 处理引用下单数量
        /// </summary>
        private void BillDealOrderReferQTY(long billnumberid, BillType billtype)
        {
            // Uses the same parameter shape as the draft-quantity call, also with cMode "+",
            // against GP_Deal_OrderReferQty.
            DbContext.Execute("GP_Deal_OrderReferQty", new { intBillNumberID = billnumberid, intBillType = billtype, cMode = "+" }, commandType: CommandType.StoredProcedure, transaction: DbContext.Transaction);
        }

        /// <summary>
        /// 保存单据编号种子数
        /// </summary>
        public void SaveSeed(long billnumberid, string billdate, BillType billtype, string billcode)
        {
            // A bill number id of -1 skips the seed update entirely, with no error.
            if (billnumberid != -1)
            {
                try
                {
                    SqlDbParameters dbpa = new SqlDbParameters();
                    dbpa.Add("@intBillNumberID", billnumberid);
                    dbpa.Add("@dBillDate", billdate);
                    dbpa.Add("@intBillType", billtype);
                    dbpa.Add("@strBillCode", billcode);

                    // Sends the bill id, date text, type and generated code to
                    // GP_SaveBillCode_Seed on the current transaction. The date is passed as the
                    // caller's string unchanged.
                    DbContext.Execute("GP_SaveBillCode_Seed", dbpa, commandType: CommandType.StoredProcedure, transaction: DbContext.Transaction);
                }
                catch (Exception)
                {
                    // The caught exception is neither logged nor included in the message, so only
                    // the fixed seed-failure text reaches the caller.
                    BillHandleResultException.ThrowError("单据编号种子数生成失败！");
                }
            }
        }

        /// <summary>
        /// 检查单据状态
        /// </summary>
        public bool CheckBillStatus(DbContext dbContext, long BillNumberID, int BillType)
        {
            // Despite the method's summary, the check reads only the RedWord column of
            // Bill_ARAPIndex for this bill id and type.
            SqlDbParameters dbpa = new SqlDbParameters();
            dbpa.Add("@intBillNumberID", BillNumberID);
            dbpa.Add("@intBillType", BillType);
            // The query runs on the dbContext argument while taking the transaction from this
            // instance's DbContext, so the caller normally passes the same context.
            int status = dbContext.ExecuteScalar<int>("SELECT  RedWord FROM Bill_ARAPIndex WHERE BillNumberId=@intBillNumberID AND  BillType=@intBillType", dbpa, DbContext.Transaction);
            // A RedWord value of 0 returns true; any other value returns false.
            if (status == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除初始化单据时影响
        /// </summary>
        public void DelIniBillEffect(long billNumberId, BillType billtype)
        {
            // The arguments are positional: the parameter object, then the transaction, then a
            // null timeout, then the command type.
            DbContext.Execute("Gp_DelIniBillEffect", new { intBillNumberID = billNumberId, intBillType = billtype }, DbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 保存初始化单据时影响
        /// </summary>
        public void SaveIniBillEffect(long billNumberId, BillType billtype)
        {
            // Uses the same positional argument order as DelIniBillEffect, calling
            // Gp_SaveIniBillEffect with the bill id and type.
            DbContext.Execute("Gp_SaveIniBillEffect", new { intBillNumberID = billNumberId, intBillType = billtype }, DbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 保存自定义列
        /// </summary>
        public void CustomColumnsSave(long billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details)
        {
            // Saves the header values first and then the detail rows in two groups by InOrOut (0,
            // then 1). A null index skips the header part and a null details list skips the detail
            // part, so either part can be saved on its own.
            if (index != null)
            {
                // erowp keeps 0 when the procedure throws. After the handler, the -5 test
                // therefore sees 0 unless the call returned -5.
                var erowp = 0;
                try
                {
                    SqlDbParameters dbpara = new SqlDbParameters();
                    // The date-like Ud32 field is normalized to "yyyy-MM-dd" by DateTime.Parse and
                    // written back onto the caller's index object. Empty text becomes null.
                    // Unparseable text throws FormatException inside this try block and is
                    // reported with the header-save message.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");
                    dbpara.Add("@BillnumberId", billnumberid);
                    dbpara.Add("@BillType", billtype);
                    dbpara.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    dbpara.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    dbpara.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    dbpara.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    dbpara.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    dbpara.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    dbpara.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    dbpara.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    dbpara.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    dbpara.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    dbpara.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    dbpara.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    dbpara.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    dbpara.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    dbpara.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    dbpara.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    dbpara.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    dbpara.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    dbpara.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    dbpara.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    dbpara.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    dbpara.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    dbpara.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    dbpara.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    dbpara.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    dbpara.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    dbpara.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    dbpara.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    dbpara.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    dbpara.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    dbpara.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    dbpara.Add("@BillDIY_Ud32", index.BillDIY_Ud32);

                    // Execute returns the procedure's result count, which is kept to test for the
                    // -5 value below.
                    erowp = DbContext.Execute("GP_InsertCustom_BillIndex", dbpara, DbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                // A -5 result is treated as a failure even though no exception was raised, and it
                // is reported with the same message as an exception.
                if (erowp == -5)
                {
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }

            if (details != null)
            {
                // There are 34 columns: the row ID, InOrOut, and BillDIY_Ud1 through BillDIY_Ud32.
                // Both detail groups use this same layout.
                string[] cols = { "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5",
                "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12",
                "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19",
                "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25", "BillDIY_Ud26",
                "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32" };

                DataTable dt = new DataTable();
                foreach (var item in cols)
                {
                    dt.Columns.Add(item);
                }
                int erowd = 0;
                // Only rows with InOrOut 0 go into this first batch. Rows with any value other
                // than 0 or 1 are never saved by this method.
                var result = details.Where(item => item.InOrOut == 0);
                if (result != null && result.Count() > 0)
                {
                    foreach (UserDefineBillDetailEntity entity in result)
                    {
                        DataRow dr = dt.NewRow();
                        // DoCheckUserDefineDetail returns null when every user field is empty or
                        // zero, so that row is skipped. The DataRow made just above is then simply
                        // not added to the table.
                        if (DoCheckUserDefineDetail(entity) != null)
                        {
                            // This Ud32 normalization runs outside any try block, so an
                            // unparseable date here throws straight to the caller without logging.
                            // Like the header, the caller's entity is modified in place.
                            entity.BillDIY_Ud32 = string.IsNullOrEmpty(entity.BillDIY_Ud32) ? null : DateTime.Parse(entity.BillDIY_Ud32).ToString("yyyy-MM-dd");
                            // The ID is the entity's zero-based __RowIndex plus one. For example,
                            // __RowIndex 2 is stored as ID 3, so it matches the 1-based detail
                            // numbering passed to AppendSerialToTable as rowNumber.
                            dr["ID"] = entity.__RowIndex + 1;
                            dr["InOrOut"] = 0;
                            dr["BillDIY_Ud1"] = entity.BillDIY_Ud1;
                            dr["BillDIY_Ud2"] = entity.BillDIY_Ud2;
                            dr["BillDIY_Ud3"] = entity.BillDIY_Ud3;
                            dr["BillDIY_Ud4"] = entity.BillDIY_Ud4;
                            dr["BillDIY_Ud5"] = entity.BillDIY_Ud5;
                            dr["BillDIY_Ud6"] = entity.BillDIY_Ud6;
                            dr["BillDIY_Ud7"] = entity.BillDIY_Ud7;
                            dr["BillDIY_Ud8"] = entity.BillDIY_Ud8;
                            dr["BillDIY_Ud9"] = entity.BillDIY_Ud9;
                            dr["BillDIY_Ud10"] = entity.BillDIY_Ud10;
                            dr["BillDIY_Ud11"] = entity.BillDIY_Ud11;
                            dr["BillDIY_Ud12"] = entity.BillDIY_Ud12;
                            dr["BillDIY_Ud13"] = entity.BillDIY_Ud13;
                            dr["BillDIY_Ud14"] = entity.BillDIY_Ud14;
                            dr["BillDIY_Ud15"] = entity.BillDIY_Ud15;
                            dr["BillDIY_Ud16"] = entity.BillDIY_Ud16;
                            dr["BillDIY_Ud17"] = entity.BillDIY_Ud17;
                            dr["BillDIY_Ud18"] = entity.BillDIY_Ud18;
                            dr["BillDIY_Ud19"] = entity.BillDIY_Ud19;
                            dr["BillDIY_Ud20"] = entity.BillDIY_Ud20;
                            dr["BillDIY_Ud21"] = entity.BillDIY_Ud21;
                            dr["BillDIY_Ud22"] = entity.BillDIY_Ud22;
                            dr["BillDIY_Ud23"] = entity.BillDIY_Ud23;
                            dr["BillDIY_Ud24"] = entity.BillDIY_Ud24;
                            dr["BillDIY_Ud25"] = entity.BillDIY_Ud25;
                            dr["BillDIY_Ud26"] = entity.BillDIY_Ud26;
                            dr["BillDIY_Ud27"] = entity.BillDIY_Ud27;
                            dr["BillDIY_Ud28"] = entity.BillDIY_Ud28;
                            dr["BillDIY_Ud29"] = entity.BillDIY_Ud29;
                            dr["BillDIY_Ud30"] = entity.BillDIY_Ud30;
                            dr["BillDIY_Ud31"] = entity.BillDIY_Ud31;
                            dr["BillDIY_Ud32"] = entity.BillDIY_Ud32;
                            dt.Rows.Add(dr);
                        }
                    }
                    // The procedure is called even when every row was filtered out, so it can
                    // receive an empty @tb with @InorOut 0.
                    try
                    {
                        SqlDbParameters dbpara1 = new SqlDbParameters();
                        dbpara1.Add("@BillnumberId", billnumberid);
                        dbpara1.Add("@BillType", billtype);
                        dbpara1.Add("@tb", dt);
                        dbpara1.Add("@InorOut", 0);

                        erowd = DbContext.Execute("GP_InsertCustom_BillDetail", dbpara1, DbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        // Unlike the header path, this message includes ex.Message, so the
                        // database error text reaches the user.
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (erowd == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }

                // The second batch covers InOrOut 1 and follows the same steps as the first batch.
                var result1 = details.Where(item => item.InOrOut == 1);
                if (result1 != null && result1.Count() > 0)
                {
                    // A fresh table keeps the InOrOut 0 rows already sent from being submitted
                    // again with this batch.
                    dt = new DataTable();
                    foreach (var item in cols)
                    {
                        dt.Columns.Add(item);
                    }
                    foreach (UserDefineBillDetailEntity entity in result1)
                    {
                        if (DoCheckUserDefineDetail(entity) != null)
                        {
                            // The Ud32 normalization here also sits outside the try block, so bad
                            // date text throws to the caller unlogged.
                            entity.BillDIY_Ud32 = string.IsNullOrEmpty(entity.BillDIY_Ud32) ? null : DateTime.Parse(entity.BillDIY_Ud32).ToString("yyyy-MM-dd");
                            DataRow dr = dt.NewRow();
                            // The ID follows the same __RowIndex + 1 rule as the first batch, and
                            // InOrOut is fixed to 1 to match the @InorOut parameter below.
                            dr["ID"] = entity.__RowIndex + 1;
                            dr["InOrOut"] = 1;
                            dr["BillDIY_Ud1"] = entity.BillDIY_Ud1;
                            dr["BillDIY_Ud2"] = entity.BillDIY_Ud2;
                            dr["BillDIY_Ud3"] = entity.BillDIY_Ud3;
                            dr["BillDIY_Ud4"] = entity.BillDIY_Ud4;
                            dr["BillDIY_Ud5"] = entity.BillDIY_Ud5;
                            dr["BillDIY_Ud6"] = entity.BillDIY_Ud6;
                            dr["BillDIY_Ud7"] = entity.BillDIY_Ud7;
                            dr["BillDIY_Ud8"] = entity.BillDIY_Ud8;
                            dr["BillDIY_Ud9"] = entity.BillDIY_Ud9;
                            dr["BillDIY_Ud10"] = entity.BillDIY_Ud10;
                            dr["BillDIY_Ud11"] = entity.BillDIY_Ud11;
                            dr["BillDIY_Ud12"] = entity.BillDIY_Ud12;
                            dr["BillDIY_Ud13"] = entity.BillDIY_Ud13;
                            dr["BillDIY_Ud14"] = entity.BillDIY_Ud14;
                            dr["BillDIY_Ud15"] = entity.BillDIY_Ud15;
                            dr["BillDIY_Ud16"] = entity.BillDIY_Ud16;
                            dr["BillDIY_Ud17"] = entity.BillDIY_Ud17;
                            dr["BillDIY_Ud18"] = entity.BillDIY_Ud18;
                            dr["BillDIY_Ud19"] = entity.BillDIY_Ud19;
                            dr["BillDIY_Ud20"] = entity.BillDIY_Ud20;
                            dr["BillDIY_Ud21"] = entity.BillDIY_Ud21;
                            dr["BillDIY_Ud22"] = entity.BillDIY_Ud22;
                            dr["BillDIY_Ud23"] = entity.BillDIY_Ud23;
                            dr["BillDIY_Ud24"] = entity.BillDIY_Ud24;
                            dr["BillDIY_Ud25"] = entity.BillDIY_Ud25;
                            dr["BillDIY_Ud26"] = entity.BillDIY_Ud26;
                            dr["BillDIY_Ud27"] = entity.BillDIY_Ud27;
                            dr["BillDIY_Ud28"] = entity.BillDIY_Ud28;
                            dr["BillDIY_Ud29"] = entity.BillDIY_Ud29;
                            dr["BillDIY_Ud30"] = entity.BillDIY_Ud30;
                            dr["BillDIY_Ud31"] = entity.BillDIY_Ud31;
                            dr["BillDIY_Ud32"] = entity.BillDIY_Ud32;
                            dt.Rows.Add(dr);
                        }
                    }
                    try
                    {
                        SqlDbParameters dbpara1 = new SqlDbParameters();
                        dbpara1.Add("@BillnumberId", billnumberid);
                        dbpara1.Add("@BillType", billtype);
                        dbpara1.Add("@tb", dt);
                        dbpara1.Add("@InorOut", 1);

                        erowd = DbContext.Execute("GP_InsertCustom_BillDetail", dbpara1, DbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (erowd == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }

        }

        /// <summary>
        /// Returns null when the row carries no user value, and returns the same entity otherwise.
        /// Fields Ud1–15 and Ud32 count as empty when null or "". Fields Ud16–25 count as empty
        /// only when null, and Ud26–31 only when equal to 0. For example, a row whose only content
        /// is Ud27 = 5 is kept.
        /// </summary>
        private UserDefineBillDetailEntity DoCheckUserDefineDetail(UserDefineBillDetailEntity userdefine)
        {
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud3)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud5)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud7)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud9)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud11)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud13)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud15)
                && userdefine.BillDIY_Ud16 == null
                && userdefine.BillDIY_Ud17 == null
                && userdefine.BillDIY_Ud18 == null
                && userdefine.BillDIY_Ud19 == null
                && userdefine.BillDIY_Ud20 == null
                && userdefine.BillDIY_Ud21 == null
                && userdefine.BillDIY_Ud22 == null
                && userdefine.BillDIY_Ud23 == null
                && userdefine.BillDIY_Ud24 == null
                && userdefine.BillDIY_Ud25 == null
                && userdefine.BillDIY_Ud26 == 0
                && userdefine.BillDIY_Ud27 == 0
                && userdefine.BillDIY_Ud28 == 0
                && userdefine.BillDIY_Ud29 == 0
                && userdefine.BillDIY_Ud30 == 0
                && userdefine.BillDIY_Ud31 == 0
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud32))
            {
                return null;
            }
            else return userdefine;
        }

        /// <summary>
        /// Applies the same all-empty test as DoCheckUserDefineDetail to a header entity: it
        /// returns null when nothing is filled and returns the entity otherwise.
        /// </summary>
        private UserDefineBillIndexEntity DoCheckUserDefineIndex(UserDefineBillIndexEntity userdefine)
        {
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud3)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud5)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud7)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud9)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud11)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud13)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud15)
                && userdefine.BillDIY_Ud16 == null
                && userdefine.BillDIY_Ud17 == null
                && userdefine.BillDIY_Ud18 == null
                && userdefine.BillDIY_Ud19 == null
                && userdefine.BillDIY_Ud20 == null
                && userdefine.BillDIY_Ud21 == null
                && userdefine.BillDIY_Ud22 == null
                && userdefine.BillDIY_Ud23 == null
                && userdefine.BillDIY_Ud24 == null
                && userdefine.BillDIY_Ud25 == null
                && userdefine.BillDIY_Ud26 == 0
                && userdefine.BillDIY_Ud27 == 0
                && userdefine.BillDIY_Ud28 == 0
                && userdefine.BillDIY_Ud29 == 0
                && userdefine.BillDIY_Ud30 == 0
                && userdefine.BillDIY_Ud31 == 0
                && string.IsNullOrEmpty(userdefine.BillDIY_Ud32))
            {
                return null;
            }
            else return userdefine;
        }

        /// <summary>
        /// 保存自定义列 (促销前)
        /// </summary>
        public void CustomColumnsBeforePromoSave(long billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details)
        {
            // This is the before-promotion copy of CustomColumnsSave. The header goes to
            // GP_InsertCustom_BeforePromo_BillIndex and Ud32 is passed exactly as received, with
            // no date normalization and no change to the caller's object.
            if (index != null)
            {
                var erowp = 0;
                try
                {
                    SqlDbParameters dbpara = new SqlDbParameters();
                    dbpara.Add("@BillnumberId", billnumberid);
                    dbpara.Add("@BillType", billtype);
                    dbpara.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    dbpara.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    dbpara.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    dbpara.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    dbpara.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    dbpara.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    dbpara.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    dbpara.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    dbpara.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    dbpara.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    dbpara.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    dbpara.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    dbpara.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    dbpara.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    dbpara.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    dbpara.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    dbpara.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    dbpara.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    dbpara.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    dbpara.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    dbpara.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    dbpara.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    dbpara.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    dbpara.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    dbpara.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    dbpara.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    dbpara.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    dbpara.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    dbpara.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    dbpara.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    dbpara.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    dbpara.Add("@BillDIY_Ud32", index.BillDIY_Ud32);

                    erowp = DbContext.Execute("GP_InsertCustom_BeforePromo_BillIndex", dbpara, DbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                // As in CustomColumnsSave, a -5 result from the header procedure is reported even
                // though no exception occurred.
                if (erowp == -5)
                {
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            if (details != null)
            {
                string[] cols = { "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5",
                "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12",
                "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19",
                "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25", "BillDIY_Ud26",
                "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32" };

                DataTable dt = new DataTable();
                foreach (var item in cols)
                {
                    dt.Columns.Add(item);
                }
                int erowd = 0;
                // Detail rows are again split into an InOrOut 0 batch and an InOrOut 1 batch. Rows
                // with other values are not saved.
                var result = details.Where(item => item.InOrOut == 0);
                if (result != null && result.Count() > 0)
                {
                    // Row IDs here do not come from __RowIndex. Gp_GetBillItemsMinAutoId is asked
                    // for a starting id for this bill, the before-promotion flag and the
                    // direction, and returns it through the @DetailID output parameter.
                    int rowNum = 0;
                    SqlDbParameters dbpara1 = new SqlDbParameters();
                    dbpara1.Add("@BillNumberId", billnumberid);
                    dbpara1.Add("@BillType", billtype);
                    dbpara1.Add("@IsBeforePromo", 1);
                    dbpara1.Add("@IOMode", 0);
                    dbpara1.Add("@DetailID", 0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_GetBillItemsMinAutoId", dbpara1, DbContext.Transaction, null, CommandType.StoredProcedure);
                    // The output value can be read only after Execute has run the procedure.
                    // Reading it earlier would return the placeholder 0 supplied on input.
                    rowNum = dbpara1.Get<int>("@DetailID");
                    // No emptiness filter and no Ud32 normalization apply here, so every InOrOut 0
                    // row is sent, including rows with no user values.
                    foreach (UserDefineBillDetailEntity entity in result)
                    {
                        DataRow dr = dt.NewRow();
                        // IDs count up from the starting id in list order. For example, a returned
                        // @DetailID of 57 with three rows gives IDs 57, 58 and 59.
                        dr["ID"] = rowNum++;
                        dr["InOrOut"] = 0;
                        dr["BillDIY_Ud1"] = entity.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = entity.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = entity.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = entity.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = entity.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = entity.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = entity.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = entity.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = entity.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = entity.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = entity.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = entity.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = entity.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = entity.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = entity.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = entity.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = entity.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = entity.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = entity.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = entity.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = entity.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = entity.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = entity.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = entity.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = entity.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = entity.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = entity.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = entity.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = entity.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = entity.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = entity.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = entity.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters dbpara = new SqlDbParameters();
                        dbpara.Add("@BillnumberId", billnumberid);
                        dbpara.Add("@BillType", billtype);
                        // No direction parameter is sent to this procedure; each row carries its
                        // direction in the InOrOut column of @tb.
                        dbpara.Add("@tb", dt);

                        erowd = DbContext.Execute("GP_InsertCustom_BeforePromo_BillDetail", dbpara, DbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        // Unlike CustomColumnsSave, this message leaves out ex.Message; the
                        // exception goes only to the log.
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                    if (erowd == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }

                var result1 = details.Where(item => item.InOrOut == 1);
                if (result1 != null && result1.Count() > 0)
                {
                    dt = new DataTable();
                    foreach (var item in cols)
                    {
                        dt.Columns.Add(item);
                    }
                    {
                        // The InOrOut 1 batch requests its own starting id with @IOMode 1, so its
                        // IDs are numbered separately from the InOrOut 0 batch.
                        int rowNum = 0;
                        SqlDbParameters dbpara1 = new SqlDbParameters();
                        dbpara1.Add("@BillNumberId", billnumberid);
                        dbpara1.Add("@BillType", billtype);
                        dbpara1.Add("@IsBeforePromo", 1);
                        dbpara1.Add("@IOMode", 1);
                        dbpara1.Add("@DetailID", 0, DbType.Int32, ParameterDirection.Output);
                        DbContext.Execute("Gp_GetBillItemsMinAutoId", dbpara1, DbContext.Transaction, null, CommandType.StoredProcedure);
                        rowNum = dbpara1.Get<int>("@DetailID");
                        foreach (UserDefineBillDetailEntity entity in result1)
                        {
                            DataRow dr = dt.NewRow();
                            // Same counting as the first batch: the IDs run up from this batch's
                            // @DetailID in list order.
                            dr["ID"] = rowNum++;
                            dr["InOrOut"] = 1;
                            dr["BillDIY_Ud1"] = entity.BillDIY_Ud1;
                            dr["BillDIY_Ud2"] = entity.BillDIY_Ud2;
                            dr["BillDIY_Ud3"] = entity.BillDIY_Ud3;
                            dr["BillDIY_Ud4"] = entity.BillDIY_Ud4;
                            dr["BillDIY_Ud5"] = entity.BillDIY_Ud5;
                            dr["BillDIY_Ud6"] = entity.BillDIY_Ud6;
                            dr["BillDIY_Ud7"] = entity.BillDIY_Ud7;
                            dr["BillDIY_Ud8"] = entity.BillDIY_Ud8;
                            dr["BillDIY_Ud9"] = entity.BillDIY_Ud9;
                            dr["BillDIY_Ud10"] = entity.BillDIY_Ud10;
                            dr["BillDIY_Ud11"] = entity.BillDIY_Ud11;
                            dr["BillDIY_Ud12"] = entity.BillDIY_Ud12;
                            dr["BillDIY_Ud13"] = entity.BillDIY_Ud13;
                            dr["BillDIY_Ud14"] = entity.BillDIY_Ud14;
                            dr["BillDIY_Ud15"] = entity.BillDIY_Ud15;
                            dr["BillDIY_Ud16"] = entity.BillDIY_Ud16;
                            dr["BillDIY_Ud17"] = entity.BillDIY_Ud17;
                            dr["BillDIY_Ud18"] = entity.BillDIY_Ud18;
                            dr["BillDIY_Ud19"] = entity.BillDIY_Ud19;
                            dr["BillDIY_Ud20"] = entity.BillDIY_Ud20;
                            dr["BillDIY_Ud21"] = entity.BillDIY_Ud21;
                            dr["BillDIY_Ud22"] = entity.BillDIY_Ud22;
                            dr["BillDIY_Ud23"] = entity.BillDIY_Ud23;
                            dr["BillDIY_Ud24"] = entity.BillDIY_Ud24;
                            dr["BillDIY_Ud25"] = entity.BillDIY_Ud25;
                            dr["BillDIY_Ud26"] = entity.BillDIY_Ud26;
                            dr["BillDIY_Ud27"] = entity.BillDIY_Ud27;
                            dr["BillDIY_Ud28"] = entity.BillDIY_Ud28;
                            dr["BillDIY_Ud29"] = entity.BillDIY_Ud29;
                            dr["BillDIY_Ud30"] = entity.BillDIY_Ud30;
                            dr["BillDIY_Ud31"] = entity.BillDIY_Ud31;
                            dr["BillDIY_Ud32"] = entity.BillDIY_Ud32;
                            dt.Rows.Add(dr);
                        }
                        try
                        {
                            SqlDbParameters dbpara2 = new SqlDbParameters();
                            dbpara2.Add("@BillnumberId", billnumberid);
                            dbpara2.Add("@BillType", billtype);
                            dbpara2.Add("@tb", dt);

                            // The second batch calls the same procedure with its own table and
                            // parameter object. A -5 result or an exception is reported as in the
                            // first batch.
                            erowd = DbContext.Execute("GP_InsertCustom_BeforePromo_BillDetail", dbpara2, DbContext.Transaction, null, CommandType.StoredProcedure);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                        }
                        if (erowd == -5)
                        {
                            BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                        }
                    }
                }
            }

        }

        public void GetCustomColumns<T>(long billnumberid, BillType billtype, T obj)
        {
            SqlDbParameters dbpara = new SqlDbParameters();
            dbpara.Add("@billNumberID", billnumberid);
            dbpara.Add("@BillType", billtype);
            // QueryFirstOrDefault yields null when the bill has no header row, and that null is
            // what gets assigned to UserDefineIndex.
            var index = DbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryCustom_BillIndex]", dbpara, null, commandType: CommandType.StoredProcedure);
            // The same parameter object is reused. @InOrOut is added after the header query, and
            // the second Add of @InOrOut must replace the first value for the InOrOut 1 query to
            // return the right rows.
            dbpara.Add("@InOrOut", 0);
            var details = DbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", dbpara, null, true, commandType: CommandType.StoredProcedure).ToList();
            dbpara.Add("@InOrOut", 1);
            details.AddRange(DbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", dbpara, null, true, commandType: CommandType.StoredProcedure).ToList());
            // Properties are found by name on the runtime type of obj. If either property is
            // missing, nothing is assigned and the method returns quietly.
            PropertyInfo pif1 = obj.GetType().GetProperty("UserDefineIndex");
            PropertyInfo pifd1 = obj.GetType().GetProperty("UserDefineDetail");
            if (pif1 != null && pifd1 != null)
            {
                obj.GetType().InvokeMember(pif1.Name, BindingFlags.SetProperty, null, obj, new  object[] { index });
                // The value assigned is a List<UserDefineBillDetailEntity>, so the
                // UserDefineDetail property must accept that type or InvokeMember throws.
                obj.GetType().InvokeMember(pifd1.Name, BindingFlags.SetProperty, null, obj, new object[] { details });
            }
        }

        /// <summary>
        /// Mirrors GetCustomColumns but reads from the before-promotion query procedures, filling
        /// the same two properties on obj.
        /// </summary>
        public void GetBeforePromoCustomColumns<T>(long billnumberid, BillType billtype, T obj)
        {
            SqlDbParameters dbpara = new SqlDbParameters();
            dbpara.Add("@billNumberID", billnumberid);
            dbpara.Add("@BillType", billtype);
            // This header query passes no transaction argument, while GetCustomColumns passes null
            // explicitly. The row is read the same way in both cases.
            var index = DbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryBeforePromoCustom_BillIndex]", dbpara, commandType: CommandType.StoredProcedure);
            dbpara.Add("@InOrOut", 0);
            var details = DbContext.Query<UserDefineBillDetailEntity>("[GP_QueryBeforePromoCustom_BillDetail]", dbpara, null, true, commandType: CommandType.StoredProcedure).ToList();
            dbpara.Add("@InOrOut", 1);
            details.AddRange(DbContext.Query<UserDefineBillDetailEntity>("[GP_QueryBeforePromoCustom_BillDetail]", dbpara, null, true, commandType: CommandType.StoredProcedure).ToList());
            PropertyInfo pif1 = obj.GetType().GetProperty("UserDefineIndex");
            PropertyInfo pifd1 = obj.GetType().GetProperty("UserDefineDetail");
            // As in GetCustomColumns, both properties must exist for either one to be set.
            if (pif1 != null && pifd1 != null)
            {
                obj.GetType().InvokeMember(pif1.Name, BindingFlags.SetProperty, null, obj, new object[] { index });
                obj.GetType().InvokeMember(pifd1.Name, BindingFlags.SetProperty, null, obj, new object[] { details });
            }
        }

        public void DealPromotePrice(int billtype, long billnumberid, string billdate, int bid, int dealbid, int kid, int cid, int sid, int eid)
        {
            try
            {
                // The flag lookup sits inside the try block, so a failed query is reported the
                // same way as a failed procedure call.
                int btypeFlag = GetBtypeFlag(billtype);
                SqlDbParameters dbpara = new SqlDbParameters();
                dbpara.Add("@BillnumberID", billnumberid);
                dbpara.Add("@BillType", billtype);
                dbpara.Add("@BillDate", billdate);
                // Only a flag of 0 sends bid; any other value sends dealbid. For example, flag 1
                // sends dealbid, and flag -1 (no matching setting) also sends dealbid.
                dbpara.Add("@BID", btypeFlag == 0 ? bid : dealbid);
                dbpara.Add("@KID", kid);
                dbpara.Add("@SID", sid);
                dbpara.Add("@EID", eid);
                dbpara.Add("@CID", cid);
                // The procedure also receives the flag itself, so it can tell the -1 no-setting
                // case apart from 1.
                dbpara.Add("@BtypeFlag", btypeFlag);
                DbContext.Execute("Gp_AuditingPriceTrack", dbpara, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "价格跟踪处理失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Returns -1 when the query finds no row. Otherwise it converts the Value column, aliased
        /// Type, of the first row returned.
        /// </summary>
        private int GetBtypeFlag(int billtype)
        {
            // The row chosen depends on which Bas_PriceTrackNameBillSet entries exist for this
            // bill type with GetSetType 1 and BuySaleType 1 or 2. If several rows come back, only
            // the first is used.
            string sql = @"SELECT Value as Type FROM dbo.Bas_PriceTrackConfig
                 WHERE Name='BuyBtypeFlag' AND EXISTS(SELECT 1 FROM dbo.Bas_PriceTrackNameBillSet WHERE billtype=@billtype AND GetSetType=1 AND BuySaleType=1)
                 OR Name='SaleBtypeFlag'AND EXISTS(SELECT 1 FROM dbo.Bas_PriceTrackNameBillSet WHERE billtype=@billtype AND GetSetType=1 AND BuySaleType=2)";
            SqlDbParameters dbpara = new SqlDbParameters();
            dbpara.Add("@billtype", billtype);
            // The untyped Query returns dynamic rows, so Type is resolved at run time and
            // converted below.
            var btypeFlag = DbContext.Query(sql, dbpara, DbContext.Transaction, false, null, System.Data.CommandType.Text).FirstOrDefault();
            if (btypeFlag == null)
            {
                return -1;//未找到设置项
            }
            else
            {
                return Convert.ToInt32(btypeFlag.Type);//设置项 0:购货方 1:供应商
            }
        }

        /// <summary>
        /// Adds one PromotionEntity per promotion id in a comma-separated list. Each entity gets
        /// the bill id, ID 0, and ShowOrder equal to the detail line's rowNumber, so all promotions
        /// of one line share the same ShowOrder. A null or empty string adds nothing.
        /// </summary>
        public void AppendPromotionToTable(List<PromotionEntity> promotionDt, string promotionids, long billNumberId, int rowNumber)
        {
            if (string.IsNullOrEmpty(promotionids))
                return;
            // Empty pieces are removed. For example, "3,,7," gives ["3", "7"], which adds two
            // entities with PromotionID 3 and 7.
            List<string> promotionidsArr = promotionids.Split(',').Where(i => !string.IsNullOrEmpty(i)).ToList();
            for (int i = 0; i < promotionidsArr.Count; i++)
            {
                promotionDt.Add(new PromotionEntity()
                {
                    BillNumberId = billNumberId,
                    ID = 0,
                    PromotionID = Convert.ToInt32(promotionidsArr[i]),
                    ShowOrder = rowNumber,
                });
            }
        }

        /// <summary>
        /// Deletes every before-promotion snapshot linked to a sale or retail bill except the one
        /// identified by beforePromoBillNumberId. Only SALE_VCHTYPE, CombinSaleBill and
        /// RETAILSALE_VCHTYPE have SQL; any other bill type returns without touching the database.
        /// </summary>
        public void DoCleanPromoHisData(long saleBillNumberId, long beforePromoBillNumberId, BillType billType)
        {
            string sql = string.Empty;
            if (billType == BillType.SALE_VCHTYPE)
            {
                // The child tables are cleared first and the index rows last. Each child DELETE
                // finds its rows through an EXISTS on BeforePromote_SaleIndex, so deleting the
                // index rows first would leave those children unmatched and never removed.
                sql = @"
                    Delete  from BeforePromote_SaleBill where EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=11  AND BeforePromote_SaleBill.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete from BeforePromote_SaleBill_Serial where  EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=11  AND BeforePromote_SaleBill_Serial.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete from BeforePromote_SaleIndex_UserDefine where  EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=11  AND BeforePromote_SaleIndex_UserDefine.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete from BeforePromote_SaleBill_UserDefine where  EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=11  AND BeforePromote_SaleBill_UserDefine.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete  from  BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=11
               ";
            }
            else if (billType == BillType.CombinSaleBill)
            {
                // Same pattern for the combined-sale tables, which have separate bill, detail,
                // serial and user-define tables. The index rows are again removed last, under
                // their own billtype literal.
                sql = @"
                    Delete  from BeforePromote_Combin_SaleBill where EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=12  AND BeforePromote_Combin_SaleBill.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete  from BeforePromote_Combin_SaleBillDetail where EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=12  AND BeforePromote_Combin_SaleBillDetail.billnumberid=BeforePromote_SaleIndex.billnumberid  )

                    Delete from BeforePromote_Combin_SaleBillDetail_Serial where  EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=12  AND BeforePromote_Combin_SaleBillDetail_Serial.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete from BeforePromote_SaleIndex_UserDefine where  EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=12  AND BeforePromote_SaleIndex_UserDefine.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete from BeforePromote_Combin_SaleBill_UserDefine where  EXISTS( SELECT billnumberid from BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=12  AND BeforePromote_Combin_SaleBill_UserDefine.billnumberid=BeforePromote_SaleIndex.billnumberid  )
                    Delete  from  BeforePromote_SaleIndex where billnumberid<>@BeforePromoBillNumberId and salebillnumberid=@SaleBillNumberId  and billtype=12
               ";
            }
            else if (billType == BillType.RETAILSALE_VCHTYPE)
            {
                // The retail variant links through BeforePromote_RetailIndex.retailbillnumberid
                // instead of salebillnumberid and removes the retail index rows last.
                sql = @"
                    Delete  from BeforePromote_RetailBill where EXISTS( SELECT billnumberid from BeforePromote_RetailIndex where billnumberid<>@BeforePromoBillNumberId and retailbillnumberid=@SaleBillNumberId  and billtype=305  AND BeforePromote_RetailBill.billnumberid=BeforePromote_RetailIndex.billnumberid  )
                    Delete from BeforePromote_RetailBill_Serial where  EXISTS( SELECT billnumberid from BeforePromote_RetailIndex where billnumberid<>@BeforePromoBillNumberId and retailbillnumberid=@SaleBillNumberId  and billtype=305  AND BeforePromote_RetailBill_Serial.billnumberid=BeforePromote_RetailIndex.billnumberid  )
                    Delete from BeforePromote_RetailIndex_UserDefine where  EXISTS( SELECT billnumberid from BeforePromote_RetailIndex where billnumberid<>@BeforePromoBillNumberId and retailbillnumberid=@SaleBillNumberId  and billtype=305  AND BeforePromote_RetailIndex_UserDefine.billnumberid=BeforePromote_RetailIndex.billnumberid  )
                    Delete from BeforePromote_RetailBill_UserDefine where  EXISTS( SELECT billnumberid from BeforePromote_RetailIndex where billnumberid<>@BeforePromoBillNumberId and retailbillnumberid=@SaleBillNumberId  and billtype=305  AND BeforePromote_RetailBill_UserDefine.billnumberid=BeforePromote_RetailIndex.billnumberid  )
                    Delete  from  BeforePromote_RetailIndex where billnumberid<>@BeforePromoBillNumberId and retailbillnumberid=@SaleBillNumberId  and billtype=305
               ";
            }
            else return;
            // Only the three handled bill types reach this point, and each has set sql, so this
            // check always passes here.
            if (!string.IsNullOrEmpty(sql))
            {
                SqlDbParameters dbpara = new SqlDbParameters();
                dbpara.Add("@BeforePromoBillNumberId", beforePromoBillNumberId);
                dbpara.Add("@SaleBillNumberId", saleBillNumberId);
                // All the DELETE statements go in one batch on the current transaction, so they
                // commit or roll back together with the rest of the save.
                DbContext.Execute(sql, dbpara, DbContext.Transaction);
            }
        }


        /// <summary>
        /// Appends member notices to okResultMsg, which the caller passes by ref: first the points
        /// total for vipcardid, then a low-balance warning for each payment line paid with a member
        /// card. Nothing is thrown for a low balance; the result is text only.
        /// </summary>
        public void CheckVipJF(int vipcardid, List<ATypeDetailEntity> multAtype, ref string okResultMsg)
        {
            decimal VipJfChangeNumber = 0;
            decimal totalCent = 0;
            // A vipcardid of 0 or less skips the points notice, but the balance loop below still
            // runs.
            if (vipcardid > 0)
            {
                // Points are TotalCent plus BeginCent, with each NULL counted as 0. A card whose
                // type does not have ifPoint = 1 returns no row, so no points message is added.
                string sql = @"SELECT TOP 1 ISNULL(TotalCent,0)+ISNULL(BeginCent,0) AS TotalCent,VipCardCode FROM Bas_VipCard a,Bas_VipCardType b
                    WHERE a.ID=@vipcardid AND a.VipCardTypeID=b.VipCardTypeID AND b.ifPoint=1";
                SqlDbParameters dbpa = new SqlDbParameters();
                dbpa.Add("@vipcardid", vipcardid);
                dynamic vipJFResult = DbContext.QueryFirstOrDefault(sql, dbpa, DbContext.Transaction);
                string msg = string.Empty;
                if (vipJFResult != null)
                {
                    sql = "select Value from Sys_Userconfig where ConfigName='VipJfChangeNumber' ";
                    var changeCent = DbContext.QueryFirstOrDefault(sql, null, DbContext.Transaction);
                    // The redeem threshold comes from the VipJfChangeNumber row of Sys_Userconfig,
                    // read on every call.
                    VipJfChangeNumber = Convert.ToDecimal(changeCent.Value);
                    totalCent = Convert.ToDecimal(vipJFResult.TotalCent);
                    // The redeem reminder is used only when the VipJfChangeHip setting is on and
                    // the total reaches the threshold. For example, with a threshold of 1000, a
                    // total of 1000 triggers it and a total of 999 gets the plain points message.
                    if (UserConfigSetting.VipJfChangeHip && totalCent >= VipJfChangeNumber)
                    {
                        // Format "N0" rounds to a whole number with group separators. In a culture
                        // that uses commas, 12345.6 is shown as "12,346".
                        msg = string.Format("\n〖您的会员卡（{0}）目前累计积分是：{1}，已满足积分兑换条件，请提醒客户！〗",
                                                        vipJFResult.VipCardCode,
                                                        totalCent.ToString("N0"));
                    }
                    else
                    {
                        msg = string.Format("\n〖您的会员卡（{0}）目前累计积分是：{1}！〗", vipJFResult.VipCardCode, totalCent.ToString("N0"));
                    }
                }
                // This line runs even when no card row was found; msg is then empty and
                // okResultMsg stays the same.
                okResultMsg = okResultMsg + msg;
            }
            foreach (ATypeDetailEntity atype in multAtype)
            {
                // Only lines that carry both a card code and a positive VipId are checked.
                if (!string.IsNullOrEmpty(atype.VipCardCode) && atype.VipId > 0)
                {
                    // The balance warning depends on the VipOverage user setting. With it off, the
                    // loop does nothing.
                    if (UserConfigSetting.VipOverage)
                    {
                        string sql = @"SELECT BalanceChargeMoney FROM dbo.Bas_VipCard where ID=@vipcardid";
                        SqlDbParameters dbpa = new SqlDbParameters();
                        dbpa.Add("@vipcardid", atype.VipId);
                        var balance = DbContext.QueryFirstOrDefault(sql, dbpa, DbContext.Transaction);
                        var balancemoney = Convert.ToDecimal(balance.BalanceChargeMoney);
                        // The warning is added when the stored balance is below VipLowerNumber.
                        // For example, with a limit of 100, a balance of 99.5 adds the message and
                        // a balance of 100 does not. Both amounts are formatted by ToTotalDiaplay.
                        if (balancemoney < UserConfigSetting.VipLowerNumber)
                        {
                            okResultMsg += string.Format("\n〖您的会员卡（{0}）储值余额【{1}】元低于【{2}】元，请及时充值！", atype.VipCardCode, Config.DigitConfigExtension.ToTotalDiaplay(balancemoney), Config.DigitConfigExtension.ToTotalDiaplay(UserConfigSetting.VipLowerNumber));
                        }
                    }
                }
            }
        }

    
        /// <summary>
        /// Attaches uploaded files to a saved bill. It sets BillNumberId on Bill_AttachFiles rows
        /// whose BillGuid, EID and BillType match, and on Bill_AttachFiles_Log rows whose FileGUID
        /// matches. Both updates use annexids as the matching value.
        /// </summary>
        public void SaveAnnex(BillType billtype, string annexids, long billnumberid)
        {
            // The two UPDATE statements are joined into one batch with a space between them and
            // share the same parameters. The log update filters only on FileGUID, with no EID or
            // bill type condition.
            string sql = "UPDATE Bill_AttachFiles SET BillNumberId=@BillNumberId WHERE BillGuid =@BillGuid AND EID =@EID  AND BillType =@BillType " +
                         "UPDATE Bill_AttachFiles_Log SET BillNumberId = @BillNumberId WHERE FileGUID =@BillGuid";

            SqlDbParameters dbpara = new SqlDbParameters();
            dbpara.Add("@BillType",(int)billtype);
            dbpara.Add("@BillNumberId", billnumberid);
            dbpara.Add("@BillGuid", annexids);
            // The EID filter comes from the current session, so only attachment rows stored under
            // the session's EID are linked to the bill.
            dbpara.Add("@EID", SessionManager.EID);

            DbContext.Execute(sql, dbpara, DbContext.Transaction);
        }
    }
}
