/*
 * Turns a submitted bill request (header, body rows, pay rows and gather rows, mostly as strings)
 * into the typed inputs of three bill services: payment, income and cash expense. Each method runs
 * the same steps. It reads IsIni, casts the request's BillType into the shared BillType property,
 * resolves the matching app service through Manger and binds it to that type. It then either
 * passes the red-word parameter straight to RedWord, or builds the input and calls Save for drafts
 * or Pass otherwise. If that result has no Errors and reports Success, the returned bill number is
 * copied into the input and Auditing runs, and its result is returned. PaymentBill and
 * CashExpenseBill keep each outcome in the shared _BillResultOutput field, while InComeBill uses a
 * local variable.
 */
using System;
using System.Collections.Generic;
using TelriDor.VelraLia.Invoker;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Dto.Input.MainBill;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {


        /// <summary>
        /// Builds a PaymentBillInput, including settle-by-bill or settle-by-goods gather rows, then
        /// saves or passes it and audits on success; a red-word request skips all of the building.
        /// </summary>
        public BillResultOutput PaymentBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks an initial bill; "true", "01" or null all leave
            // isIni false, and the flag is copied onto the header and every detail row.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }

            // Set before the input is built because the header reads this.BillType back; the cast
            // accepts any int, even one with no named BillType member.
            this.BillType = (BillType)model.BillType;

            // Bind comes before the red-word split, so the service is already bound to the bill
            // type when Save, Pass, Auditing or RedWord is called.
            var runTarget = this.Manger.Resolve<IPaymentBillAppService>();
            runTarget.Bind(this.BillType);

            // Red-word requests take the else branch and are forwarded untouched, so none of the
            // header or body fields are read for them.
            if (!model.IsRedWord)
            {
                // A blank SID falls back to 2, and a non-numeric one throws; the resolved value
                // feeds the header, every detail row and GetPeriod, so all three agree.
                int salerId = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                int settleStyle = 0;
                PaymentBillInput input;
                List<PaymentBillDetailInput> lstInput;
                List<ATypeDetailEntity> multAType;
                int rowIndex = 0;
                List<CompleteTotalByGoodsInput> lstGoodsDetails;
                List<CompleteTotalByBillInput> lstBillDetails;

                // GatherMode picks the settle style: "Bill" gives 1, "PType" gives 2, and anything
                // else, null included, gives 0. The same strings later decide which gather list is
                // attached, so the two switches must stay in step.
                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill":
                        settleStyle = 1;
                        break;
                    case "PType":
                        settleStyle = 2;
                        break;
                    default:
                        settleStyle = 0;
                        break;
                }

                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                }


                // Editing is signalled only by IfEditBill "1", which then requires
                // EditBillNumberID to parse as a long; any other value yields -1. BID and DID map
                // blank to -1, while DealBID, EID, CID and UserID go through Convert.ToInt32,
                // which gives 0 for null but throws on an empty string. Money fields use
                // Convert.ToDecimal, so a null total reads as 0.
                input = new PaymentBillInput
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    MakerName = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = salerId,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    BillType = this.BillType,
                    Period = GetPeriod(model.ZTDBName, salerId),
                    IfYearBill = false,
                    IsIni = isIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = settleStyle,
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };

                // Each body row yields one detail row and one ATypeDetailEntity from the same
                // item, so both lists always have equal length and the same order.
                lstInput = new List<PaymentBillDetailInput>();
                multAType = new List<ATypeDetailEntity>();
                // BillBodyData is enumerated without a null check, so a non-red-word request must
                // carry a body list; an empty one produces a bill with no details.
                foreach (BillBodyDataItem detail in model.BillBodyData)
                {
                    // __RowIndex counts from 0 in enumeration order, while ShowOrder comes from
                    // RowNum, which int.Parse requires to be numeric. The detail CID also uses
                    // int.Parse, so a null or blank header CID throws here.
                    lstInput.Add(new PaymentBillDetailInput
                    {
                        ID = string.IsNullOrEmpty(detail.EditDetailID) ? -1 : int.Parse(detail.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        AID = Convert.ToInt32(detail.AID),
                        UserCode = detail.ATypeCode,
                        FullName = detail.ATypeName,
                        IsIni = isIni,
                        Draft = model.Draft,
                        RedWord = 0,
                        SID = salerId,
                        ShowOrder = int.Parse(detail.RowNum),
                        Total = Convert.ToDecimal(detail.Total),
                        NTotal = Convert.ToDecimal(detail.NTotal),
                        VipID = string.IsNullOrEmpty(detail.VipID) ? -1 : int.Parse(detail.VipID),
                        CID = int.Parse(model.BillHeadData.CID),
                        Remarks = detail.Comment
                    });

                    // ParID drops the last five characters of ATypeID: "000010000100001" (15
                    // characters) keeps "0000100001". Math.Max clamps the length at 0, so an
                    // ATypeID of five or fewer characters gives an empty ParID, but a null ATypeID
                    // throws. Total and TotalInMoney both take detail.Total.
                    multAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(detail.AID),
                        ATypeID = detail.ATypeID,
                        AFullName = detail.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(detail.VipID) ? -1 : int.Parse(detail.VipID),
                        VipCardCode = detail.VipCardCode,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(detail.Total),
                        TotalInMoney = Convert.ToDecimal(detail.Total),
                        NTotalInMoney = Convert.ToDecimal(detail.NTotal),
                        ParID = detail.ATypeID.Substring(0, Math.Max(0, detail.ATypeID.Length - 5)),
                        Comment = detail.Comment
                    });

                    rowIndex++;
                }

                // The lists are attached only after the loop has filled them in body order.
                input.Details = lstInput;
                input.MultAType = multAType;

                // Both gather lists are always created, so whichever one is attached is non-null
                // even when no gather rows arrive.
                lstGoodsDetails = new List<CompleteTotalByGoodsInput>();
                lstBillDetails = new List<CompleteTotalByBillInput>();

                // Every gather row feeds both lists with the same __RowIndex, ids and totals.
                // GatherBillNumberID fills both the goods and the money bill number ids, and
                // GatherDetailID becomes GoodsBillID. A null or empty gather list leaves both
                // lists empty.
                if (model.BillGatherDataList != null && model.BillGatherDataList.Count > 0)
                {
                    int gatherRowIndex = 0;
                    foreach (BillGatherData gather in model.BillGatherDataList)
                    {
                        // CostingMethod is read from UserConfigSetting.Costing at call time, and
                        // EId, CID and Rate come from the header rather than the gather row, so
                        // all rows share them.
                        lstGoodsDetails.Add(new CompleteTotalByGoodsInput
                        {
                            __RowIndex = gatherRowIndex,
                            BillType = model.BillType,
                            CostingMethod = UserConfigSetting.Costing,
                            Draft = model.Draft,
                            EId = Convert.ToInt32(model.BillHeadData.EID),
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            PID = Convert.ToInt32(gather.GatherPID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            GoodsBillNumberID = Convert.ToInt32(gather.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(gather.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(gather.GatherDetailID),
                            CompleteQTY = Convert.ToDecimal(gather.GatherQty),
                            CompleteTotal = Convert.ToDecimal(gather.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(gather.NGatherTotal),
                            NTaxPrice = Convert.ToDecimal(gather.GatherQty),
                            ShowOrder = Convert.ToInt32(gather.RowNum)
                        });

                        // Here EID and DealBID map a blank header value to -1, whereas the header
                        // and goods entries read them with Convert.ToInt32; a null header EID
                        // therefore becomes 0 there but -1 here.
                        lstBillDetails.Add(new CompleteTotalByBillInput
                        {
                            __RowIndex = gatherRowIndex,
                            BillType = model.BillType,
                            Draft = model.Draft,
                            GoodsBillNumberID = Convert.ToInt32(gather.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(gather.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(gather.GatherDetailID),
                            CompleteTotal = Convert.ToDecimal(gather.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(gather.NGatherTotal),
                            EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? -1 : int.Parse(model.BillHeadData.EID),
                            EFullName = model.BillHeadData.ETypeName,
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? -1 : int.Parse(model.BillHeadData.DealBID),
                            DealBName = model.BillHeadData.DealBTypeName,
                            ShowOrder = Convert.ToInt32(gather.RowNum)
                        });

                        gatherRowIndex++;
                    }
                }

                // Only the list matching GatherMode is attached: "Bill" sets billDetails and
                // "PType" sets GoodsDetails. Any other mode, settle style 0, attaches neither, so
                // gather rows sent with it reach the service in no list.
                if (model.BillHeadData.GatherMode == "Bill")
                {
                    input.billDetails = lstBillDetails;
                }
                else if (model.BillHeadData.GatherMode == "PType")
                {
                    input.GoodsDetails = lstGoodsDetails;
                }

                // ImportType is always 1000 for bills built here; the income and cash expense
                // paths set the same value.
                input.ImportType = 1000;
                // Non-positive ids become -1: an edit id of "0" parses to 0 and is turned into -1,
                // the same value a new bill carries.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }

                // Draft decides the call. Either result replaces the shared _BillResultOutput, so
                // the field holds only the latest call's outcome.
                if (model.Draft)
                {
                    this._BillResultOutput = runTarget.Save(input);
                }
                else
                {
                    this._BillResultOutput = runTarget.Pass(input);
                }

                // 保存失败直接返回保存结果
                if (this._BillResultOutput.Errors != null && this._BillResultOutput.Errors.Count > 0)
                {
                    return this._BillResultOutput;
                }

                // Auditing runs only when the save or pass reports Success. The bill number it
                // returned is copied into the input first, so a new bill that went in as -1 is
                // audited under its assigned id. Any other result type is returned without
                // auditing.
                if (this._BillResultOutput.Result.Type == MsgType.Success)
                {
                    input.BillNumberId = this._BillResultOutput.Result.BillNumberid;
                    this._BillResultOutput = runTarget.Auditing(input);
                }
                return this._BillResultOutput;
            }
            else
            {
                // The red-word result is returned directly and is not stored in _BillResultOutput.
                return runTarget.RedWord(model.BillAuditRedWordParam);
            }
        }

        
        /// <summary>
        /// Builds an InComeBillInput, with the pay rows deciding the header account and the
        /// multi-account flag, then saves or passes it and audits on success. It derives a settle
        /// style from GatherMode, as the payment path does, but builds no gather lists.
        /// </summary>
        public BillResultOutput InComeBill(SubmitBillReqData model)
        {
            BillResultOutput rsErr = new BillResultOutput(new BillHandleResult());

            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }

            this.BillType = (BillType)model.BillType;

            var runTarget = this.Manger.Resolve<IInComeBillAppService>();
            runTarget.Bind(this.BillType);

            if (!model.IsRedWord)
            {
                // Same fallback as the payment path: a blank SID becomes 2, shared by the header,
                // the details and GetPeriod.
                int salerId = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                int settleStyle = 0;

                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill":
                        settleStyle = 1;
                        break;
                    case "PType":
                        settleStyle = 2;
                        break;
                    default:
                        settleStyle = 0;
                        break;
                }

                // These stay 0 and empty when no pay rows are sent.
                int tempAid = 0;
                string tempAName = string.Empty;

                bool isMultAType = false;// 是否多往来单位
                // One pay row gives its AID and name to the header. Two or more set AID to -9999,
                // leave the name empty and set IfMulAccount, so the amounts per account travel
                // only in MultAType. For example, pay rows with AIDs 5 and 7 give header AID -9999
                // and IfMulAccount true.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        tempAid = Convert.ToInt32(model.BillPayDataList[0].AID);
                        tempAName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        tempAid = -9999; //大于1的情况可以随便的一个值
                        isMultAType = true;
                    }
                }

                InComeBillInput input;
                List<InComeBillInputDetail> lstInput;
                List<ATypeDetailEntity> multAType;
                int rowIndex = 0;

                // Mirrors the payment header but adds the single account from the pay rows,
                // TotalInMoney and NTotalInMoney from PayTotal and NPayTotal, zeroes for Atid,
                // ARAPACID, RedWord, Poster and WriteOff, and AlertDay 9999. CreateDate formats
                // the local time to milliseconds and parses it back, which drops any finer ticks.
                input = new InComeBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    BillCode = model.BillHeadData.BillCode,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = salerId,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    BillType = this.BillType,
                    Period = GetPeriod(model.ZTDBName, salerId),
                    IfYearBill = 0,
                    IsIni = isIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = settleStyle,
                    AID = tempAid,
                    AFullName = tempAName,
                    IfMulAccount = isMultAType,
                    AlertDay = 9999,
                    Atid = 0,
                    ARAPACID = 0,
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment
                };

                lstInput = new List<InComeBillInputDetail>();
                multAType = new List<ATypeDetailEntity>();
                // Body rows fill only the details here. Each row also takes DID and EID from the
                // header, EID through int.Parse, so a blank header EID throws on the first row.
                foreach (BillBodyDataItem detail in model.BillBodyData)
                {
                    lstInput.Add(new InComeBillInputDetail
                    {
                        ID = string.IsNullOrEmpty(detail.EditDetailID) ? -1 : int.Parse(detail.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        AID = Convert.ToInt32(detail.AID),
                        IsIni = isIni,
                        Draft = model.Draft,
                        BillType = this.BillType,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                        EID = int.Parse(model.BillHeadData.EID),
                        fullname = detail.ATypeName,
                        usercode = detail.ATypeCode,
                        RedWord = 0,
                        SID = salerId,
                        ShowOrder = int.Parse(detail.RowNum),
                        Total = Convert.ToDecimal(detail.Total),
                        NTotal = Convert.ToDecimal(detail.NTotal),
                        Remarks = detail.Comment
                    });


                    rowIndex++;
                }


                // Account entries come from BillPayDataList rather than the body, so their count
                // follows the pay rows, not the details. A null pay list leaves MultAType empty
                // but still attached. ParID trims the last five characters of ATypeID, as in the
                // payment path.
                if (model.BillPayDataList != null)
                foreach (BillPayDataList detail in model.BillPayDataList)
                {
                    multAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(detail.AID),
                        ATypeID = detail.ATypeID,
                        AFullName = detail.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(detail.VipID) ? -1 : int.Parse(detail.VipID),
                        VipCardCode = detail.VipCardCode,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(detail.Total),
                        TotalInMoney = Convert.ToDecimal(detail.Total),
                        NTotalInMoney = Convert.ToDecimal(detail.NTotal),
                        ParID = detail.ATypeID.Substring(0, Math.Max(0, detail.ATypeID.Length - 5)),
                        Comment = detail.Comment
                    });
                }
                input.Details = lstInput;
                input.MultAType = multAType;

                // ImportType 1000 and turning non-positive ids into -1 match the payment path.
                input.ImportType = 1000;
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }

                // rsErr is replaced by whichever of Save or Pass runs and from here on carries the
                // value returned to the caller; _BillResultOutput is not touched on this path.
                if (model.Draft)
                {
                    rsErr = runTarget.Save(input);
                }
                else
                {
                    rsErr = runTarget.Pass(input);
                }

                // Any entry in Errors returns at once, so Auditing never runs after such a result,
                // even if Result reports Success.
                if (rsErr.Errors != null && rsErr.Errors.Count > 0)
                {
                    return rsErr;
                }

                // On Success the returned bill number replaces the input's id before Auditing,
                // whose result becomes the return value.
                if (rsErr.Result.Type == MsgType.Success)
                {
                    input.BillNumberID = rsErr.Result.BillNumberid;
                    rsErr = runTarget.Auditing(input);
                }
                return rsErr;
            }
            else
            {
                // As in the payment path, red-word requests skip input building and return
                // RedWord's result.
                return runTarget.RedWord(model.BillAuditRedWordParam);
            }
        }


        /// <summary>
        /// Builds a CashExpenseBillInput with no settle style, BID or DealBID, takes the header
        /// account from the pay rows, then saves or passes it and audits on success, keeping
        /// outcomes in _BillResultOutput as PaymentBill does.
        /// </summary>
        public BillResultOutput CashExpenseBill(SubmitBillReqData model)
        {
            // Here isIni reaches only the detail rows; the header input is built without it.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }
            this.BillType = (BillType)model.BillType;

            var runTarget = this.Manger.Resolve<ICashExpenseBillAppService>();
            runTarget.Bind(this.BillType);


            if (!model.IsRedWord)
            {
                int salerId = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                int tempAid = 0;
                string tempAName = string.Empty;

                // Same single-account rule as InComeBill: one pay row supplies AID and name, and
                // several set AID to -9999. This header has no multi-account flag.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        tempAid = Convert.ToInt32(model.BillPayDataList[0].AID);
                        tempAName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        tempAid = -9999; //大于1的情况可以随便的一个值
                    }
                }

                // DID maps blank to -1, while EID, CID and UserID use Convert.ToInt32.
                // TotalInMoney and NTotalInMoney come from PayTotal and NPayTotal, and ATID,
                // ARAPACID, RedWord, Poster and WriteOff are always 0.
                CashExpenseBillInput input = new CashExpenseBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    SID = salerId,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    AID = tempAid,
                    AFullName = tempAName,
                    ATID = 0,
                    ARAPACID = 0,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    BillType = this.BillType,
                    Period = GetPeriod(model.ZTDBName, salerId),
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };


                List<CashExpenseBillDetailInput> lstInput = new List<CashExpenseBillDetailInput>();
                List<ATypeDetailEntity> multAType = new List<ATypeDetailEntity>();
                int rowIndex = 0;
                // Each body row also copies the header's department and employee ids and names.
                // EID uses int.Parse, so a blank header EID throws on the first row, and an empty
                // body list produces no details.
                foreach (BillBodyDataItem detail in model.BillBodyData)
                {
                    lstInput.Add(new CashExpenseBillDetailInput
                    {
                        ID = string.IsNullOrEmpty(detail.EditDetailID) ? -1 : int.Parse(detail.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        AID = Convert.ToInt32(detail.AID),
                        usercode = detail.ATypeCode,
                        fullname = detail.ATypeName,
                        IsIni = isIni,
                        Draft = model.Draft,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                        dfullname = model.BillHeadData.DTypeName,
                        EID = int.Parse(model.BillHeadData.EID),
                        efullname = model.BillHeadData.ETypeName,
                        BillType = this.BillType,
                        RedWord = 0,
                        SID = salerId,
                        ShowOrder = int.Parse(detail.RowNum),
                        Total = Convert.ToDecimal(detail.Total),
                        NTotal = Convert.ToDecimal(detail.NTotal),
                        Remarks = detail.Comment
                    });

                    rowIndex++;
                }


                // Account entries again come from the pay rows, one per BillPayDataList item in
                // order; a null list leaves MultAType empty.
                if (model.BillPayDataList != null)
                foreach (BillPayDataList detail in model.BillPayDataList)
                {
                    multAType.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(detail.AID),
                        ATypeID = detail.ATypeID,
                        AFullName = detail.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(detail.VipID) ? -1 : int.Parse(detail.VipID),
                        VipCardCode = detail.VipCardCode,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(detail.Total),
                        TotalInMoney = Convert.ToDecimal(detail.Total),
                        NTotalInMoney = Convert.ToDecimal(detail.NTotal),
                        ParID = detail.ATypeID.Substring(0, Math.Max(0, detail.ATypeID.Length - 5)),
                        Comment = detail.Comment
                    });
                }

                input.Details = lstInput;
                input.MultAType = multAType;
                // ImportType and the conversion of non-positive ids to -1 match the other two
                // paths.
                input.ImportType = 1000;
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }

                // Save or Pass replaces the shared _BillResultOutput, which is then checked and
                // may be replaced by the audit result.
                if (model.Draft)
                {
                    this._BillResultOutput = runTarget.Save(input);
                }
                else
                {
                    this._BillResultOutput = runTarget.Pass(input);
                }

                // When Errors has any entry, the stored result is returned without auditing.
                if (this._BillResultOutput.Errors != null && this._BillResultOutput.Errors.Count > 0)
                {
                    return this._BillResultOutput;
                }

                // On Success the returned bill number is copied into the input and the bill is
                // audited; any other result type returns the save or pass result.
                if (this._BillResultOutput.Result.Type == MsgType.Success)
                {
                    input.BillNumberID = this._BillResultOutput.Result.BillNumberid;
                    this._BillResultOutput = runTarget.Auditing(input);
                }
                return this._BillResultOutput;
            }
            else
            {
                // RedWord's result is returned directly and leaves _BillResultOutput unchanged.
                return runTarget.RedWord(model.BillAuditRedWordParam);
            }
        }
    }
}
