/*
 * Routes an API call named by MethodName to a handler, and turns loose string request data into
 * bill inputs for the bill application services. Invoke picks the handler by a case-insensitive
 * name and returns its ExecuteResult. SubmitBillRedWord does several things in order: it
 * deserializes the JSON parameter, resolves the company and account, and stores login info for the
 * session. It then reads the bill's code, date and department from the bill's index table and
 * passes a reversal request to the builder for that bill type. Builders such as BuyBackBill leave
 * their outcome in _BillResultOutput, which SubmitBillRedWord turns into a code and message.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// An instance field, so the lock in SubmitBillRedWord only serialises calls made on the
        /// same invoker object, not calls across separate invokers.
        /// </summary>
        object lockObject = new object();
         
        public WLTApiInvoker(Type serviceType, string methodName, object param) : base(serviceType, methodName, param)
        {
        }

        /// <summary>
        /// The transfer-bill builders in the other part of this class bind their service with this
        /// property. BuyBackBill instead uses the type from the request, through a local variable
        /// of the same name that hides this property.
        /// </summary>
        protected BillType BillType { get; set; }

        /// <summary>
        /// 单据处理结果
        /// </summary>
        public BillResultOutput _BillResultOutput { get; private set; }

        /// <summary>
        /// MethodName is lower-cased before matching, so "SubmitBillPass" and "submitbillpass"
        /// reach the same handler.
        /// </summary>
        public ExecuteResult Invoke()
        {
            // When no case matches, this default is returned unchanged: an error code with an
            // empty message.
            var r = new ExecuteResult(ApiCode.Error, "");
            switch (MethodName.ToLower())
            {
                case "submitbillredword":
                    r = SubmitBillRedWord();
                    break;
                case "submitbillpass":
                    r = SubmitBillPass();
                    break;
                case "submitbillofptype":
                    r = SubmitBillOfPType();
                    break;
                case "submitbillofmoney":
                    r = SubmitBillOfMoney();
                    break;
                // "selfmadetaskdata" and "handover" share one handler and differ only in the
                // argument passed, 1 or 2.
                case "selfmadetaskdata":
                    r = SelfMadeTaskData(1);
                    break;
                case "handover":
                    r = SelfMadeTaskData(2);
                    break;
                case "billauditback":
                    r = BillAuditBack();
                    break;
                case "billaudit":
                    r = BillAudit();
                    break;
                case "addptypeinfo":
                    r = AddPTypeInfo(1);
                    break;
                case "modifyptype":
                    r = ModifyPType();
                    break;
                case "addbtypeinfo":
                    r = AddBTypeInfo(1);
                    break;
                case "modifybtype":
                    r = ModifyBType();
                    break;
                case "gettterpsconfig":
                    r = GetTTERPSConfig();
                    break;
                case "getwlts3godnumber":
                    r = GetWltS3GodNumber();
                    break;
                case "getactived":
                    r = GetActived();
                    break;
                case "test":
                    r = Test();
                    break;
            }
            return r;
        }

        /// <summary>
        /// Runs entirely under the instance lock. Any exception is logged with its full text and
        /// becomes a generic failure result. Parse errors in the request therefore end up as that
        /// message rather than propagating.
        /// </summary>
        public ExecuteResult SubmitBillRedWord()
        {
            lock (lockObject)
            {
                try
                {
                    //解析入参
                    PassOrRedWordReqData reqData = JsonConvert.DeserializeObject<PassOrRedWordReqData>(Param.ToString());

                    // These start as failure values and change only when a builder's result
                    // reports success.
                    var apiCode = ApiCode.Error;
                    var apiMsg = "单据红冲失败！";

                    var billCode = string.Empty;
                    var billDate = string.Empty;
                    // These defaults are kept when the index-table lookup below finds no row:
                    // empty code and date, and department 2.
                    var sid = 2;

                    #region 红冲前处理 链接数据库,获取单据编号,单据日期,关联单据编号等信息

                    var companyID = string.Empty;

                    var IsCompanyError = false;
                    // Only the case where the error flag is set and no ID came back is rejected
                    // here. An empty or non-numeric ID without the flag reaches long.Parse below,
                    // which throws into the catch.
                    GetCompanyID(ref IsCompanyError, ref companyID, reqData.ZTDBName);
                    if (IsCompanyError && string.IsNullOrEmpty(companyID))
                    {
                        return new ExecuteResult(ApiCode.Error, "公司名称不正确，请检查");
                    }

                    var AGuid = "";
                    var YunCID = "";

                    // Fills AGuid and YunCID by reference for the login info stored next.
                    GetAccountList(reqData.DBName, ref AGuid, ref YunCID);

                    // Stores the login context before any lookup or builder call runs. LoginID,
                    // the account ID and companyID must all be numeric strings, or the parse
                    // throws into the catch.
                    TelriDor.Web.SessionManager.SetLoginInfo(new TelriDor.Web.LoginUserInfo()
                    {
                        CompanyID = long.Parse(companyID),
                        UserID = int.Parse(reqData.LoginID),
                        AccountID = int.Parse(GetAccountID(reqData.DBName)),
                        AccountCode = GetAccountZTCode(reqData.DBName),
                        DataBase = reqData.DBName.Trim(),
                        ConnectionString = ConnectionUtils.GetConnectionString(reqData.DBName),
                        IsLoginOpManage = false,
                        AGuid= AGuid,
                        YunCID = YunCID
                    });

                    // The context is opened by ZTDBName, the name also given to GetCompanyID. This
                    // differs from DBName, which the login info and connection string use.
                    using (var dbContext = Manger.Resolve<IDbContextFactory>().CreateString(reqData.ZTDBName))
                    {
                        // Two steps: first the index table name for the bill type is read from
                        // Sys_BillName. Then that name is spliced into a second statement, which
                        // runs through sp_executesql with the bill number and type passed as
                        // NVARCHAR parameters rather than concatenated.
                        string queryStr = $@"
                                DECLARE @szSql NVARCHAR(MAX)
                                SET @szSql =''
                                DECLARE @IndexTable VARCHAR(50)
                                SELECT @IndexTable = IndexTable FROM dbo.Sys_BillName WHERE BillType =@BillTypeID
                                
                                SET @szSql ='
                                	SELECT BillCode,BillDate,SID FROM '+@IndexTable+' WHERE BillNumberId = @BillNumberId AND BillType = @BillTypeID
                                '
                                
                                EXEC sp_executesql @szSql, N'@BillNumberId NVARCHAR(50), @BillTypeID NVARCHAR(50)', @BillNumberId, @BillTypeID ";
                        // Only the first row is used. A missing row leaves the defaults set above.
                        var data = dbContext.SelectFirstRow(queryStr, new
                        {
                            BillTypeID = reqData.BillTypeID,
                            BillNumberId = reqData.BillNumberID
                        });

                        if (data != null)
                        {
                            billCode = data.GetValue<string>("billcode");
                            billDate = data.GetValue<string>("billdate");
                            sid = data.GetValue<int>("sid");
                        }
                    }
                    #endregion
                    // IsRedWord is set, so each builder shown here takes its reversal branch and
                    // uses only BillAuditRedWordParam. The bill head and body fields stay unset.
                    var reqObj = new SubmitBillReqData
                    {
                        IsRedWord = true,
                        LoginID = reqData.LoginID,
                        ZTDBName = reqData.ZTDBName,
                        BillType = int.Parse(reqData.BillTypeID),
                        DeviceID = reqData.DeviceID,
                        BillAuditRedWordParam = new BillAuditRedWordPageParam
                        {
                            BillNumberId = long.Parse(reqData.BillNumberID),
                            BillType = (BillType)int.Parse(reqData.BillTypeID),
                            SID = sid,
                            BillDate = billDate,
                            BillCode = billCode,
                            RedReason = reqData.RedReason
                        }
                    };

                    // The bill type string is parsed again here. Each case stores its builder's
                    // output in the shared _BillResultOutput read below.
                    switch (int.Parse(reqData.BillTypeID))
                    {
                        case (int)BillType.BUYBACK_VCHTYPE:
                            _BillResultOutput = BuyBackBill(reqObj);
                            break;
                        case (int)BillType.SALE_VCHTYPE:
                            _BillResultOutput = SaleBill(reqObj);

                            break;
                        case (int)BillType.ALLOT_VCHTYPE:
                            _BillResultOutput = AllotBill(reqObj);
                            break;
                        case (int)BillType.PRICE_ALLOT_VCHTYPE:
                            _BillResultOutput = AllotPriceBill(reqObj);
                            break;
                        case (int)BillType.BUY_VCHTYPE:
                            _BillResultOutput = BuyBill(reqObj);
                            break;

                        case (int)BillType.SALEBACK_VCHTYPE:
                            _BillResultOutput = SaleBackBill(reqObj);
                            break;
                        case (int)BillType.OTHERINBILLL_VCHTYPE:
                            _BillResultOutput = OtherInBill(reqObj);
                            break;
                        case (int)BillType.OTHEROUTBILL_VCHTYPE:
                            _BillResultOutput = OtherOutBill(reqObj);
                            break;

                        case (int)BillType.GATHERING_VCHTYPE:
                            _BillResultOutput = GatheringBill(reqObj);
                            break;
                        case (int)BillType.EXPENSE_VCHTYPE:
                            _BillResultOutput = ExpenseBill(reqObj);
                            break;
                        case (int)BillType.PAYMENT_VCHTYPE:
                            _BillResultOutput = PaymentBill(reqObj);
                            break;
                        case (int)BillType.EXPENSE_CASH_VCHTYPE:
                            _BillResultOutput = CashExpenseBill(reqObj);
                            break;
                    }

                    // Success needs both a Success state and the WithOk message type. Any other
                    // combination keeps the error code but still uses the service's message. When
                    // Result is null, the initial failure message stays.
                    if (_BillResultOutput.Result != null)
                    {
                        //红冲成功
                        if (_BillResultOutput.Result.State == BillHandleState.Success && _BillResultOutput.Result.Type == MsgType.WithOk)
                        {
                            apiCode = ApiCode.Success;
                            apiMsg = _BillResultOutput.Result.Message;
                        }
                        else
                        {
                            apiMsg = _BillResultOutput.Result.Message;
                        }
                    }

                    // Each validation error is appended after the message with a CRLF. For
                    // example, message "M" with errors "a" and "b" gives "Ma\r\nb\r\n".
                    if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                    {
                        foreach (var errors in _BillResultOutput.Errors)
                        {
                            apiMsg = apiMsg + errors.ErrorMessage + "\r\n";
                        }
                    }
                    return new ExecuteResult(apiCode, apiMsg);
                }
                catch (Exception ex)
                {
                    // Logs the whole exception, stack trace included, while the caller gets only
                    // the fixed failure text.
                    LoggerExtension.Error(Logger, "wlt接口：SubmitBillRedWord ,错误内容:" + ex.ToString());
                    return new ExecuteResult(ApiCode.Error, "红冲失败，请确认后重试！");
                }
            }


        }

        /// <summary>
        /// Builds a purchase-return input from string fields and saves or posts it, then audits it
        /// when the service reports Success. With IsRedWord set, it reverses the bill instead.
        /// Parse failures are not caught here and propagate to the caller.
        /// </summary>
        public BillResultOutput BuyBackBill(SubmitBillReqData model)
        {
            var isIni = false;
            // Only the exact string "1" marks an opening-balance bill. Any other value, null
            // included, gives false.
            if (model.IsIni == "1")
            {
                isIni = true;
            }
            // This local hides the class property of the same name, so the service is bound to the
            // request's bill type.
            var BillType = (BillType)model.BillType;
            var servce = Manger.Resolve<IBuyBackBillAppService>();
            servce.Bind(BillType);
            if (!model.IsRedWord)//非红冲
            {
                // An empty department falls back to 2. The same value feeds the period lookup and
                // every detail row.
                var sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);


                //是否多账套
                var isMulAccount = false;
                //账套ID
                var aid = 0;
                // Account choice depends on the number of pay rows. No rows gives AID 0. One row
                // gives that row's AID. Two or more give -9999 with IfMulAccount set, and the rows
                // themselves go into MultAType below.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        aid = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        aid = -9999;
                        isMulAccount = true;
                    }
                }

                // The bill number is the edit number when IfEditBill is "1", otherwise -1. In edit
                // mode, EditBillNumberID must parse as long.
                var billHeadDataDto = new BuyBackBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    RedWord = "0",
                    Poster = 0,
                    Reviser = 0,
                    RedReason = "",
                    CarrierUnitID = 0,
                    SkipVirtualStock = model.SkipVirtualStock,
                    FromBillNumberID = string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID),
                    FromBillType = model.SourceBillType,

                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                    NServiceDiscountMoney = 0,
                    ServiceDiscountMoney = 0,
                    NDiscountMoney = Convert.ToDecimal(model.BillHeadData.NDiscountMoney),
                    DiscountMoney = Convert.ToDecimal(model.BillHeadData.DiscountMoney),

                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),

                    PrePriceNum = (int)(BuyPriceTypeEnum)Enum.Parse(typeof(BuyPriceTypeEnum), model.BillHeadData.PriceType),

                    AlertDay = int.Parse(GetAlertDayAP(model.ZTDBName, model.BillHeadData.AppBillID)),

                    IfMulAccount = isMulAccount,
                    Draft = model.Draft,
                    BID = Convert.ToInt32(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DID = Convert.ToInt32(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    MakerName = model.BillHeadData.UserName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    BillDate = model.BillHeadData.BillDate,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),
                    KFullName = model.BillHeadData.KTypeNameIn,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = BillType,
                    IsIni = isIni,
                    BillCode = model.BillHeadData.BillCode,
                    ARAPACID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                    AID = aid,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    FileIDList = "",
  
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment
                };
                // These three are set after the initializer. Period uses the same sid as the
                // header, and 1000 marks the bill as API-imported.
                billHeadDataDto.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
                billHeadDataDto.Period = GetPeriod(model.ZTDBName, sid);
                billHeadDataDto.ImportType = 1000;//api

                // A non-positive edit number, such as "0" sent with IfEditBill "1", becomes -1,
                // the value used for a new bill.
                if (billHeadDataDto.BillNumberID <= 0)
                {
                    billHeadDataDto.BillNumberID = -1;
                }
                //退货单单据明细InPut
                var billDetailEntitys = new List<BuyBackInputDetail>();
                // Holds the last location lookup. It is reassigned only for rows that need one.
                var stockCargo = new StockCargoModel();
                int i = 0;
                // __RowIndex counts from 0 in BillBodyData order, while ShowOrder comes from the
                // submitted RowNum, so the two can differ. A storage location that is empty or "0"
                // is filled from the warehouse's default location. This writes into the caller's
                // row. A null lookup leaves the value as it was.
                foreach (var item in model.BillBodyData)
                {
                    var isGift = false;
                    if (item.GiftType == "1") { isGift = true; }
                    //相同货品单据中，仓库下的默认货品
                    if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                    {
                        stockCargo = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                        if (stockCargo != null)
                        {
                            item.CargoIDOut = stockCargo.CargoID;
                            item.CargoNameOut = stockCargo.CargoFullName;
                        }
                    }

                    // Per-base-unit prices are unit prices divided by UnitRate. For example, 120
                    // at a rate of 12 gives 10. A rate of "0" throws DivideByZeroException. In
                    // edit mode, EditDetailID must parse. An empty or whitespace SourceBillType
                    // maps to BillTypeToId.NULL. Serial must be non-null for SerialLength.
                    // FloatQty is read only when SideUID is non-empty.
                    billDetailEntitys.Add(new BuyBackInputDetail
                    {
                        //使用台账相关
                        ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = i,

                        //来源单据
                        OldBillNumberID = string.IsNullOrEmpty(item.SourceBillNumberID) ? -1 : int.Parse(item.SourceBillNumberID),
                        OldBillType = (int)(StringExtensions.IsNullOrWhiteSpace(item.SourceBillType) ? BillTypeToId.NULL : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), item.SourceBillType)),
                        OldBillID = string.IsNullOrEmpty(item.SourceDetailID) ? -1 : int.Parse(item.SourceDetailID),
                        KID = Convert.ToInt32(item.KIDOut),
                        KFullName = item.KTypeNameOut,
                        CargoID = Convert.ToInt32(item.CargoIDOut),
                        CargofullName = item.CargoNameOut,
                        PID = int.Parse(item.PID),
                        FullName = item.PTypeName,
                        UserCode = item.PTypeCode,
                        IsService = item.IsService == "1" ? true : false,
                        CostingMethod = int.Parse(item.CostingMethod),
                        PriceSource = item.PriceSource,
                        IsGift = isGift,
                        Qty = decimal.Parse(item.BaseQty),
                        MQty = decimal.Parse(item.UnitQty),
                        Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate),
                        NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),
                        MPrice = decimal.Parse(item.UnitPrice),
                        NMPrice = decimal.Parse(item.NUnitPrice),
                        Tax = decimal.Parse(item.TaxRate),
                        TaxPrice = decimal.Parse(item.TaxPrice) / decimal.Parse(item.UnitRate),
                        NTaxPrice = decimal.Parse(item.NTaxPrice) / decimal.Parse(item.UnitRate),
                        MTaxPrice = decimal.Parse(item.TaxPrice),
                        NMTaxPrice = decimal.Parse(item.NTaxPrice),
                        TaxMoney = decimal.Parse(item.TaxMoney),
                        NTaxMoney = decimal.Parse(item.NTaxMoney),
                        TaxTotal = decimal.Parse(item.TaxTotal),
                        NTaxTotal = decimal.Parse(item.NTaxTotal),
                        Discount = decimal.Parse(item.Discount),
                        DiscountPrice = decimal.Parse(item.DiscountPrice) / decimal.Parse(item.UnitRate),
                        NDiscountPrice = decimal.Parse(item.NDiscountPrice) / decimal.Parse(item.UnitRate),
                        MDiscountPrice = decimal.Parse(item.DiscountPrice),
                        NMDiscountPrice = decimal.Parse(item.NDiscountPrice),
                        DiscountTotal = decimal.Parse(item.DiscountTotal),
                        NDiscountTotal = decimal.Parse(item.NDiscountTotal),

                        UID = int.Parse(item.UID),
                        MUID = int.Parse(item.MUID),
                        MUnitRate = decimal.Parse(item.UnitRate),
                        MUnitMsg = "",
                        ItemID = 0,
                        BillDate = model.BillHeadData.BillDate,
                        GoodsNumber = item.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.GoodsCostPrice),
                        ProduceDate = item.ProduceDate,
                        ValidDate = item.ValidDate,
                        FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                        FloatUnit = item.SideUnitName ?? "",
                        FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),
                        Serial = item.Serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = item.Comment,
                        RedWord = "0",

                        Eid = Convert.ToInt32(model.BillHeadData.EID),
                        EFullName = model.BillHeadData.ETypeName,
                        IsBaseUnitID = item.MUID == item.UID ? true : false,
                        SerialLength = item.Serial.Length,
                        ShowOrder = int.Parse(item.RowNum),
                        SID = sid,

                        IsIni = isIni,
                        NTotal = decimal.Parse(item.NTotal),
                        Total = decimal.Parse(item.Total),

                        IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                        Draft = model.Draft
                    });
                    // Keeps __RowIndex in step with the position in the detail list.
                    i++;
                }

                // Unlike the header totals, which are copied as submitted, the details are
                // attached here with no cross-check against them.
                billHeadDataDto.Details = billDetailEntitys;

                //退货单单据收款账户ListInPut
                var mulitaccounts = new List<ATypeDetailEntity>();
                // With no pay list, MultAType stays an empty list. This matches AID 0 chosen
                // above.
                if (model.BillPayDataList != null)
                foreach (var item in model.BillPayDataList)
                {
                    // ParID is ATypeID with its last five characters removed. For example, a
                    // ten-character code keeps its first five characters, and a code of five or
                    // fewer gives an empty string. ATypeID must be non-null.
                    mulitaccounts.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        VipCardCode = item.VipCardCode,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(item.Total),
                        TotalInMoney = Convert.ToDecimal(item.Total),
                        NTotalInMoney = Convert.ToDecimal(item.NTotal),
                        ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                        Comment = item.Comment
                    });
                }

                billHeadDataDto.MultAType = mulitaccounts;

                // A draft is only saved. Any other bill is posted through Pass.
                if (model.Draft)
                {
                    _BillResultOutput = servce.Save(billHeadDataDto);
                }
                else
                {
                    _BillResultOutput = servce.Pass(billHeadDataDto);
                }

                // When the service reports errors, that result is returned as is and no audit is
                // attempted.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }

                //自动审核
                if (_BillResultOutput.Result.Type == MsgType.Success)
                {
                    // On a Success result, the returned bill number replaces the -1 of a new bill
                    // before Auditing, and the audit result replaces the save result.
                    billHeadDataDto.BillNumberID = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput=servce.Auditing(billHeadDataDto);
                }
            } 
            else
            {
                // A reversal skips all mapping and sends only the reversal parameters, which
                // SubmitBillRedWord filled from the index-table lookup.
                return servce.RedWord(model.BillAuditRedWordParam);
            }

            // Returns the posting, save or audit result, whichever ran last, which is also kept in
            // _BillResultOutput.
            return _BillResultOutput;
        }    
    }
}
