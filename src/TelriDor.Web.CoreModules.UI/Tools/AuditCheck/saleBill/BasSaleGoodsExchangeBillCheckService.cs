/*
 * Runs the batch-audit path for sale goods exchange bills. CheckBacthAduit loads the index record
 * and checks employee, department, BID, DealBID, and both the KInID and KOutID stock IDs,
 * returning at the first failure. A bill that passes every check goes to Auditing, which reloads
 * it, maps its header with AutoMapper and builds both detail lists by hand from DetailsOut and
 * DetailsIn before running the shared verification. A passing result marked WaitAudit leads to
 * MakerPass, which requests the maker audit, writes operation logs and, for drafts with
 * auto-posting enabled, posts the bill. Failures come back as an AuditResult rather than as a
 * thrown exception.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill
{
    /// <summary>
    /// <para>************************************************</para>
    /// <para>* 功能描述:销售换货单批量审核基础检测逻辑实现类</para>
    /// <para>* 创始时间：2018-03-27 17:54</para>
    /// </summary>
    [IocServiceNamed("SALEGOODS_EXCHANGE_VCHTYPE_AUDIT")]
    public class BasSaleGoodsExchangeBillCheckService : CommonCheckAudit, ICheckBasInfoAppProvider, ITransientDependency
    {
        /// <summary>
        /// 检测单据前进行基础检测
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult CheckBacthAduit(long BillNumberID, int billtype, IDbContext db)
        {
            // A null index record means the bill could not be read and returns the inherited Error
            // message.
            BillIndexDto basInfo = CheckBasInfo(BillNumberID, billtype, db);
            AuditResult res = new AuditResult();
            string msg = "";
            if (basInfo == null) { res.Issuccess = false; res.Message = Error; return res; }

            // The checks run in a fixed order and only the first failure's msg is returned, so
            // later checks never run for that bill.
            if (!CheckEmployee(basInfo.BillCode, basInfo.EID, db, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckDepartment(basInfo.BillCode, basInfo.DID, db, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckBType(basInfo.BillCode, basInfo.BID, db, 0, out msg, false)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckBType(basInfo.BillCode, basInfo.DealBID, db, 1, out msg, false)) { res.Issuccess = false; res.Message = msg; return res; }

            // This bill type checks two stock IDs, KInID with argument 0 and KOutID with argument
            // 1.
            if (!CheckStock(basInfo.BillCode, basInfo.KInID, db, 0, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            if (!CheckStock(basInfo.BillCode, basInfo.KOutID, db, 1, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            // Audit status is checked after all the references and is the last gate before
            // Auditing.
            if (!CheckAuditStutas(basInfo.BillCode, basInfo.IfAudit, out msg)) { res.Issuccess = false; res.Message = msg; return res; }

            // Only a bill passing every check reaches Auditing, and its result is returned
            // unchanged.
            res = Auditing(basInfo.BillCode, basInfo.BillNumberID, db);
            return res;
        }

        /// <summary>
        /// 销售换货单审核
        /// </summary>
        /// <param name="BillCode"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public AuditResult Auditing(string BillCode, long billNumberID, IDbContext db)
        {
            AuditResult validateReult = new AuditResult();
            try
            {
                var modelApp = IocInstance.Resolve<ISaleGoodsExchangeBillAppService>();
                // The full bill is reloaded by number through the exchange application service; a
                // null bill or one with a non-positive number returns the inherited Error.
                var model = modelApp.LoadBill(billNumberID);
                if (model == null)
                {
                    validateReult.Issuccess = false;
                    validateReult.Message = Error;
                    return validateReult;
                }
                if (model.BillNumberID <= 0)
                {
                    validateReult.Issuccess = false;
                    validateReult.Message = Error;
                    return validateReult;
                }
                // The mapping is configured on every call and fills the header fields of
                // AuditingReasonParams; both detail lists are then set explicitly below.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<SaleGoodsExchangeBillOutput, AuditingReasonParams>();
                    configExpression.CreateMap<SaleGoodsExchangeBillDetailInput, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var collectReason = mapper.Map<AuditingReasonParams>(model);
                // Details is rebuilt field by field from DetailsOut, replacing whatever the mapper
                // put there, with FullName copied into Fullname and __RowIndex carried over
                // unchanged; a null DetailsOut makes Select throw ArgumentNullException, which the
                // catch below turns into the generic failure.
                collectReason.Details = model.DetailsOut.Select(a => new AuditingReasonDetailsParams
                {
                    Discount = a.Discount,
                    DiscountPrice = a.DiscountPrice,
                    Fullname = a.FullName,
                    IsGift = a.IsGift,
                    KID = a.KID,
                    MDiscountPrice = a.MDiscountPrice,
                    MPrice = a.MPrice,
                    MTaxPrice = a.MTaxPrice,
                    MUID = a.MUID,
                    PID = a.PID,
                    Qty = a.Qty,
                    PriceSource = a.PriceSource,
                    __RowIndex = a.__RowIndex
                }).ToList();
                // SourceDetails gets the same per-field copy from DetailsIn, e.g. a bill with two
                // DetailsOut rows and one DetailsIn row yields two Details entries and one
                // SourceDetails entry.
                collectReason.SourceDetails = model.DetailsIn.Select(a => new AuditingReasonDetailsParams
                {
                    Discount = a.Discount,
                    DiscountPrice = a.DiscountPrice,
                    Fullname = a.FullName,
                    IsGift = a.IsGift,
                    KID = a.KID,
                    MDiscountPrice = a.MDiscountPrice,
                    MPrice = a.MPrice,
                    MTaxPrice = a.MTaxPrice,
                    MUID = a.MUID,
                    PID = a.PID,
                    Qty = a.Qty,
                    PriceSource = a.PriceSource,
                    __RowIndex = a.__RowIndex
                }).ToList();
                // Verification sees the header plus both hand-built lists, and only a passing
                // result marked WaitAudit goes on to MakerPass.
                AuditResult result = AuditingVerify(model.BillCode, collectReason, db);
                //更改审核结果1、校验成功且不为直接审核则默认制单人审核2、校验失败
                if (result.Issuccess && result.AuditType == "WaitAudit")
                {
                    MakerPass(billNumberID, model);
                }
                return result;
            }
            catch (Exception)
            {
                // Any exception in the try ends here, including one thrown by MakerPass after
                // verification passed, and the message names the caller's BillCode.
                validateReult.Issuccess = false;
                validateReult.Message = "【" + BillCode + "】：单据信息存在错误，无法提交审核！";
                return validateReult;
            }
        }
        /// <summary>
        /// 制单人审核处理
        /// </summary>
        /// <param name="BillNumberId">单据编号</param>
        public void MakerPass(long BillNumberId, SaleGoodsExchangeBillOutput input)
        {
            // The maker audit is requested under the exchange bill type, and the Auditing log
            // entry that follows is written regardless of its outcome.
            MakerAuditResult maResult = IocInstance.Resolve<IBillAuditingActionManager>().MakerAudit(
                new AuditingWayOfMakerParams
                {
                    BillNumberID = BillNumberId,
                    BillType = BillType.SALEGOODS_EXCHANGE_VCHTYPE,
                    Maker = input.Maker,
                });
            //增加操作日志
            RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.Auditing, true);
            // AuditedPass is logged, and posting considered, only when the maker audit succeeds
            // and leaves the bill passed.
            if (maResult.IsSuccess() && maResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AuditedPass, true);
                //审核通过后草稿单据自动过账
                if (input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // The posting data is copied from the loaded bill, with BillDate converted
                    // through Convert.ToDateTime.
                    BillBatchPassInfoDetail passInfo = new BillBatchPassInfoDetail();
                    passInfo.BillNumberID = input.BillNumberID;
                    passInfo.BillType = input.BillType;
                    passInfo.BillCode = input.BillCode;
                    passInfo.BillDate = Convert.ToDateTime(input.BillDate);
                    passInfo.BillTime = input.BillTime;
                    passInfo.DealBID = input.DealBID;
                    passInfo.BID = input.BID;
                    passInfo.DID = input.DID;
                    passInfo.EID = input.EID;
                    passInfo.NTotalMoney = input.NTotalMoney;
                    // AutoPass is logged only when the batch post reports WithOk; otherwise the
                    // bill stays audited without that log entry.
                    if (BatchPassBill(PacketPassBill(passInfo), 0).Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID, input.DID, input.NTotalMoney, BillOperationType.AutoPass, false);
                    }
                }
            }
        }
    }
}
