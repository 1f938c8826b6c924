/*
 * Runs WMS API calls by name and handles bill red-word (reversal) requests. Invoke matches the
 * method name without regard to case and routes it to one handler, which returns an ExecuteResult.
 * SubmitBillRedWord stores a login session for the account database and reads the bill's code,
 * date and SID from that bill type's index table. It then builds a red-word SubmitBillReqData and
 * hands it to the bill-type method chosen by the numeric type id. Those bill methods, such as
 * LoseBill in the other part of this class, set the shared BillType and _BillResultOutput.
 * SubmitBillRedWord reads _BillResultOutput back to build its reply.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Input.SelfMadeTask;
using TelriDor.VelraLia.Dto.Output.Base;
using TelriDor.VelraLia.Dto.Output.BillEasy;
using TelriDor.VelraLia.Dto.Output.BillMore;
using TelriDor.VelraLia.Dto.Output.MessageInfo;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web;
using TelriDor.Web.Backups.Dto;
using TelriDor.Web.BasicConfigModules.Application.Dto;
using TelriDor.Web.Bills;
using TelriDor.Web.Bills.Dto;
using TelriDor.Web.Bills.Dto.Input;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Enum;
using TelriDor.Web.Core.Models;
using TelriDor.Web.Core.StandardSchemas.FxAppConfig;
using TelriDor.Web.Core.YunApi;
using TelriDor.Web.Debug;
using TelriDor.Web.Frameworks.Caching;
using TelriDor.Web.Frameworks.Utils;
using TelriDor.Web.Manufacture.Dto.Input;
using TelriDor.Web.Manufacture.Dto.Output;
using TelriDor.Web.Manufacture.Dto.Output.MProductionPlan;
using TelriDor.Web.Manufacture.Dto.Output.MProductionTask;
using TelriDor.Web.Models;
using TelriDor.Web.WMS.Dto.Output;
using TelriDor.Web.WMS.Dto.OutPut;
using TelriDor.Web.Wx.Core.Dto.Input;
using Newtonsoft.Json;
using System;
using System.Data;

namespace TelriDor.VelraLia.Invoker.RALMEVEL
{
    /// <summary>
    /// WLTWMS服务调用器
    /// </summary>
    public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Lock target for SubmitBillRedWord. It is an instance field, so it serialises calls only
        /// within the same invoker object.
        /// </summary>
        private object obj = new object();

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="serviceType">服务名称</param>
        /// <param name="methodName">方法名称</param>
        /// <param name="param">参数</param>
        public WLTWMSApiInvoker(Type serviceType, string methodName, object param)
            : base(serviceType, methodName, param)
        {
        }

        /// <summary>
        /// 库存单据无法确认单据类型 所以确认
        /// </summary>
        protected BillType BillType { get; set; }

        /// <summary>
        /// Holds the result of the last bill method that ran on this invoker. The bill methods
        /// assign it, and SubmitBillRedWord reads it after dispatch to build its reply.
        /// </summary>
        public BillResultOutput _BillResultOutput { get; private set; }

        /// <summary>
        /// Routes MethodName to a handler and returns that handler's ExecuteResult.
        /// </summary>
        public ExecuteResult Invoke()
        {
            // A name that matches no case returns this Error result with an empty message.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Matching uses the lower-cased name, so "SubmitBillPass" and "submitbillpass" both
            // reach the same handler.
            switch (MethodName.ToLower())
            {
                case "submitbillredword":  //红冲单据
                    result = SubmitBillRedWord();
                    break;
                case "submitbillpass":  //单据审核
                    result = SubmitBillPass();
                    break;
                // SelfMadeTaskData serves two entries: 1 for "selfmadetaskdata" and 2 for
                // "handover".
                case "selfmadetaskdata":  //个人工作台我的库存
                    result = SelfMadeTaskData(1);
                    break;
                case "handover":  //个人工作台我的车辆
                    result = SelfMadeTaskData(2);
                    break;
                case "billauditback":  //单据审批反审核
                    result = BillAuditBack();
                    break;
                case "billaudit":  //单据审批
                    result = BillAudit();
                    break;
                // The product and business-unit add handlers are both given 1 here.
                case "addptypeinfo":  //新增产品
                    result = AddPTypeInfo(1);
                    break;
                case "addbtypeinfo":  //新增往来单位
                    result = AddBTypeInfo(1);
                    break;
                case "modifyptype":  //修改产品
                    result = ModifyPType();
                    break;
                case "modifybtype": //修改往来单位
                    result = ModifyBType();
                    break;
                case "submitbillofmoney":  //红冲钱款类单据
                    result = SubmitBillOfMoney();
                    break;
                case "submitbillofptype":  //红冲产品单据
                    result = SubmitBillOfPType();
                    break;
                case "gettterpsconfig":  //获取从t+服务配置信息
                    result = GetTTERPSConfig();
                    break;
                case "getwlts3godnumber":  //获取WLT物流S3GOD服务地址
                    result = GetRalmevelS3GodNumber();
                    break;
                case "getactived":  //获取账套是否维护成功
                    result = GetActived();
                    break;
                case "test":  //测试
                    result = Test();
                    break;
            }
            return result;
        }

        /// <summary>
        /// 红冲单据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult SubmitBillRedWord()
        {
            // The whole red-word flow runs inside the lock, including setting the session and
            // calling the bill method, so two calls on one instance cannot interleave those steps.
            lock (obj)
            {
                try
                {
                    // Param holds JSON text that becomes the red-word request.
                    PassOrRedWordReqData Data = JsonConvert.DeserializeObject<PassOrRedWordReqData>(Param.ToString());
                    ApiCode _Code = ApiCode.Error;
                    string _Message = "单据红冲失败！";
                    string billCode = string.Empty;
                    string billDate = string.Empty;
                    // These are the defaults kept when the bill lookup below finds no row: SID 2
                    // and an empty code and date.
                    int sid = 2;
                    string yunCId = string.Empty;
                    bool isTrue = false;
                    GetCompanyID(ref isTrue, ref yunCId, Data.ZTDBName);
                    // If the company is found but its cloud id is empty, the call stops here,
                    // before any account lookup or session change.
                    if (isTrue && string.IsNullOrEmpty(yunCId)) { return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查"); }

                    #region 处理 GUID config_table_list_row YUNC_ID 自行获取
                    string Key_swdw = "";
                    string YUNC_ID = "";
                    // Fills Key_swdw and YUNC_ID by reference. They become AGuid and YunCID on the
                    // login info.
                    GetAccountList(Data.DBName, ref Key_swdw, ref YUNC_ID);
                    #endregion

                    //根据账套id（数据库）、账号id获取账套名称 和 设置 运维编码 给 AccountCode
                    var resultAccount = GetAccountZTCode(Data.DBName);
                    //将数据全部写入loginUserInfo
                    LoginUserInfo loginUserInfo = new LoginUserInfo
                    {
                        CompanyID = long.Parse(yunCId),
                        UserID = int.Parse(Data.LoginID),
                        AccountID = int.Parse(GetAccountID(Data.DBName)),
                        AccountCode = resultAccount,
                        DataBase = Data.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(Data.DBName),
                        IsLoginOpManage = false,
                        AGuid = Key_swdw,
                        YunCID = YUNC_ID
                    };
                    // The login info is stored in the session before the database lookup and the
                    // bill-specific method run below.
                    SessionManager.SetLoginInfo(loginUserInfo);

                    using (var DbContext = Manger.Resolve<IDbContextFactory>().CreateString(Data.ZTDBName))
                    {
                        // First looks up the name of the bill type's index table in Sys_BillName,
                        // then builds a query on that table. BillNumberId and BillType are passed
                        // to sp_executesql as parameters rather than joined into the text.
                        string szSql = string.Format(@"
                                DECLARE @szSql NVARCHAR(MAX)
                                SET @szSql =''
                                DECLARE @IndexTable VARCHAR(50)
                                SELECT @IndexTable = IndexTable FROM dbo.Sys_BillName WHERE BillType =@BillTypeID
                                
                                SET @szSql ='
                                	SELECT BillCode,BillDate,SID FROM '+@IndexTable+' WHERE BillNumberId = @pBillNumberId AND BillType = @pBillTypeID
                                '
                                
                                EXEC sp_executesql @szSql, N'@pBillNumberId NVARCHAR(50), @pBillTypeID NVARCHAR(50)', @BillNumberId, @BillTypeID ");
                        // Gives the bill type id and bill number id to the outer query as
                        // @BillTypeID and @BillNumberId.
                        var dicSql = DbContext.SelectFirstRow(szSql, new { BillTypeID = Data.BillTypeID, BillNumberId = Data.BillNumberID });
                        // When no row comes back, billCode, billDate and sid keep their defaults.
                        if (dicSql != null)
                        {
                            billCode = dicSql.GetValue<string>("billcode");
                            billDate = dicSql.GetValue<string>("billdate");
                            sid = dicSql.GetValue<int>("sid");
                        }
                    }
                    // Marks the request as red-word and puts the bill's identity and the red
                    // reason into BillAuditRedWordParam, where the chosen bill method receives it.
                    SubmitBillReqData submitBillReqData = new SubmitBillReqData
                    {
                        IsRedWord = true,
                        LoginID = Data.LoginID,
                        ZTDBName = Data.ZTDBName,
                        BillType = int.Parse(Data.BillTypeID),
                        DeviceID = Data.DeviceID,
                        BillAuditRedWordParam = new BillAuditRedWordPageParam
                        {
                            BillNumberId = long.Parse(Data.BillNumberID),
                            BillType = (BillType)int.Parse(Data.BillTypeID),
                            SID = sid,
                            BillDate = billDate,
                            BillCode = billCode,
                            RedReason = Data.RedReason
                        }
                    };

                    // Chooses the bill method by numeric bill type. LoseBill and OverFlowBill are
                    // not called from this switch.
                    switch (int.Parse(Data.BillTypeID))
                    {
                        case 6:
                            // 正式
                            _BillResultOutput = BuyBackBill(submitBillReqData);
                            break;
                        case 11:
                            // 正式
                            _BillResultOutput = SaleBill(submitBillReqData);
                            break;
                        case 17:
                            // 正式
                            _BillResultOutput = AllotBill(submitBillReqData);
                            break;
                        case 21:
                            // 正式
                            _BillResultOutput = AllotPriceBill(submitBillReqData);
                            break;
                        case 34:
                            // 正式
                            _BillResultOutput = BuyBill(submitBillReqData);
                            break;
                        case 45:
                            // 正式
                            _BillResultOutput = SaleBackBill(submitBillReqData);
                            break;
                        case 201:
                            // 正式
                            _BillResultOutput = OtherInBill(submitBillReqData);
                            break;
                        case 202:
                            // 正式
                            _BillResultOutput = OtherOutBill(submitBillReqData);
                            break;
                        case 4:
                            // 正式
                            _BillResultOutput = GatheringBill(submitBillReqData);
                            break;
                        case 36:  //往来支出单
                            // 正式
                            _BillResultOutput = ExpenseBill(submitBillReqData);
                            break;
                        case 66:
                            // 正式
                            _BillResultOutput = PaymentBill(submitBillReqData);
                            break;
                        case 158:  //现金费用单
                            // 正式
                            _BillResultOutput = CashExpenseBill(submitBillReqData);
                            break;
                    }

                    #region 返回结果处理
                    // A result with no Result object keeps the Error code and the default failure
                    // message. Error lines below are still appended.
                    if (_BillResultOutput.Result != null)
                    {
                        // Only a Normal state together with a Message type counts as success. Any
                        // other state or type keeps Error but still returns the service's message.
                        if (_BillResultOutput.Result.State == BillHandleState.Normal && _BillResultOutput.Result.Type == MsgType.Message)
                        {
                            _Code = ApiCode.Success;
                            _Message = _BillResultOutput.Result.Message;
                        }
                        else
                        {

                            _Message = _BillResultOutput.Result.Message;
                        }
                    }

                    // Each validation error is appended to the message, followed by a line break.
                    // The code chosen above is left unchanged.
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        foreach (var item in _BillResultOutput.Errors)
                        {
                            _Message = _Message + item.ErrorMessage + "\r\n";
                        }
                    }
                    #endregion

                    return new ExecuteResult(_Code, _Message);
                }
                catch (Exception e)
                {
                    // Any exception in the flow, including a failed parse or deserialisation, is
                    // logged in full. The caller gets only a generic failure message.
                    Logger.Error("wlt接口：SubmitBillRedWord ,错误内容:" + e.ToString());
                    return new ExecuteResult(ApiCode.Error, "红冲失败，请确认后重试！");
                }
            }
        }
    }
}
