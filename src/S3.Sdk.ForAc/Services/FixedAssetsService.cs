/*
 * Turns SDK request parameters into four kinds of bills and deletes bills in batches. Each Create
 * method maps its parameters to a service input through a private Assemble method and calls Save
 * on the matching application service. When Save reports WithOk, the method copies the returned id
 * onto the input and calls Pass; a WithAuditConfirm reply returns the id without Pass.
 * CreatePaymentBill and CreateGatheringBill first ask the matching add bill service which
 * referenced bills are posted, and keep only those detail rows. DeleteBills handles each bill
 * separately and collects successes and failures instead of stopping at the first error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using S3.Sdk.ForAc.Interface;
using S3.Sdk.ForAc.Models;
using TelriDor.Web.BillPublicService.Common;
using S3.Sdk.ForAc.Response;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.BillHelper;

namespace S3.Sdk.ForAc.Services
{
    /// <summary>
    /// Holds the four application services and the delete service for the object's lifetime. No
    /// method writes per-call state to the instance, so calls share only those services and the
    /// session values read from SessionManager.
    /// </summary>
    public class FixedAssetsService: IFixedAssetsService
    {
        /// <summary>
        /// Used only to generate a bill code when the caller leaves BillCode null or empty.
        /// </summary>
        protected IPublicAppService PublicAppService { get; }
        /// <summary>
        /// Also serves the other bill types: it answers the posting check in CreatePaymentBill, the
        /// GoodsBillID lookup in AssemblePaymentInput and the quote lookup in DeleteBills.
        /// </summary>
        protected TelriDor.Web.CoreModules.Application.Arap.PayAddBill.IPayAddBillAppService PayAddBillAppService { get; }
        protected TelriDor.Web.CoreModules.Application.Arap.PaymentBill.IPaymentBillAppService PaymentBillAppService { get; }
        protected TelriDor.Web.CoreModules.Application.Arap.GatheringBill.IGatheringBillAppService GatheringBillAppService { get; }
        /// <summary>
        /// Also serves CreateGatheringBill's posting check and the GoodsBillID lookup in
        /// AssembleGatheringInput.
        /// </summary>
        protected TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.IGatherAddBillAppService GatherAddBillAppService { get; }
        /// <summary>
        /// Unlike the services above, the constructor creates this one directly instead of
        /// resolving it. It performs every deletion in DeleteBills, including the deletion of bills
        /// returned by the quote lookup.
        /// </summary>
        protected BillDeleteService BillDeleteService;
        /// <summary>
        /// Services are resolved once from the Galbenia container when the object is built, so a new
        /// instance is needed to pick up different registrations.
        /// </summary>
        public FixedAssetsService()
        {
            PublicAppService = Galbenia.Dependency.IocManager.Instance
                .Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
            PayAddBillAppService =
                Galbenia.Dependency.IocManager.Instance.Resolve<TelriDor.Web.CoreModules.Application.Arap.PayAddBill.IPayAddBillAppService>();
            PaymentBillAppService =
                Galbenia.Dependency.IocManager.Instance.Resolve<TelriDor.Web.CoreModules.Application.Arap.PaymentBill.IPaymentBillAppService>();
            GatheringBillAppService = Galbenia.Dependency.IocManager.Instance
                .Resolve<TelriDor.Web.CoreModules.Application.Arap.GatheringBill.IGatheringBillAppService>();
            GatherAddBillAppService =
                Galbenia.Dependency.IocManager.Instance.Resolve<TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.IGatherAddBillAppService>();
            BillDeleteService = new BillDeleteService();
        }
        /// <summary>
        /// Save can end in three ways. A non-empty Errors list gives Code 400 with the first
        /// error's message. A Result gives either the new id (WithAuditConfirm, or WithOk followed
        /// by Pass) or Code 400 with its message. No errors and no Result gives Code 500 with a
        /// fixed message.
        /// </summary>
        public SdkResult<long> CreatePayAddBill(PayAddBillIndexParams payAddBillIndexParams)
        {
            var result = new SdkResult<long>();
            // The input starts with BillNumberId -1L and session values for SID and Maker.
            var input = AssemblePayAddInput(payAddBillIndexParams);
            var addResult = PayAddBillAppService.Save(input);
            // Errors is checked before Result, so a reply that carries both is reported as an
            // error and never passed.
            if (addResult.Errors != null && addResult.Errors.Any())
            {
                result.Code = 400;
                result.Message = addResult.Errors.First().ErrorMessage;
            }
            else if (addResult.Result != null)
            {
                // Returns the saved id without calling Pass.
                if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithAuditConfirm)
                {
                    result.MetaData = addResult.Result.BillNumberid;
                }
                else if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                {
                    // Pass receives the same input object, so the id from Save must be copied onto
                    // it first; otherwise the input would still carry the -1L set by
                    // AssemblePayAddInput.
                    input.BillNumberId = addResult.Result.BillNumberid;
                    result.MetaData = addResult.Result.BillNumberid;
                    PayAddBillAppService.Pass(input);
                }
                else
                {
                    // Any message type other than the two above counts as a rejection, and its
                    // message is returned with Code 400.
                    result.Code = 400;
                    result.Message = addResult.Result.Message;
                }
            }
            else
            {
                // Reached only when Save returns neither errors nor a Result.
                result.Code = 500;
                result.Message = "业务接口返回错误！请重试！";
            }
            return result;
        }
        public SdkResult<long> CreatePaymentBill(PaymentBillIndexParams paymentBillIndexParams)
        {
            var result = new SdkResult<long>();
            // Every detail must carry a GoodsBillNumberID, because .Value on a null one throws
            // before any service call. The query is lazy and runs once, in ToArray below.
            var goodsIds=paymentBillIndexParams.BillDetails.Select(a => a.GoodsBillNumberID.Value);
            // The bill is created only if at least one referenced advance bill is already posted.
            // With one posted bill out of several, only the details whose advance bill is posted
            // are passed on to AssemblePaymentInput.
            var passBillnumberids= PayAddBillAppService.GetPassBillByBillnumberIds(BillType.PUTMONEY_ADD_VCHTYPE, goodsIds.ToArray());
            // If no referenced bill is posted (null or empty answer), nothing is saved and Code
            // 400 is returned with a fixed message.
            if (passBillnumberids != null && passBillnumberids.Count > 0)
            {
                // Replaces the list on the caller's parameter object, so the caller sees the
                // filtered details after the call. Example: details referencing 11, 12 and 13 with
                // only 12 posted leave a single detail, for 12.
                paymentBillIndexParams.BillDetails = paymentBillIndexParams.BillDetails.Where(a => passBillnumberids.Contains(a.GoodsBillNumberID.Value)).ToList();
                var input = AssemblePaymentInput(paymentBillIndexParams);
                // From here on, the Save result is handled exactly as in CreatePayAddBill.
                var addResult = PaymentBillAppService.Save(input);
                if (addResult.Errors != null && addResult.Errors.Any())
                {
                    result.Code = 400;
                    result.Message = addResult.Errors.First().ErrorMessage;
                }
                else if (addResult.Result != null)
                {
                    if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithAuditConfirm)
                    {
                        result.MetaData = addResult.Result.BillNumberid;
                    }
                    else if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                    {
                        // The id is copied before Pass for the same reason as in CreatePayAddBill.
                        input.BillNumberId = addResult.Result.BillNumberid;
                        result.MetaData = addResult.Result.BillNumberid;
                        PaymentBillAppService.Pass(input);
                    }
                    else
                    {
                        result.Code = 400;
                        result.Message = addResult.Result.Message;
                    }
                }
                else
                {
                    result.Code = 500;
                    result.Message = "业务接口返回错误！请重试！";
                }
            }
            else
            {
                result.Code = 400;
                result.Message = "引用单据未过账！不生成单据！";
            }
            return result;
        }

        /// <summary>
        /// Follows CreatePayAddBill step for step, using AssembleGatherAddInput and
        /// GatherAddBillAppService instead of the pay add ones.
        /// </summary>
        public SdkResult<long> CreateGatherAddBill(GatheringAddBillIndexParams gatherAddBillIndexParams)
        {
            var result = new SdkResult<long>();
            var input = AssembleGatherAddInput(gatherAddBillIndexParams);
            var addResult = GatherAddBillAppService.Save(input);
            if (addResult.Errors != null && addResult.Errors.Any())
            {
                result.Code = 400;
                result.Message = addResult.Errors.First().ErrorMessage;
            }
            else if (addResult.Result != null)
            {
                if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithAuditConfirm)
                {
                    result.MetaData = addResult.Result.BillNumberid;
                }
                else if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                {
                    // Pass needs the saved id on the input; without this line it would receive
                    // -1L.
                    input.BillNumberId = addResult.Result.BillNumberid;
                    result.MetaData = addResult.Result.BillNumberid;
                    GatherAddBillAppService.Pass(input);
                }
                else
                {
                    result.Code = 400;
                    result.Message = addResult.Result.Message;
                }
            }
            else
            {
                result.Code = 500;
                result.Message = "业务接口返回错误！请重试！";
            }
            return result;
        }

        /// <summary>
        /// The gathering-side counterpart of CreatePaymentBill. Only details whose referenced
        /// GETMONEY_ADD_VCHTYPE bill is posted are kept; if none is posted, Code 400 is returned
        /// without saving.
        /// </summary>
        public SdkResult<long> CreateGatheringBill(GatheringBillIndexParams gatheringBillIndexParams)
        {
            var result = new SdkResult<long>();
            // This service takes the id array first and the bill type second, the reverse of the
            // pay add call in CreatePaymentBill. A null GoodsBillNumberID throws here.
            var passBillnumberids = GatherAddBillAppService.GetPassBillByBillnumberIds(
                gatheringBillIndexParams.BillDetails.Select(a => a.GoodsBillNumberID.Value).ToArray(), BillType.GETMONEY_ADD_VCHTYPE);
            if (passBillnumberids != null && passBillnumberids.Count > 0)
            {
                // Like CreatePaymentBill, this overwrites BillDetails on the caller's object with
                // the posted rows only.
                gatheringBillIndexParams.BillDetails = gatheringBillIndexParams.BillDetails.Where(a => passBillnumberids.Contains(a.GoodsBillNumberID.Value)).ToList();
                var input = AssembleGatheringInput(gatheringBillIndexParams);
                var addResult = GatheringBillAppService.Save(input);
                if (addResult.Errors != null && addResult.Errors.Any())
                {
                    result.Code = 400;
                    result.Message = addResult.Errors.First().ErrorMessage;
                }
                else if (addResult.Result != null)
                {
                    if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithAuditConfirm)
                    {
                        result.MetaData = addResult.Result.BillNumberid;
                    }
                    else if (addResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                    {
                        // Copies the saved id onto the input so that Pass works on the stored
                        // bill.
                        input.BillNumberId = addResult.Result.BillNumberid;
                        result.MetaData = addResult.Result.BillNumberid;
                        GatheringBillAppService.Pass(input);
                    }
                    else
                    {
                        result.Code = 400;
                        result.Message = addResult.Result.Message;
                    }
                }
                else
                {
                    result.Code = 500;
                    result.Message = "业务接口返回错误！请重试！";
                }
            }
            else
            {
                result.Code = 400;
                result.Message = "引用单据未过账！不生成单据！";
            }
            return result;
        }

        /// <summary>
        /// For each requested bill, the bills returned by GetQuoteMoneyBill are deleted first, then
        /// the bill itself, and the outcome goes into SuccessBills or FailedBills. A null or empty
        /// request returns both lists empty. Code and Message are not set here.
        /// </summary>
        public SdkResult<DeletedBillResponse> DeleteBills(List<BillBaseParams> billBaseParams)
        {
            var result = new SdkResult<DeletedBillResponse>();
            // MetaData and both lists are created up front, so callers get non-null lists even
            // when nothing is deleted.
            result.MetaData = new DeletedBillResponse();
            result.MetaData.SuccessBills = new List<DeletedBillParams>();
            result.MetaData.FailedBills = new List<DeletedBillParams>();
            if (billBaseParams != null && billBaseParams.Any())
            {
                foreach (var billBaseParam in billBaseParams)
                {
                    // The try wraps a single bill, so an exception marks only that bill as failed
                    // and the loop continues with the next one.
                    try
                    {
                      // The lookup always goes through the pay add service, whatever BillType the
                      // request names.
                      var list=  PayAddBillAppService.GetQuoteMoneyBill(billBaseParam.BillnumberId);
                        if (list != null && list.Count > 0)
                        {
                            // The results of these deletions are not checked. Only an exception
                            // from one of them stops work on this bill, and in that case the
                            // requested bill itself is not deleted.
                            foreach (var hashObject in list)
                            {
                                // Each row is read by key: billtype is unboxed as int and
                                // converted with ToBillType, and billnumberid is unboxed as long.
                                // A value boxed as any other type makes the cast throw and marks
                                // the requested bill as failed.
                                BillDeleteService.InsideDeleteBillAction(
                                    new BillDeleteService.BillAuditDeletePageParam
                                    {
                                        BillType =
                                            TelriDor.Web.Models.BillTypeExtensions.ToBillType(
                                                (int)hashObject["billtype"]),
                                        BillNumberId = (long)hashObject["billnumberid"]
                                    });
                            }
                        }
                        // The requested bill is deleted only after the bills found above, using
                        // the request's own type and id.
                        var deleteResult = BillDeleteService.InsideDeleteBillAction(
                            new BillDeleteService.BillAuditDeletePageParam
                            {
                                BillType = billBaseParam.BillType.ToBillType(),
                                BillNumberId = billBaseParam.BillnumberId,
                            });
                        // Success requires a Result of type WithOk. Any other type is recorded as
                        // failed with the Result's message.
                        if (deleteResult.Result != null)
                        {
                            if (deleteResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                            {
                                result.MetaData.SuccessBills.Add(new DeletedBillParams
                                {
                                    BillnumberId = billBaseParam.BillnumberId,
                                    BillType = billBaseParam.BillType
                                });
                            }
                            else
                            {
                                result.MetaData.FailedBills.Add(new DeletedBillParams
                                {
                                    BillnumberId = billBaseParam.BillnumberId,
                                    BillType = billBaseParam.BillType,
                                    Msg=deleteResult.Result.Message
                                });
                            }
                        }
                        else
                        {
                            // With no Result, Msg takes the first error's message, or null when
                            // Errors is null.
                            result.MetaData.FailedBills.Add(new DeletedBillParams
                            {
                                BillnumberId = billBaseParam.BillnumberId,
                                BillType = billBaseParam.BillType,
                                Msg = deleteResult.Errors?[0].ErrorMessage
                            });
                        }
                    }
                    catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException e)
                    {
                        // This exception carries its own handle result, whose Message is recorded
                        // instead of the exception text. This catch must come before the general
                        // one, which would otherwise take it.
                        result.MetaData.FailedBills.Add(new DeletedBillParams
                        {
                            BillnumberId = billBaseParam.BillnumberId,
                            BillType = billBaseParam.BillType,
                            Msg = e.HandleResult.Message
                        });
                    }
                    catch (Exception e)
                    {
                        // Any other exception is recorded with its Message, so one bad bill cannot
                        // abort the batch.
                        result.MetaData.FailedBills.Add(new DeletedBillParams
                        {
                            BillnumberId = billBaseParam.BillnumberId,
                            BillType = billBaseParam.BillType,
                            Msg = e.Message
                        });
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a new pay add input from the SDK parameters plus session values. The only service
        /// call it can make is the bill code lookup.
        /// </summary>
        private PayAddBillInput AssemblePayAddInput(PayAddBillIndexParams param)
        {
            var result=new PayAddBillInput();
            // The same -1L is also passed to GetBillCode below. CreatePayAddBill replaces it with
            // the saved id before calling Pass.
            result.BillNumberId = -1L;
            result.BillType = BillType.PUTMONEY_ADD_VCHTYPE;
            result.BillDate=param.BillDate;
            // A caller-supplied code is used as is. Only a null or empty one is generated from the
            // bill type, session SID and bill date.
            result.BillCode= string.IsNullOrEmpty(param.BillCode)
                ? PublicAppService.GetBillCode(new BillCodeDto()
                {
                    BillType = result.BillType,
                    SID = TelriDor.Web.SessionManager.SID,
                    BillnumberId = -1L,
                    BillDate = param.BillDate
                })
                : param.BillCode;
            result.EID = param.EID;
            result.EFullName = param.EFullName;
            result.DID = param.DID;
            result.DFullName = param.DFullName;
            result.CID = param.CID;
            result.CFullName = param.CFullName;
            result.Rate = param.Rate;
            result.Explain = param.Explain;
            result.Comment = param.Comment;
            // SID and Maker come from the current session rather than from param, so the caller
            // cannot set them.
            result.SID = TelriDor.Web.SessionManager.SID;
            result.Maker = TelriDor.Web.SessionManager.EID;
            // IsAssetInit is always 1 and ImportType is always -6610 for bills built here; the
            // gathering-side builders use -6650.
            result.IsAssetInit = 1;
            result.ImportType = -6610;
            // The lambda captures showOrder. The initializer reads it for ShowOrder, then
            // __RowIndex takes the same value and increments it, so three details get ShowOrder
            // and __RowIndex 0, 1 and 2.
            int showOrder = 0;
            // ToList runs the lambda at once and fixes the numbers. Details must not be null,
            // because Select on null throws.
            result.Details = param.Details.Select(a => new PayAddBillInputDetail
            {
                BID = a.BID,
                FullName = a.FullName,
                Total = a.Total,
                NTotal = a.NTotal,
                AlertDay = a.AlertDay,
                Remarks = a.Remarks,
                SID = TelriDor.Web.SessionManager.SID,
                ShowOrder = showOrder,
                __RowIndex= showOrder++,
            }).ToList();
            return result;
        }
        /// <summary>
        /// Builds the payment input with three lists, each numbered from zero: Details, billDetails
        /// for the referenced add bills, and GoodsDetails.
        /// </summary>
        private PaymentBillInput AssemblePaymentInput(PaymentBillIndexParams param)
        {
            var result = new PaymentBillInput();
            result.BillNumberId = -1L;
            result.BillType = BillType.PAYMENT_VCHTYPE;
            result.BillDate = param.BillDate;
            result.BillCode = string.IsNullOrEmpty(param.BillCode)
                ? PublicAppService.GetBillCode(new BillCodeDto()
                {
                    BillType = result.BillType,
                    SID = TelriDor.Web.SessionManager.SID,
                    BillnumberId = -1L,
                    BillDate = param.BillDate
                })
                : param.BillCode;
            // BID and DealBID are copied from the caller, and DealBID is also used below to find
            // each referenced bill's GoodsBillID.
            result.BID = param.BID;
            result.BFullName = param.BFullName;
            result.DealBID = param.DealBID;
            result.DealBName = param.DealBName;
            result.EID = param.EID;
            result.EFullName = param.EFullName;
            result.DID = param.DID;
            result.DFullName = param.DFullName;
            result.CID = param.CID;
            result.CFullName = param.CFullName;
            result.Rate = param.Rate;
            result.Explain = param.Explain;
            result.Comment = param.Comment;
            result.SettleStyle = param.SettleStyle;
            result.SID = TelriDor.Web.SessionManager.SID;
            result.Maker = TelriDor.Web.SessionManager.EID;
            result.IsAssetInit = 1;
            result.ImportType = -6610;
            // Details rows also take the header CID, which the pay add builder does not set on its
            // rows.
            int showOrder = 0;
            result.Details = param.Details.Select(a => new PaymentBillDetailInput()
            {
                AID = a.AID,
                UserCode = a.UserCode,
                FullName = a.FullName,
                Total = a.Total,
                NTotal = a.NTotal,
                Remarks = a.Remarks,
                SID = TelriDor.Web.SessionManager.SID,
                CID = param.CID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            // Resetting to 0 works because the previous ToList has already run its lambda, so each
            // list counts from 0 independently.
            showOrder = 0;
            // The null-conditional leaves billDetails null when BillDetails is null, unlike
            // Details above. GoodsBillID is looked up per row from the add bill id, bill type and
            // DealBID, so each row costs one service call.
            result.billDetails = param.BillDetails?.Select(a => new TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByBillInput
            {
                GoodsBillNumberID = a.GoodsBillNumberID,
                GoodsBillID= PayAddBillAppService.GetBillIdByBidAndBillnumberId(a.GoodsBillNumberID.Value,BillType.PUTMONEY_ADD_VCHTYPE, param.DealBID),
                BillType = a.BillType,
                CompleteTotal = a.CompleteTotal,
                NCompleteTotal = a.NCompleteTotal,
                NUnCompletetotal = a.NCompleteTotal,
                EID = param.EID,
                CID = param.CID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            // Resets the counter so GoodsDetails also starts at 0, for example 0 and 1 for two
            // rows, whatever the earlier lists used.
            showOrder = 0;
            // Goods rows are copied from the caller, GoodsBillID included, with no lookup. A null
            // list stays null.
            result.GoodsDetails = param.GoodsDetails?.Select(a => new TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByGoodsInput
            {
                GoodsBillNumberID = a.GoodsBillNumberID,
                BillType = a.BillType,
                InOrOut = a.InOrOut,
                PID = a.PID,
                CompleteQTY = a.CompleteQTY,
                CompleteTotal = a.CompleteTotal,
                NCompleteTotal = a.NCompleteTotal,
                EId = a.EId,
                GoodsBillID = a.GoodsBillID,
                CID = param.CID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            return result;
        }
        /// <summary>
        /// Mirrors AssemblePayAddInput for GETMONEY_ADD_VCHTYPE, with ImportType -6650 instead of
        /// -6610.
        /// </summary>
        private GatherAddBillInput AssembleGatherAddInput(GatheringAddBillIndexParams param)
        {
            var result = new GatherAddBillInput();
            result.BillNumberId = -1L;
            result.BillType = BillType.GETMONEY_ADD_VCHTYPE;
            result.BillDate = param.BillDate;
            // As on the pay side, a generated code is requested only when the caller leaves
            // BillCode null or empty.
            result.BillCode = string.IsNullOrEmpty(param.BillCode)
                ? PublicAppService.GetBillCode(new BillCodeDto()
                {
                    BillType = result.BillType,
                    SID = TelriDor.Web.SessionManager.SID,
                    BillnumberId = -1L,
                    BillDate = param.BillDate
                })
                : param.BillCode;
            result.EID = param.EID;
            result.EFullName = param.EFullName;
            result.DID = param.DID;
            result.DFullName = param.DFullName;
            result.CID = param.CID;
            result.CFullName = param.CFullName;
            result.Rate = param.Rate;
            result.Explain = param.Explain;
            result.Comment = param.Comment;
            result.SID = TelriDor.Web.SessionManager.SID;
            result.Maker = TelriDor.Web.SessionManager.EID;
            result.IsAssetInit = 1;
            result.ImportType = -6650;
            // The captured counter numbers the rows 0, 1, 2 and so on for both ShowOrder and
            // __RowIndex.
            int showOrder = 0;
            result.Details = param.Details.Select(a => new GatherAddBillInputDetail
            {
                BID = a.BID,
                FullName = a.FullName,
                Total = a.Total,
                NTotal = a.NTotal,
                AlertDay = a.AlertDay,
                Remarks = a.Remarks,
                SID = TelriDor.Web.SessionManager.SID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            return result;
        }
        /// <summary>
        /// Mirrors AssemblePaymentInput for GATHERING_VCHTYPE. Each bill row's GoodsBillID is
        /// looked up through the gather add service, and Details rows here get no CID.
        /// </summary>
        private GatheringBillInput AssembleGatheringInput(GatheringBillIndexParams param)
        {
            var result = new GatheringBillInput();
            result.BillNumberId = -1L;
            result.BillType = BillType.GATHERING_VCHTYPE;
            result.BillDate = param.BillDate;
            result.BillCode = string.IsNullOrEmpty(param.BillCode)
                ? PublicAppService.GetBillCode(new BillCodeDto()
                {
                    BillType = result.BillType,
                    SID = TelriDor.Web.SessionManager.SID,
                    BillnumberId = -1L,
                    BillDate = param.BillDate
                })
                : param.BillCode;
            result.BID = param.BID;
            result.BFullName = param.BFullName;
            result.DealBID = param.DealBID;
            result.DealBName = param.DealBName;
            result.EID = param.EID;
            result.EFullName = param.EFullName;
            result.DID = param.DID;
            result.DFullName = param.DFullName;
            result.CID = param.CID;
            result.CFullName = param.CFullName;
            result.Rate = param.Rate;
            result.Explain = param.Explain;
            result.Comment = param.Comment;
            result.SettleStyle = param.SettleStyle;
            result.SID = TelriDor.Web.SessionManager.SID;
            result.Maker = TelriDor.Web.SessionManager.EID;
            result.IsAssetInit = 1;
            result.ImportType = -6650;
            int showOrder = 0;
            // Details must not be null; ToList runs the numbering immediately.
            result.Details = param.Details.Select(a => new GatheringBillDetailInput()
            {
                AID = a.AID,
                UserCode = a.UserCode,
                FullName = a.FullName,
                Total = a.Total,
                NTotal = a.NTotal,
                Remarks = a.Remarks,
                SID = TelriDor.Web.SessionManager.SID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            // Resets the counter so bill rows start again at 0 after the Details rows.
            showOrder = 0;
            // Like the payment side, one lookup per row through GatherAddBillAppService fills
            // GoodsBillID using DealBID. A null BillDetails leaves the list null.
            result.BillDetails = param.BillDetails?.Select(a => new TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByBillInput
            {
                GoodsBillNumberID = a.GoodsBillNumberID,
                GoodsBillID = GatherAddBillAppService.GetBillIdByBidAndBillnumberId(a.GoodsBillNumberID.Value, BillType.GETMONEY_ADD_VCHTYPE, param.DealBID),
                BillType = a.BillType,
                CompleteTotal = a.CompleteTotal,
                NCompleteTotal = a.NCompleteTotal,
                NUnCompletetotal = a.NCompleteTotal,
                EID = param.EID,
                CID = param.CID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            showOrder = 0;
            // The source field EId is written to EID here. Other goods fields are copied
            // unchanged, and a null list stays null.
            result.GoodsDetails = param.GoodsDetails?.Select(a => new TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByGoodsInput
            {
                GoodsBillNumberID = a.GoodsBillNumberID,
                BillType = a.BillType,
                InOrOut = a.InOrOut,
                PID = a.PID,
                CompleteQTY = a.CompleteQTY,
                CompleteTotal = a.CompleteTotal,
                NCompleteTotal = a.NCompleteTotal,
                EID = a.EId,
                GoodsBillID = a.GoodsBillID,
                CID = param.CID,
                ShowOrder = showOrder,
                __RowIndex = showOrder++,
            }).ToList();
            return result;
        }
    }
}
