/*
 * Saves money bills (receipts, expenses, payments, other income and cash expenses) and posts bills
 * that were already saved, as two API entry points on the partial invoker. Both methods
 * deserialize the JSON in Param and install login info for the account set through
 * SessionManager.SetLoginInfo before any bill work, so the later bill and database calls run
 * against that account set. Each then hands off to a per-type bill handler or to the resolved
 * IPassVchBatch service and keeps the outcome in the shared _BillResultOutput field. On success
 * they write a submit log; saving also writes an operate log, replaces image attachments and sends
 * a notification. Validation errors are appended to the message, and any exception becomes a
 * generic error result after logging.
 */
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    /// <summary>提交单据接口</summary>
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 提交单据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitBillOfMoney()
        {
            // Every step sits inside this try, including the int.Parse and long.Parse calls on
            // request strings, so malformed input returns the generic failure result instead of
            // throwing to the caller.
            try
            {
                SubmitBillReqData model = JsonConvert.DeserializeObject<SubmitBillReqData>(this.Param.ToString());
                SubmitBillResData resData = new SubmitBillResData();
                //设置账套
                SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                {
                    CompanyID = long.Parse(model.CompanyID),
                    UserID = int.Parse(model.LoginID),
                    AccountID = int.Parse(GetAccountID(model.ZTCode)),
                    AccountCode = model.ZTCode,
                    DataBase = model.ZTDBName.Trim(),
                    ConnectionString = ConnectionUtils.GetConnectionString(model.ZTDBName),
                    IsLoginOpManage = false
                });
                // Copies the header's bill type into the integer BillType on the model, which the
                // switch, the bill code request and both logs use below.
                model.BillType = (int)model.BillHeadData.BillType;
                //单据编号设置
                var billCode = new GetBillCodeReqData
                {
                    BillDate = model.BillHeadData.BillDate,
                    BillTypeID = model.BillType.ToString(),
                    BillType = model.BillHeadData.BillType.ToString(),
                    SID = model.BillHeadData.SID,
                    ZTDBName = model.ZTDBName,
                };
                // An edit ("1") keeps the code the client sent; any other value gets a new code
                // from GetBillCode, built from the bill date, type and SID.
                model.BillHeadData.BillCode = (model.BillHeadData.IfEditBill == "1" ? model.BillHeadData.BillCode : GetBillCode(billCode));
                //第三方支付的情况下：分录中容许有两个往来单位的情况，这时需要将BID、BTypeName、BTypeCode字段设置未“往来单位”
                if (Isusedthirdpartypay(model.ZTDBName))
                {
                    // When third-party payment is enabled, the entry may carry two trading units,
                    // so the Deal* unit replaces the BID, BTypeName and BTypeCode fields; an empty
                    // DealBID becomes "0".
                    model.BillHeadData.BID = (string.IsNullOrEmpty(model.BillHeadData.DealBID) ? "0" : model.BillHeadData.DealBID);
                    model.BillHeadData.BTypeName = model.BillHeadData.DealBTypeName;
                    model.BillHeadData.BTypeCode = model.BillHeadData.DealBTypeCode;
                }
                //根据不同的操作，给草稿状态赋值
                if (model.SubmitBillStatus == "2")
                {
                    // Status "2" means submit for posting, so the bill is not a draft.
                    model.Draft = false;
                }
                else
                {
                    // Any other status, including null or "1", saves the bill as a draft.
                    model.Draft = true;
                }

                // Only these five money bill types are sent to a handler; each handler stores its
                // result in _BillResultOutput, which the rest of the method reads.
                switch (model.BillType)
                {
                    case (int)BillType.GATHERING_VCHTYPE:
                        this._BillResultOutput = this.GatheringBill(model);
                        break;
                    case (int)BillType.EXPENSE_VCHTYPE:
                        this._BillResultOutput = this.ExpenseBill(model);
                        break;
                    case (int)BillType.PAYMENT_VCHTYPE:
                        this._BillResultOutput = this.PaymentBill(model);
                        break;
                    case (int)BillType.OTHER_INCOME_VCHTYPE:
                        this._BillResultOutput = this.InComeBill(model);
                        break;
                    case (int)BillType.EXPENSE_CASH_VCHTYPE:
                        this._BillResultOutput = this.CashExpenseBill(model);
                        break;
                }
                // The defaults hold unless the handler reports both Success state and Info type.
                var code = ApiCode.Error;
                var msg = "单据保存调用失败！";
                if (this._BillResultOutput.Result != null)
                {
                    //通知单据的相关操作人
                    MessageParams msgParams = new MessageParams()
                    {
                        MessageType = 1,
                        Sender = int.Parse(model.LoginID),
                        SendTime = DateTime.Now,
                        BillType = model.BillType,
                        Recipients = model.LoginID,
                        Message = ""
                    };

                    // AppBillID echoes the client's own ID back; AccountStatus starts at "0" and
                    // changes only when status "2" was requested.
                    resData.AppBillID = model.BillHeadData.AppBillID;
                    resData.AccountStatus = "0";//账套未开启过账
                    // Success needs both State Success and Type Info; any other combination, such
                    // as Success with a warning type, takes the failure branch.
                    if (this._BillResultOutput.Result.State == BillHandleState.Success && this._BillResultOutput.Result.Type == MsgType.Info)
                    {
                        code = ApiCode.Success;
                        msg = this._BillResultOutput.Result.Message;
                        // A successful save with status "2" reports "1"; a failed one with status
                        // "2" reports "2" in the else branch.
                        if (model.SubmitBillStatus == "2")
                        {
                            //账套已开启过账
                            resData.AccountStatus = "1";
                        }
                        // Audit status is read from the message text only, so it stays unset
                        // unless the handler's message contains that phrase.
                        if (this._BillResultOutput.Result.Message.Contains("单据已经提交审核"))
                            resData.AuditStatus = "1"; //为已审核
                        // The bill code is cut out of the success message by removing a fixed
                        // prefix and suffix; for example "编号为：A-01的单据保存成功！" yields "A-01". A
                        // message with other wording comes back with only the matching parts
                        // removed.
                        resData.BillCode = this._BillResultOutput.Result.Message.Replace("编号为：", "").Replace("的单据保存成功！", "");
                        // BillNumberid is the internal bill number; it links the logs, the
                        // attachments and the notification below.
                        resData.BillNumberID = this._BillResultOutput.Result.BillNumberid.ToString();

                        #region save VelraLia.BillSubmitLog

                        // This submit log stores the client's AppBillID, and the internal number
                        // only inside Comment.
                        var billsubmitlog = new BillSubmitLogEntity
                        {
                            LoginID = int.Parse(model.LoginID),
                            AppBillID = resData.AppBillID,
                            BillType = (model.BillType).ToString(),
                            BillCode = resData.BillCode,
                            BillDate = model.BillHeadData.BillDate,
                            SubmitBillStatus = int.Parse(model.SubmitBillStatus),
                            CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            Comment = "管家婆单据编号：" + resData.BillNumberID
                        };
                        // The log is written to the same account set database named in the
                        // request.
                        SaveBillSubmitLog(billsubmitlog, model.ZTDBName);

                        #endregion save BillSubmitLog

                        #region save VelraLia.SaveOperateLog

                        // OperateType is "3" for an edit and "0" for a new bill. Draft is "1" only
                        // for status "1". Enum.Parse on a numeric string returns that number, so
                        // the BillType stored here is the same integer as model.BillType.
                        var operatelog = new SaveOperateLogEntity
                        {
                            //修改单据时，记录修改信息
                            OperateType = model.BillHeadData.IfEditBill == "1" ? "3" : "0",
                            OperateEID = model.LoginID,
                            BillnumberID = resData.BillNumberID,
                            BillType = (int)((BillTypeToId)Enum.Parse(typeof(BillTypeToId), (model.BillType).ToString())),
                            BillCode = resData.BillCode,
                            BillDate = model.BillHeadData.BillDate,
                            Draft = model.SubmitBillStatus == "1" ? "1" : "0",
                            RedWord = "0",
                            BID = model.BillHeadData.BID,
                            DealBID = model.BillHeadData.DealBID,
                            EID = model.BillHeadData.EID,
                            DID = model.BillHeadData.DID,
                            NTotalMoney = model.BillHeadData.BillTaxTotal
                        };
                        SaveOperateLog(operatelog, model.ZTDBName);

                        #endregion save VelraLia.SaveOperateLog
                    }
                    else
                    {
                        // A failed save with status "2" reports "2" (posting failed); other
                        // statuses keep "0".
                        if (model.SubmitBillStatus == "2")
                        {
                            //账套已开启过账
                            resData.AccountStatus = "2";
                        }
                        // The handler's message replaces the default failure text.
                        msg = this._BillResultOutput.Result.Message;
                    }
                    // Images are stored only after a successful save and only when the request
                    // carries at least one.
                    if (code == ApiCode.Success && model.BillImageDataList != null && model.BillImageDataList.Count > 0)
                    {
                        // One GUID is shared by every image of this submission and passed to each
                        // UpLoadBillFile call.
                        var billGuid = Guid.NewGuid().ToString("N");
                        var BillNumberId = _BillResultOutput.Result.BillNumberid.ToString();

                        //判断表中该单号下是否存在图片，存在则先删除
                        string delSql = $@" 
                                        IF(EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillNumberId=@BillNumberId))
                                        BEGIN
		                                    DELETE FROM Bill_AttachFiles WHERE  BillNumberId=@BillNumberId AND FileType like 'image%'
                                        END";

                        // Existing attachments whose FileType starts with "image" are deleted
                        // before the upload, so resubmitting an edited bill replaces its images
                        // and keeps non-image attachments.
                        using (var dbConnection = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                            dbConnection.Execute(delSql, new
                            {
                                BillNumberId = BillNumberId
                            });
                        //批量写入Bill_AttachFiles表
                        model.BillImageDataList.ForEach(x =>
                        {
                            // ImageType "1" marks a signature image and gets the "Signature_"
                            // prefix.
                            var BillPicType = x.ImageType == "1" ? "Signature_" : "";
                            // Example: trading unit name "A", 3 images, row 2 and ImageType "1"
                            // give "Signature_A_3_2.jpg"; the same row with another ImageType
                            // gives "A_3_2.jpg".
                            var filename =
                                $"{BillPicType}{model.BillHeadData.BTypeName}_{model.BillImageDataList.Count}_{x.RowNum}.jpg";
                            // Every image is stored as image/jpeg from its base64 payload, with
                            // the current time and the row comment.
                            UpLoadBillFile(model.ZTDBName, model.LoginID, BillNumberId, model.BillType.ToString(), billGuid,
                                filename,
                                "image/jpeg", DateTime.Now, x.ImageBase64, "0", x.Comment);
                        });
                    }
                    // The submitter is both sender and recipient; the message names the new bill
                    // code and carries the internal bill number.
                    if (code == ApiCode.Success)
                    {
                        msgParams.Message = "【物联通S3】提交单据：" + resData.BillCode + "，请查收";
                        msgParams.BillNumberID = this._BillResultOutput.Result.BillNumberid;
                        new MessageInfo().SendMessage(msgParams);
                    }
                }

                // Errors are appended even when the save succeeded, each followed by CRLF after
                // whatever message is already set.
                if (this._BillResultOutput.Errors != null && this._BillResultOutput.Errors.Count > 0)
                {
                    foreach (ValidationError error in this._BillResultOutput.Errors)
                    {
                        msg += (error.ErrorMessage + "\r\n");
                    }
                }
                // resData goes back on failure too, so the client still receives AppBillID and
                // AccountStatus.
                return new ExecuteResult(code, msg, resData);
            }
            catch (Exception ee)
            {
                // Only the exception message is logged here, while SubmitBillPass logs the full
                // exception text.
                Logger.Error("wlt接口：SubmitBillOfMoney ,错误内容:" + ee.Message);
                return new ExecuteResult(ApiCode.Error, "提交单据失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitBillPass()
        {
            // Posting runs under lockObject, so it never overlaps with any other code that locks
            // the same object, including SubmitBillOfPType.
            lock (lockObject)
            {
                try
                {
                    var model = JsonConvert.DeserializeObject<PassOrRedWordReqData>(this.Param.ToString());
                    PassOrRedWordResData resData = new PassOrRedWordResData();
                    ApiCode code = ApiCode.Error;
                    // This default message and Error code are returned when BatchPass gives no
                    // result.
                    var msg = "单据过账失败！";
                    //设置账套
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                    {
                        CompanyID = long.Parse(model.CompanyID),
                        UserID = int.Parse(model.LoginID),
                        AccountID = int.Parse(GetAccountID(model.ZTCode)),
                        AccountCode = model.ZTCode,
                        DataBase = model.ZTDBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(model.ZTDBName),
                        IsLoginOpManage = false
                    });
                    //拼接单据信息
                    var batchPassInfoModel = new BillBatchPassInfoDto();
                    var batchPassInfoDetailsList = new List<BillBatchPassInfoDetail>();
                    // Logs a step marker at error level through the extension method before the
                    // bill lookup.
                    LoggerExtension.Error(Logger, $"获取单据信息");
                    // Uses a separate connection to the account set database just for reading the
                    // bill rows.
                    using (var dbConnection = Manger.Resolve<IDbContextFactory>().CreateString((string)model.ZTDBName))
                    {
                        var param = new SqlDbParameters();
                        param.Add("@OperatorID", model.LoginID);
                        param.Add("@BillTypeID", model.BillTypeID);
                        param.Add("@BillNumberID", model.BillNumberID);
                        // The stored procedure is called with the operator, bill type and bill
                        // number; each returned row becomes one entry for batch posting.
                        var dt = dbConnection.QueryDataTable("Wlt_Web_GetBillInfo", param, null, null, CommandType.StoredProcedure, true);
                        // With no rows, an empty list still goes to BatchPass below.
                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                // BillType comes from the request and not from the row. Empty or
                                // DBNull values in BID, DealBID, DID, EID and NTotalMoney become
                                // 0, because DBNull.ToString() is empty.
                                batchPassInfoDetailsList.Add(new BillBatchPassInfoDetail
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
                                    NTotalMoney = string.IsNullOrEmpty(dr["NTotalMoney"].ToString()) ? 0 : decimal.Parse(dr["NTotalMoney"].ToString()),
                                });
                            }
                        }
                    }

                    // The batch model carries only the bill list built from the stored procedure
                    // rows.
                    batchPassInfoModel.BillInfos = batchPassInfoDetailsList;
                    // The posting service is resolved from the container, and its result replaces
                    // _BillResultOutput.
                    this._BillResultOutput = Manger.Resolve<TelriDor.Web.CoreModules.Application.Common.IPassVchBatch>().BatchPass(batchPassInfoModel, 0);
                    if (this._BillResultOutput.Result != null)
                    {
                        // Posting counts as successful only when MetaData is null as well; any
                        // metadata, even alongside Success and Info, is treated as a failure.
                        if (this._BillResultOutput.Result.State == BillHandleState.Success && this._BillResultOutput.Result.Type == MsgType.Info && this._BillResultOutput.Result.MetaData == null)
                        {
                            code = ApiCode.Success;
                            msg = this._BillResultOutput.Result.Message;
                            // The internal bill number is echoed back only on success.
                            resData.BillNumberID = this._BillResultOutput.Result.BillNumberid.ToString();

                            #region save VelraLia.BillSubmitLog

                            // The posting log has no code or date, puts the internal BillNumberID
                            // into AppBillID and always records status 2.
                            var billsubmitlog = new BillSubmitLogEntity
                            {
                                LoginID = int.Parse(model.LoginID),
                                AppBillID = model.BillNumberID,
                                BillType = model.BillTypeID.ToString(),
                                BillCode = "",
                                BillDate = "",
                                SubmitBillStatus = 2,
                                CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                Comment = "该数据由独立过账接口生成"
                            };
                            SaveBillSubmitLog(billsubmitlog, model.ZTDBName);

                            #endregion save BillSubmitLog
                        }
                        else
                        {
                            // The failure details in MetaData are returned as structured data and
                            // also replace the message with their JSON form.
                            resData.ErrorMetaData = this._BillResultOutput.Result.MetaData;
                            msg = JsonConvert.SerializeObject(this._BillResultOutput.Result.MetaData);
                        }
                    }

                    // Validation errors are appended to whichever message is set at this point,
                    // default or metadata JSON.
                    if (this._BillResultOutput.Errors != null && this._BillResultOutput.Errors.Count > 0)
                    {
                        foreach (ValidationError error in this._BillResultOutput.Errors)
                        {
                            msg += (error.ErrorMessage + "\r\n");
                        }
                    }
                    return new ExecuteResult(code, msg, resData);
                }
                catch (Exception ee)
                {
                    // The full exception text, stack trace included, is logged, but the caller
                    // gets only a generic message.
                    Logger.Error("wlt接口：SubmitBillPass ,错误内容:" + ee.ToString());
                    return new ExecuteResult(ApiCode.Error, "过账失败，请确认后重试！");
                }
            }
        }
    }
}
