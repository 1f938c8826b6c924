/*
 * Builds and submits three finance bills (other income, cash expense and expense) from a
 * SubmitBillReqData request. Each method writes the shared BillType field, resolves its app
 * service and binds it to that type. It then either red-words through service.RedWord or maps the
 * header, body rows and payment accounts into an input DTO. That DTO goes to Save when Draft is
 * set and to Pass otherwise. If no Errors come back and the result type is Success, the returned
 * bill number is copied into the DTO and Auditing is called, so one request both saves and audits.
 * InComeBill keeps its result in a local variable; the other two write the shared
 * _BillResultOutput field.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker,IBasicInvoker
    {
        /// <summary>
        /// 其他收入单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput InComeBill(SubmitBillReqData model)
        {
            BillResultOutput ret = new BillResultOutput(new BillHandleResult());
            bool IsIni = false;
            // IsIni is true only for the exact string "1". Any other value, null included, leaves
            // it false.
            if (model.IsIni == "1")
            {
                IsIni = true;
            }
            // The request's numeric bill type is cast once and stored in the shared BillType
            // field, which Bind and the DTO both use.
            BillType = (BillType)model.BillType;
            var service = Manger.Resolve<IInComeBillAppService>();

            // Bind runs before the branch, so both the red-word call and the save, pass and audit
            // calls use the service bound to this bill type.
            service.Bind(BillType);
            if (!model.IsRedWord)
            {
                // An empty or null SID falls back to 2. Any other value must parse as an integer
                // or Int32.Parse throws. The same sid also selects the period through GetPeriod.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : Int32.Parse(model.BillHeadData.SID);
                int SettleStyle = 0;
                // GatherMode "Bill" gives 1 and "PType" gives 2. Any other value, including null,
                // gives 0.
                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill": SettleStyle = 1; break;
                    case "PType": SettleStyle = 2; break;
                    default: SettleStyle = 0; break;
                }
                //多账户
                int AID = 0;
                string AName = string.Empty;
                bool IfMulAccount= false;
                // With no payment rows, AID stays 0 and AName stays empty. With exactly one row,
                // the header takes that row's AID and name. With two or more rows, AID becomes
                // -9999 and IfMulAccount is set, and the individual accounts travel only in
                // MultAType. For example, two payment rows give AID -9999 and IfMulAccount true.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                        AName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        AID = -9999;
                        IfMulAccount = true;
                    }

                }
                // BillNumberID is the parsed EditBillNumberID when IfEditBill is "1" and -1
                // otherwise. AlertDay parses the text returned by GetAlertDayAR, so a non-numeric
                // result throws. CreateDate is formatted to milliseconds and parsed back, which
                // drops finer ticks. TotalInMoney and NTotalInMoney are zeroed when AID is 0,
                // meaning no payment rows were sent. Otherwise they come from PayTotal and
                // NPayTotal.
                var dto = new InComeBillInput
                {
                    //单据头                   
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    BillCode = model.BillHeadData.BillCode,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : Int32.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    EID =Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : Int32.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    BillType = (BillType)model.BillType,
                    Period= GetPeriod(model.ZTDBName, sid),
                    IfYearBill=0,
                    IsIni = IsIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),  
                    SettleStyle= SettleStyle,
                    AID = AID,
                    AFullName = AName,
                    IfMulAccount= IfMulAccount,
                    AlertDay =int.Parse( GetAlertDayAR(model.ZTDBName,model.BillHeadData.AppBillID)),
                    Atid = 0,
                    ARAPACID = 0,
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    TotalInMoney = AID==0?0: Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = AID == 0?0: Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                //表体
                var list_Detail = new List<InComeBillInputDetail>();                
                //多账户
                var list_MultAType = new List<ATypeDetailEntity>();

                // ShowIndex gives a zero-based __RowIndex in list order, while ShowOrder comes
                // from each row's RowNum. The two can differ: rows with RowNum "3" and "1" get
                // __RowIndex 0 and 1 but ShowOrder 3 and 1. For edited bills every row must carry
                // a parseable EditDetailID.
                int ShowIndex = 0;//行顺序
                foreach (var item in model.BillBodyData)
                {                    
                    list_Detail.Add(new InComeBillInputDetail
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? Int32.Parse(item.EditDetailID) : -1,
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = ShowIndex,
                        AID = Convert.ToInt32(item.AID),
                        IsIni = IsIni,
                        Draft = model.Draft,                       
                        BillType = (BillType)model.BillType,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : Int32.Parse(model.BillHeadData.DID),
                        EID = Int32.Parse(model.BillHeadData.EID),
                        fullname = item.ATypeName,
                        usercode = item.ATypeCode,
                        RedWord = 0,
                        SID = sid,
                        ShowOrder =Int32.Parse( item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        Remarks = item.Comment
                    });
                    ShowIndex++;
                }
                // Every payment row is copied, including a single one, so the single-account case
                // carries its account both on the header and in MultAType. ParID drops the last
                // five characters of ATypeID, and Math.Max stops the length from going negative.
                // For example, "ABCDE12345" becomes "ABCDE", and an ID of five or fewer characters
                // becomes empty.
                if (model.BillPayDataList != null)
                foreach(var item in model.BillPayDataList)
                {
                    list_MultAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,                        
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : Int32.Parse(item.VipID),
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
                // A non-positive bill number, such as an edit request whose EditBillNumberID is
                // "0", is normalised to -1 before submission.
                dto.Details = list_Detail;
                dto.MultAType = list_MultAType;
                dto.ImportType = 1000;
                if (dto.BillNumberID <= 0)
                {
                    dto.BillNumberID = -1;
                }
                // The full DTO is logged as JSON before it is submitted.
                Logger.Info("提交其他收入单返回json：" + JsonConvert.SerializeObject(dto));
                // Draft requests go through Save; all others go through Pass. Either way, the
                // result feeds the same audit step below.
                if (model.Draft)
                {
                    ret = service.Save(dto);
                }
                else
                {
                    ret = service.Pass(dto);
                }
                // Any Errors returned by Save or Pass end the call here, so auditing never runs on
                // a failed submission.
                if (ret.Errors != null && ret.Errors.Count > 0)
                {
                    return ret;
                }
                else
                {
                    // Only a Success result is audited, and the DTO first takes the returned bill
                    // number so that Auditing targets the saved bill. Any other result type is
                    // returned as it stands.
                    if (ret.Result.Type == MsgType.Success)
                    {
                        dto.BillNumberID = ret.Result.BillNumberid;
                        ret = service.Auditing(dto);
                    }
                    return ret;
                }

            }
            else
            {
                //红冲
                return service.RedWord(model.BillAuditRedWordParam);

            }
        }
        /// <summary>
        /// 日常收支单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput CashExpenseBill(SubmitBillReqData model)
        {
            
            // IsIni is true only for the exact string "1".
            bool IsIni = false;
            if (model.IsIni == "1")
            {
                IsIni = true;
            }
            // The shared BillType field is overwritten with the request's bill type before the
            // service is bound.
            BillType = (BillType)model.BillType;           
            var service = Manger.Resolve<ICashExpenseBillAppService>();
            service.Bind(BillType);
            if (!model.IsRedWord)
            {
                // An empty or null SID falls back to 2, as in InComeBill.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : Int32.Parse(model.BillHeadData.SID);
                //多账户
                int AID = 0;
                string AName = string.Empty;
                // Account selection follows InComeBill: no rows gives AID 0, one row gives that
                // account, and several give -9999. This bill sets no IfMulAccount flag and no
                // settle style.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                        AName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        AID = -9999;                        
                    }

                }
                // This header has no business-unit, alert-day or preference fields. TotalInMoney
                // and NTotalInMoney always come from PayTotal and NPayTotal, even when AID is 0,
                // unlike InComeBill.
                var dto = new CashExpenseBillInput
                {
                    //单据头                   
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,                    
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : Int32.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    AID = AID,
                    AFullName = AName,                    
                    ATID = 0,
                    ARAPACID = 0,
                    TotalMoney= Convert.ToDecimal(model.BillHeadData.BillTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalMoney= Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    BillType = (BillType)model.BillType,
                    Period = GetPeriod(model.ZTDBName, sid),
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                //表体
                var list_Detail = new List<CashExpenseBillDetailInput>();
                //多账户
                var list_MultAType = new List<ATypeDetailEntity>();

                // Rows are numbered the same way as in InComeBill. They also repeat the header's
                // department and employee names in dfullname and efullname.
                int ShowIndex = 0;//行顺序
                foreach (var item in model.BillBodyData)
                {
                    list_Detail.Add(new CashExpenseBillDetailInput
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? Int32.Parse(item.EditDetailID) : -1,
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = ShowIndex,
                        AID = Convert.ToInt32(item.AID),                        
                        usercode=item.ATypeCode,
                        fullname=item.ATypeName,
                        IsIni = IsIni,
                        Draft = model.Draft,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : Int32.Parse(model.BillHeadData.DID),
                        dfullname=model.BillHeadData.DTypeName,
                        EID = Int32.Parse(model.BillHeadData.EID),
                        efullname=model.BillHeadData.ETypeName,
                        BillType = (BillType)model.BillType,                        
                        RedWord = 0,
                        SID = sid,
                        ShowOrder = Int32.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        Remarks = item.Comment
                    });
                    ShowIndex++;
                }
                // Payment rows map exactly as in InComeBill, including ParID, which keeps all but
                // the last five characters of ATypeID.
                if (model.BillPayDataList != null)
                foreach (var item in model.BillPayDataList)
                {
                    list_MultAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,                        
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : Int32.Parse(item.VipID),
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
                dto.Details = list_Detail;
                dto.MultAType = list_MultAType;
                dto.ImportType = 1000;
                // A non-positive bill number is normalised to -1.
                if (dto.BillNumberID <= 0)
                {
                    dto.BillNumberID = -1;
                }
                if (model.Draft)
                {
                    // The result goes into the shared _BillResultOutput field, so after this
                    // method returns the field holds the last service result, which may be the
                    // audit result.
                    _BillResultOutput = service.Save(dto);
                }
                else
                {
                    _BillResultOutput = service.Pass(dto);
                }
                // Returned errors stop the flow before auditing.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                else
                {
                    // Only Success is audited, using the bill number the save or pass returned.
                    // Any other type is returned unchanged.
                    if (_BillResultOutput.Result.Type == MsgType.Success)
                    {
                        dto.BillNumberID= _BillResultOutput.Result.BillNumberid;
                        _BillResultOutput = service.Auditing(dto);
                    }
                    return _BillResultOutput;
                }

            }
            else
            {
                //红冲
               return service.RedWord(model.BillAuditRedWordParam);

            }
        }      
        /// <summary>
        /// 应付账款单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput ExpenseBill(SubmitBillReqData model)
        {
            
            // IsIni is true only for the exact string "1".
            bool IsIni = false;
            if (model.IsIni == "1")
            {
                IsIni = true;
            }
            // As in the other bills, the shared BillType field is set before Bind.
            BillType = (BillType)model.BillType;
            var service = Manger.Resolve<IExpenseBillAppService>();
            service.Bind(BillType);
            if (!model.IsRedWord)
            {
                // An empty or null SID falls back to 2. GatherMode maps "Bill" to 1, "PType" to 2
                // and anything else to 0.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : Int32.Parse(model.BillHeadData.SID);
                int SettleStyle = 0;
                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill": SettleStyle = 1; break;
                    case "PType": SettleStyle = 2; break;
                    default: SettleStyle = 0; break;
                }
                //多账户
                int AID = 0;
                string AName = string.Empty;
                // With one payment row the header takes its account; with several, AID is -9999.
                // No multi-account flag is set on this DTO.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                        AName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        AID = -9999;
                    }

                }
                // AlertDay parses the text returned by GetAlertDayAP rather than GetAlertDayAR.
                // TotalInMoney and NTotalInMoney always come from PayTotal and NPayTotal. The
                // preference totals are carried as in InComeBill.
                var dto = new ExpenseBillInput
                {
                    //单据头                   
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : Int32.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : Int32.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    AID = AID,
                    AFullName = AName,
                    AlertDay= int.Parse(GetAlertDayAP(model.ZTDBName,model.BillHeadData.AppBillID)),
                    Atid = 0,
                    ARAPACID = 0,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    BillType = (BillType)model.BillType,
                    Period = GetPeriod(model.ZTDBName, sid),
                    IfYearBill = 0,
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    IsIni = IsIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = SettleStyle,
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                //表体
                var list_Detail = new List<ExpenseBillInputDetail>();
                //多账户
                var list_MultAType = new List<ATypeDetailEntity>();
                LoggerExtension.Error(Logger, "写表头");
                int ShowIndex = 0;//行顺序
                // Row mapping matches the other bills, except that fullname is the trimmed
                // ATypeName, so a null ATypeName throws here.
                foreach (var item in model.BillBodyData)
                {
                    list_Detail.Add(new ExpenseBillInputDetail
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? Int32.Parse(item.EditDetailID) : -1,
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = ShowIndex,
                        AID = Convert.ToInt32(item.AID),
                        usercode = item.ATypeCode,
                        fullname = item.ATypeName.Trim(),
                        IsIni = IsIni,
                        Draft = model.Draft,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : Int32.Parse(model.BillHeadData.DID),
                        EID = Int32.Parse(model.BillHeadData.EID),
                        BillType = (BillType)model.BillType,
                        RedWord = 0,
                        SID = sid,
                        ShowOrder = Int32.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        Remarks = item.Comment
                    });
                    ShowIndex++;
                }
                LoggerExtension.Error(Logger, "写表体");
                if (model.BillPayDataList != null)
                foreach (var item in model.BillPayDataList)
                {
                    // This log line runs once per payment row, and each entry records the total
                    // row count.
                    LoggerExtension.Error(Logger, "多账户" + model.BillPayDataList.Count.ToString());
                    list_MultAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : Int32.Parse(item.VipID),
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
                dto.Details = list_Detail;
                dto.MultAType = list_MultAType;
                dto.ImportType = 1000;
                // A non-positive bill number is normalised to -1 before the DTO is logged and
                // submitted.
                if (dto.BillNumberID <= 0)
                {
                    dto.BillNumberID = -1;
                }
                Logger.Info("传入方法参数记录：" + JsonConvert.SerializeObject(dto));
                if (model.Draft)
                {
                    // Draft requests are saved and all others passed, with the result kept in
                    // _BillResultOutput.
                    _BillResultOutput = service.Save(dto);
                }
                else
                {
                    _BillResultOutput = service.Pass(dto);
                }
                // Any returned errors skip auditing.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                else
                {
                    // Only a Success result is audited, after the DTO takes the saved bill number.
                    if (_BillResultOutput.Result.Type == MsgType.Success)
                    {
                        dto.BillNumberID = _BillResultOutput.Result.BillNumberid;
                        _BillResultOutput = service.Auditing(dto);
                    }
                    return _BillResultOutput;
                }

            }
            else
            {
                //红冲
                return service.RedWord(model.BillAuditRedWordParam);

            }
        }
    }
}
