/*
 * Finishes a bill's save by writing the rows and side effects that hang off the bill key. These
 * cover multi-account payment rows, fee allocations with their per-account splits, custom header
 * and line fields for bills, fee rows and BOMs, quantity and price-tracking procedures, bill code
 * seeds, attachment and serial links, and sale-price updates driven by bill prices. Each database
 * call goes through the IDbContext given to the constructor. All of them except the two
 * custom-field readers pass IDbContext.Transaction, so commit and rollback stay with the caller.
 * Many writers catch database errors, log them through Logger and raise a
 * BillHandleResultException with text for the user, while a few let the original exception
 * through. The Append methods and CheckVipJF write nothing to the database; they fill or change
 * the caller's objects or message string, and SaveAnnex ends by calling UpdateTableFile.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TelriDor.Web.CoreModules.Core.Common.Domain
{
    /// <summary>
    /// This is the shared save logic for business documents. Every method writes in the context's
    /// current transaction and reports failures as BillHandleResultException.
    /// </summary>
    public class BaseDomainService
    {
        /// <summary>
        /// All writes use this context's current Transaction, so callers must open the transaction
        /// before calling these methods.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// By default, the logger comes from the framework IoC container. It can be replaced
        /// through the setter.
        /// </summary>
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;
        /// <summary>
        /// The context is stored as given. Its Transaction is read again on every call rather than
        /// captured here, so the transaction may be opened after the service is built, as long as
        /// it is open before the first write.
        /// </summary>
        public BaseDomainService(IDbContext dbContext)
        {
            this.IDbContext = dbContext;
        }
        /// <summary>
        /// 保存多账户
        /// </summary>
        /// <param name="atypeInfo"></param>
        /// <param name="billnumberid"></param>
        public void SaveMultAtype(List<ATypeDetailEntity> atypeInfo, long billnumberid, BillType billtype)
        {
            // These column names and their order make up the table-valued parameter
            // TBType_MultAtype. Changing them must match the database type.
            string[] atypeColumns = new string[]
            {
                "AID", "Comment", "TotalInMoney", "vipid", "NTotalInMoney", "tradeno", "paytype"
            };
            // Columns are added by name only, so each one is a string column. The numbers assigned
            // below, such as AID and the amounts, are stored in the DataTable as text and sent in
            // that form inside the table-valued parameter.
            DataTable dt = new DataTable();
            foreach (string key in atypeColumns)
            {
                dt.Columns.Add(key);
            }
            // A null list is treated like an empty one: the ?. operator skips the ForEach, so no
            // exception is raised here and the procedure still runs with a table that has columns
            // but no rows.
            atypeInfo?.ForEach(detail =>
            {
                // Only rows with a nonzero amount, a nonzero account and PayType 0 are sent. Rows
                // with other pay types, or with zero amounts, are dropped without notice. The
                // procedure is still called when no rows are left.
                if (detail.NTotalInMoney != 0 && detail.AID != 0 && detail.PayType == 0)
                {
                    // The row is created from the table, so it already has all seven columns. It
                    // becomes part of the table only when Rows.Add runs at the end of this block,
                    // so filtered-out details never leave a half-filled row behind.
                    DataRow dr = dt.NewRow();
                    dr["AID"] = detail.AID;
                    dr["Comment"] = detail.Comment;
                    // TotalInMoney is filled from the entity's Total, not from a property of the
                    // same name, while NTotalInMoney comes from NTotalInMoney. The two columns
                    // therefore carry two different amounts of the same payment line: a line with
                    // Total 100 and NTotalInMoney 95 is sent as TotalInMoney 100 and NTotalInMoney
                    // 95.
                    dr["TotalInMoney"] = detail.Total;
                    dr["vipid"] = detail.VipId;
                    dr["NTotalInMoney"] = detail.NTotalInMoney;
                    // A null TradeNo is sent as an empty string rather than as a null value, so
                    // the procedure never receives a null trade number; Comment and VipId are
                    // copied without such a default.
                    dr["tradeno"] = detail.TradeNo ?? "";
                    // Because of the filter above, paytype is 0 in every row that reaches the
                    // table, even though the column is still sent.
                    dr["paytype"] = detail.PayType;
                    dt.Rows.Add(dr);
                }
            });
            try
            {
                // The parameter collection is built inside the try, so a failure while adding
                // parameters is reported with the same multi-account message as a failure inside
                // the procedure.
                SqlDbParameters paras = new SqlDbParameters();
                // The bill ID and type are passed once as scalar parameters, not as table columns,
                // so every row in @Details is tied to the same bill by the procedure.
                paras.Add("@BillNumberID", billnumberid);
                paras.Add("@billtype", billtype);
                // The DataTable is sent as a table-valued parameter of the named database type.
                paras.Add("@Details", dt, "TBType_MultAtype");
                // Passing IDbContext.Transaction makes the insert part of the caller's unit of
                // work: if the caller later rolls back, these multi-account rows are undone
                // together with the rest of the bill.
                IDbContext.Execute("Gp_InsertMultAtype", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // Only the exception object is written to the log. The error raised afterwards
                // carries fixed text, so the underlying database message can be found in the log
                // but is not shown to the user.
                Logger.Error(ex);
                // Any database error is logged and then raised again as one user-facing bill
                // error.
                BillHandleResultException.ThrowError(true, "多账户保存失败，请确认后重试！");
            }

        }

        /// <summary>
        /// 保存费用项目分摊信息
        /// </summary>
        /// <param name="atypeInfo"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        public void SaveFeeAccount(List<FeeAccountEntity> atypeInfo, long billnumberid, BillType billtype)
        {
            // This saves fee-item allocations. Each fee row can have its own split across payment
            // accounts in FeeMulAccountDetails.
            StringBuilder insertSql = new StringBuilder();
            // One parameter collection serves the whole batch, so every name added to it must be
            // unique across the three deletes, every parent insert and every child insert; the
            // index suffixes below keep the per-row names apart.
            SqlDbParameters paras = new SqlDbParameters();
            // @tempID is a T-SQL variable declared once at the top of the batch. It is reused for
            // every fee row that has child rows and holds only the identity of the most recently
            // captured parent.
            insertSql.Append("DECLARE @tempID INT;");
            // All fee rows for the bill are deleted before the inserts, so each save replaces the
            // whole set. A null list leaves the bill with no fee rows.
            insertSql.Append($"Delete from [dbo].[Bill_FeeAccount] where BillnumberID=@billnumberID and BillType=@billType;");
            // The fee custom fields are cleared here as well. The overload of CustomColumnsSave
            // that takes fee accounts writes them again afterwards.
            insertSql.Append($"Delete from [dbo].[Bill_FeeAccount_UserDefine] where BillnumberID=@billnumberID and BillType=@billType;");
            // This @billnumberID and @billType pair is read only by the two deletes written above;
            // each insert gets its own indexed copies of the same two values.
            paras.Add($"@billnumberID", billnumberid);
            paras.Add($"@billType", billtype);
            // The multi-account child rows use separate parameter names. Their deletes and inserts
            // are built into the same statement string.
            insertSql.Append($"Delete from [dbo].[Bill_FeeMulAccount] where BillnumberID=@billnumberIDMul and BillType=@billTypeMul;");
            paras.Add($"@billnumberIDMul", billnumberid);
            paras.Add($"@billTypeMul", billtype);
            // With a null list only the three deletes run, so the bill ends with no fee allocation
            // rows, no fee custom rows and no multi-account split rows. An empty list has the same
            // effect, because the loop body never runs.
            if (atypeInfo != null)
            {
                // The list index i is both the position in atypeInfo and the suffix in the
                // parameter names. For i = 2 the parent insert reads @billnumberID2, @feeAID2,
                // @totalFee2 and so on, and its child rows use names that start with
                // @mulBillnumberID2.
                for (int i = 0; i < atypeInfo.Count; i++)
                {
                    // Every row gets its own parameter names, suffixed with the list index. This
                    // lets the whole batch run as one command. Amounts are rounded by F_RoundTotal
                    // on the server.
                    insertSql.Append($"INSERT INTO [dbo].[Bill_FeeAccount] ([BillnumberID], [BillType], [FeeAID], [TotalFee], [NTotalFee], [FeeBID], [FeePayAID], [TotalInMoney], [NTotalInMoney], [COMMENT]) VALUES (@billnumberID{i},@billType{i},@feeAID{i},dbo.F_RoundTotal(@totalFee{i}),dbo.F_RoundTotal(@nTotalFee{i}),@feeBID{i},@feePayAID{i},dbo.F_RoundTotal(@totalInMoney{i}),dbo.F_RoundTotal(@nTotalInMoney{i}),@comment{i});");
                    // The bill ID and type are added again under per-row names; the parent insert
                    // reads only these indexed copies, never the shared pair used by the deletes.
                    paras.Add($"@billnumberID{i}", billnumberid);
                    paras.Add($"@billType{i}", billtype);
                    // FeeAID, FeeBID and FeePayAID are sent as the entity holds them. Unlike
                    // SaveMultAtype, which leaves out rows with a zero account or amount, this
                    // method writes every fee row it is given.
                    paras.Add($"@feeAID{i}", atypeInfo[i].FeeAID);
                    paras.Add($"@totalFee{i}", atypeInfo[i].TotalFee);
                    paras.Add($"@nTotalFee{i}", atypeInfo[i].NTotalFee);
                    paras.Add($"@feeBID{i}", atypeInfo[i].FeeBID);
                    paras.Add($"@feePayAID{i}", atypeInfo[i].FeePayAID);
                    paras.Add($"@totalInMoney{i}", atypeInfo[i].TotalInMoney);
                    paras.Add($"@nTotalInMoney{i}", atypeInfo[i].NTotalInMoney);
                    // A null Comment is stored as an empty string. The amounts are sent as
                    // received and rounded only in SQL by F_RoundTotal.
                    paras.Add($"@comment{i}", atypeInfo[i].Comment ?? "");
                    // A fee row with a null FeeMulAccountDetails list gets no SCOPE_IDENTITY
                    // capture and no child rows. An empty list still captures the identity, but
                    // adds no child inserts.
                    if (atypeInfo[i].FeeMulAccountDetails != null)
                    {
                        // SCOPE_IDENTITY is captured right after each Bill_FeeAccount insert. This
                        // links the following Bill_FeeMulAccount rows to that parent row. It must
                        // stay between the parent insert and its children, because the next parent
                        // insert changes the identity.
                        insertSql.Append($"set @tempID=SCOPE_IDENTITY();");
                        // j indexes the child rows of fee row i, and both indexes are written into
                        // each name. For i = 0 and j = 1 the child uses @mulBillnumberID01,
                        // @mulFeePayAID01, @mulTotalInMoney01 and @mulNTotalInMoney01.
                        for (int j = 0; j < atypeInfo[i].FeeMulAccountDetails.Count; j++)
                        {
                            // Each child row stores @tempID as its FeeAccountID, which links it to
                            // the Bill_FeeAccount row inserted just before. It also stores the
                            // bill ID and type, which are the columns the Bill_FeeMulAccount
                            // delete at the top of the batch filters on.
                            insertSql.Append($"INSERT INTO[dbo].[Bill_FeeMulAccount] ([FeeAccountID], [BillnumberID], [BillType], [FeePayAID], [TotalInMoney], [NTotalInMoney]) VALUES (@tempID, @mulBillnumberID{i}{j}, @mulBillType{i}{j}, @mulFeePayAID{i}{j}, dbo.F_RoundTotal(@mulTotalInMoney{i}{j}), dbo.F_RoundTotal(@mulNTotalInMoney{i}{j}));");
                            paras.Add($"@mulBillnumberID{i}{j}", billnumberid);
                            paras.Add($"@mulBillType{i}{j}", billtype);
                            paras.Add($"@mulFeePayAID{i}{j}", atypeInfo[i].FeeMulAccountDetails[j].FeePayAID);
                            paras.Add($"@mulTotalInMoney{i}{j}", atypeInfo[i].FeeMulAccountDetails[j].TotalInMoney);
                            paras.Add($"@mulNTotalInMoney{i}{j}", atypeInfo[i].FeeMulAccountDetails[j].NTotalInMoney);
                        }
                    }
                }
            }
            try
            {
                // The batch runs as one command in the current transaction. A failure is logged
                // and turned into a bill error, and nothing from the batch is applied on its own.
                IDbContext.Execute(insertSql.ToString(), paras, IDbContext.Transaction);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The error is raised with true as the first argument, the same form SaveMultAtype
                // uses, while SaveSeed calls the overload that takes only the message.
                BillHandleResultException.ThrowError(true, "费用项目分摊保存失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 添加附加费用表
        /// </summary>
        public void AppendFeeToTable(List<FeeDetailEntity> feeDetailEntities, BillType billType, long billNumberId)
        {
            // Stamps the bill identity onto each fee row in place. A null or empty list is left
            // untouched.
            if (feeDetailEntities != null && feeDetailEntities.Any())
            {
                // The loop changes the caller's entities in place and returns nothing, so the
                // stamped values are seen through the same list afterwards.
                foreach (var t in feeDetailEntities)
                {
                    t.BillNumberID = billNumberId;
                    // BillType is stored as the enum's integer value, and FeeDetailID follows the
                    // row's grid position. A fee at __RowIndex 4 gets FeeDetailID 4, with no
                    // offset.
                    t.BillType = (int)billType;
                    // The fee detail ID is taken from the row's position in the grid.
                    t.FeeDetailID = t.__RowIndex;
                }
            }
        }

        /// <summary>
        /// 添加序列号表
        /// </summary>
        /// <param name="serialDt"></param>
        /// <param name="serial">序列号拼接字符串 用я分割</param>
        /// <param name="remarks1">备注1拼接字符串</param>
        /// <param name="remarks2">备注2拼接字符串</param>
        /// <param name="billNumberId"></param>
        /// <param name="rowNumber"></param>
        public void AppendSerialToTable(List<SerialEntity> serialDt, string serial, string remarks1, string remarks2,
            long billNumberId, int rowNumber)
        {
            // When the serial string is null or empty, nothing is added. The remarks are then not
            // read at all.
            if (string.IsNullOrEmpty(serial)) return;
            // Empty segments are dropped from the serial list, but not from the remarks lists.
            // Remarks are matched to a serial by its position in the filtered serial list. A
            // serial with no matching remark gets an empty string.
            List<string> serialList = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            // The remarks strings are split with the same separator as the serials.
            List<string> remarksList1 = remarks1.Split('я').ToList();
            List<string> remarksList2 = remarks2.Split('я').ToList();
            // Serials and remarks are paired by position after the serial list has been filtered.
            // For serial "AяяB" and remarks1 "r1яr2яr3", serialList is [A, B] and remarksList1 is
            // [r1, r2, r3], so A gets r1 and B gets r2. With remarks1 "r1" alone, B gets an empty
            // remark because the list has no second entry.
            for (int i = 0; i < serialList.Count; i++)
            {
                // Each entity from one call shares billNumberId and takes rowNumber as its
                // BillDetailID. ShowOrder counts from 1 within this line, so three serials give
                // ShowOrder 1, 2 and 3, and a later call for another line starts again at 1.
                serialDt.Add(new SerialEntity
                {
                    BillNumberId = billNumberId,
                    BillDetailID = rowNumber,
                    Serial = serialList[i],
                    Remarks1 = remarksList1.Count > i ? remarksList1[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarksList2.Count > i ? remarksList2[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = i+1
                });
            }
        }

        /// <summary>
        /// 添加序列号表
        /// </summary>
        /// <param name="serialDt"></param>
        /// <param name="serial">序列号拼接字符串 用я分割</param>
        /// <param name="remarks1">备注1拼接字符串</param>
        /// <param name="remarks2">备注2拼接字符串</param>
        /// <param name="billNumberId"></param>
        /// <param name="rowNumber"></param>
        public void AppendSerialToTable(List<SerialInOutEntity> serialDt, string serial, string remarks1, string remarks2,
            long billNumberId, int rowNumber, int inOrOut = -1)
        {
            // Splitting, filtering and remark pairing follow the same rules as the SerialEntity
            // overload. The only added field is InOrOut.
            if (string.IsNullOrEmpty(serial)) return;
            List<string> serialList = serial.Split('я').Where(i => !string.IsNullOrEmpty(i)).ToList();
            List<string> remarksList1 = remarks1.Split('я').ToList();
            List<string> remarksList2 = remarks2.Split('я').ToList();
            for (int i = 0; i < serialList.Count; i++)
            {
                // inOrOut defaults to -1 when the caller passes no direction. Each entity from one
                // call gets the same value, so lines with different directions need separate
                // calls.
                serialDt.Add(new SerialInOutEntity
                {
                    BillNumberId = billNumberId,
                    BillDetailID = rowNumber,
                    Serial = serialList[i],
                    Remarks1 = remarksList1.Count > i ? remarksList1[i].AsEmptyIfNull() : string.Empty,
                    Remarks2 = remarksList2.Count > i ? remarksList2[i].AsEmptyIfNull() : string.Empty,
                    ShowOrder = i+1,
                    InOrOut = inOrOut
                });
            }
        }

        public void GetSerialColumns<T>(long billnumberid, BillType billtype, List<T> list)
        {
        }

        /// <summary>
        /// 单据类型处理未到数和期初入库暂估数量
        /// </summary>
        /// <param name="isini">是否是期初单据</param>
        /// <param name="billnumberid">单据标识</param>
        /// <param name="billtype">单据类型</param>
        public void BillDealQTY(bool isini, long billnumberid, BillType billtype)
        {
            // Pending and order-executed quantities are adjusted only for non-opening bills, and
            // only when virtual stock is enabled.
            if (!isini && UserConfigSetting.isVirtualStock)
            {
                //单据类型处理未到数
                if (billtype == BillType.BUY_VCHTYPE || billtype == BillType.BUYBACK_VCHTYPE || billtype == BillType.BUYGOODS_EXCHANGE_VCHTYPE ||
                    billtype == BillType.RETAILSALE_VCHTYPE || billtype == BillType.RetailBackBill || billtype == BillType.SALE_VCHTYPE ||
                    billtype == BillType.SALEBACK_VCHTYPE || billtype == BillType.SALEGOODS_EXCHANGE_VCHTYPE || billtype == BillType.COMBINATION_SALEBILL_VCHTYPE ||
                    billtype == BillType.COMBINATION_SALEBACKBILL_VCHTYPE || billtype == BillType.ALLOT_VCHTYPE || billtype == BillType.PRICE_ALLOT_VCHTYPE ||
                    billtype == BillType.OTHERINBILLL_VCHTYPE || billtype == BillType.OTHEROUTBILL_VCHTYPE || billtype == BillType.LOSE_VCHTYPE ||
                    billtype == BillType.GET_VCHTYPE || billtype == BillType.QP_CENTCHANGE_VCHTYPE || billtype == BillType.PACKET_VCHTYPE)
                {
                    // The pending quantity is applied with makestyle "+", inside the caller's
                    // transaction.
                    BillDealDraftQTY(billnumberid, billtype);
                }
                // A bill type can be in both lists, and then both adjustments run: pending first,
                // then executed.
                if (billtype == BillType.SALE_VCHTYPE || billtype == BillType.BUY_VCHTYPE || billtype == BillType.COMBINATION_SALEBILL_VCHTYPE ||
                    billtype == (BillType)144 || billtype == (BillType)140 || billtype == (BillType)400 ||
                    billtype == (BillType)402)
                {
                    // The quantity executed against the source order is applied with makestyle
                    // "+".
                    BillDealOrderReferQTY(billnumberid, billtype);
                }
            }
        }
        /// <summary>
        /// 处理未到数的
        /// </summary>
        /// <param name="billnumberid">单据标识</param>
        /// <param name="billtype">单据类型</param>
        private void BillDealDraftQTY(long billnumberid, BillType billtype)
        {
            // The procedure gets the bill key and makestyle "+". There is no try/catch, so a
            // database error reaches BillDealQTY's caller as the original exception rather than as
            // a BillHandleResultException.
            IDbContext.Execute("GP_Deal_DraftQTY",
                               new
                               {
                                   intBillNumberID = billnumberid,
                                   intBillType = billtype,
                                   makestyle = "+"
                               },
                               IDbContext.Transaction, null, CommandType.StoredProcedure);

        }
        /// <summary>
        /// 处理订单对应单据的执行数
        /// </summary>
        /// <param name="billnumberid">单据标识</param>
        /// <param name="billtype">单据类型</param>
        private void BillDealOrderReferQTY(long billnumberid, BillType billtype)
        {
            // Errors are not caught here either. When BillDealQTY runs both procedures for one
            // bill, a failure in this call comes after the pending-quantity change has already run
            // in the same transaction, so undoing that change is left to the caller's rollback.
            IDbContext.Execute("GP_Deal_OrderReferQty",
                               new
                               {
                                   intBillNumberID = billnumberid,
                                   intBillType = billtype,
                                   makestyle = "+"
                               },
                               IDbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 保存单据编号种子数
        /// </summary>
        /// <param name="billnumberid">单据标识</param>
        /// <param name="billdate">单据日期</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="billcode">单据编号</param>
        public void SaveSeed(long billnumberid, string billdate, BillType billtype, string billcode)
        {
            // 这里的种子数根据单据编号生成
            if (billnumberid == -1)
                return;

            // A bill ID of -1 returns before any database work, so no seed is saved for it. Any
            // other ID, including 0, goes on to the procedure. billdate is passed as the caller's
            // string, without parsing or checks.
            try
            {
                SqlDbParameters para = new SqlDbParameters();
                para.Add("@intBillNumberID", billnumberid);
                para.Add("@dBillDate", billdate);
                para.Add("@intBillType", billtype);
                para.Add("@strBillCode", billcode);
                // The seed is derived from the bill code, date and type. The procedure runs inside
                // the bill's transaction.
                IDbContext.Execute("GP_SaveBillCode_Seed", para, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                // This method logs through Logger.Log with LogLevel.Error and the exception
                // message, where the other methods call Logger.Error with the exception alone.
                Logger.Log(LogLevel.Error, ex.Message, ex);
                // The original exception is logged; the caller only sees the generic message.
                BillHandleResultException.ThrowError("单据编号种子数生成失败！");
            }
        }

        /// <summary>
        /// 检查是否已经审核，已经审核则返回false
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        public bool CheckBillStatus(IDbContext dbContext, long BillNumberID, int BillType)
        {
            int isAudit = 0;
            // The bill is found by the pair BillNumberId and BillType in Bill_ARAPIndex. BillType
            // is a plain int here, not the BillType enum that most other methods take.
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@intBillNumberID", BillNumberID);
            paras.Add("@intBillType", BillType);
            // RedWord 0 is read as not yet audited. Any other value returns false.
            isAudit = dbContext.ExecuteScalar<int>("SELECT  RedWord FROM Bill_ARAPIndex WHERE BillNumberId=@intBillNumberID AND  BillType=@intBillType", paras, IDbContext.Transaction);
            if (isAudit == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除期初单据及对应的初始化效果
        /// </summary>
        /// <returns></returns>
        public void DelIniBillEffect(long billNumberId, BillType billtype)
        {
            // This removes the opening-balance effects of an opening bill inside the current
            // transaction.
            IDbContext.Execute("Gp_DelIniBillEffect", new { intBillNumberID = billNumberId, intBillType = billtype},
                IDbContext.Transaction, null, CommandType.StoredProcedure);
        }
        /// <summary>
        /// 保存期初单据及对应的初始化效果
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <param name="billtype"></param>
        public void SaveIniBillEffect(long billNumberId, BillType billtype)
        {
            // The procedure is expected to return a row whose Msg member is read below. Like the
            // other opening-bill procedure, it runs inside the bill transaction.
            var dp = IDbContext.QueryFirstOrDefault("Gp_SaveIniBillEffect", new { intBillNumberID = billNumberId, intBillType = billtype },
                IDbContext.Transaction, null, CommandType.StoredProcedure);

            // The procedure reports failure through a non-blank Msg column rather than by raising
            // an error. A non-blank message is raised as the bill error.
            string error = dp.Msg;
            if (!string.IsNullOrWhiteSpace(error))
            {
                // The text raised is the procedure's own message, not a fixed one, and nothing is
                // logged first. An empty or whitespace-only Msg counts as success, and the method
                // then just returns.
                BillHandleResultException.ThrowError(true, error);
            }
        }

        /// <summary>
        /// 自定义保存列
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="index"></param>
        /// <param name="details"></param>
        public void CustomColumnsSave(long billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details)
        {
            // A null index skips the header save, while the line section below still runs, so
            // header and lines can be saved independently in one call.
            if (index != null)
            {
                int indexResult = 0;
                try
                {
                    // The normalised date is written back into the caller's index object, so it
                    // keeps the yyyy-MM-dd value after this call. DateTime.Parse uses the current
                    // culture and only the date part is kept, so a value carrying a time of day
                    // loses that time.
                    SqlDbParameters paras = new SqlDbParameters();
                    // The date field is normalised to yyyy-MM-dd before saving. An unparsable
                    // value throws inside the try block and surfaces as the header-save error.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");

                    // Ud1 to Ud32 are sent as 32 named parameters next to the bill key, so the
                    // procedure must declare each of them. Adding a field means adding a parameter
                    // here and in the procedure together.
                    paras.Add("@BillnumberId", billnumberid);
                    paras.Add("@BillType", billtype);
                    paras.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    paras.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    paras.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    paras.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    paras.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    paras.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    paras.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    paras.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    paras.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    paras.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    paras.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    paras.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    paras.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    paras.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    paras.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    paras.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    paras.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    paras.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    paras.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    paras.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    paras.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    paras.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    paras.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    paras.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    paras.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    paras.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    paras.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    paras.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    paras.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    paras.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    paras.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    paras.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    // A return value of -5 from the procedure is treated as failure, in addition
                    // to exceptions.
                    indexResult = IDbContext.Execute("GP_InsertCustom_BillIndex", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                if (indexResult == -5)
                {
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            //保存表体自定义
            if (details != null)
            {
                //收入明细
                string[] detailsColumns = new string[]
                {
                "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25"
                ,"BillDIY_Ud26", "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32"
                };
                // Each column is added by name only, so each one is a string column, and ID,
                // InOrOut and numeric fields are stored in the table as text. The same
                // detailsColumns array is reused when the later directions build fresh tables.
                DataTable dt = new DataTable();
                foreach (string key in detailsColumns)
                {
                    dt.Columns.Add(key);
                }
                // inResult is shared by the three direction batches and overwritten by each call,
                // so each -5 check reads the result of the batch that just ran.
                int inResult = 0;
                // Detail rows are saved in separate batches by direction: 0 for income, 1 for
                // consumption and 2 for the spare section. Each batch is one procedure call with
                // its own InorOut value.
                var inOrOutDetails = details.Where(item => item.InOrOut == 0);
                // Where returns a deferred query, so Count() and the foreach below each walk
                // details again. A Where result is never null, so only the count decides whether
                // this batch runs, and a direction with no rows at all sends nothing.
                if (inOrOutDetails != null && inOrOutDetails.Count() > 0)
                {
                    // When every row of a direction has only empty fields, all of them are
                    // skipped. The table sent to the procedure then has no rows, but the call is
                    // still made.
                    foreach (var id in inOrOutDetails)
                    {
                        DataRow dr = dt.NewRow();
                        // Rows whose custom fields are all empty are skipped. IDs come from
                        // __RowIndex, so the skipped rows leave gaps and the saved rows keep their
                        // line positions.
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        // The date is reformatted outside the try block. An unparsable Ud32 on a
                        // line throws directly instead of producing the custom-save message.
                        id.BillDIY_Ud32 = string.IsNullOrEmpty(id.BillDIY_Ud32) ? null : DateTime.Parse(id.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        // The row ID is the line's position in the grid, which is how the
                        // procedure matches custom fields to bill lines.
                        dr["ID"] = id.__RowIndex;
                        // The InOrOut column repeats the @InorOut value passed for this batch, so
                        // each row and the call name the same direction.
                        dr["InOrOut"] = 0;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt, "TbType_CustomBillDetail");
                        paras.Add("@InorOut", 0);
                        inResult = IDbContext.Execute("GP_InsertCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        // The database message is added to the user-facing error.
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
                //消耗明细
                var costDetails = details.Where(item => item.InOrOut == 1);
                // Directions are processed in the order 0, 1, 2, each with its own table and its
                // own procedure call.
                if (costDetails != null && costDetails.Count() > 0)
                {
                    // Each direction needs a fresh table, because the previous batch has already
                    // been sent.
                    dt = new DataTable();
                    foreach (string key in detailsColumns)
                    {
                        dt.Columns.Add(key);
                    }
                    foreach (var id in costDetails)
                    {
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        id.BillDIY_Ud32 = string.IsNullOrEmpty(id.BillDIY_Ud32) ? null : DateTime.Parse(id.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        DataRow dr = dt.NewRow();
                        // The ID is __RowIndex as received, with no +1, unlike fee custom rows and
                        // BOM lines, which add 1. A line at index 3 gets ID 3 here, while a fee
                        // row at index 3 gets ShowOrder 4.
                        dr["ID"] = id.__RowIndex;
                        dr["InOrOut"] = 1;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt);
                        paras.Add("@InorOut", 1);
                        inResult = IDbContext.Execute("GP_InsertCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
                //备用表段
                var alternantDetails = details.Where(item => item.InOrOut == 2);
                // Rows whose InOrOut is not 0, 1 or 2 match none of the three filters and are
                // never saved by this method.
                if (alternantDetails != null && alternantDetails.Count() > 0)
                {
                    dt = new DataTable();
                    foreach (string key in detailsColumns)
                    {
                        dt.Columns.Add(key);
                    }
                    foreach (var id in alternantDetails)
                    {
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        id.BillDIY_Ud32 = string.IsNullOrEmpty(id.BillDIY_Ud32) ? null : DateTime.Parse(id.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        DataRow dr = dt.NewRow();
                        dr["ID"] = id.__RowIndex;
                        dr["InOrOut"] = 2;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt);
                        paras.Add("@InorOut", 2);
                        inResult = IDbContext.Execute("GP_InsertCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }
        }

        /// <summary>
        /// 自定义保存列
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="index"></param>
        /// <param name="details"></param>
        public void CustomColumnsSave(long billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details, List<UserDefineFeeAccountEntity> feeaccounts)
        {


            // The header, income and consumption steps repeat those of the four-argument overload.
            // This overload has no batch for InOrOut 2, so spare-section rows passed here are not
            // saved, and it saves the fee custom fields at the end.
            if (index != null)
            {
                int indexResult = 0;
                try
                {
                    SqlDbParameters paras = new SqlDbParameters();
                    // As in the other overload, the date is normalised and written back into index
                    // before the parameters are read, so the procedure receives the yyyy-MM-dd
                    // form.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");

                    paras.Add("@BillnumberId", billnumberid);
                    paras.Add("@BillType", billtype);
                    paras.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    paras.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    paras.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    paras.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    paras.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    paras.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    paras.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    paras.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    paras.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    paras.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    paras.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    paras.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    paras.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    paras.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    paras.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    paras.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    paras.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    paras.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    paras.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    paras.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    paras.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    paras.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    paras.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    paras.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    paras.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    paras.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    paras.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    paras.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    paras.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    paras.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    paras.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    paras.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    indexResult = IDbContext.Execute("GP_InsertCustom_BillIndex", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                if (indexResult == -5)
                {
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            //保存表体自定义
            if (details != null)
            {
                //收入明细
                string[] detailsColumns = new string[]
                {
                "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25"
                ,"BillDIY_Ud26", "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32"
                };
                DataTable dt = new DataTable();
                foreach (string key in detailsColumns)
                {
                    dt.Columns.Add(key);
                }
                int inResult = 0;
                var inOrOutDetails = details.Where(item => item.InOrOut == 0);
                if (inOrOutDetails != null && inOrOutDetails.Count() > 0)
                {
                    foreach (var id in inOrOutDetails)
                    {
                        DataRow dr = dt.NewRow();
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        id.BillDIY_Ud32 = string.IsNullOrEmpty(id.BillDIY_Ud32) ? null : DateTime.Parse(id.BillDIY_Ud32).ToString("yyyy-MM-dd");

                        dr["ID"] = id.__RowIndex;
                        dr["InOrOut"] = 0;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt);
                        paras.Add("@InorOut", 0);
                        inResult = IDbContext.Execute("GP_InsertCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
                //消耗明细
                var costDetails = details.Where(item => item.InOrOut == 1);
                // Only InOrOut 0 and 1 are handled in this overload. The consumption table is
                // rebuilt from detailsColumns because the income table has already been sent.
                if (costDetails != null && costDetails.Count() > 0)
                {
                    dt = new DataTable();
                    foreach (string key in detailsColumns)
                    {
                        dt.Columns.Add(key);
                    }
                    foreach (var id in costDetails)
                    {
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        id.BillDIY_Ud32 = string.IsNullOrEmpty(id.BillDIY_Ud32) ? null : DateTime.Parse(id.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        DataRow dr = dt.NewRow();
                        dr["ID"] = id.__RowIndex;
                        dr["InOrOut"] = 1;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt);
                        paras.Add("@InorOut", 1);
                        inResult = IDbContext.Execute("GP_InsertCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"单据自定义表体保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }

            //保存费用项目自定义字段
            if (feeaccounts != null)
            {
                // Fee custom rows have their own layout: ShowOrder, BillNumberID and BillType come
                // first, then Ud1 to Ud32. That makes 35 columns in all, each added by name as a
                // string column.
                string[] feeaccountsColumns = new string[]
                    {
                "ShowOrder", "BillNumberID", "BillType", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25"
                ,"BillDIY_Ud26", "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32"
                    };
                DataTable dt = new DataTable();
                foreach (string key in feeaccountsColumns)
                {
                    dt.Columns.Add(key);
                }
                int inResult = 0;
                // Each fee row with at least one non-empty field becomes one table row. When
                // feeaccounts is an empty list, or all of its rows are empty, the table has no
                // rows but GP_InsertCustom_FeeAccount is still called; this differs from the null
                // case, which the delete below handles.
                foreach (UserDefineFeeAccountEntity feeaccount in feeaccounts)
                {
                    DataRow dr = dt.NewRow();
                    // The compiler picks the fee overload of doCheckUserDefineDetail here because
                    // feeaccount is a UserDefineFeeAccountEntity. The check covers the same 32
                    // fields as for bill lines.
                    if (doCheckUserDefineDetail(feeaccount) == null)
                    {
                        continue;
                    }
                    // The date is reformatted outside the try block, so an unparsable Ud32 on a
                    // fee row throws the parse exception directly instead of producing the fee
                    // custom-save message.
                    feeaccount.BillDIY_Ud32 = string.IsNullOrEmpty(feeaccount.BillDIY_Ud32) ? null : DateTime.Parse(feeaccount.BillDIY_Ud32).ToString("yyyy-MM-dd");

                    // ShowOrder is 1-based from the fee row's grid position. Empty rows are
                    // skipped without renumbering.
                    dr["ShowOrder"] = feeaccount.__RowIndex + 1;
                    // The bill ID and type are written into every row, and are also sent as
                    // @BillnumberId and @BillType.
                    dr["BillNumberID"] = billnumberid;
                    dr["BillType"] = billtype;
                    dr["BillDIY_Ud1"] = feeaccount.BillDIY_Ud1;
                    dr["BillDIY_Ud2"] = feeaccount.BillDIY_Ud2;
                    dr["BillDIY_Ud3"] = feeaccount.BillDIY_Ud3;
                    dr["BillDIY_Ud4"] = feeaccount.BillDIY_Ud4;
                    dr["BillDIY_Ud5"] = feeaccount.BillDIY_Ud5;
                    dr["BillDIY_Ud6"] = feeaccount.BillDIY_Ud6;
                    dr["BillDIY_Ud7"] = feeaccount.BillDIY_Ud7;
                    dr["BillDIY_Ud8"] = feeaccount.BillDIY_Ud8;
                    dr["BillDIY_Ud9"] = feeaccount.BillDIY_Ud9;
                    dr["BillDIY_Ud10"] = feeaccount.BillDIY_Ud10;
                    dr["BillDIY_Ud11"] = feeaccount.BillDIY_Ud11;
                    dr["BillDIY_Ud12"] = feeaccount.BillDIY_Ud12;
                    dr["BillDIY_Ud13"] = feeaccount.BillDIY_Ud13;
                    dr["BillDIY_Ud14"] = feeaccount.BillDIY_Ud14;
                    dr["BillDIY_Ud15"] = feeaccount.BillDIY_Ud15;
                    dr["BillDIY_Ud16"] = feeaccount.BillDIY_Ud16;
                    dr["BillDIY_Ud17"] = feeaccount.BillDIY_Ud17;
                    dr["BillDIY_Ud18"] = feeaccount.BillDIY_Ud18;
                    dr["BillDIY_Ud19"] = feeaccount.BillDIY_Ud19;
                    dr["BillDIY_Ud20"] = feeaccount.BillDIY_Ud20;
                    dr["BillDIY_Ud21"] = feeaccount.BillDIY_Ud21;
                    dr["BillDIY_Ud22"] = feeaccount.BillDIY_Ud22;
                    dr["BillDIY_Ud23"] = feeaccount.BillDIY_Ud23;
                    dr["BillDIY_Ud24"] = feeaccount.BillDIY_Ud24;
                    dr["BillDIY_Ud25"] = feeaccount.BillDIY_Ud25;
                    dr["BillDIY_Ud26"] = feeaccount.BillDIY_Ud26;
                    dr["BillDIY_Ud27"] = feeaccount.BillDIY_Ud27;
                    dr["BillDIY_Ud28"] = feeaccount.BillDIY_Ud28;
                    dr["BillDIY_Ud29"] = feeaccount.BillDIY_Ud29;
                    dr["BillDIY_Ud30"] = feeaccount.BillDIY_Ud30;
                    dr["BillDIY_Ud31"] = feeaccount.BillDIY_Ud31;
                    dr["BillDIY_Ud32"] = feeaccount.BillDIY_Ud32;
                    dt.Rows.Add(dr);
                }
                try
                {
                    SqlDbParameters paras = new SqlDbParameters();
                    paras.Add("@BillnumberId", billnumberid);
                    paras.Add("@BillType", billtype);
                    paras.Add("@tb", dt);
                    // All fee rows go in one call with no direction parameter, unlike the bill
                    // lines, which are split by InOrOut.
                    inResult = IDbContext.Execute("GP_InsertCustom_FeeAccount", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, $"费用项目自定义保存失败！失败原因：{ex.Message}");
                }
                if (inResult == -5)
                {
                    BillHandleResultException.ThrowError(true, "费用项目自定义保存失败，请确认后重试！");
                }
            } else
            {
                // When no fee custom fields are given, any existing ones for the bill are deleted.
                SqlDbParameters paras = new SqlDbParameters();
                // This DELETE is plain SQL text outside any try/catch, so a database error here
                // surfaces as the original exception, not as a BillHandleResultException.
                paras.Add("@BillnumberId", billnumberid);
                paras.Add("@BillType", billtype);
                IDbContext.Execute("DELETE FROM Bill_FeeAccount_UserDefine WHERE BillnumberId=@BillnumberId AND BILLTYPE=@BillType", paras, IDbContext.Transaction);
            }
        }

        /// <summary>
        /// 自定义保存列
        /// </summary>
        /// <param name="bomId"></param>
        /// <param name="bomType"></param>
        /// <param name="index"></param>
        /// <param name="details"></param>
        public void BomCustomColumnsSave(int bomId, int bomType, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details, List<UserDefineBillDetailEntity> sideProducts, List<UserDefineBillDetailEntity> procedures)
        {


            // The BOM header sends only Ud1 to Ud25 with @bomId and @BomType; fields 26 to 32 are
            // not passed, and no date is normalised. The BOM key is an int, not the long used for
            // bills.
            if (index != null)
            {
                int indexResult = 0;
                try
                {
                    SqlDbParameters paras = new SqlDbParameters();
                    paras.Add("@bomId", bomId);
                    paras.Add("@BomType", bomType);
                    paras.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    paras.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    paras.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    paras.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    paras.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    paras.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    paras.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    paras.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    paras.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    paras.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    paras.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    paras.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    paras.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    paras.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    paras.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    paras.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    paras.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    paras.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    paras.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    paras.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    paras.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    paras.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    paras.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    paras.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    paras.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    indexResult = IDbContext.Execute("GP_InsertBomCustom_BillIndex", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "Bom自定义表头保存失败，请确认后重试！");
                }
                if (indexResult == -5)
                {
                    BillHandleResultException.ThrowError(true, "Bom自定义表头保存失败，请确认后重试！");
                }
            }
            //保存表体自定义
            if (details != null)
            {
                //收入明细
                string[] detailsColumns = new string[]
                {
                "BomID",  "DetailID","DataType", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25"
                };
                // Each BOM section builds its own 28-column table: BomID, DetailID and DataType,
                // then Ud1 to Ud25.
                DataTable dt = new DataTable();
                foreach (string key in detailsColumns)
                {
                    dt.Columns.Add(key);
                }
                int inResult = 0;
                // An empty list sends nothing for this section. A list whose rows are all empty
                // still sends an empty table, because the emptiness check only skips rows inside
                // the loop.
                if (details != null && details.Count() > 0)
                {
                    foreach (var id in details)
                    {
                        DataRow dr = dt.NewRow();
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        // For BOM type 1 the detail ID comes from the row's InOrOut value. Other
                        // types use a 1-based grid position.
                        dr["DetailID"] = bomType == 1 ? id.InOrOut : id.__RowIndex + 1;
                        // DataType marks the BOM section in each row and in the @DataType
                        // parameter: 1 for details, 2 for sideProducts and 3 for procedures.
                        dr["DataType"] = 1;
                        dr["BomID"] = bomId;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BomId", bomId);
                        paras.Add("@BomType", bomType);
                        paras.Add("@tb", dt);
                        paras.Add("@DataType", 1);
                        // All three BOM sections call GP_InsertBomCustom_BillDetail, and the
                        // @DataType value sent with the table is what separates them.
                        inResult = IDbContext.Execute("GP_InsertBomCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        // The database message is added to the user-facing text, as in the
                        // bill-line batches of CustomColumnsSave.
                        BillHandleResultException.ThrowError(true, $"Bom物料自定义保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "Bom物料自定义保存失败，请确认后重试！");
                    }
                }
            }
            //保存副产品自定义
            if (sideProducts != null)
            {
                //收入明细
                string[] detailsColumns = new string[]
                {
                "BomID",  "DetailID","DataType", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25"
                };
                DataTable dt = new DataTable();
                foreach (string key in detailsColumns)
                {
                    dt.Columns.Add(key);
                }
                int inResult = 0;
                // As for the material lines, an empty sideProducts list sends nothing, while a
                // list of empty rows still sends an empty table with DataType 2.
                if (sideProducts != null && sideProducts.Count() > 0)
                {
                    foreach (var id in sideProducts)
                    {
                        DataRow dr = dt.NewRow();
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        // Side-product rows always take the 1-based grid position, whatever
                        // bomType is. Only the details section switches to InOrOut for bomType 1.
                        dr["DetailID"] = id.__RowIndex + 1;
                        dr["DataType"] = 2;
                        dr["BomID"] = bomId;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BomId", bomId);
                        paras.Add("@BomType", bomType);
                        paras.Add("@tb", dt);
                        paras.Add("@DataType", 2);
                        inResult = IDbContext.Execute("GP_InsertBomCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"Bom副产品自定义保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "Bom副产品自定义保存失败，请确认后重试！");
                    }
                }
            }
            //保存工序流程自定义
            if (procedures != null)
            {
                //收入明细
                string[] detailsColumns = new string[]
                {
                "BomID",  "DetailID","DataType", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25"
                };
                DataTable dt = new DataTable();
                foreach (string key in detailsColumns)
                {
                    dt.Columns.Add(key);
                }
                int inResult = 0;
                if (procedures != null && procedures.Count() > 0)
                {
                    foreach (var id in procedures)
                    {
                        DataRow dr = dt.NewRow();
                        if (doCheckUserDefineDetail(id) == null)
                        {
                            continue;
                        }
                        // Process-step rows use the same 1-based position, so rows at __RowIndex
                        // 0, 1 and 2 are sent with DetailID 1, 2 and 3. An empty row in between
                        // leaves its number unused.
                        dr["DetailID"] = id.__RowIndex + 1;
                        dr["DataType"] = 3;
                        dr["BomID"] = bomId;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BomId", bomId);
                        paras.Add("@BomType", bomType);
                        paras.Add("@tb", dt);
                        paras.Add("@DataType", 3);
                        inResult = IDbContext.Execute("GP_InsertBomCustom_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, $"Bom工序流程自定义保存失败！失败原因：{ex.Message}");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "Bom工序流程自定义保存失败，请确认后重试！");
                    }
                }
            }
        }


        /// <summary>
        /// 检测自定义表体行是否全部为空
        /// </summary>
        /// <param name="userdefine"></param>
        /// <returns></returns>
        private UserDefineBillDetailEntity doCheckUserDefineDetail(UserDefineBillDetailEntity userdefine)
        {
            // Returns null when every field holds its empty value, and returns the entity
            // otherwise, so callers compare the result with null instead of reading a bool. Ud1 to
            // Ud15 and Ud32 count as empty when null or zero-length, Ud16 to Ud25 only when null,
            // and Ud26 to Ud31 only when 0. A Ud3 holding a single space is not empty, because
            // IsNullOrEmpty does not trim.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud2) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud3) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud4) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud5) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud6) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud7) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud8) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud9) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud10) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud11) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud12) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud13) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud14) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud15) &&
                    userdefine.BillDIY_Ud16 == null &&
                    userdefine.BillDIY_Ud17 == null &&
                    userdefine.BillDIY_Ud18 == null &&
                    userdefine.BillDIY_Ud19 == null &&
                    userdefine.BillDIY_Ud20 == null &&
                    userdefine.BillDIY_Ud21 == null &&
                    userdefine.BillDIY_Ud22 == null &&
                    userdefine.BillDIY_Ud23 == null &&
                    userdefine.BillDIY_Ud24 == null &&
                    userdefine.BillDIY_Ud25 == null &&
                    userdefine.BillDIY_Ud26 == 0 &&
                    userdefine.BillDIY_Ud27 == 0 &&
                    userdefine.BillDIY_Ud28 == 0 &&
                    userdefine.BillDIY_Ud29 == 0 &&
                    userdefine.BillDIY_Ud30 == 0 &&
                    userdefine.BillDIY_Ud31 == 0 &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud32)

                    )
                return null;
            return userdefine;

        }

        /// <summary>
        /// 检测费用项目自定义字段行是否全部为空
        /// </summary>
        /// <param name="userdefine"></param>
        /// <returns></returns>
        private UserDefineFeeAccountEntity doCheckUserDefineDetail(UserDefineFeeAccountEntity userdefine)
        {
            // Applies the same 32-field test to fee custom rows; this overload exists because
            // UserDefineFeeAccountEntity is a separate type. For example, a fee row with only Ud27
            // set to 5 is kept, while one with every text field empty and Ud26 to Ud31 at 0 is
            // dropped.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud2) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud3) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud4) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud5) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud6) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud7) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud8) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud9) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud10) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud11) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud12) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud13) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud14) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud15) &&
                    userdefine.BillDIY_Ud16 == null &&
                    userdefine.BillDIY_Ud17 == null &&
                    userdefine.BillDIY_Ud18 == null &&
                    userdefine.BillDIY_Ud19 == null &&
                    userdefine.BillDIY_Ud20 == null &&
                    userdefine.BillDIY_Ud21 == null &&
                    userdefine.BillDIY_Ud22 == null &&
                    userdefine.BillDIY_Ud23 == null &&
                    userdefine.BillDIY_Ud24 == null &&
                    userdefine.BillDIY_Ud25 == null &&
                    userdefine.BillDIY_Ud26 == 0 &&
                    userdefine.BillDIY_Ud27 == 0 &&
                    userdefine.BillDIY_Ud28 == 0 &&
                    userdefine.BillDIY_Ud29 == 0 &&
                    userdefine.BillDIY_Ud30 == 0 &&
                    userdefine.BillDIY_Ud31 == 0 &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud32)

                    )
                return null;
            return userdefine;

        }

        /// <summary>
        /// 检测自定义表头是否全部为空
        /// </summary>
        /// <param name="userdefine"></param>
        /// <returns></returns>
        private UserDefineBillIndexEntity doCheckUserDefineIndex(UserDefineBillIndexEntity userdefine)
        {
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud2) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud3) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud4) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud5) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud6) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud7) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud8) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud9) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud10) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud11) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud12) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud13) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud14) &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud15) &&
                    userdefine.BillDIY_Ud16 == null &&
                    userdefine.BillDIY_Ud17 == null &&
                    userdefine.BillDIY_Ud18 == null &&
                    userdefine.BillDIY_Ud19 == null &&
                    userdefine.BillDIY_Ud20 == null &&
                    userdefine.BillDIY_Ud21 == null &&
                    userdefine.BillDIY_Ud22 == null &&
                    userdefine.BillDIY_Ud23 == null &&
                    userdefine.BillDIY_Ud24 == null &&
                    userdefine.BillDIY_Ud25 == null &&
                    userdefine.BillDIY_Ud26 == 0 &&
                    userdefine.BillDIY_Ud27 == 0 &&
                    userdefine.BillDIY_Ud28 == 0 &&
                    userdefine.BillDIY_Ud29 == 0 &&
                    userdefine.BillDIY_Ud30 == 0 &&
                    userdefine.BillDIY_Ud31 == 0 &&
                    string.IsNullOrEmpty(userdefine.BillDIY_Ud32)

                    )
                return null;
            return userdefine;

        }

        /// <summary>
        /// 自定义保存列
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="index"></param>
        /// <param name="details"></param>
        public void CustomColumnsBeforePromoSave(long billnumberid, int billtype, UserDefineBillIndexEntity index, List<UserDefineBillDetailEntity> details)
        {
            // This saves the before-promotion copy of the custom header and line fields. Ud32 is
            // passed through as received, with no date reformatting. Only directions 0 and 1 are
            // saved.
            if (index != null)
            {
                int indexResult = 0;
                try
                {
                    SqlDbParameters paras = new SqlDbParameters();
                    paras.Add("@BillnumberId", billnumberid);
                    paras.Add("@BillType", billtype);
                    paras.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    paras.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    paras.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    paras.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    paras.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    paras.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    paras.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    paras.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    paras.Add("@BillDIY_Ud9", index.BillDIY_Ud9);
                    paras.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    paras.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    paras.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    paras.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    paras.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    paras.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    paras.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    paras.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    paras.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    paras.Add("@BillDIY_Ud19", index.BillDIY_Ud19);
                    paras.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    paras.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    paras.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    paras.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    paras.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    paras.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    paras.Add("@BillDIY_Ud26", index.BillDIY_Ud26);
                    paras.Add("@BillDIY_Ud27", index.BillDIY_Ud27);
                    paras.Add("@BillDIY_Ud28", index.BillDIY_Ud28);
                    paras.Add("@BillDIY_Ud29", index.BillDIY_Ud29);
                    paras.Add("@BillDIY_Ud30", index.BillDIY_Ud30);
                    paras.Add("@BillDIY_Ud31", index.BillDIY_Ud31);
                    paras.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    // A header failure here reports the same text as the normal custom header
                    // save, so the message alone does not tell which of the two copies failed.
                    indexResult = IDbContext.Execute("GP_InsertCustom_BeforePromo_BillIndex", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                if (indexResult == -5)
                {
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            //保存表体自定义
            if (details != null)
            {
                //收入明细
                string[] detailsColumns = new string[]
                {
                "ID", "InOrOut", "BillDIY_Ud1", "BillDIY_Ud2", "BillDIY_Ud3", "BillDIY_Ud4", "BillDIY_Ud5", "BillDIY_Ud6", "BillDIY_Ud7", "BillDIY_Ud8", "BillDIY_Ud9", "BillDIY_Ud10", "BillDIY_Ud11", "BillDIY_Ud12", "BillDIY_Ud13", "BillDIY_Ud14", "BillDIY_Ud15", "BillDIY_Ud16", "BillDIY_Ud17", "BillDIY_Ud18", "BillDIY_Ud19", "BillDIY_Ud20", "BillDIY_Ud21", "BillDIY_Ud22", "BillDIY_Ud23", "BillDIY_Ud24", "BillDIY_Ud25", "BillDIY_Ud26", "BillDIY_Ud27", "BillDIY_Ud28", "BillDIY_Ud29", "BillDIY_Ud30", "BillDIY_Ud31", "BillDIY_Ud32"
                };
                // This table lists the same 34 columns as CustomColumnsSave: ID and InOrOut,
                // followed by Ud1 to Ud32.
                DataTable dt = new DataTable();
                foreach (string key in detailsColumns)
                {
                    dt.Columns.Add(key);
                }
                int inResult = 0;
                var inOrOutDetails = details.Where(item => item.InOrOut == 0);
                if (inOrOutDetails != null && inOrOutDetails.Count() > 0)
                {
                    // Before-promotion detail rows get their IDs from the stored procedure's
                    // output starting value, not from __RowIndex. Rows are then numbered in the
                    // order the list is enumerated. For example, a start of 501 with three rows
                    // gives 501, 502 and 503.
                    int DetailID = 0;
                    // The starting ID is fetched inside the bill transaction, so the procedure
                    // sees the lines this transaction has already written for the bill.
                    SqlDbParameters paras1 = new SqlDbParameters();
                    paras1.Add("@BillNumberId", billnumberid);
                    paras1.Add("@BillType", billtype);
                    // @IsBeforePromo 1 and @IOMode 0 request the start for income lines; the
                    // consumption block below sends @IOMode 1.
                    paras1.Add("@IsBeforePromo", 1);
                    paras1.Add("@IOMode", 0);
                    // This is an output parameter. It is read back after the call with Get<int>.
                    paras1.Add("@DetailID", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_GetBillItemsMinAutoId", paras1, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // DetailID is read back only after Execute returns. It then grows by one per
                    // row and is not used after the loop.
                    DetailID = paras1.Get<int>("@DetailID");
                    // Unlike CustomColumnsSave, rows whose fields are all empty are not skipped
                    // here. Every row uses up an ID, so the numbering stays aligned with the bill
                    // lines.
                    foreach (var id in inOrOutDetails)
                    {
                        DataRow dr = dt.NewRow();
                        // Post-increment stores the current value and then adds 1, so the first
                        // row gets exactly the value the procedure returned.
                        dr["ID"] = DetailID++;
                        dr["InOrOut"] = 0;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt);
                        // No @InorOut parameter is sent here; each row's InOrOut column is the
                        // only place the direction appears.
                        inResult = IDbContext.Execute("GP_InsertCustom_BeforePromo_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        // Unlike the line batches of CustomColumnsSave, the database message is
                        // not added to the user-facing text here.
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
                //消耗明细
                var costDetails = details.Where(item => item.InOrOut == 1);
                if (costDetails != null && costDetails.Count() > 0)
                {
                    dt = new DataTable();
                    foreach (string key in detailsColumns)
                    {
                        dt.Columns.Add(key);
                    }
                    // The consumption lines ask for their own starting ID with IOMode 1. The
                    // numbering for these lines is independent of the income lines.
                    int DetailID = 0;
                    SqlDbParameters paras1 = new SqlDbParameters();
                    paras1.Add("@BillNumberId", billnumberid);
                    paras1.Add("@BillType", billtype);
                    paras1.Add("@IsBeforePromo", 1);
                    paras1.Add("@IOMode", 1);
                    paras1.Add("@DetailID", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_GetBillItemsMinAutoId", paras1, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // For example, if the procedure returns 20 for IOMode 1, consumption rows get
                    // 20, 21 and so on, whatever IDs the income rows received.
                    DetailID = paras1.Get<int>("@DetailID");
                    foreach (var id in costDetails)
                    {
                        DataRow dr = dt.NewRow();
                        dr["ID"] = DetailID++;
                        dr["InOrOut"] = 1;
                        dr["BillDIY_Ud1"] = id.BillDIY_Ud1;
                        dr["BillDIY_Ud2"] = id.BillDIY_Ud2;
                        dr["BillDIY_Ud3"] = id.BillDIY_Ud3;
                        dr["BillDIY_Ud4"] = id.BillDIY_Ud4;
                        dr["BillDIY_Ud5"] = id.BillDIY_Ud5;
                        dr["BillDIY_Ud6"] = id.BillDIY_Ud6;
                        dr["BillDIY_Ud7"] = id.BillDIY_Ud7;
                        dr["BillDIY_Ud8"] = id.BillDIY_Ud8;
                        dr["BillDIY_Ud9"] = id.BillDIY_Ud9;
                        dr["BillDIY_Ud10"] = id.BillDIY_Ud10;
                        dr["BillDIY_Ud11"] = id.BillDIY_Ud11;
                        dr["BillDIY_Ud12"] = id.BillDIY_Ud12;
                        dr["BillDIY_Ud13"] = id.BillDIY_Ud13;
                        dr["BillDIY_Ud14"] = id.BillDIY_Ud14;
                        dr["BillDIY_Ud15"] = id.BillDIY_Ud15;
                        dr["BillDIY_Ud16"] = id.BillDIY_Ud16;
                        dr["BillDIY_Ud17"] = id.BillDIY_Ud17;
                        dr["BillDIY_Ud18"] = id.BillDIY_Ud18;
                        dr["BillDIY_Ud19"] = id.BillDIY_Ud19;
                        dr["BillDIY_Ud20"] = id.BillDIY_Ud20;
                        dr["BillDIY_Ud21"] = id.BillDIY_Ud21;
                        dr["BillDIY_Ud22"] = id.BillDIY_Ud22;
                        dr["BillDIY_Ud23"] = id.BillDIY_Ud23;
                        dr["BillDIY_Ud24"] = id.BillDIY_Ud24;
                        dr["BillDIY_Ud25"] = id.BillDIY_Ud25;
                        dr["BillDIY_Ud26"] = id.BillDIY_Ud26;
                        dr["BillDIY_Ud27"] = id.BillDIY_Ud27;
                        dr["BillDIY_Ud28"] = id.BillDIY_Ud28;
                        dr["BillDIY_Ud29"] = id.BillDIY_Ud29;
                        dr["BillDIY_Ud30"] = id.BillDIY_Ud30;
                        dr["BillDIY_Ud31"] = id.BillDIY_Ud31;
                        dr["BillDIY_Ud32"] = id.BillDIY_Ud32;
                        dt.Rows.Add(dr);
                    }
                    try
                    {
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@BillnumberId", billnumberid);
                        paras.Add("@BillType", billtype);
                        paras.Add("@tb", dt);
                        inResult = IDbContext.Execute("GP_InsertCustom_BeforePromo_BillDetail", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                    if (inResult == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }
        }
        /// <summary>
        /// 获取单据自定义列
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="obj"></param>
        public void GetCustomColumns<T>(long billnumberid, BillType billtype, T obj)
        {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@billNumberID", billnumberid);
            // The same parameter object serves all three queries. The header query runs before
            // @InOrOut is added, so it receives only the bill key.
            paras.Add("@BillType", billtype);

            // The reads pass no transaction. This method reads through the context without joining
            // the bill transaction.
            var indexqueryResult = IDbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryCustom_BillIndex]", paras, null, null, CommandType.StoredProcedure);

            paras.Add("@InOrOut", 0);
            // Lines of both directions, 0 and 1, are merged into one list, with income lines
            // first.
            List<UserDefineBillDetailEntity> detailqueryResult = IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", paras, null, true, null, CommandType.StoredProcedure).ToList();

            // @InOrOut is added a second time, now with value 1. The consumption query relies on
            // the collection sending this newer value under that name.
            paras.Add("@InOrOut", 1);
            // ToList materialises each query before the next one is issued, and AddRange appends
            // the consumption lines after the income lines.
            detailqueryResult.AddRange(IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryCustom_BillDetail]", paras, null, true, null, CommandType.StoredProcedure).ToList());

            // The results are assigned through reflection, and only when the target has both
            // UserDefineIndex and UserDefineDetail. Otherwise the queries run but nothing is set.
            PropertyInfo indexprop = obj.GetType().GetProperty("UserDefineIndex");
            // GetProperty looks at obj's runtime type, so properties declared on a derived class
            // are found even when T is a base type or object.
            PropertyInfo detailprop = obj.GetType().GetProperty("UserDefineDetail");
            if (indexprop != null && detailprop != null)
            {
                // InvokeMember with SetProperty calls each property's public setter by name. When
                // the header query found no row, QueryFirstOrDefault's default is what gets
                // assigned. A property whose type cannot take the value makes the call throw at
                // run time.
                obj.GetType().InvokeMember(
                                            indexprop.Name,
                                            BindingFlags.SetProperty,
                                            null,
                                            obj,
                                            new object[] { indexqueryResult }
                                        );
                obj.GetType().InvokeMember(
                        detailprop.Name,
                        BindingFlags.SetProperty,
                        null,
                        obj,
                        new object[] { detailqueryResult }
                    );
            }
        }

        /// <summary>
        /// 获取单据前促自定义列
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <param name="obj"></param>
        public void GetBeforePromoCustomColumns<T>(long billnumberid, BillType billtype, T obj)
        {
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@billNumberID", billnumberid);
            paras.Add("@BillType", billtype);

            // This has the same shape as GetCustomColumns, but reads the before-promotion copies.
            var indexqueryResult = IDbContext.QueryFirstOrDefault<UserDefineBillIndexEntity>("[GP_QueryBeforePromoCustom_BillIndex]", paras, null, null, CommandType.StoredProcedure);

            paras.Add("@InOrOut", 0);
            List<UserDefineBillDetailEntity> detailqueryResult = IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryBeforePromoCustom_BillDetail]", paras, null, true, null, CommandType.StoredProcedure).ToList();

            paras.Add("@InOrOut", 1);
            detailqueryResult.AddRange(IDbContext.Query<UserDefineBillDetailEntity>("[GP_QueryBeforePromoCustom_BillDetail]", paras, null, true, null, CommandType.StoredProcedure).ToList());

            PropertyInfo indexprop = obj.GetType().GetProperty("UserDefineIndex");
            PropertyInfo detailprop = obj.GetType().GetProperty("UserDefineDetail");
            if (indexprop != null && detailprop != null)
            {
                // This method and GetCustomColumns set the same two properties, so calling both on
                // one object leaves only the values of the later call.
                obj.GetType().InvokeMember(
                                            indexprop.Name,
                                            BindingFlags.SetProperty,
                                            null,
                                            obj,
                                            new object[] { indexqueryResult }
                                        );
                obj.GetType().InvokeMember(
                        detailprop.Name,
                        BindingFlags.SetProperty,
                        null,
                        obj,
                        new object[] { detailqueryResult }
                    );
            }
        }

        /// <summary>
        /// 处理存在价格政策返利促销时的单据价格跟踪
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="billnumberid">单据标识</param>
        /// <param name="billdate">单据日期</param>
        /// <param name="bid">供应商</param>
        /// <param name="dealbid">相关方</param>
        /// <param name="kid">仓库</param>
        /// <param name="cid">客户</param>
        /// <param name="sid">职员</param>
        /// <param name="eid">经营单位</param>
        public void DealPromotePrice(int billtype, long billnumberid, string billdate, int bid, int dealbid, int kid, int cid, int sid, int eid)
        {
            try
            {
                // A flag of 0 uses the supplier. Any other value, including the -1 returned when
                // no configuration row matches, passes dealbid.
                int btypeFlag = GetBtypeFlag(billtype); //获取使用供应商还是相关方的标识
                // The flag lookup runs inside the same try, so a failure in GetBtypeFlag also ends
                // in the price-tracking error.
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@BillnumberID", billnumberid);
                paras.Add("@BillType", billtype);
                paras.Add("@BillDate", billdate);
                // For example, with bid 12 and dealbid 30, a flag of 0 sends 12, and a flag of 1
                // or -1 sends 30.
                paras.Add("@BID", btypeFlag == 0 ? bid : dealbid);
                paras.Add("@KID", kid);
                paras.Add("@SID", sid);
                paras.Add("@EID", eid);
                paras.Add("@CID", cid);
                // The flag is passed as well, so the procedure receives -1 when no configuration
                // row matched.
                paras.Add("@BtypeFlag", btypeFlag);
                IDbContext.Execute("Gp_AuditingPriceTrack", paras, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Price-tracking errors are logged and then raised as a single bill error.
                BillHandleResultException.ThrowError(true, "价格跟踪处理失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 获取使用供应商还是相关方字段的标识
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns>0代表使用供应商 1代表使用相关方</returns>
        private int GetBtypeFlag(int billtype)
        {
            // This reads the buy flag when the bill type is set up for buy-side tracking, and the
            // sale flag when it is set up for sale-side tracking. Only the first row returned is
            // used.
            var sql = @"SELECT Value as Type FROM dbo.Bas_PriceTrackConfig
                 WHERE Name='BuyBtypeFlag' AND EXISTS(SELECT 1 FROM dbo.Bas_PriceTrackNameBillSet WHERE billtype=@billtype AND GetSetType=1 AND BuySaleType=1)
                 OR Name='SaleBtypeFlag'AND EXISTS(SELECT 1 FROM dbo.Bas_PriceTrackNameBillSet WHERE billtype=@billtype AND GetSetType=1 AND BuySaleType=2)";
            // In T-SQL, AND binds tighter than OR. The WHERE therefore reads as (BuyBtypeFlag and
            // the bill type is set up with BuySaleType 1) or (SaleBtypeFlag and it is set up with
            // BuySaleType 2). A type set up both ways can match two rows.
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@billtype", billtype);
            // The query runs as text inside the bill transaction. It has no ORDER BY, so when two
            // rows match, the database decides which one FirstOrDefault sees.
            var trackConfigRow = IDbContext.Query(sql, paras, IDbContext.Transaction, false, null, CommandType.Text).FirstOrDefault();
            //给默认值
            if (trackConfigRow == null) return -1;
            // Value is converted with Convert.ToInt32, so a stored "1" gives 1. A non-numeric
            // value throws, and because DealPromotePrice calls this inside its try, that ends in
            // the price-tracking error.
            return Convert.ToInt32(trackConfigRow.Type);
        }

        /// <summary>
        /// Turns one line's promotion IDs into PromotionEntity objects appended to the caller's
        /// list; nothing is written to the database. A null or empty promotionids adds nothing.
        /// </summary>
        public void AppendPromotionToTable(List<PromotionEntity> promotionDt, string promotionids,
            long billNumberId, int rowNumber)
        {
            if (string.IsNullOrEmpty(promotionids)) return;
            // Promotion IDs are comma-separated, with empty entries ignored. A non-numeric entry
            // makes Convert.ToInt32 throw. All promotions of one line share that line's ShowOrder,
            // and their ID is left at 0.
            List<string> promotionList = promotionids.Split(',').Where(i => !string.IsNullOrEmpty(i)).ToList();
            // For "5,,7" the list is [5, 7], so two entities are added, with PromotionID 5 and 7,
            // and both get ShowOrder equal to rowNumber.
            for (int i = 0; i < promotionList.Count; i++)
            {
                promotionDt.Add(new PromotionEntity
                {
                    BillNumberId = billNumberId,
                    ID = 0,
                    PromotionID = Convert.ToInt32(promotionList[i]),
                    ShowOrder = rowNumber
                });
            }
        }

        /// <summary>
        /// Appends reminder text about member points and stored-value balances to okResultMsg. It
        /// reads settings and card rows but writes nothing to the database.
        /// </summary>
        public void CheckVipJF(int vipcardid, List<ATypeDetailEntity> multAtype, ref string okResultMsg)
        {
            // ChangeJF and jf stay 0 unless a points row is found, and they are read only inside
            // that branch.
            decimal ChangeJF = 0;
            decimal jf = 0;
            // A card ID of 0 or less skips the points notice, but not the balance checks on the
            // payment rows below.
            if (vipcardid > 0)
            {
                // The available points are the accumulated points plus the opening points,
                // counting null as 0. Cards whose type does not have ifPoint=1 return no row, and
                // then no points notice is added.
                string sql = @"SELECT TOP 1 ISNULL(TotalCent,0)+ISNULL(BeginCent,0) AS TotalCent,VipCardCode FROM Bas_VipCard a,Bas_VipCardType b
                    WHERE a.ID=@vipcardid AND a.VipCardTypeID=b.VipCardTypeID AND b.ifPoint=1";
                SqlDbParameters paras = new SqlDbParameters();
                paras.Add("@vipcardid", vipcardid);
                // The points query runs in the bill transaction and returns at most one row
                // because of TOP 1.
                var vipcard = IDbContext.QueryFirstOrDefault(sql, paras, IDbContext.Transaction, null, null);

                // result starts empty, so when no points row is found the append below adds
                // nothing to the message.
                var result = string.Empty;
                if (vipcard != null)
                {
                    sql = @"select Value from Sys_Userconfig where ConfigName='VipJfChangeNumber' ";
                    // The threshold is read on every call, with no parameters, and is then
                    // converted with Convert.ToDecimal.
                    var vipChangeJFValue = IDbContext.QueryFirstOrDefault(sql, null, IDbContext.Transaction, null, null);
                    // The redemption threshold is read from the VipJfChangeNumber user setting.
                    ChangeJF = Convert.ToDecimal(vipChangeJFValue.Value);
                    // jf is the combined accumulated and opening points from the query. A card
                    // with 800 accumulated and 200 opening points is compared with the threshold
                    // as 1000.
                    jf = vipcard.TotalCent;
                    // The redemption reminder appears only when the VipJfChangeHip setting is on
                    // and the points reach the threshold. Otherwise only the balance is reported.
                    // N0 shows whole points, so 1234.6 becomes 1,235.
                    if (UserConfigSetting.VipJfChangeHip && jf >= ChangeJF)
                    {
                        result = string.Format("\n〖您的会员卡（{0}）目前累计积分是：{1}，已满足积分兑换条件，请提醒客户！〗", vipcard.VipCardCode, jf.ToString("N0"));
                    }
                    else
                    {
                        result = string.Format("\n〖您的会员卡（{0}）目前累计积分是：{1}！〗", vipcard.VipCardCode, jf.ToString("N0"));
                    }
                }
                // Notices are appended to the caller's success message, each starting on a new
                // line.
                okResultMsg += result;
            }
            // Each payment row is checked separately, so two rows charged to the same card add two
            // balance reminders.
            foreach (ATypeDetailEntity atype in multAtype)
            {
                if (!string.IsNullOrEmpty(atype.VipCardCode) && atype.VipId > 0)
                {
                    // Stored-value balances are checked only for payment rows that have both a
                    // card code and a card ID, and only when the VipOverage setting is on.
                    if (UserConfigSetting.VipOverage)
                    {
                        // The balance is read by each row's VipId, which can be a different card
                        // from the vipcardid used for the points notice.
                        string sql = @"SELECT BalanceChargeMoney FROM dbo.Bas_VipCard where ID=@vipcardid";
                        SqlDbParameters paras = new SqlDbParameters();
                        paras.Add("@vipcardid", atype.VipId);
                        var vipcard = IDbContext.QueryFirstOrDefault(sql, paras, IDbContext.Transaction, null, null);
                        decimal balancechargemoney = Convert.ToDecimal(vipcard.BalanceChargeMoney);
                        // A low-balance reminder is added when the balance is below
                        // VipLowerNumber.
                        if (balancechargemoney < UserConfigSetting.VipLowerNumber)
                        {
                            // The test is strictly less than. With VipLowerNumber 50, a balance of
                            // 35 adds the reminder, while a balance of exactly 50 does not. Both
                            // amounts are formatted with ToTotalDiaplay.
                            okResultMsg += string.Format("\n〖您的会员卡（{0}）储值余额【{1}】元低于【{2}】元，请及时充值！", atype.VipCardCode, balancechargemoney.ToTotalDiaplay(), UserConfigSetting.VipLowerNumber.ToTotalDiaplay());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存附件的归属
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="annexids"></param>
        /// <param name="billnumberid"></param>
        public void SaveAnnex(BillType billtype, string annexids, long billnumberid)
        {
            // A blank attachment value means there is nothing to link.
            if (string.IsNullOrWhiteSpace(annexids))
                return;
            // The whole annexids string is used as one BillGuid. The file rows are limited to the
            // current session's EID and the bill type, but the log rows are matched only by the
            // GUID.
            var sql = @"UPDATE Bill_AttachFiles SET BillNumberId=@BillNumberId WHERE BillGuid =@BillGuid AND EID =@EID  AND BillType =@BillType 
                         UPDATE Bill_AttachFiles_Log SET BillNumberId = @BillNumberId WHERE FileGUID =@BillGuid";
            SqlDbParameters paras = new SqlDbParameters();

            paras.Add("@BillType", (int)billtype);
            paras.Add("@BillNumberId", billnumberid);
            paras.Add("@BillGuid", annexids);
            // EID is taken from SessionManager.EID at call time. File rows with the same GUID
            // under another EID are left unlinked.
            paras.Add("@EID", SessionManager.EID);
            // Both UPDATE statements run as one command inside the bill transaction, before the
            // WithFile flag is recomputed.
            IDbContext.Execute(sql, paras, IDbContext.Transaction);
            // The WithFile flag on the index table is recomputed after linking.
            UpdateTableFile(billtype, billnumberid);
        }
        /// <summary>
        /// 更新表，修改表中的是否包含附件
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billnumberid"></param>
        public void UpdateTableFile(BillType billtype, long billnumberid)
        {
            // The index table name is formatted into the SQL text, because table names cannot be
            // passed as parameters; only the bill key is parameterised.
            string indextableName = BillTypeOfTable.GetIndexTable(billtype);
            // WithFile is set to 1 when any attachment row exists for this bill, and to 0
            // otherwise. Both branches update the same index table.
            var sql = string.Format(@"IF EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillType = @BillType and BillNumberId =@BillNumberId)
                        begin
                            UPDATE {0} set WithFile = 1 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end
                        else
                        begin
                            UPDATE {1} set WithFile = 0 where BillType = @BillType and BillNumberId =@BillNumberId;
                        end", indextableName, indextableName);
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@BillType", (int)billtype);
            paras.Add("@BillNumberId", billnumberid);
            // Only Bill_AttachFiles rows are counted, so rows in Bill_AttachFiles_Log do not
            // affect WithFile.
            IDbContext.Execute(sql, paras, IDbContext.Transaction);
        }
        /// <summary>
        /// 保存web端序列号index表里的billnumberid
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="billguid"></param>
        /// <param name="billnumberid"></param>
        public void SaveBillSes(BillType billtype, string billguid, long billnumberid)
        {
            // This links serial-number entries that were saved under the web bill's GUID to the
            // saved bill ID.
            var sql = @"UPDATE bill_SES SET BillNumberId=@BillNumberId WHERE BillGuid =@BillGuid AND BillType =@BillType ";
            // An UPDATE that matches no rows changes nothing and raises no error, so a bill with
            // no web serial entries passes through without effect.
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@BillType", (int)billtype);
            paras.Add("@BillNumberId", billnumberid);
            paras.Add("@BillGuid", billguid);
            IDbContext.Execute(sql, paras, IDbContext.Transaction);
        }


        /// <summary>
        /// 采购收货（含列表采购订单生成采购收货）、采购退货单审核时
        /// 网页端：根据系统选项页面控制是否自动更新商品信息中预制销售价
        /// 客户端：由系统选项中页面控制
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        public void BuyBillUpdatePtypePreSalePrice(long billnumberid, BillType billType)
        {
            // Purchase refunds and sale deliveries follow the buybillpassautoupdatesaleprice
            // setting, which must be the string "1". Receipts and pretend purchase bills follow
            // the PacketAndReceiveBillPassAutoUpdateSalePrice flag. Any other bill type does
            // nothing here.
            if (((billType == BillType.BUY_VCHTYPE || billType == BillType.BUYGOODS_EXCHANGE_VCHTYPE) && UserConfigSetting.buybillpassautoupdatesaleprice == "1") || ((billType == BillType.PACKET_VCHTYPE || billType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
             && UserConfigSetting.PacketAndReceiveBillPassAutoUpdateSalePrice))
            {
                string detailtableName = BillTypeOfTable.GetDetailTable(billType);
                // The same price column is placed in all fourteen price expressions.
                string sumprice = GetColumnNameByType(billType);
                // Only purchase receipts and sale deliveries have a direction column. For those,
                // only lines with inorout=0 take part.
                string condition = billType == BillType.PACKET_VCHTYPE || billType == BillType.BUYGOODS_EXCHANGE_VCHTYPE ? " and inorout=0 " : "";
                // The pretend purchase bills key their lines by uid. The other bills use muid.
                // Subquery C groups on this column and joins it to A.UID.
                string uniquekey = billType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE ? "uid" : "muid";
                // The pretend bills keep their lines in a second detail table. Both the subquery
                // and the cache insert must read from that table.
                if (billType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
                {
                    detailtableName = BillTypeOfTable.GetDetailTable2(billType);
                }
                // The join to the index table is needed only by the IfTrashInStock filter below.
                // The filter names alias b, so the join must be kept whenever the filter is.
                string join = (billType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE) ? $" inner join {BillTypeOfTable.GetIndexTable(billType)} b on a.billnumberid=b.billnumberid and a.billtype=b.billtype " : "";
                // For pretend bills, lines are kept when the bill has IfTrashInStock=0. When
                // IfTrashInStock=1, a line is kept only if its FinishType is not 2.
                condition += (billType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE) ? " and (b.IfTrashInStock=0 or (b.IfTrashInStock=1 and a.FinishType<>2)) " : "";
                // Gift lines on purchase refunds and sale deliveries are left out, so their price
                // does not drive sale prices.
                condition += (billType == BillType.BUY_VCHTYPE || billType == BillType.BUYGOODS_EXCHANGE_VCHTYPE) ? " and a.isgift=0 " : "";
                // Each price column is rebuilt from the bill's unit price as price × UnitRate / (1
                // − rate/100), where the rate comes from Bas_PType_GrossProfitRate. For example, a
                // unit price of 80 with UnitRate 1 and a rate of 20 gives 80 / 0.8 = 100. A
                // UnitRate of 12 gives 1200. When the rate is null, F_RoundPrice yields null and
                // the old price is kept. Only product/unit pairs that have a row in the rate table
                // are touched, because that table is joined with an inner join.
                var sql = string.Format(@"update A set 
				             A.PreSalePrice1=case when DBO.F_RoundPrice(B.PreSalePrice1) is null then A.PreSalePrice1 else DBO.F_RoundPrice(C.{0}*A.UnitRate/(1-B.PreSalePrice1/100)) end,
				             A.PreSalePrice2=case when DBO.F_RoundPrice(B.PreSalePrice2) is null then A.PreSalePrice2 else DBO.F_RoundPrice(C.{1}*A.UnitRate/(1-B.PreSalePrice2/100)) end,
				             A.PreSalePrice3=case when DBO.F_RoundPrice(B.PreSalePrice3) is null then A.PreSalePrice3 else DBO.F_RoundPrice(C.{2}*A.UnitRate/(1-B.PreSalePrice3/100)) end,
				             A.PreSalePrice4=case when DBO.F_RoundPrice(B.PreSalePrice4) is null then A.PreSalePrice4 else DBO.F_RoundPrice(C.{3}*A.UnitRate/(1-B.PreSalePrice4/100)) end,
				             A.PreSalePrice5=case when DBO.F_RoundPrice(B.PreSalePrice5) is null then A.PreSalePrice5 else DBO.F_RoundPrice(C.{4}*A.UnitRate/(1-B.PreSalePrice5/100)) end,
				             A.PreSalePrice6=case when DBO.F_RoundPrice(B.PreSalePrice6) is null then A.PreSalePrice6 else DBO.F_RoundPrice(C.{5}*A.UnitRate/(1-B.PreSalePrice6/100)) end,
				             A.PreSalePrice7=case when DBO.F_RoundPrice(B.PreSalePrice7) is null then A.PreSalePrice7 else DBO.F_RoundPrice(C.{6}*A.UnitRate/(1-B.PreSalePrice7/100)) end,
				             A.PreSalePrice8=case when DBO.F_RoundPrice(B.PreSalePrice8) is null then A.PreSalePrice8 else DBO.F_RoundPrice(C.{7}*A.UnitRate/(1-B.PreSalePrice8/100)) end,
				             A.PreSalePrice9=case when DBO.F_RoundPrice(B.PreSalePrice9) is null then A.PreSalePrice9 else DBO.F_RoundPrice(C.{8}*A.UnitRate/(1-B.PreSalePrice9/100)) end,
				             A.PreSalePrice10=case when DBO.F_RoundPrice(B.PreSalePrice10) is null then A.PreSalePrice10 else DBO.F_RoundPrice(C.{9}*A.UnitRate/(1-B.PreSalePrice10/100)) end,
				             A.RetailPrice=case when DBO.F_RoundPrice(B.RetailPrice) is null then A.RetailPrice else DBO.F_RoundPrice(C.{10}*A.UnitRate/(1-B.RetailPrice/100)) end,
				             A.LowSalePrice=case when DBO.F_RoundPrice(B.LowSalePrice) is null then A.LowSalePrice else DBO.F_RoundPrice(C.{11}*A.UnitRate/(1-B.LowSalePrice/100)) end,
				             A.TopSalePrice=case when DBO.F_RoundPrice(B.TopSalePrice) is null then A.TopSalePrice else DBO.F_RoundPrice(C.{12}*A.UnitRate/(1-B.TopSalePrice/100)) end,
				             A.ReferCostPrice=case when DBO.F_RoundPrice(B.ReferCostPrice) is null then A.ReferCostPrice else DBO.F_RoundPrice(C.{13}*A.UnitRate/(1-B.ReferCostPrice/100)) end
				             from Bas_PType_Price A
				             inner join Bas_PType_GrossProfitRate B on A.PID=B.PID AND A.UID=B.UID
				             inner join (select * from {14} where id in (select max(a.id) from {15} a {16} where a.billnumberid=@intBillNumberID and a.billtype=@intBillType {17} group by a.pid,a.{18})) C on A.PID=C.PID and A.UID=C.{19};", sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, sumprice, detailtableName, detailtableName, join, condition, uniquekey, uniquekey);
                var paras = new { intBillNumberID = billnumberid, intBillType = billType };
                // The update runs before the cache insert, and both use the same anonymous
                // parameters, so they filter on the same bill ID and type.
                IDbContext.Execute(sql, paras, IDbContext.Transaction);
                // This queues every product touched by the update into BaseInfoCacheTemp with
                // BaseType 1. It uses the same table, join and filter as the update, so the two
                // sets of products match. If you change the filter in one statement, change it in
                // the other too.
                IDbContext.Execute($@"insert into BaseInfoCacheTemp (BaseType,ID) select 1,a.pid from {detailtableName} a {join} where a.billnumberid=@intBillNumberID and a.billtype=@intBillType {condition} group by a.pid,a.{uniquekey}", paras, IDbContext.Transaction);
            }
        }
        /// <summary>
        /// This maps a bill type to the detail column that gives the unit price for the sale-price
        /// update. Types not listed get an empty string. Only the listed types pass the guard in
        /// BuyBillUpdatePtypePreSalePrice.
        /// </summary>
        private string GetColumnNameByType(BillType billType)
        {
            // result starts empty and stays empty for any type not named in the switch.
            string result = "";
            // PACKET_VCHTYPE and BUY_VCHTYPE read SumSharedPrice, BUYGOODS_EXCHANGE_VCHTYPE reads
            // DiscountPrice, and the two types that use the second detail table read CostPrice.
            switch (billType)
            {
                case BillType.PACKET_VCHTYPE:
                case BillType.BUY_VCHTYPE:
                    result = "SumSharedPrice";
                    break;
                case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                    result = "DiscountPrice";
                    break;
                case BillType.SELFMADE_RECEIVEBILL_VCHTYPE:
                case BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:
                    result = "CostPrice";
                    break;
                default:
                    break;
            }
            return result;
        }
    }
}
