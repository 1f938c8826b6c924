/*
 * Turns a SubmitBillReqData request into a daily income bill, a cash expense bill or a daily
 * expense bill, and hands it to the matching app service resolved from Manger. All three methods
 * follow the same path. They read IsIni and the bill type, store the type on the invoker and bind
 * the service to it. A red-word request then goes straight to RedWord. Otherwise the method builds
 * a head, one detail row per BillBodyData entry and one account row per BillPayDataList entry,
 * then saves or passes the bill and audits it when that succeeds. The methods share the invoker's
 * BillType member, and the two expense methods also leave their outcome in _BillResultOutput.
 */
using System;
using System.Collections.Generic;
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

namespace TelriDor.VelraLia.Invoker.WLT
{
    /// <summary>
    /// WMSApi接口类
    /// </summary>
    public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 日常收入单

        /// <summary>
        /// 写日常收入单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput InComeBill(SubmitBillReqData model)
        {
            // Holds a fresh output only until a branch assigns it. Both the red-word branch and
            // the normal branch replace or bypass this instance, so the initial BillHandleResult
            // is never what the caller receives.
            BillResultOutput result = new BillResultOutput(new BillHandleResult());

            // IsIni becomes true only for the exact string "1". Null, "true" or " 1" all leave it
            // false, and the flag is then copied onto the head and every detail row.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }

            //应用类
            BillType billType = (BillType)model.BillType;
            // Stores the bill type on the invoker before binding. Bind on the next lines reads
            // this member rather than the local, so the assignment must come first.
            BillType = billType;

            // The service is resolved and bound before the red-word check because both branches
            // use it: RedWord for reversal, and Save/Pass/Auditing for a normal bill.
            IInComeBillAppService appService = Manger.Resolve<IInComeBillAppService>();
            appService.Bind(BillType, null);




            //进行红冲
            if (model.IsRedWord == false)
            {
                //处理参数
                int SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

                // Maps GatherMode to the numeric SettleStyle: "Bill" gives 1, "PType" gives 2, and
                // anything else, including null, falls to the default 0.
                int wltSettleStyle = 0;
                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill":
                        wltSettleStyle = 1;
                        break;
                    case "PType":
                        wltSettleStyle = 2;
                        break;
                    default:
                        wltSettleStyle = 0;
                        break;
                }
                //处理是否多账户，并赋值相应账户
                int aId = 0;
                string aFullName = string.Empty;
                bool ifMulAccount = false;
                // Chooses the head account from the pay rows. With no rows, aId stays 0 and the
                // name stays empty. With exactly one row, that row's AID and name are used. With
                // two or more, aId is set to the fixed value -9999 and IfMulAccount is raised, so
                // the per-account amounts travel only in MultAType.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        aId = Convert.ToInt32(model.BillPayDataList[0].AID);
                        aFullName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        // Only the multi-row case sets ifMulAccount, so a single pay row is
                        // treated as an ordinary one-account bill even though it is also copied
                        // into MultAType below.
                        aId = -9999;
                        ifMulAccount = true;
                    }
                }






                // Head values are parsed here, and a bad value stops the call with an exception
                // before anything is saved. int.Parse throws on null or non-numeric text, while
                // Convert.ToInt32 and Convert.ToDecimal turn a null string into 0. BillNumberID
                // takes EditBillNumberID only when IfEditBill is "1"; otherwise it is -1.
                // CreateDate is the current time formatted to milliseconds and parsed back, which
                // drops sub-millisecond ticks. TotalInMoney and NTotalInMoney are forced to 0 when
                // aId is 0, as with no pay rows.
                var input = new InComeBillInput()
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    BillCode = model.BillHeadData.BillCode,
                    Reviser = 0,
                    Draft = model.Draft,//草稿
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = SID,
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
                    BillType = billType,
                    Period = GetPeriod(model.ZTDBName, SID),
                    IfYearBill = 0,
                    IsIni = isIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = wltSettleStyle,
                    AID = aId,
                    AFullName = aFullName,
                    IfMulAccount = ifMulAccount,
                    AlertDay = int.Parse(GetAlertDayAR(model.ZTDBName, model.BillHeadData.AppBillID)),
                    Atid = 0,
                    ARAPACID = 0,

                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,

                    RedReason = "",
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),

                    TotalInMoney = aId == 0 ? 0 : Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = aId == 0 ? 0 : Convert.ToDecimal(model.BillHeadData.NPayTotal),

                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,

                };

                //处理表体

                List<InComeBillInputDetail> expenseBillInputDetail = new List<InComeBillInputDetail>();
                // The detail rows and the account rows are built into separate lists and attached
                // to the head only after both loops finish.
                List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity> aTypeDetailEntities = new List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity>();
                int rowIndex = 0;
                // Each body entry yields one detail row. __RowIndex counts from 0 in input order,
                // independently of ShowOrder, which is parsed from RowNum. Three body rows with
                // RowNum "5", "6", "7" get __RowIndex 0, 1, 2 and ShowOrder 5, 6, 7.
                foreach (var item in model.BillBodyData)
                {
                    expenseBillInputDetail.Add(new InComeBillInputDetail()
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        AID = Convert.ToInt32(item.AID),
                        IsIni = isIni,
                        Draft = model.Draft,
                        BillType = billType,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                        EID = int.Parse(model.BillHeadData.EID),
                        fullname = item.ATypeName,
                        usercode = item.ATypeCode,
                        RedWord = 0,//是否红冲
                        SID = SID,
                        ShowOrder = int.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),

                        Remarks = item.Comment,
                    });
                    // Incremented after the Add, so the first row gets index 0.
                    rowIndex = rowIndex + 1;
                }


                // Every pay row is copied, including the single-row case already used for the head
                // account. A null list yields an empty MultAType rather than null.
                if (model.BillPayDataList != null)
                {
                    foreach (var item in model.BillPayDataList)
                    {
                        // ParID is the last five characters of ATypeID: for "ABCDEFGH" it is
                        // "DEFGH". An ATypeID shorter than five characters makes Substring throw,
                        // and a null one throws as well. TotalInMoney repeats Total, and VipId
                        // falls back to -1 when VipID is empty.
                        aTypeDetailEntities.Add(new Web.BillPublicService.MultipleAccount.ATypeDetailEntity()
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
                            ParID = item.ATypeID.Substring(item.ATypeID.Length - 5),
                            Comment = item.Comment,
                        });
                    }
                }



                // Details and MultAType are attached after construction because the lists are
                // filled only after the head initializer has run. ImportType is fixed at 1000 for
                // every bill built here.
                input.Details = expenseBillInputDetail;
                input.MultAType = aTypeDetailEntities;
                input.ImportType = 1000;


                // Normalises any non-positive edit id to -1, the same value used for a new bill.
                // For example, IfEditBill "1" with EditBillNumberID "0" becomes -1 here. The
                // detail rows were built earlier and keep their own parsed BillNumberId.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }
                // Logs the whole input as JSON before it is handed to the service, so the logged
                // payload is exactly what Save or Pass receives.
                Logger.Info("提交其他收入单返回json：" + JsonConvert.SerializeObject(input));

                // Draft chooses the service call: true saves the bill through Save, false submits
                // it through Pass. Both return the same output shape and go through the same
                // checks below.
                if (model.Draft)
                {
                    //保存
                    result = appService.Save(input);
                }
                else
                {
                    //提交
                    result = appService.Pass(input);
                }

                // Any entry in Errors ends the call at once with the service's own output, so no
                // audit is attempted.
                if (result.Errors != null && result.Errors.Count > 0)
                {
                    return result;
                }

                // Audits whenever Save or Pass reports Success, whichever of the two ran. Any
                // other message type returns the Save/Pass output unchanged.
                if (result.Result.Type == MsgType.Success)//单据保存成功，进行审核
                {
                    // The id returned by Save or Pass replaces the -1 or edit id on the input, so
                    // Auditing acts on the stored bill rather than on a new one.
                    input.BillNumberID = result.Result.BillNumberid;//保存之后单据id有值
                    result = appService.Auditing(input);//审核
                }



                // Returns either the audit output or the Save/Pass output when its type was not
                // Success.
                return result;



            }//红冲
            else
            {
                // A red-word request skips all head and body handling. Only BillAuditRedWordParam
                // is read, and it is passed to RedWord with false.
                return appService.RedWord(model.BillAuditRedWordParam, false);
            }
        }
        #endregion

        #region 现金支出单

        /// <summary>
        /// 写现金支出单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput CashExpenseBill(SubmitBillReqData model)
        {


            // Same IsIni rule as the income bill: only "1" counts as true.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }

            //应用类
            BillType billType = (BillType)model.BillType;
            // Sets the shared BillType member before Bind for the same ordering reason as in the
            // income bill.
            BillType = billType;
            ICashExpenseBillAppService appService = Manger.Resolve<ICashExpenseBillAppService>();
            appService.Bind(BillType, null);



            //进行红冲
            if (model.IsRedWord == false)
            {
                //处理参数
                int SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

                //处理是否多账户，并赋值相应账户
                int aId = 0;
                string aFullName = string.Empty;
                // Account selection matches the income bill, but no multi-account flag is kept.
                // Two or more pay rows only set aId to -9999, and the accounts still travel in
                // MultAType.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        aId = Convert.ToInt32(model.BillPayDataList[0].AID);
                        aFullName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        // Unlike the income bill, TotalInMoney below is not zeroed when aId is 0.
                        // PayTotal is always converted, and a null PayTotal becomes 0 through
                        // Convert.ToDecimal.
                        aId = -9999;
                    }
                }



                //表头赋值

                var input = new CashExpenseBillInput()
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,//草稿
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    SID = SID,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    AID = aId,
                    AFullName = aFullName,
                    ATID = 0,
                    ARAPACID = 0,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    BillType = billType,
                    Period = GetPeriod(model.ZTDBName, SID),
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,


                };//表头结束





                //处理表体





                List<CashExpenseBillDetailInput> expenseBillInputDetail = new List<CashExpenseBillDetailInput>();
                // Unlike the other two bills, each detail row here also carries the department and
                // employee names from the head.
                List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity> aTypeDetailEntities = new List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity>();
                int rowIndex = 0;
                // Same row numbering as the income bill: __RowIndex counts from 0 in body order,
                // and ShowOrder comes from RowNum.
                foreach (var item in model.BillBodyData)
                {
                    expenseBillInputDetail.Add(new CashExpenseBillDetailInput()
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        AID = Convert.ToInt32(item.AID),
                        usercode = item.ATypeCode,
                        fullname = item.ATypeName,
                        IsIni = isIni,
                        Draft = model.Draft,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                        dfullname = model.BillHeadData.DTypeName,
                        EID = int.Parse(model.BillHeadData.EID),
                        efullname = model.BillHeadData.ETypeName,
                        BillType = billType,
                        RedWord = 0,
                        SID = SID,
                        ShowOrder = int.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),

                        Remarks = item.Comment,
                    });
                    rowIndex = rowIndex + 1;
                }

                // Account rows are built exactly as for the income bill, including the
                // five-character ParID tail taken from ATypeID.
                if (model.BillPayDataList != null)
                {
                    foreach (var item in model.BillPayDataList)
                    {
                        aTypeDetailEntities.Add(new Web.BillPublicService.MultipleAccount.ATypeDetailEntity()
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
                            ParID = item.ATypeID.Substring(item.ATypeID.Length - 5),
                            Comment = item.Comment,
                        });
                    }
                }

                // Attaches both lists and the fixed ImportType 1000 after the loops.
                input.Details = expenseBillInputDetail;
                input.MultAType = aTypeDetailEntities;
                input.ImportType = 1000;


                // Non-positive head ids collapse to -1, while each detail row keeps its own parsed
                // BillNumberId.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }

                // The outcome goes to the invoker's _BillResultOutput member instead of a local
                // variable, so the last result stays on the instance after the call returns.
                if (model.Draft)
                {
                    //保存
                    _BillResultOutput = appService.Save(input);
                }
                else
                {
                    //提交
                    _BillResultOutput = appService.Pass(input);
                }

                // Returns at the first non-empty Errors list without auditing.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }

                // On Success the saved bill id is copied back and Auditing is called with the same
                // input. Its output replaces the Save/Pass result in _BillResultOutput.
                if (_BillResultOutput.Result.Type == MsgType.Success)//单据保存成功，进行审核
                {
                    input.BillNumberID = _BillResultOutput.Result.BillNumberid;//保存之后单据id有值
                    _BillResultOutput = appService.Auditing(input);//审核
                }

                // Returns the value held in the shared member: the audit output, or the Save/Pass
                // output when it was not Success.
                return _BillResultOutput;

            }//红冲
            else
            {
                // Red-word requests go straight to RedWord with the supplied parameters and false,
                // without touching the bill data.
                return appService.RedWord(model.BillAuditRedWordParam, false);
            }
        }
        #endregion
        #region 日常支出单

        /// <summary>
        /// 写日常支出单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput ExpenseBill(SubmitBillReqData model)
        {


            // Only "1" sets IsIni, matching the other two bills.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }

            //应用类
            BillType billType = (BillType)model.BillType;
            BillType = billType;
            IExpenseBillAppService appService = Manger.Resolve<IExpenseBillAppService>();
            appService.Bind(BillType, null);



            //进行红冲
            if (model.IsRedWord == false)
            {
                //处理参数
                int SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

                // Same GatherMode mapping as the income bill: "Bill" gives 1, "PType" gives 2, and
                // anything else gives 0.
                int wltSettleStyle = 0;
                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill":
                        wltSettleStyle = 1;
                        break;
                    case "PType":
                        wltSettleStyle = 2;
                        break;
                    default:
                        wltSettleStyle = 0;
                        break;
                }
                //处理是否多账户，并赋值相应账户
                int aId = 0;
                string aFullName = string.Empty;
                // Account choice as in the cash expense bill: no pay rows leave 0, one row
                // supplies its AID and name, and more than one row sets -9999. AlertDay below is
                // read from GetAlertDayAP and must parse as an int, or the call throws.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        aId = Convert.ToInt32(model.BillPayDataList[0].AID);
                        aFullName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        aId = -9999;
                    }
                }



                //表头赋值

                var input = new ExpenseBillInput()
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,//草稿
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = SID,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    AID = aId,
                    AFullName = aFullName,
                    AlertDay = int.Parse(GetAlertDayAP(model.ZTDBName, model.BillHeadData.AppBillID)),
                    Atid = 0,
                    ARAPACID = 0,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    BillType = billType,
                    Period = GetPeriod(model.ZTDBName, SID),
                    IfYearBill = 0,
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    IsIni = isIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = wltSettleStyle,
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,

                };//表头结束





                //处理表体
                LoggerExtension.Error(Logger, "写表头");




                // From here the body is built like the income bill, with one difference: ATypeName
                // is trimmed, so a row with a null ATypeName throws before anything is saved.
                List<ExpenseBillInputDetail> expenseBillInputDetail = new List<ExpenseBillInputDetail>();
                List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity> aTypeDetailEntities = new List<Web.BillPublicService.MultipleAccount.ATypeDetailEntity>();
                int rowIndex = 0;
                // __RowIndex follows body order from 0, and ShowOrder is parsed from RowNum, so a
                // non-numeric RowNum throws.
                foreach (var item in model.BillBodyData)
                {
                    expenseBillInputDetail.Add(new ExpenseBillInputDetail()
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        AID = Convert.ToInt32(item.AID),
                        usercode = item.ATypeCode,
                        fullname = item.ATypeName.Trim(),
                        IsIni = isIni,
                        Draft = model.Draft,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                        EID = int.Parse(model.BillHeadData.EID),
                        BillType = billType,
                        RedWord = 0,
                        SID = SID,
                        ShowOrder = int.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),

                        Remarks = item.Comment,
                    });
                    rowIndex = rowIndex + 1;
                }
                // Progress markers are written through LoggerExtension.Error, and the
                // multi-account message inside the loop repeats once per pay row.
                LoggerExtension.Error(Logger, "写表体");

                // Account rows mirror the other bills. ParID needs an ATypeID of at least five
                // characters.
                if (model.BillPayDataList != null)
                {
                    foreach (var item in model.BillPayDataList)
                    {
                        LoggerExtension.Error(Logger, "多账户" + model.BillPayDataList.Count.ToString());
                        aTypeDetailEntities.Add(new Web.BillPublicService.MultipleAccount.ATypeDetailEntity()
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
                            ParID = item.ATypeID.Substring(item.ATypeID.Length - 5),
                            Comment = item.Comment,
                        });
                    }
                }

                input.Details = expenseBillInputDetail;
                input.MultAType = aTypeDetailEntities;
                input.ImportType = 1000;


                // Non-positive head ids become -1 before the input is logged and sent.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }

                // Logs the final input as JSON at Info level just before the Save or Pass call.
                Logger.Info("传入方法参数记录：" + JsonConvert.SerializeObject(input));
                // Draft selects Save and anything else selects Pass, with the result kept in the
                // shared _BillResultOutput member.
                if (model.Draft)
                {
                    //保存
                    _BillResultOutput = appService.Save(input);
                }
                else
                {
                    //提交
                    _BillResultOutput = appService.Pass(input);
                }

                // Service errors are returned as they are, and the audit step is skipped.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }

                // Success from either Save or Pass leads to an audit of the stored bill, using the
                // id that the service returned.
                if (_BillResultOutput.Result.Type == MsgType.Success)//单据保存成功，进行审核
                {
                    input.BillNumberID = _BillResultOutput.Result.BillNumberid;//保存之后单据id有值
                    _BillResultOutput = appService.Auditing(input);//审核
                }

                // Returns the audit output when an audit ran, otherwise the Save/Pass output.
                return _BillResultOutput;

            }//红冲
            else
            {
                // The red-word path returns RedWord's output directly and leaves _BillResultOutput
                // unchanged.
                return appService.RedWord(model.BillAuditRedWordParam, false);
            }
        }
        #endregion
    }
}
