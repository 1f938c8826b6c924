/*
 * Submits an expense bill from a SubmitBillReqData. A red-word request goes straight to the
 * service's RedWord. Any other request is mapped to an ExpenseBillInput with one account detail
 * per body row and one ATypeDetailEntity per pay row, then saved as a draft or passed, and a
 * Success result is audited under the number the service returned. As in the other
 * MainBillApiInvoker methods, BillType is stored on the instance before the service is bound, and
 * required numbers are parsed, so bad text throws.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using System.Collections.Generic;
using System;
using Galbenia.Dependency;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Summary of 报销单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput ExpenseBill(SubmitBillReqData model)
        {
            // isIni is true only for an IsIni of exactly "1" and is copied to the head and every
            // detail row.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                 isIni = true;
            }
            // The local BillType hides the BillType member, so this.BillType is needed to set the
            // member that Bind is given; the input fields below use the local.
            var BillType = (BillType)model.BillType;
            this.BillType = BillType;
            //应该是通过前端传过来的单据类型ID来判断，然后调用相应的接口
            var _expenseBillApploication = Manger.Resolve<IExpenseBillAppService>();
            _expenseBillApploication.Bind(this.BillType);
            if (!model.IsRedWord)
            {
                // stype is the SID, with an empty value falling back to 2; it feeds the head,
                // every row and GetPeriod.
                var stype = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : Int32.Parse(model.BillHeadData.SID);
                //审核及保存
                var SettleStyle = 0;
                // GatherMode "Bill" maps to SettleStyle 1 and "PType" to 2; any other value, null
                // included, gives 0.
                switch (model.BillHeadData.GatherMode)
                {
                    case "Bill":
                        SettleStyle = 1;
                        break;
                    case "PType":
                        SettleStyle = 2;
                        break;
                    default:
                        SettleStyle = 0;
                        break;
                }
                // With exactly one pay row, the head takes that row's AID and name. Several rows
                // set AID -9999 and leave AFullName empty, and the rows themselves go to
                // MultAType. No rows leave 0 and "".
                var AID = 0;
                string AFullName = string.Empty;
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                        AFullName = model.BillPayDataList[0].ATypeName;
                    }
                    else
                    {
                        AID = -9999;
                    }
                }

                // BID and DID fall back to -1 here, not to 0 as in the purchase order. DealBID and
                // EID use Convert.ToInt32, which turns a null string into 0 but throws on an empty
                // one.
                ExpenseBillInput input = new ExpenseBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),
                    makername = model.BillHeadData.UserName,
                    BillDate = model.BillHeadData.BillDate,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? -1 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    SID = stype,
                    SFullName = model.BillHeadData.STypeName,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    AID = AID,
                    AFullName = AFullName,
                    AlertDay = 9999,
                    Atid = 0,
                    ARAPACID = 0,
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    BillType = BillType,
                    Period = GetPeriod(model.ZTDBName, stype),
                    IfYearBill = 0,
                    RedWord = 0,
                    Poster = 0,
                    WriteOff = 0,
                    RedReason = "",
                    IsIni = isIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = SettleStyle,
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                List<ExpenseBillInputDetail> detailInput = new List<ExpenseBillInputDetail>();
                var multAtype = new List<ATypeDetailEntity>();
                // __RowIndex counts rows from 0 in BillBodyData order, while ShowOrder still comes
                // from RowNum.
                var __RowIndex = 0;
                foreach (var item in model.BillBodyData)
                {
                    // Each row is an account line. AID, code and trimmed name come from the row,
                    // while DID, EID, SID, Draft and IsIni are copied from the head. EID here goes
                    // through int.Parse, so a null EID that became 0 on the head throws here, and
                    // a null ATypeName throws on Trim.
                    detailInput.Add(new ExpenseBillInputDetail
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = __RowIndex,
                        AID = Convert.ToInt32(item.AID),
                        usercode = item.ATypeCode,
                        fullname = item.ATypeName.Trim(),
                        IsIni = isIni,
                        Draft = model.Draft,
                        DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? -1 : int.Parse(model.BillHeadData.DID),
                        EID = int.Parse(model.BillHeadData.EID),
                        BillType = BillType,
                        RedWord = 0,
                        SID = stype,
                        ShowOrder = int.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        Remarks = item.Comment,
                    });
                    __RowIndex++;
                }
                //多账户信息
                if (model.BillPayDataList != null)
                foreach (var item in model.BillPayDataList)
                {
                    // ParID drops the last five characters of ATypeID, as in the other bills. A
                    // null BillPayDataList just leaves MultAType empty.
                    multAtype.Add(new ATypeDetailEntity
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

                input.Details = detailInput;
                input.MultAType = multAtype;
                input.ImportType = 1000;//此处为单据服务接口搭建时测试方便，故意写为1000，原先应该是1（正常单据）由网页前端推送过来
                // An edit id at or below 0 becomes -1, the same value a new bill gets.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = (long)-1;
                }
                // The result is kept in the _BillResultOutput member rather than in a local.
                if (model.Draft)
                {
                    _BillResultOutput = _expenseBillApploication.Save(input);//保存
                }
                else
                {
                    _BillResultOutput = _expenseBillApploication.Pass(input);//Pass      
                }
                // Errors end the call before any audit.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                // A saved draft and a passed bill are both audited when the result is Success,
                // using the returned BillNumberid. Other result types are returned as they are.
                if (_BillResultOutput.Result.Type == MsgType.Success)
                {
                    input.BillNumberID = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = _expenseBillApploication.Auditing(input);
                }
                return _BillResultOutput;

            }
            else
            {
                // A red-word request uses only BillAuditRedWordParam; none of the head or body
                // mapping above runs.
                return _expenseBillApploication.RedWord(model.BillAuditRedWordParam);
            }
        }
    }
}
