/*
 * Saves a money bill sent as JSON, reads back a bill's user-defined header and detail fields,
 * checks unit assists for body lines and returns bill codes. SubmitBillOfMoney deserializes Param
 * and sets the session login. It then passes the model to one of five handlers by bill type, which
 * writes its outcome into the shared _BillResultOutput field. From that outcome it builds the
 * response, writes an operate log, replaces the bill's images and sends a notice. IndexUserDefine
 * and DetailUserDefine first read from Sys_BillName which table holds a bill type's custom fields,
 * then read the edited bill's rows from that table. SubmitBillOfMoney and GetBillCode turn every
 * exception into an error result, while the other methods let exceptions reach their caller.
 */
using TelriDor.VelraLia.Invoker.Basic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using Newtonsoft.Json;
using System.Data.SqlClient;
using Galbenia;
using GartaDor.SDK;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.DealMessage;
using TelriDor.VelraLia.Dto.Enum;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Invoker.WLT;
using Dapper;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Billings;
using AutoMapper;
using System.Linq.Expressions;
using System.Configuration.Provider;
using System.Management;
using System.Transactions;
using NPOI.HSSF.Record;
using TelriDor.Web.Core;
using Newtonsoft.Json.Linq;
using TelriDor.Web.Models;
using System.Timers;
using TelriDor.VelraLia.Dto.Input;
using System.Threading.Channels;
using static System.Net.WebRequestMethods;

namespace TelriDor.VelraLia.Invoker.WLT
{
    using System = global::System;
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {

        #region 主窗体单据保存

        /// <summary>
        /// 主窗体单据保存
        /// </summary>
        public ExecuteResult SubmitBillOfMoney()
        {
            // Every failure below lands in the catch at the end, which logs it and returns one
            // fixed error text; this includes the int.Parse and long.Parse calls on request
            // fields.
            try
            {
               // Param holds the raw request JSON, and the whole save is driven by this one
               // SubmitBillReqData.
               SubmitBillReqData model = JsonConvert.DeserializeObject<SubmitBillReqData>(Param.ToString());
               SubmitBillResData submitBillResData = new SubmitBillResData();
               // apiCode and message start as failure. They only become Success when the handler
               // reports Success with MsgType.WithOk, so any other outcome returns an error
               // result.
               ApiCode apiCode = ApiCode.Error;
               string message = "单据保存调用失败！";

                // 判断公司名称是否存在于平台中
                string companyID = string.Empty;
                bool isService = false;
                // GetCompanyID fills both values by ref from ZTDBName. The request is refused here
                // only when isService is true and no company ID came back.
                GetCompanyID(ref isService, ref companyID, model.ZTDBName);
                if (isService && string.IsNullOrEmpty(companyID))
                {
                    return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                }

                #region 登陆设置
                string cGuid = "";
                string cYunid = "";
                // cGuid and cYunid are filled by ref and go into the login info below as AGuid and
                // YunCID.
                GetAccountList(model.DBName, ref cGuid, ref cYunid);
                //设置客户端登陆信息，这是业务处理之前必须的环节！
                SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo
                {
                    CompanyID = long.Parse(companyID),
                    UserID = int.Parse(model.LoginID),
                    AccountID = int.Parse(GetAccountID(model.DBName)),
                    AccountCode = GetAccountZTCode(model.DBName),
                    DataBase = model.DBName.Trim(),
                    ConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(model.DBName),
                    IsLoginOpManage = false,
                    AGuid = cGuid,
                    YunCID = cYunid
                });

                #endregion

                // The numeric bill type is copied from the header onto the model because the
                // switch, the log and the notice below read model.BillType rather than the header.
                model.BillType = (int)model.BillHeadData.BillType;
                var dataInput = new GetBillCodeReqData()
                {
                    BillDate = model.BillHeadData.BillDate,
                    BillTypeID = model.BillType.ToString(),
                    BillType = model.BillHeadData.BillType.ToString(),
                    SID = model.BillHeadData.SID,
                    ZTDBName = model.ZTDBName,
                };

                #region 供应链单据转换
                /// 供应链单据转换
                if (Isusedthirdpartypay(model.ZTDBName))
                {
                    //参与方为供应链那的往来单位BID,BTypeName,EID,EName
                    //交易对象，乙方填写的往来单位（可能为空）,DealBID,DealBTypeName,DealEID,DealEName
                    model.BillHeadData.BID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? "0" : model.BillHeadData.DealBID;
                    // The name and code are copied from the Deal fields even when DealBID is
                    // empty. In that case BID becomes "0" while the name and code take whatever
                    // the Deal fields hold.
                    model.BillHeadData.BTypeName = model.BillHeadData.DealBTypeName;
                    model.BillHeadData.BTypeCode = model.BillHeadData.DealBTypeCode;
                }

                #endregion
                /// true为保存草稿，false为审核与保存
                if (model.SubmitBillStatus == "2")
                {
                    // Only SubmitBillStatus "2" clears Draft. Any other value, including null or
                    // an unknown code, goes to the handler as a draft save.
                    model.Draft = false;
                }
                else
                {
                    model.Draft = true;
                }

                /// 根据单据类型保存单据
                switch (model.BillType)
                {
                    case (int)BillType.GATHERING_VCHTYPE:
                        // Each handler returns its outcome into the _BillResultOutput field, which
                        // every step below reads. A bill type outside these five cases assigns
                        // nothing here.
                        _BillResultOutput = GatheringBill(model);
                        break;
                    case (int)BillType.EXPENSE_VCHTYPE:
                        _BillResultOutput = ExpenseBill(model);
                        break;
                    case (int)BillType.PAYMENT_VCHTYPE:
                        _BillResultOutput = PaymentBill(model);
                        break;
                    case (int)BillType.OTHER_INCOME_VCHTYPE:
                        _BillResultOutput = InComeBill(model);
                        break;
                    case (int)BillType.EXPENSE_CASH_VCHTYPE://存取款单
                        _BillResultOutput = CashExpenseBill(model);
                        break;
                    default:
                        break;
                }

                // With no Result, the whole follow-up block is skipped and only the error list
                // further down can add to the message.
                if (_BillResultOutput.Result != null)
                {

                    // The notice is prepared here but only sent in the success branch further
                    // down. Recipients is the submitter's own LoginID, so the notice goes back to
                    // the sender.
                    MessageParams recordMessage = new MessageParams();
                    recordMessage.MessageType = 1;
                    recordMessage.Sender = int.Parse(model.LoginID);
                    recordMessage.SendTime = System.DateTime.Now;
                    recordMessage.BillType = model.BillType;
                    recordMessage.Recipients = model.LoginID;
                    recordMessage.Message = "";

                    submitBillResData.AppBillID = model.BillHeadData.AppBillID;
                    
                    // 0为保存失败，1为保存成功
                    submitBillResData.AccountStatus = "0";

                    // AccountStatus keeps "0" for a draft save whether it succeeds or fails. "1"
                    // marks a successful save with status "2", and "2" marks a failed one.
                    if (_BillResultOutput.Result.State == BillHandleState.Success &&
                        _BillResultOutput.Result.Type == MsgType.WithOk)
                    {
                        apiCode = ApiCode.Success;
                        // On success the handler's message becomes the reply text and is also the
                        // source of the bill code below.
                        message = _BillResultOutput.Result.Message;
                        if (model.SubmitBillStatus == "2")
                        {
                            submitBillResData.AccountStatus = "1";
                        }

                        // AuditStatus is set only when the success message holds this phrase;
                        // otherwise it is left at the response object's default.
                        if (_BillResultOutput.Result.Message.Contains("单据已经提交审核"))
                        {
                            submitBillResData.AuditStatus = "1";
                        }

                        // The bill code is cut out of the success message text, e.g.
                        // "编号为：SK-001的单据保存成功！" becomes "SK-001". A message in any other form, such
                        // as the audit notice, is returned whole as BillCode.
                        submitBillResData.BillCode = _BillResultOutput.Result.Message.Replace("编号为：", "").Replace("的单据保存成功！", "");
                        submitBillResData.BillNumberID =  _BillResultOutput.Result.BillNumberid.ToString();

                        //增加操作日志
                        SaveOperateLogEntity operateLogEntity = new SaveOperateLogEntity()
                        {
                            OperateType = model.BillHeadData.IfEditBill == "1" ? "3" : "0", //编辑或创建标志
                            OperateEID = model.LoginID, //操作人ID
                            BillCode = submitBillResData.BillCode, //单据编码
                            BillnumberID = submitBillResData.BillNumberID,//单据ID
                            BillType = (int)((BillTypeToId)Enum.Parse(typeof(BillTypeToId), model.BillType.ToString())),
                            BillDate = model.BillHeadData.BillDate,
                            Draft = model.SubmitBillStatus == "1" ? "1" : "0",
                            RedWord = "0",
                            BID = model.BillHeadData.BID,
                            DealBID = model.BillHeadData.DealBID,
                            EID = model.BillHeadData.EID,
                            DID = model.BillHeadData.DID,
                            NTotalMoney = model.BillHeadData.BillTaxTotal
                        };
                        // OperateType is "3" when IfEditBill is "1" and "0" otherwise. Draft is
                        // "1" only for SubmitBillStatus "1", so status "3" saves as a draft yet
                        // logs "0". The bill type number round-trips through BillTypeToId
                        // unchanged, since Enum.Parse reads a numeric string as the value.
                        SaveOperateLog(operateLogEntity, model.ZTDBName);
                    }
                    else
                    {
                        if (model.SubmitBillStatus == "2")
                        {
                            submitBillResData.AccountStatus = "2";
                        }
                        // On failure the handler's message replaces the default text, so the
                        // caller sees the reason the handler gave.
                        message = _BillResultOutput.Result.Message; //保存失败原因
                    }

                    /// 单据图片
                    if (apiCode == ApiCode.Success && model.BillImageDataList != null && model.BillImageDataList.Count > 0)
                    {
                        // One GUID is shared by every image uploaded in this save, and all of them
                        // are attached to the saved bill's number ID.
                        var guidBill = Guid.NewGuid().ToString("N");
                        string BillNumberId = _BillResultOutput.Result.BillNumberid.ToString();

                        //先删除旧的图片记录
                        var delSql = string.Format(@" 
                                        IF(EXISTS(SELECT 1 FROM Bill_AttachFiles WHERE BillNumberId=@BillNumberId))
                                        BEGIN
		                                    DELETE FROM Bill_AttachFiles WHERE  BillNumberId=@BillNumberId AND FileType like 'image%'
                                        END");
                        // The delete finishes before any upload. It removes only this bill's
                        // attachments whose FileType starts with "image", so other file types
                        // stay. When the request carries no images, this block is skipped and old
                        // images are kept.
                        using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                        {
                            dbContext.Execute(delSql, new
                            {
                                BillNumberId = BillNumberId,
                            });
                        }

                        model.BillImageDataList.ForEach(x =>
                        {
                            // The file name joins an optional "Signature_" prefix for ImageType
                            // "1", the unit name, the list size and the row number. For example,
                            // ImageType "1", BTypeName "ABC", 3 images and RowNum 2 give
                            // "Signature_ABC_3_2.jpg".
                            var WqFileName = x.ImageType == "1" ? "Signature_" : "";
                            var FileName = $"{WqFileName}{model.BillHeadData.BTypeName}_{model.BillImageDataList.Count}_{x.RowNum}.jpg";
                            UpLoadBillFile(model.ZTDBName, model.LoginID, BillNumberId, model.BillType.ToString(), guidBill, FileName, "image/jpeg", DateTime.Now, x.ImageBase64, "0", x.Comment);
                        });
                    }

                    if (apiCode == ApiCode.Success)
                    {
                        // The notice carries the parsed bill code and the saved bill's number ID.
                        // It is sent through MessageInfo only after a successful save.
                        recordMessage.Message = "【物联通S3】提交单据：" + submitBillResData.BillCode + "，请查收";
                        recordMessage.BillNumberID = _BillResultOutput.Result.BillNumberid;
                        var messageInfo = new MessageInfo();
                        messageInfo.SendMessage(recordMessage);
                    }
                }

                #region 通用代码 13.51
                /// 验证单据
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    // Each validation error is appended after the current message followed by a
                    // CRLF. For example, message "A" with errors "x" and "y" gives "Ax\r\ny\r\n",
                    // with the first error joined to the message directly.
                    foreach (var x in _BillResultOutput.Errors)
                    {
                        message = message + x.ErrorMessage + "\r\n";
                    }
                }
                #endregion

                // submitBillResData is returned even on failure; its fields are left empty when no
                // Result came back.
                return new ExecuteResult(apiCode, message, submitBillResData);
            }
            catch (Exception ex)
            {
                // The full exception and then its message are logged, while the caller only gets
                // the fixed text.
                Logger.Error(ex.ToString());
                Logger.Error("wlt接口：SubmitBillOfMoney ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "提交单据失败，请确认后重试！");
            }
        }

        #region 记录打印记录
        public void PrintRecord(SubmitBillReqData model)
        {
            var sql = string.Format(@"SELECT * from Bill_PrintRecord");

            // Opens a context on the database named by ZTDBName and runs the statement with an
            // empty parameter object. Nothing is returned to the caller.
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                dbContext.Execute(sql, new
                {
                });
            }
        }
        #endregion

        #endregion

        #region 获取自定义单据头信息

        public UserDefineBillIndexDto IndexUserDefine(SubmitBillReqData model)
        {
            // Sys_BillName maps a bill type to the table that holds that type's user-defined
            // header fields.
            var sql = string.Format(@"SELECT UserDefineIndexTable FROM dbo.Sys_BillName WHERE BillType=@BillType");
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                DataTable dt = dbContext.QueryDataTable(sql, new
                {
                    BillType = model.BillHeadData.BillType,
                });
                // When no mapping row exists, dt is still the empty lookup result. The row check
                // below then fails and an empty DTO is returned.
                if (dt.Rows.Count > 0)
                {
                    // The table name read from Sys_BillName is put into the SQL text because a
                    // table name cannot be bound as a parameter. The bill ID and type are still
                    // passed as parameters.
                    sql = string.Format(@"SELECT * FROM " + dt.Rows[0]["UserDefineIndexTable"].ToString() + " where BillNumberId=@BillNumberId and  BillType=@BillType");
                    dt = dbContext.QueryDataTable(sql, new
                    {
                        BillNumberId = model.BillHeadData.EditBillNumberID,
                        BillType = (TelriDor.Web.Models.BillType)model.BillType,
                    });


                }
                // An empty DTO is the result both when the type has no mapping and when the bill
                // has no row in the mapped table.
                UserDefineBillIndexDto userDefineBillIndexDto = new UserDefineBillIndexDto();
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read. UD16–UD25 parse as decimal and UD26–UD30 as int,
                    // and EditBillNumberID must parse as long. A NULL or empty value in any of
                    // these makes Parse throw, and no catch exists in this method. UD31 and every
                    // display and full-name field are set to fixed values, not read.
                    userDefineBillIndexDto = new UserDefineBillIndexDto()
                    {
                        BillNumberId = long.Parse(model.BillHeadData.EditBillNumberID),
                        BillType = (TelriDor.Web.Models.BillType)model.BillType,
                        BillDIY_Ud1 = dt.Rows[0]["UD1"].ToString(),
                        BillDIY_Ud2 = dt.Rows[0]["UD2"].ToString(),
                        BillDIY_Ud3 = dt.Rows[0]["UD3"].ToString(),
                        BillDIY_Ud4 = dt.Rows[0]["UD4"].ToString(),
                        BillDIY_Ud5 = dt.Rows[0]["UD5"].ToString(),
                        BillDIY_Ud6 = dt.Rows[0]["UD6"].ToString(),
                        BillDIY_Ud7 = dt.Rows[0]["UD7"].ToString(),
                        BillDIY_Ud8 = dt.Rows[0]["UD8"].ToString(),
                        BillDIY_Ud9 = dt.Rows[0]["UD9"].ToString(),
                        BillDIY_Ud10 = dt.Rows[0]["UD10"].ToString(),
                        BillDIY_Ud11 = dt.Rows[0]["UD11"].ToString(),
                        BillDIY_Ud12 = dt.Rows[0]["UD12"].ToString(),
                        BillDIY_Ud13 = dt.Rows[0]["UD13"].ToString(),
                        BillDIY_Ud14 = dt.Rows[0]["UD14"].ToString(),
                        BillDIY_Ud15 = dt.Rows[0]["UD15"].ToString(),
                        BillDIY_Ud16 = decimal.Parse(dt.Rows[0]["UD16"].ToString()),
                        BillDIY_Ud17 = decimal.Parse(dt.Rows[0]["UD17"].ToString()),
                        BillDIY_Ud18 = decimal.Parse(dt.Rows[0]["UD18"].ToString()),
                        BillDIY_Ud19 = decimal.Parse(dt.Rows[0]["UD19"].ToString()),
                        BillDIY_Ud20 = decimal.Parse(dt.Rows[0]["UD20"].ToString()),
                        BillDIY_Ud21 = decimal.Parse(dt.Rows[0]["UD21"].ToString()),
                        BillDIY_Ud22 = decimal.Parse(dt.Rows[0]["UD22"].ToString()),
                        BillDIY_Ud23 = decimal.Parse(dt.Rows[0]["UD23"].ToString()),
                        BillDIY_Ud24 = decimal.Parse(dt.Rows[0]["UD24"].ToString()),
                        BillDIY_Ud25 = decimal.Parse(dt.Rows[0]["UD25"].ToString()),
                        BillDIY_Ud26 = int.Parse(dt.Rows[0]["UD26"].ToString()),
                        BillDIY_Ud27 = int.Parse(dt.Rows[0]["UD27"].ToString()),
                        BillDIY_Ud28 = int.Parse(dt.Rows[0]["UD28"].ToString()),
                        BillDIY_Ud29 = int.Parse(dt.Rows[0]["UD29"].ToString()),
                        BillDIY_Ud30 = int.Parse(dt.Rows[0]["UD30"].ToString()),
                        BillDIY_Ud32 = dt.Rows[0]["UD32"].ToString(),
                        BillDIY_Ud31 = 0,
                        BillDisplay_Ud33 = "",
                        BillDisplay_Ud34 = "",
                        BillDisplay_Ud35 = "",
                        BillDisplay_Ud36 = "",
                        BillDisplay_Ud37 = "",
                        BillDisplay_Ud38 = "",
                        BillDisplay_Ud39 = "",
                        BillDisplay_Ud40 = "",
                        BillDisplay_Ud41 = "",
                        BillDisplay_Ud42 = "",
                        BillDisplay_Ud43 = "",
                        BillDisplay_Ud44 = "",
                        BillDisplay_Ud45 = "",
                        BillDisplay_Ud46 = "",
                        BillDisplay_Ud47 = "",
                        BillDisplay_Ud48 = "",
                        BillDisplay_Ud49 = "",
                        BillDisplay_Ud50 = "",
                        BillDIYFullname_Ud26 = "",
                        BillDIYFullname_Ud27 = "",
                        BillDIYFullname_Ud28 = "",
                        BillDIYFullname_Ud29 = "",
                        BillDIYFullname_Ud30 = "",
                        BillDIYFullname_Ud31 = "",


                    };

                }

                return userDefineBillIndexDto;
            }
        }
        #endregion

        #region 获取自定义单据明细信息

        public List<UserDefineBillDetailDto> DetailUserDefine(SubmitBillReqData model)
        {
            // The list stays empty when the bill type has no mapping or the bill has no detail
            // rows.
            List<UserDefineBillDetailDto> list = new List<UserDefineBillDetailDto>();
            // Sys_BillName maps the bill type to the table holding that type's user-defined detail
            // fields.
            var sql = string.Format(@"SELECT UserDefineDetailTable FROM dbo.Sys_BillName WHERE BillType=@BillType");
         
            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                DataTable dt = dbContext.QueryDataTable(sql, new
                {
                    BillType = model.BillHeadData.BillType,
                });
                if (dt.Rows.Count > 0)
                {
                    // As in the header lookup, the mapped table name is placed in the SQL text,
                    // and the bill ID and type are bound as parameters.
                    sql = string.Format(@"SELECT * FROM " + dt.Rows[0]["UserDefineDetailTable"].ToString() + " where BillNumberId=@BillNumberId and  BillType=@BillType");
                    dt = dbContext.QueryDataTable(sql, new
                    {
                        BillNumberId = model.BillHeadData.EditBillNumberID,
                        BillType = (TelriDor.Web.Models.BillType)model.BillType,
                    });


                }

                if (dt.Rows.Count > 0)
                {
                    UserDefineBillDetailDto userDefineBillDetailDto = null;
                    // Builds one DTO per row in table order. __RowIndex is 1-based, so the third
                    // row gets 3, while ID and InOrOut come from the row itself. The same decimal
                    // and int parses as in the header apply to every row.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        userDefineBillDetailDto= new UserDefineBillDetailDto()
                        {
                            BillNumberId = long.Parse(model.BillHeadData.EditBillNumberID),
                            BillType =(TelriDor.Web.Models.BillType)model.BillType,
                            ID = int.Parse(dt.Rows[i]["ID"].ToString()),
                            __RowIndex = i + 1,
                            InOrOut = int.Parse(dt.Rows[i]["InOrOut"].ToString()),
                            BillDIY_Ud1 = dt.Rows[i]["UD1"].ToString(),
                            BillDIY_Ud2 = dt.Rows[i]["UD2"].ToString(),
                            BillDIY_Ud3 = dt.Rows[i]["UD3"].ToString(),
                            BillDIY_Ud4 = dt.Rows[i]["UD4"].ToString(),
                            BillDIY_Ud5 = dt.Rows[i]["UD5"].ToString(),
                            BillDIY_Ud6 = dt.Rows[i]["UD6"].ToString(),
                            BillDIY_Ud7 = dt.Rows[i]["UD7"].ToString(),
                            BillDIY_Ud8 = dt.Rows[i]["UD8"].ToString(),
                            BillDIY_Ud9 = dt.Rows[i]["UD9"].ToString(),
                            BillDIY_Ud10 = dt.Rows[i]["UD10"].ToString(),
                            BillDIY_Ud11 = dt.Rows[i]["UD11"].ToString(),
                            BillDIY_Ud12 = dt.Rows[i]["UD12"].ToString(),
                            BillDIY_Ud13 = dt.Rows[i]["UD13"].ToString(),
                            BillDIY_Ud14 = dt.Rows[i]["UD14"].ToString(),
                            BillDIY_Ud15 = dt.Rows[i]["UD15"].ToString(),
                            BillDIY_Ud16 = decimal.Parse(dt.Rows[i]["UD16"].ToString()),
                            BillDIY_Ud17 = decimal.Parse(dt.Rows[i]["UD17"].ToString()),
                            BillDIY_Ud18 = decimal.Parse(dt.Rows[i]["UD18"].ToString()),
                            BillDIY_Ud19 = decimal.Parse(dt.Rows[i]["UD19"].ToString()),
                            BillDIY_Ud20 = decimal.Parse(dt.Rows[i]["UD20"].ToString()),
                            BillDIY_Ud21 = decimal.Parse(dt.Rows[i]["UD21"].ToString()),
                            BillDIY_Ud22 = decimal.Parse(dt.Rows[i]["UD22"].ToString()),
                            BillDIY_Ud23 = decimal.Parse(dt.Rows[i]["UD23"].ToString()),
                            BillDIY_Ud24 = decimal.Parse(dt.Rows[i]["UD24"].ToString()),
                            BillDIY_Ud25 = decimal.Parse(dt.Rows[i]["UD25"].ToString()),
                            BillDIY_Ud26 = int.Parse(dt.Rows[i]["UD26"].ToString()),
                            BillDIY_Ud27 = int.Parse(dt.Rows[i]["UD27"].ToString()),
                            BillDIY_Ud28 = int.Parse(dt.Rows[i]["UD28"].ToString()),
                            BillDIY_Ud29 = int.Parse(dt.Rows[i]["UD29"].ToString()),
                            BillDIY_Ud30 = int.Parse(dt.Rows[i]["UD30"].ToString()),
                            BillDIY_Ud32 = dt.Rows[i]["UD32"].ToString(),
                            BillDIY_Ud31 = 0,
                        };
                        list.Add(userDefineBillDetailDto);
                    }
                  
                }
                // The caller gets all detail rows of the edited bill, or an empty list.
                return list;
            }
        }
        #endregion




        public string UpdateExplain()
        {
            // Always returns an empty string.
            return "";
        }

        #region 是否公司往来
        /// <summary>
        /// 是否公司往来
        /// </summary>
        public bool IsPtypeUnit(SubmitBillReqData model)
        {
            // The result starts true, so an empty BillBodyData returns true; a null BillBodyData
            // makes the foreach throw.
            bool isDs = true;

            //以单位为条件判断往来单位是否启用了公司往来
            var sql = "SELECT COUNT(1) CountNum FROM dbo.Bas_PType_Unit_Assist WHERE PID=@PID AND UId=@MUID";

            using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
            {
                foreach (var d in model.BillBodyData)
                {
                    // Each body line's PID and MUID pair must have at least one row in
                    // Bas_PType_Unit_Assist. The first pair with a count of 0 makes the result
                    // false and stops the loop, so later lines are not queried.
                    if (dbContext.ExecuteSingle<int>(0, sql, new
                    {
                        MUID = d.MUID,
                        PID = d.PID

                    }) == 0)
                    {
                        isDs = false;
                        break;
                    }
                }

            }
            return isDs;
        }
        #endregion

        #region 获取单据编号
        /// <summary>
        ///获取单据编号
        /// </summary>
        public ExecuteResult GetBillCode()
        {
            try
            {
                // The request JSON is read into GetBillCodeReqData and passed to the GetBillCode
                // overload that takes it.
                GetBillCodeReqData model = JsonConvert.DeserializeObject<GetBillCodeReqData>(Param.ToString());
                var WltInfo = new Dictionary<string, object>();
                // The code is returned under the single key "BillCode" with an empty message.
                WltInfo.Add("BillCode", GetBillCode(model));
                return new ExecuteResult(ApiCode.Success, "", WltInfo);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the full exception. The caller
                // gets the same fixed text as a failed bill submit.
                Logger.Error("wlt接口：GetBillCode ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "提交单据失败，请确认后重试！");
            }
        }
        #endregion
    }
}
