/*
 * Exposes two request handlers that post bills and save inventory bills, each run under a shared
 * lock. Both read a JSON request from Param, resolve the company and account, and put a
 * LoginUserInfo on SessionManager before doing any bill work. SubmitBillPass loads the bills to
 * post with a stored procedure and hands them to the batch posting service. SubmitBillOfPType
 * normalizes the bill head, picks a builder per bill type, then records an operate log, uploads
 * images and sends a notice when the save succeeds. Both store the outcome in the shared
 * _BillResultOutput field, and both turn its Result and Errors into an ExecuteResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using TelriDor.Web;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using Newtonsoft.Json;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.BillPublicService.DealMessage;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 单据过账
        public ExecuteResult SubmitBillPass()
        {
            // The lock stops another call on lockObject from starting until this one returns, so
            // the login info set on SessionManager and the _BillResultOutput field belong to this
            // call for its whole length.
            lock (lockObject)
            {
                try
                {
                    PassOrRedWordReqData model = JsonConvert.DeserializeObject<PassOrRedWordReqData>(Param.ToString());
                    PassOrRedWordResData result = new PassOrRedWordResData();
                    ApiCode apiCode = ApiCode.Error;
                    string msg = "单据过账失败！";
                    string companyID = string.Empty;
                    var isExistCompany = false;
                    // GetCompanyID fills both ref values from the account database name.
                    GetCompanyID(ref isExistCompany, ref companyID, model.ZTDBName);
                    // This check rejects only a company that exists but has no ID. Any other
                    // non-numeric companyID fails in long.Parse below and ends in the catch with
                    // the generic failure text.
                    if (isExistCompany && string.IsNullOrEmpty(companyID))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }
                    var AGuid = "";
                    var YunCID = "";
                    GetAccountList(model.DBName, ref AGuid, ref YunCID);
                    // The login info has to be in place before BatchPass runs. LoginID and the
                    // account ID must be integer text, or parsing throws into the catch.
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                    {
                        CompanyID = long.Parse(companyID),
                        UserID = int.Parse(model.LoginID),
                        AccountID = int.Parse(GetAccountID(model.DBName)),
                        AccountCode = GetAccountZTCode(model.DBName),
                        DataBase = model.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(model.DBName),
                        IsLoginOpManage = false,
                        AGuid = AGuid,
                        YunCID = YunCID
                    });
                    BillBatchPassInfoDto billBatchPassInfoDto = new BillBatchPassInfoDto();
                    List<BillBatchPassInfoDetail> lst = new List<BillBatchPassInfoDetail>();
                    Logger.Error("获取单据信息");
                    using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                    {
                        SqlDbParameters p = new SqlDbParameters();
                        p.Add("@OperatorID", model.LoginID);
                        p.Add("@BillTypeID", model.BillTypeID);
                        p.Add("@BillNumberID", model.BillNumberID);
                        // The stored procedure returns one row per bill to post for this operator,
                        // bill type and bill number.
                        var dt = dbContext.QueryDataTable("PR_Belrator_GetBillInfo", p, null, null, CommandType.StoredProcedure);
                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                // BillType comes from the request, not from the row, so every row
                                // gets the same type. An empty BID, DealBID, DID, EID or
                                // NTotalMoney becomes 0. For example, BID "" gives 0 and BID "15"
                                // gives 15. BillNumberID, BillDate and BillTime have no such
                                // default.
                                lst.Add(new BillBatchPassInfoDetail()
                                {
                                    BillNumberID = long.Parse(dr["BillNumberID"].ToString()),
                                    BillType = (BillType)int.Parse(model.BillTypeID),
                                    BillCode = dr["BillCode"].ToString(),
                                    BillDate = Convert.ToDateTime(dr["BillDate"]),
                                    BillTime = Convert.ToDateTime(dr["BillTime"]),
                                    BID = string.IsNullOrEmpty(dr["BID"].ToString()) ? 0 : int.Parse(dr["BID"].ToString()),
                                    DealBID = string.IsNullOrEmpty(dr["DealBID"].ToString()) ? 0 : int.Parse(dr["DealBID"].ToString()),
                                    DID = string.IsNullOrEmpty(dr["DID"].ToString()) ? 0 : int.Parse(dr["DID"].ToString()),
                                    EID = string.IsNullOrEmpty(dr["EID"].ToString()) ? 0 : int.Parse(dr["EID"].ToString()),
                                    NTotalMoney = string.IsNullOrEmpty(dr["NTotalMoney"].ToString()) ? decimal.Zero : decimal.Parse(dr["NTotalMoney"].ToString())
                                });
                            }
                        }
                    }
                    // If the query returned no rows, BatchPass receives an empty BillInfos list.
                    billBatchPassInfoDto.BillInfos = lst;
                    _BillResultOutput = Manger.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>().BatchPass(billBatchPassInfoDto);
                    if (_BillResultOutput.Result != null)
                    {
                        // Success requires a Success state, a Success message type and no
                        // MetaData. A result with MetaData counts as a failure even when its state
                        // is Success.
                        if (_BillResultOutput.Result.State == BillHandleState.Success && _BillResultOutput.Result.Type == MsgType.Success && _BillResultOutput.Result.MetaData == null)
                        {
                            apiCode = ApiCode.Success;
                            msg = _BillResultOutput.Result.Message;
                            result.BillNumberID = _BillResultOutput.Result.BillNumberid.ToString();
                        }
                        else
                        {
                            // The caller gets the metadata both as an object and as JSON in the
                            // message, and the JSON replaces the default failure text.
                            result.ErrorMetaData = _BillResultOutput.Result.MetaData;
                            msg = JsonConvert.SerializeObject(_BillResultOutput.Result.MetaData);
                        }
                    }
                    // Validation errors are appended whatever the outcome, each followed by CRLF.
                    // A message "X" with errors "A" and "B" becomes "XA\r\nB\r\n". When Result is
                    // null, the message starts from the default failure text.
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        foreach (ValidationError item in _BillResultOutput.Errors)
                        {
                            msg = msg + item.ErrorMessage + "\r\n";
                        }
                    }
                    return new ExecuteResult(apiCode, msg, result);
                }
                catch (Exception e)
                {
                    // The full exception goes only to the log, and the caller gets a fixed
                    // message.
                    Logger.Error("wlt接口：SubmitBillPass ,错误内容:" + e.ToString());
                    ExecuteResult res = new ExecuteResult(ApiCode.Error, "过账失败，请确认后重试！");
                    return res;
                }
            }
        }
        #endregion


        #region 单据保存

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitBillOfPType()
        {
            // The lock is held for the same reason as in SubmitBillPass: the session login info
            // and _BillResultOutput are shared by every call.
            lock (lockObject)
            {
                try
                {
                    SubmitBillReqData model = JsonConvert.DeserializeObject<SubmitBillReqData>(Param.ToString());
                    SubmitBillResData result = new SubmitBillResData();
                    ApiCode apiCode = ApiCode.Error;
                    string msg = string.Empty;

                    string companyID = string.Empty;
                    var isExistCompany = false;
                    GetCompanyID(ref isExistCompany, ref companyID, model.ZTDBName);
                    if (isExistCompany && string.IsNullOrEmpty(companyID))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }
                    var AGuid = "";
                    var YunCID = "";
                    GetAccountList(model.DBName, ref AGuid, ref YunCID);
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                    {
                        CompanyID = long.Parse(companyID),
                        UserID = int.Parse(model.LoginID),
                        AccountID = int.Parse(GetAccountID(model.DBName)),
                        AccountCode = GetAccountZTCode(model.DBName),
                        DataBase = model.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(model.DBName),
                        IsLoginOpManage = false,
                        AGuid = AGuid,
                        YunCID = YunCID
                    });
                    // The integer BillType set here is what the builder switch below selects on.
                    model.BillType = (int)model.BillHeadData.BillType;
                    // A blank SourceBillType maps to BillTypeToId.NULL. Any other value must be an
                    // exact enum member name, or Enum.Parse throws into the catch.
                    model.SourceBillType = (int)(model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() ? BillTypeToId.NULL : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), model.BillHeadData.SourceBillType));
                    GetBillCodeReqData getBillCodeData = new GetBillCodeReqData()
                    {
                        BillDate = model.BillHeadData.BillDate,
                        BillTypeID = model.BillType.ToString(),
                        BillType = model.BillHeadData.BillType.ToString(),
                        SID = model.BillHeadData.SID,
                        ZTDBName = model.ZTDBName
                    };

                    // Rejects the bill when its product units fail IsPtypeUnit, before any head
                    // fields are changed.
                    if (!IsPtypeUnit(model))
                    {
                        return new ExecuteResult(ApiCode.Error, "单据提交失败,商品单位不存在");
                    }

                    // When third-party pay is in use, the dealing unit replaces the business unit.
                    // BID takes DealBID, with an empty DealBID becoming "0", and the name and code
                    // are copied the same way.
                    if (Isusedthirdpartypay(model.ZTDBName))
                    {
                        model.BillHeadData.BID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? "0" : model.BillHeadData.DealBID;
                        model.BillHeadData.BTypeName = model.BillHeadData.DealBTypeName;
                        model.BillHeadData.BTypeCode = model.BillHeadData.DealBTypeCode;
                    }
                    // A bill is saved as non-draft only when SubmitBillStatus is "2" and the bill
                    // is not an order. For example, a Sale with status "2" gets Draft false, while
                    // a SaleOrder with status "2" stays a draft.
                    if (model.SubmitBillStatus == "2" && !new Enum[] { BillTypeToId.BuyOrder, BillTypeToId.SaleOrder }.Contains(model.BillHeadData.BillType))
                    {
                        model.Draft = false;
                    }
                    else
                    {
                        model.Draft = true;
                    }
                    // An empty price type becomes the literal "Nothing".
                    if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                    {
                        model.BillHeadData.PriceType = "Nothing";
                    }
                    var isVirtualInventoryNegativeControl = false;
                    // Of the control items the client chose to force past, only
                    // VirtualInventoryNegativeControl has an effect here. InventoryNegativeCheck
                    // and any other item are ignored.
                    if (model.ForcedToSubmitBill.Count > 0)
                    {
                        for (int i = 0; i < model.ForcedToSubmitBill.Count; i++)
                        {
                            switch (model.ForcedToSubmitBill[i])
                            {
                                case ControlItemEnum.VirtualInventoryNegativeControl:
                                    isVirtualInventoryNegativeControl = true;
                                    break;
                                case ControlItemEnum.InventoryNegativeCheck:
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // SkipVirtualStock starts as false and becomes true only when the client
                    // forced the virtual-stock check.
                    model.SkipVirtualStock = false;//是否跳过虚拟库存检测
                    if (isVirtualInventoryNegativeControl)
                    {
                        model.SkipVirtualStock = true;
                    }
                    // Each supported type goes to its own builder. For a type not listed, no
                    // builder runs, and the code below reads _BillResultOutput as it stood before
                    // this call.
                    switch (model.BillType)
                    {
                        case (int)BillTypeToId.BuyBack: //采购退货单
                            _BillResultOutput = BuyBackBill(model);
                            break;
                        case (int)BillTypeToId.LoseBill: //报损单
                            _BillResultOutput = LoseBill(model);
                            break;
                        case (int)BillTypeToId.Sale: //销售出库单
                            _BillResultOutput = SaleBill(model);
                            break;
                        case (int)BillTypeToId.OverFlowBill: //报溢单
                            _BillResultOutput = OverFlowBill(model);
                            break;
                        case (int)BillTypeToId.SameMove: //调拨单
                            _BillResultOutput = AllotBill(model);
                            break;
                        case (int)BillTypeToId.DistinctMove: //调价单
                            _BillResultOutput = AllotPriceBill(model);
                            break;
                        case (int)BillTypeToId.Buy: //采购入库单
                            _BillResultOutput = BuyBill(model);
                            break;
                        case (int)BillTypeToId.SaleBack: //销售退货单
                            _BillResultOutput = SaleBackBill(model);
                            break;
                        case (int)BillTypeToId.OtherInBill: //其它入库单
                            _BillResultOutput = OtherInBill(model);
                            break;
                        case (int)BillTypeToId.OtherOutBill: //其它出库单
                            _BillResultOutput = OtherOutBill(model);
                            break;
                        case (int)BillTypeToId.SaleOrder: //销售订单
                            _BillResultOutput = SaleOrderBill(model);
                            break;
                        case (int)BillTypeToId.BuyOrder: //采购订单
                            _BillResultOutput = BuyOrderBill(model);
                            break;
                        case (int)BillTypeToId.StockCheck: //盘点单
                            _BillResultOutput = StockCheckBill(model);
                            break;
                        default:
                            break;
                    }
                    msg = "单据保存调用失败！";
                    if (_BillResultOutput.Result != null)
                    {
                        SubmitCheckControlItem resultObj = new SubmitCheckControlItem();
                        // A virtual-stock confirmation returns at once. No log is written, no
                        // image is uploaded and no message is sent.
                        if (_BillResultOutput.Result.Type == MsgType.WithVirtualStockConfirm)
                        {
                            return new ExecuteResult(ApiCode.Error, "虚拟库存不足", result);
                        }
                        MessageParams tsmessageParams = new MessageParams()
                        {
                            MessageType = 1,
                            Sender = int.Parse(model.LoginID),
                            SendTime = DateTime.Now,
                            BillType = model.BillType,
                            Recipients = model.LoginID,
                            Message = "",
                        };
                        result.AppBillID = "";
                        // AccountStatus defaults to "0". It becomes "1" on a successful submit
                        // with status "2" and "2" on a failed one.
                        result.AccountStatus = "0";
                        if (_BillResultOutput.Result.State == BillHandleState.Success && _BillResultOutput.Result.Type == MsgType.Success)
                        {
                            apiCode = ApiCode.Success;
                            msg = _BillResultOutput.Result.Message;
                            if (model.SubmitBillStatus == "2")
                            {
                                result.AccountStatus = "1";
                            }
                            // The audit flag depends only on this text being present in the result
                            // message.
                            if (_BillResultOutput.Result.Message.Contains("单据已经提交审核"))
                            {
                                result.AuditStatus = "1";
                            }
                            // The bill code is cut out of the success message.
                            // "编号为：XS-001的单据保存成功！" gives "XS-001". A message of any other form is
                            // returned with only the matching parts removed.
                            result.BillCode = _BillResultOutput.Result.Message.Replace("编号为：", "").Replace("的单据保存成功！", "");
                            result.BillNumberID = _BillResultOutput.Result.BillNumberid.ToString();

                            // OperateType is "3" for an edited bill (IfEditBill "1") and "0"
                            // otherwise. Draft here comes from SubmitBillStatus "1", not from
                            // model.Draft. BillType is parsed from its own number, which gives
                            // back the same integer.
                            SaveOperateLogEntity entity = new SaveOperateLogEntity()
                            {
                                OperateType = model.BillHeadData.IfEditBill == "1" ? "3" : "0",
                                OperateEID = model.LoginID,
                                BillnumberID = result.BillNumberID,
                                BillType = (int)(BillTypeToId)Enum.Parse(typeof(BillTypeToId), model.BillType.ToString()),
                                BillCode = result.BillCode,
                                BillDate = model.BillHeadData.BillDate,
                                Draft = model.SubmitBillStatus == "1" ? "1" : "0",
                                RedWord = "0",
                                BID = model.BillHeadData.BID,
                                DealBID = model.BillHeadData.DealBID,
                                EID = model.BillHeadData.EID,
                                DID = model.BillHeadData.DID,
                                NTotalMoney = model.BillHeadData.BillTaxTotal
                            };
                            SaveOperateLog(entity, model.ZTDBName);

                        }
                        else
                        {
                            if (model.SubmitBillStatus == "2")
                            {
                                result.AccountStatus = "2";
                            }
                            msg = _BillResultOutput.Result.Message;
                        }
                        //上传附件
                        if (apiCode == ApiCode.Success && model.BillImageDataList != null && model.BillImageDataList.Count > 0)
                        {
                            // Every image from one submit shares this single GUID.
                            var billGuid = Guid.NewGuid().ToString("N");
                            var BillNumberId = _BillResultOutput.Result.BillNumberid.ToString();
                            model.BillImageDataList.ForEach(x =>
                            {
                                // Signature images get a prefix. The middle number is the total
                                // image count, not the image's position. ImageType "1", unit "B1",
                                // three images and RowNum 2 give "Signature_B1_3_2.jpg".
                                var prefix = x.ImageType == "1" ? "Signature_" : "";
                                var fileName = string.Format("{0}{1}_{2}_{3}.jpg", prefix, model.BillHeadData.BTypeName, model.BillImageDataList.Count, x.RowNum);
                                UpLoadBillFile(model.ZTDBName, model.LoginID, BillNumberId, model.BillType.ToString(), billGuid,
                                fileName, "image/jpeg", DateTime.Now, x.ImageBase64, "0", x.Comment);
                            });
                        }

                        var message = new MessageInfo();
                        // The notice goes to the submitter and names the bill code. It is sent
                        // only when the save succeeded.
                        tsmessageParams.Message = "【物联通S3】提交单据：" + result.BillCode + "，请查收";
                        tsmessageParams.BillNumberID = _BillResultOutput.Result.BillNumberid;
                        tsmessageParams.IsNotify = false;
                        if (apiCode == ApiCode.Success)
                        {
                            message.SendMessage(tsmessageParams);
                        }
                    }
                    // Errors are appended as in SubmitBillPass. If Result is null, they follow the
                    // text "单据保存调用失败！".
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        foreach (ValidationError item in _BillResultOutput.Errors)
                        {
                            msg = msg + item.ErrorMessage + "\r\n";
                        }
                    }
                    return new ExecuteResult(apiCode, msg, result);
                }
                catch (Exception e)
                {
                    // When the logger returns an error ID, it is added to the reply so the log
                    // entry can be found.
                    var ErrLogID = Logger.Error("wlt接口：SubmitBillOfPType ,错误内容:" + e.ToString());
                    ExecuteResult res = new ExecuteResult(ApiCode.Error, "单据保存失败！" + (!string.IsNullOrEmpty(ErrLogID) ? "异常ID:" + ErrLogID : string.Empty));
                    return res;
                }
            }
        }
        #endregion

    }
}
