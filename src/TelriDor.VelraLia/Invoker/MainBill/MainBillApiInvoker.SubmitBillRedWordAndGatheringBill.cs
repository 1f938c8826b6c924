/*
 * Reverses (red-words) a posted bill, and saves, passes and audits gathering bills.
 * SubmitBillRedWord turns the JSON Param into a request and installs a login context for the
 * target account set. It then reads the bill's code, date and SID from the index table registered
 * for its bill type. It builds a SubmitBillReqData with IsRedWord set and switches on the
 * bill-type id to a per-type handler. GatheringBill is one such handler: with IsRedWord true it
 * hands the red-word parameters to the gathering-bill app service; otherwise it maps head, body,
 * account and write-off rows onto a GatheringBillInput, then saves or passes it and audits the
 * result. Both methods report through the shared _BillResultOutput field, which SubmitBillRedWord
 * reads after the switch to build its ExecuteResult and, on success, write a submit log.
 */
using System;
using System.Collections.Generic;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Output;
using System.Linq;
using TelriDor.VelraLia.Dto.Enum;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Invoker.MainBill.Domain;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SqlClient;
using Newtonsoft.Json;
using TelriDor.Web;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Buy;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.ReportModules;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using System.Data.Common;
using Microsoft.CSharp.RuntimeBinder;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using CSharpArgumentInfo = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo;
using CSharpArgumentInfoFlags = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using CSharpBinderFlags = Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 单据红冲

        /// <summary>
        /// 单据红冲
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitBillRedWord()
        {
            // The whole call holds lockObject, so calls that take the same lock cannot interleave
            // their use of the login context set through SessionManager or of the
            // _BillResultOutput field that handlers write and the result block reads.
            lock (lockObject)
            {
                // Every failure in the body lands in the catch below, which logs it and returns a
                // generic message. This includes the int.Parse and long.Parse calls on the
                // request's string ids, which throw on non-numeric text.
                try
                {
                    #region 参数转换

                    // Param is turned back into text and deserialized. The ids in
                    // PassOrRedWordReqData are strings and are parsed only where they are used.
                    PassOrRedWordReqData passOrRedWordReqData = JsonConvert.DeserializeObject<PassOrRedWordReqData>(Param.ToString());

                    #endregion

                    #region 处理

                    #region 初始化红冲单据需要参数

                    #region Session在接口异步调用代理时取得为null，需要手动赋值

                    // These are the fallbacks when the index lookup finds no row: code and date
                    // stay empty and SID stays 2. The red-word still goes ahead with these values.
                    string xAdjustCode = string.Empty;
                    string xAdjustDate = string.Empty;
                    int xAdjustSid = 2;

                    #region Session在接口异步调用代理时取得为null，需要手动赋值
                    // The login info is installed before the index lookup and the dispatch below.
                    // Its connection string comes from ZTDBName, the same database name used for
                    // the lookup.
                    SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo //新建一个登录对象
                    {
                        CompanyID = long.Parse(passOrRedWordReqData.CompanyID), //帐套ID
                        UserID = int.Parse(passOrRedWordReqData.LoginID), //登录
                        AccountID = int.Parse(GetAccountID(passOrRedWordReqData.ZTCode)),
                        AccountCode = passOrRedWordReqData.ZTCode,
                        DataBase = passOrRedWordReqData.ZTDBName.Trim(),
                        ConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(passOrRedWordReqData.ZTDBName),
                        IsLoginOpManage = false,
                    });
                    #endregion
                    #region 取得单号 日期

                    // The context opens the account-set database named by ZTDBName and is disposed
                    // as soon as code, date and SID have been read.
                    using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(passOrRedWordReqData.ZTDBName))
                    {
                        // Two-step query: it first reads the IndexTable name that Sys_BillName
                        // holds for the bill type. It then builds a SELECT against that table and
                        // runs it with sp_executesql, passing BillNumberId and BillTypeID as
                        // parameters rather than text.
                        string sqlStr = $@"
                                DECLARE @szSql NVARCHAR(MAX)
                                SET @szSql =''
                                DECLARE @IndexTable VARCHAR(50)
                                SELECT @IndexTable = IndexTable FROM dbo.Sys_BillName WHERE BillType =@BillTypeID
                                
                                SET @szSql ='
                                	SELECT BillCode,BillDate,SID FROM '+@IndexTable+' WHERE BillNumberId = @BillNumberId AND BillType = @BillTypeID
                                '
                                
                                EXEC sp_executesql @szSql, N'@BillNumberId NVARCHAR(100), @BillTypeID NVARCHAR(100)', @BillNumberId, @BillTypeID ";
                        // Only the first row is used. The null check below treats no row as "keep
                        // the defaults" rather than as an error.
                        var dyResult = dbContext.SelectFirstRow(sqlStr, param: new { BillTypeID = passOrRedWordReqData.BillTypeID, BillNumberId = passOrRedWordReqData.BillNumberID });
                        if (dyResult != null)
                        {
                            // Columns are read by lower-case names. The date is taken as a string
                            // and passed on unchanged to the red-word parameters and the log.
                            xAdjustCode = dyResult.GetValue<string>("billcode");
                            xAdjustDate = dyResult.GetValue<string>("billdate");
                            xAdjustSid = dyResult.GetValue<int>("sid");
                        }
                    }
                    #endregion

                    #endregion

                    // Only the fields needed for a red-word are filled here; BillHeadData and the
                    // body lists stay unset. A handler must therefore take its IsRedWord branch,
                    // as GatheringBill does by passing BillAuditRedWordParam straight to RedWord.
                    var submitBillReqData = new SubmitBillReqData();

                    submitBillReqData.IsRedWord = true;
                    submitBillReqData.LoginID = passOrRedWordReqData.LoginID;
                    submitBillReqData.ZTCode = passOrRedWordReqData.ZTCode;
                    submitBillReqData.ZTDBName = passOrRedWordReqData.ZTDBName;
                    submitBillReqData.BillType = int.Parse(passOrRedWordReqData.BillTypeID);
                    submitBillReqData.DeviceID = passOrRedWordReqData.DeviceID;
                    // This carries everything the red-word call needs: the bill id parsed as long,
                    // the bill type cast from its numeric id, and the code, date and SID found by
                    // the lookup.
                    submitBillReqData.BillAuditRedWordParam = new BillAuditRedWordPageParam
                    {
                        BillNumberId = long.Parse(passOrRedWordReqData.BillNumberID),
                        BillType = (BillType)int.Parse(passOrRedWordReqData.BillTypeID),
                        SID = xAdjustSid,
                        BillDate = xAdjustDate,
                        BillCode = xAdjustCode,
                        RedReason = passOrRedWordReqData.RedReason
                    };

                    #endregion
                    // Dispatches on the numeric bill-type id. For example, BillTypeID "4" goes to
                    // GatheringBill. Each case stores the handler's result in _BillResultOutput
                    // for the result block below.
                    switch (int.Parse(passOrRedWordReqData.BillTypeID))
                    {
                        case 6:
                            #region 采购退货单
                            _BillResultOutput = BuyBackBill(submitBillReqData);
                            #endregion
                            break;
                        case 11:
                            #region 销售发货单
                            _BillResultOutput = SaleBill(submitBillReqData);
                            #endregion
                            break;
                        case 17:
                            #region 调拔单
                            _BillResultOutput = AllotBill(submitBillReqData);
                            #endregion
                            break;
                        case 21:
                            #region 调价单
                            _BillResultOutput = AllotPriceBill(submitBillReqData);
                            #endregion
                            break;
                        case 34:
                            #region 采购入库单
                            _BillResultOutput = BuyBill(submitBillReqData);
                            #endregion
                            break;
                        case 45:
                            #region 销售退货单
                            _BillResultOutput = SaleBackBill(submitBillReqData);
                            #endregion
                            break;
                        case 201:
                            #region 其他入库单
                            _BillResultOutput = OtherInBill(submitBillReqData);
                            #endregion
                            break;
                        case 202:
                            #region 其他出库单
                            _BillResultOutput = OtherOutBill(submitBillReqData);
                            #endregion
                            break;
                        case 4:
                            #region 收款单
                            _BillResultOutput = GatheringBill(submitBillReqData);
                            #endregion
                            break;
                        case 36:
                            #region 费用单
                            _BillResultOutput = ExpenseBill(submitBillReqData);
                            #endregion
                            break;
                        case 66:
                            #region 付款单
                            _BillResultOutput = PaymentBill(submitBillReqData);
                            #endregion
                            break;
                        case 158:
                            #region 现金支出单
                            _BillResultOutput = CashExpenseBill(submitBillReqData);
                            #endregion
                            break;
                        // An unlisted id returns at once. It never calls a handler, never reads
                        // _BillResultOutput and writes no log.
                        default:
                            return new ExecuteResult(ApiCode.Error, "单据红冲失败！");
                    }
                    #endregion

                    #region ===========返回结果==============

                    // Failure is the default. Only the success test below changes ResCode.
                    ApiCode ResCode = ApiCode.Error;
                    string ResDesc = "单据红冲失败！";

                    // When Result is null, code and message keep their failure defaults, but any
                    // Errors are still appended below.
                    if (_BillResultOutput.Result != null)
                    {
                        // Success needs both the handle state and the message type to be Success.
                        // If either is not, the branch below copies the service's message while
                        // ResCode stays Error.
                        if (_BillResultOutput.Result.State == BillHandleState.Success && _BillResultOutput.Result.Type == MsgType.Success)
                        {

                            ResCode = ApiCode.Success;
                            ResDesc = _BillResultOutput.Result.Message;


                            //记录回传标记日志
                            BillSubmitLogEntity billSubmitLogEntity = new BillSubmitLogEntity()
                            {
                                LoginID = int.Parse(passOrRedWordReqData.LoginID),
                                AppBillID = passOrRedWordReqData.BillNumberID,
                                BillType = Enum.GetName(typeof(BillTypeToId), Convert.ToInt32(passOrRedWordReqData.BillTypeID)),
                                BillCode = xAdjustCode,//单据BillCode
                                BillDate = xAdjustDate,//单据日期
                                SubmitBillStatus = 3,
                                CreateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                Comment = "管家婆单据编号：" + passOrRedWordReqData.BillNumberID // 备注
                            };
                            // The log is written only on success. Its BillType is the name
                            // Enum.GetName finds for the id in BillTypeToId, which is null when
                            // the id is not defined there.
                            SaveBillSubmitLog(billSubmitLogEntity, passOrRedWordReqData.ZTDBName);
                        }
                        else
                        {
                            ResDesc = _BillResultOutput.Result.Message;
                        }
                    }

                    // Each error message is appended directly after the current text and followed
                    // by CRLF, whatever the code. For example, message "A" with errors "x" and "y"
                    // gives "Ax\r\ny\r\n". ResCode is not changed here.
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        foreach (var item in _BillResultOutput.Errors)
                        {
                            ResDesc = ResDesc + item.ErrorMessage + "\r\n";
                        }
                    }

                    return new ExecuteResult(ResCode, ResDesc);

                    #endregion
                }
                catch (global::System.Exception e)
                {
                    // The full exception goes to the log, while the caller receives only a fixed
                    // message.
                    Logger.Error("wlt接口：" + "SubmitBillRedWord ,错误内容:" + e.ToString());
                    return new ExecuteResult(ApiCode.Error, "红冲失败，请确认后重试！");
                }
            }
        }
        #endregion

        #region 收款单
        /// <summary>
        /// 收款单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput GatheringBill(SubmitBillReqData model)
        {
            #region 变量

            // Only the exact string "1" turns on year-opening mode. Null, empty or any other value
            // leaves it false.
            bool resolveIni = false;

            if (model.IsIni == "1")
            {
                resolveIni = true;
            }
            #endregion
            #region ====== 接口服务初始化设置 =========

            //单据类型
            Web.Models.BillType billType = (BillType)model.BillType;
            // The type is stored on the invoker as well as on the input. The service is bound to
            // it before any Save, Pass, Auditing or RedWord call below.
            BillType = billType;

            // A fresh app-service instance is resolved for each call and bound to this bill type.
            var _appService = Manger.Resolve<IGatheringBillAppService>();
            _appService.Bind(BillType);
            #endregion

            #region ================= 普通保存和审核处理 =============
            //保存处理
            if (model.IsRedWord == false)
            {

                #region 赋值
                // SID defaults to 2 when empty and otherwise goes through int.Parse. The same
                // value feeds the period lookup, the head and every detail row.
                int SID = (string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID));
                int SettleStyle = 0;
                // Maps the gather mode to a settle style: "Bill" gives 1, "PType" gives 2, and
                // anything else, null included, gives 0. The same mode later decides which
                // write-off list is attached.
                switch (model.BillHeadData.GatherMode)
                {
                    case ("Bill"):
                        SettleStyle = 1;
                        break;
                    case ("PType"):
                        SettleStyle = 2;
                        break;
                    default:
                        SettleStyle = 0;
                        break;
                }
                #region 多帐户账号
                // Account id rule: with no pay rows it stays 0; with exactly one it is that row's
                // AID; with two or more it is -9999.
                int Aid = 0;
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    // object.Equals on the two boxed ints compares their values, so this is the
                    // same as Count == 1.
                    if (Equals(model.BillPayDataList.Count, 1))
                    {
                        Aid = Convert.ToInt32(model.BillPayDataList[0].AID);//收款账号/付款账号/多帐号中的账户id;
                    }
                    else
                    {
                        Aid = -9999;
                    }
                }
                #endregion

                // BillNumberId is the edit id only when IfEditBill is "1", otherwise -1. BID and
                // DID fall back to -1 when empty, while DealBID, EID and CID use Convert.ToInt32,
                // which gives 0 for null and throws on an empty string.
                var To = new GatheringBillInput()
                {
                    BillNumberId = (model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1),//单据编号
                    Reviser = 0,//制单人
                    Draft = model.Draft,//草稿
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),//制单人
                    MakerName = model.BillHeadData.UserName,//制单人名称
                    BillDate = model.BillHeadData.BillDate,//制单日期
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : int.Parse(model.BillHeadData.BID),//往来单位id
                    BFullName = model.BillHeadData.BTypeName,//往来单位名称
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),//成交单位id
                    DealBName = model.BillHeadData.DealBTypeName,//成交单位名称
                    SID = SID,//仓库id
                    SFullName = model.BillHeadData.STypeName,//仓库名称
                    EID = Convert.ToInt32(model.BillHeadData.EID),//职员id
                    EFullName = model.BillHeadData.ETypeName,//职员名称
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),//部门id
                    DFullName = model.BillHeadData.DTypeName,//部门名称
                    CID = Convert.ToInt32(model.BillHeadData.CID),//币种id
                    CFullName = model.BillHeadData.CurrencyName,//币种名称
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),//合计金额
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),//外币合计
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),//优惠金额
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),//优惠金额合计
                    BillType = billType,/*单据类型*/
                    AID = Aid,//收款账号/付款账号/多帐号中的账户id
                    ARAPACID = 0,//应收应付账户
                    ATID = 0,//账户类型
                    Poster = 0,//过账人
                    RedReason = "",//红冲理由
                    Period = GetPeriod(model.ZTDBName,SID),//会计年月
                    IfYearBill = false,//年初建账单据
                    IsIni = resolveIni,//年初建账
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),//汇率
                    SettleStyle = SettleStyle,//结算方式
                    BillCode = model.BillHeadData.BillCode,//单号
                    Explain = model.BillHeadData.Explain,//摘要
                    Comment = model.BillHeadData.Comment//备注
                };
                // Custom head and detail fields are filled only for edits of an existing bill.
                if (model.BillHeadData.IfEditBill == "1")
                {
                    To.UserDefineIndex = IndexUserDefine(model);//表头自定义项
                    To.UserDefineDetail = DetailUserDefine(model);//表体自定义项
                }
                // Each body row yields one detail and one account entry, so both lists keep the
                // same order and length.
                var Details = new List<GatheringBillDetailInput>();
                var MultAType = new List<ATypeDetailEntity>();
                // This counter gives the zero-based __RowIndex, while each row's ShowOrder comes
                // from the client's RowNum.
                int ShowOrder = 0;
                foreach (BillBodyDataItem item in model.BillBodyData)
                {
                    // A detail without an edit id gets ID -1, like an unsaved row. In the matching
                    // account entry, ParID drops the last five characters of ATypeID; for example,
                    // "0000100001" gives "00001", and an id of five characters or fewer gives "".
                    Details.Add(new GatheringBillDetailInput()
                    {
                        ID = (string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID)),
                        BillNumberId = (model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1),
                        __RowIndex = ShowOrder,//行号
                        AID = Convert.ToInt32(item.AID),//往来单位
                        IsIni = resolveIni,//年初建账
                        Draft = model.Draft, //草稿
                        FullName = item.ATypeName,//科目名称
                        UserCode = item.ATypeCode,//科目id
                        RedWord = 0,//红蓝字
                        SID = SID,//仓库
                        ShowOrder = int.Parse(item.RowNum),//行号
                        Total = Convert.ToDecimal(item.Total),//本次收款金额
                        NTotal = Convert.ToDecimal(item.NTotal),
                        VipID = (string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID)),//会员id
                        Remarks = item.Comment,//备注
                    });

                    //科目数据
                    MultAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),//往来单位id
                        ATypeID = item.ATypeID,//科目id
                        AFullName = item.ATypeName,//科目名称
                        BillType = model.BillType,//单据类型
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        VipCardCode = item.VipCardCode,//会员卡号
                        VipTotal = 0,
                        PayType = 0,//收款方式
                        Total = Convert.ToDecimal(item.Total),
                        TotalInMoney = Convert.ToDecimal(item.Total),////收款金额
                        NTotalInMoney = Convert.ToDecimal(item.NTotal),
                        ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                        Comment = item.Comment
                    });

                    ShowOrder += 1;
                }
                To.Details = Details;
                To.MultAType = MultAType;
                #endregion

                #region 按商品核销数据行
                // Both write-off lists are built for every gather row whatever the mode. Only the
                // one that matches GatherMode is attached afterwards.
                var GoodsDetails = new List<CompleteTotalByGoodsInput>();
                var BillDetails = new List<CompleteTotalByBillInput>();
                if (model.BillGatherDataList != null && model.BillGatherDataList.Count > 0)
                {
                    var RowIndex = 0;
                    foreach (BillGatherData arrSaleDataItem in model.BillGatherDataList)
                    {
                        // The goods and money bill numbers both come from GatherBillNumberID, and
                        // the costing method comes from UserConfigSetting.Costing.
                        GoodsDetails.Add(new CompleteTotalByGoodsInput
                        {
                            __RowIndex = RowIndex,//序号
                            BillType = model.BillType,//单据类型
                            CostingMethod =UserConfigSetting.Costing,//成本核算方式
                            Draft = model.Draft,//草稿
                            EID = Convert.ToInt32(model.BillHeadData.EID),//职员id
                            CID = Convert.ToInt32(model.BillHeadData.CID),//币种ID
                            PID = Convert.ToInt32(arrSaleDataItem.GatherPID),//商品id
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),//汇率
                            GoodsBillNumberID = Convert.ToInt32(arrSaleDataItem.GatherBillNumberID),//商品数据所在BillNumberid
                            MoneyBillNumberID = Convert.ToInt32(arrSaleDataItem.GatherBillNumberID),//本币数据所在BillNumberid
                            GoodsBillID = Convert.ToInt32(arrSaleDataItem.GatherDetailID),//商品数据所在ID
                            CompleteQTY = Convert.ToDecimal(arrSaleDataItem.GatherQty),//本次收款核销数量
                            CompleteTotal = Convert.ToDecimal(arrSaleDataItem.GatherTotal),//本次收款核销金额
                            NCompleteTotal = Convert.ToDecimal(arrSaleDataItem.NGatherTotal),//本次收款核销金额(外币)
                            NTaxPrice = Convert.ToDecimal(arrSaleDataItem.GatherQty),//本次收款金额(外币)
                            ShowOrder = Convert.ToInt32(arrSaleDataItem.RowNum)// 行号
                        });

                        // Unlike the goods row, this row maps an empty EID or DealBID to -1
                        // instead of passing it through Convert.ToInt32.
                        BillDetails.Add(new CompleteTotalByBillInput()
                        {
                            __RowIndex = RowIndex,//行号
                            BillType = model.BillType,//单据类型
                            Draft = model.Draft,//草稿
                            GoodsBillNumberID = Convert.ToInt32(arrSaleDataItem.GatherBillNumberID),//商品数据所在BillNumberid
                            MoneyBillNumberID = Convert.ToInt32(arrSaleDataItem.GatherBillNumberID),//本币数据所在BillNumberid
                            GoodsBillID = Convert.ToInt32(arrSaleDataItem.GatherDetailID),//商品数据所在ID
                            CompleteTotal = Convert.ToDecimal(arrSaleDataItem.GatherTotal),//本次收款核销金额
                            NCompleteTotal = Convert.ToDecimal(arrSaleDataItem.NGatherTotal),//本次收款核销金额(外币)
                            EID = (string.IsNullOrEmpty(model.BillHeadData.EID) ? -1 : int.Parse(model.BillHeadData.EID)),
                            EFullName =model.BillHeadData.ETypeName,//职员名称
                            CID =Convert.ToInt32(model.BillHeadData.CID),//币种id
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),//汇率
                            DealBID = (string.IsNullOrEmpty(model.BillHeadData.DealBID) ? -1 : int.Parse(model.BillHeadData.DealBID)),
                            DealBName = model.BillHeadData.DealBTypeName,
                            ShowOrder = Convert.ToInt32(arrSaleDataItem.RowNum)// 行号
                        });
                        RowIndex =RowIndex+1;
                    }
                }

                // "Bill" attaches the per-bill write-offs and "PType" the per-goods ones. Any
                // other mode, which is settle style 0, attaches neither.
                if (model.BillHeadData.GatherMode == "Bill")
                {
                    To.BillDetails = BillDetails;
                }
                else if (model.BillHeadData.GatherMode == "PType")
                {
                    To.GoodsDetails = GoodsDetails;
                }
                #endregion

                #region 其他字段设置
                To.ImportType = 1000;
                // A non-positive id becomes -1. For example, EditBillNumberID "0" is treated like
                // a new bill.
                if (To.BillNumberId <= 0) To.BillNumberId = -1;
                #endregion
                #endregion

                #region 判断是保存，还是审核

                // Draft true saves the bill; draft false passes it. Either way the service's
                // result replaces _BillResultOutput.
                if (model.Draft == true)
                {
                    //保存
                    _BillResultOutput = _appService.Save(To);
                }
                else
                {
                    //审核
                    _BillResultOutput = _appService.Pass(To);
                }
                // Validation errors return before auditing, so a bill that failed to save or pass
                // is never audited.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                // On a Success message, the id the service assigned is copied into the input
                // before Auditing, so the audit targets the bill just stored. Any other message
                // type is returned as it is.
                if (_BillResultOutput.Result.Type == MsgType.Success)
                {
                    To.BillNumberId = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = _appService.Auditing(To);
                }

                #endregion

                return _BillResultOutput;
            }
            else
            {
                #region ================= 红冲处理 ================
                // In the red-word path only BillAuditRedWordParam is used; the head and body data
                // are not read.
                return _appService.RedWord(model.BillAuditRedWordParam);
                #endregion
            }
        }
        #endregion
    }
}
