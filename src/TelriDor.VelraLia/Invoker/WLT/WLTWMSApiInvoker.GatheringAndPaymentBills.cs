/*
 * Turns a WMS bill submission (SubmitBillReqData) into a receivable or payable bill input and
 * pushes it through the matching app service. Both methods follow the same path. They resolve the
 * service through Manger and bind it to the bill type, map the header, build the account details
 * and multi-account list from the body rows, and build the settlement lists from the gather rows.
 * Then they save as draft, or pass and audit. A red-word request skips all mapping and goes
 * straight to RedWord. Each call overwrites the invoker's shared BillType property and
 * _BillResultOutput field, and BillType must be set before Bind reads it.
 */
using AutoMapper.Configuration.Conventions;
using Grasp.SDK.Common.BizConfig.Context;
using Grasp.SDK.Interfaces.JalviTec.ORM;
using TelriDor.PushMessageSDK.Core;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Service;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Arap.AClose;
using TelriDor.Web.CoreModules.Application.Arap.AClose.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.APDueToARPrepay;
using TelriDor.Web.CoreModules.Application.Arap.APDueToARPrepay.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.BillPicture;
using TelriDor.Web.CoreModules.Application.Arap.BillPicture.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.BreakEven;
using TelriDor.Web.CoreModules.Application.Arap.BreakEven.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.CurrencyExchange;
using TelriDor.Web.CoreModules.Application.Arap.CurrencyExchange.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.ImportCollectionCheck;
using TelriDor.Web.CoreModules.Application.Arap.ImportCollectionCheck.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.ReceiveBill;
using TelriDor.Web.CoreModules.Application.Arap.ReceiveBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.ReceiveCheck;
using TelriDor.Web.CoreModules.Application.Arap.ReceiveCheck.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.ReturnPrepayBill;
using TelriDor.Web.CoreModules.Application.Arap.ReturnPrepayBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.Superior;
using TelriDor.Web.CoreModules.Application.Arap.Superior.StyleB;
using TelriDor.Web.CoreModules.Application.Arap.TargetVerificationBill;
using TelriDor.Web.CoreModules.Application.Arap.TargetVerificationBill.Dtos;
using TelriDor.Web.CoreModules.Application.BasicConfig.BankC;
using TelriDor.Web.Native;
using TelriDor.Web.BasicConfigModules.Application.IBECollectionCheck;
using TelriDor.Web.BasicConfigModules.Application.IBECollectionCheck.Dto;
using TelriDor.Web.CoreModules.Application.Arap.GatherItemBill.Dtos;
using TelriDor.Web.CoreModules.Application.JursiEdit.Dtos;
using TelriDor.Web.CoreModules.Application.JursiEdit;
using Grasp.SDK.Any;
using Grasp.SDK.Common.BizConfig;
using Grasp.SDK.Common.BizConfig.Models;
using Grasp.SDK.Common.MetaModel.BillModels;
using TelriDor.Web.BasicConfigModules.Application.MutilCompany.Dtos;
using TelriDor.Web.BasicConfigModules.Application.MutilCompany;
using TelriDor.Web.ReportModules.Application.Photo;
using TelriDor.Web.ReportModules.Application.Photo.Dtos;
using TelriDor.Web.CoreModules.Application.StorageManagement.ItemRental;
using TelriDor.Web.CoreModules.Application.BusinessMill.CommissionBill;
using TelriDor.Web.CoreModules.Application.BusinessMill.CommissionBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using Grasp.SDK.BusinessCore.Dtos;
using TelriDor.Web.CoreModules.Application.BusinessMill.AdvancePaymentRequisition;
using TelriDor.Web.CoreModules.Application.BusinessMill.AdvancePaymentRequisition.Dtos;
using TelriDor.Web.BasicConfigModules.Application.EmpTypeC;
using TelriDor.Web.BasicConfigModules.Application.EmpTypeC.Dtos;
using TelriDor.Web.BasicConfigModules.Application.OtherPaymentC;
using TelriDor.Web.BasicConfigModules.Application.OtherPaymentC.Dtos;
using TelriDor.Web.BasicConfigModules.Application.Station;
using TelriDor.Web.BasicConfigModules.Application.Station.Dtos;
using TelriDor.Web.BasicConfigModules.Application.ChannelC;
using TelriDor.Web.BasicConfigModules.Application.ChannelC.Dtos;
using TelriDor.Web.StorageModules.Application.Sm.BillPicture;
using TelriDor.Web.StorageModules.Application.Sm.BillPicture.Dtos;
using Grasp.Infrastructure.SetValueExtension;
using TelriDor.Helper;
using Grasp.SDK.BillBoardBoard;
using TelriDor.Web.ReportModules.Application.OANew.EmpExpense.Dtos;
using Grasp.SDK.BillBoardBoard.Dtos;
using TelriDor.Web.Core.CToolkit.Collections;
using TelriDor.Grid.SDK.Utility;
using ClosedXML.Excel;
using Aventis.GraspUnicode;
using Microsoft.AspNetCore.Http;
using Fungus.Ext.Npoi;
using Microsoft.Extensions.Primitives;
using TelriDor.Web.StorageModules.Application.BasicConfig;
using TelriDor.VelraLia.InvokeServices.Basic;
using Aliyun.OSS;
using Microsoft.AspNetCore.Http.Features;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using GatheringDtos = TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using PaymentDtos = TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;

namespace TelriDor.VelraLia.Invoker.WLT
{
    /// <summary>
    /// wmsApi调用
    /// </summary>

    public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 应收款单
        /// <summary>
        /// 应收账款单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput GatheringBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks the bill as an initial-balance bill. Null, empty or
            // any other value leaves it false, and the flag is copied onto the header and every
            // detail row.
            bool ini = false;
            if (model.IsIni == "1")
            {
                ini = true;
            }
            // The integer from the request is cast without checking that it is a defined member.
            // It is stored in the invoker's BillType property because Bind on the next lines reads
            // this.BillType, not the local.
            BillType bt = (BillType)model.BillType;
            BillType = bt;
            // The service must be bound to the bill type before any Save, Pass, Auditing or
            // RedWord call on it.
            var appService = Manger.Resolve<IGatheringBillAppService>();
            appService.Bind(this.BillType);
            // When IsRedWord is false, a new or edited bill is built and submitted. When it is
            // true, none of the mapping below runs, and the result comes only from RedWord with
            // BillAuditRedWordParam.
            if (model.IsRedWord == false)
            {
                // An empty SID falls back to 2, and a non-numeric one makes int.Parse throw. The
                // value also selects the period through GetPeriod and is copied to every detail
                // row.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                var settleStyle = 0;
                // GatherMode maps "Bill" to 1, "PType" to 2, and anything else, including null, to
                // 0. The same two strings later decide which settlement list is attached.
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
                // With no pay rows the header AID stays 0. With exactly one row it takes that
                // row's AID, so one row with AID "12" gives 12. With two or more rows it is set to
                // the fixed value -9999.
                var acid = 0;
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        acid = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        acid = -9999;
                    }
                }
                // Progress markers like this go through Logger.Error, so they appear at error
                // level on every call. In the header below, BID and DID fall back to -1 when
                // empty. EID, CID and DealBID use Convert.ToInt32, which gives 0 for null but
                // throws for an empty string. BillNumberId is the parsed EditBillNumberID only
                // when IfEditBill is "1", otherwise -1.
                Logger.Error("判断是否为多账户");
                //表头数据

                GatheringBillInput bill = new GatheringBillInput()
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
                    SID = sid,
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
                    BillType = bt,
                    AID = acid,
                    ARAPACID = 0,
                    ATID = 0,
                    Poster = 0,
                    RedReason = "",
                    Period = GetPeriod(model.ZTDBName, sid),
                    IfYearBill = false,
                    IsIni = ini,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = settleStyle,
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment
                };
                // User-defined index and detail values are copied only when editing. Both helpers
                // receive the whole request rather than the header.
                Logger.Error("写表头数据");
                if (model.BillHeadData.IfEditBill == "1")
                {
                    bill.UserDefineIndex = IndexUserDefine(model);
                    bill.UserDefineDetail = DetailUserDefine(model);
                }
                // The two lists are filled in step, one entry each per body row at the same
                // position. A null BillBodyData makes the foreach throw a NullReferenceException.
                List<GatheringBillDetailInput> details = new List<GatheringBillDetailInput>();
                List<ATypeDetailEntity> multList = new List<ATypeDetailEntity>();//多账户
                // i gives the zero-based position in BillBodyData as __RowIndex, separate from
                // RowNum, which becomes ShowOrder.
                int i = 0;
                foreach (var item in model.BillBodyData)
                {
                    // An empty EditDetailID becomes -1 for a new row. RowNum goes through
                    // int.Parse, so a null or non-numeric row number throws. VipID falls back to
                    // -1 when empty.
                    details.Add(new GatheringBillDetailInput()
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = i,
                        AID = Convert.ToInt32(item.AID),
                        IsIni = ini,
                        Draft = model.Draft,
                        FullName = item.ATypeName,
                        UserCode = item.ATypeCode,
                        RedWord = 0,
                        SID = sid,
                        ShowOrder = int.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        VipID = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        Remarks = item.Comment
                    });
                    // ParID is the last five characters of ATypeID. For example, "000010000200003"
                    // (length 15) gives Substring(10), which is "00003". An ATypeID shorter than
                    // five characters throws ArgumentOutOfRangeException. Total and TotalInMoney
                    // both come from item.Total, while VipTotal and PayType are fixed at 0.
                    multList.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,
                        VipId= string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        VipCardCode = item.VipCardCode,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(item.Total),
                        TotalInMoney = Convert.ToDecimal(item.Total),
                        NTotalInMoney = Convert.ToDecimal(item.NTotal),
                        ParID = item.ATypeID.Substring(item.ATypeID.Length - 5),
                        Comment = item.Comment
                    });
                    i++;
                }
                Logger.Error("写表身数据");
                // The multi-account list is attached next to the details, so the service receives
                // both views of the same rows.
                bill.Details = details;
                bill.MultAType = multList;
                // Both settlement lists are built from every gather row, but only one of them is
                // attached to the bill, depending on GatherMode.
                List<GatheringDtos.CompleteTotalByGoodsInput> goodsList = new List<GatheringDtos.CompleteTotalByGoodsInput>();
                List<GatheringDtos.CompleteTotalByBillInput> billList = new List<GatheringDtos.CompleteTotalByBillInput>();
                // A null or empty BillGatherDataList leaves both lists empty, so nothing is
                // settled even in "Bill" or "PType" mode.
                if (model.BillGatherDataList != null && model.BillGatherDataList.Count > 0)
                {
                    //表体数据
                    int m = 0;
                    foreach (var item in model.BillGatherDataList)
                    {
                        // GoodsBillNumberID and MoneyBillNumberID both take GatherBillNumberID.
                        // EID and CID come from the header through Convert.ToInt32, and
                        // CostingMethod comes from the global user setting rather than the
                        // request.
                        goodsList.Add(new GatheringDtos.CompleteTotalByGoodsInput()
                        {
                            __RowIndex = m,   //源单行索引  如果数据库发生变化，则需要重新按此来排序
                            BillType = model.BillType,   //当前单据类型
                            CostingMethod = TelriDor.Web.Config.UserConfigSetting.Costing,
                            Draft = model.Draft,
                            EID = Convert.ToInt32(model.BillHeadData.EID),
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            PID = Convert.ToInt32(item.GatherPID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            GoodsBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(item.GatherDetailID),
                            CompleteQTY = Convert.ToDecimal(item.GatherQty),
                            CompleteTotal = Convert.ToDecimal(item.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(item.NGatherTotal),
                            NTaxPrice = Convert.ToDecimal(item.GatherQty),
                            ShowOrder = Convert.ToInt32(item.RowNum)  //行号
                        });
                        // Here EID and DealBID use the IsNullOrEmpty check, so a null header EID
                        // gives -1 in this row but 0 in the header, where Convert.ToInt32 was
                        // used.
                        billList.Add(new GatheringDtos.CompleteTotalByBillInput()
                        {
                            __RowIndex = m,   //源单行索引  如果数据库发生变化，则需要重新按此来排序
                            BillType = model.BillType,  //当前结算单据类型
                            Draft = model.Draft,
                            GoodsBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(item.GatherDetailID),  //明细行InsideID
                            CompleteTotal = Convert.ToDecimal(item.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(item.NGatherTotal),
                            EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? -1 : int.Parse(model.BillHeadData.EID),
                            EFullName = model.BillHeadData.ETypeName,
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? -1 : int.Parse(model.BillHeadData.DealBID),
                            DealBName = model.BillHeadData.DealBTypeName,
                            ShowOrder = Convert.ToInt32(item.RowNum)   //行号
                        });
                        // m keeps __RowIndex aligned with the position in BillGatherDataList for
                        // both lists.
                        m++;
                    }
                }
                Logger.Error("按商品结算or按单结算");
                // Only "Bill" attaches BillDetails and only "PType" attaches GoodsDetails. Any
                // other mode attaches neither, even when gather rows were supplied, matching
                // SettleStyle 0.
                if (model.BillHeadData.GatherMode == "Bill")
                {
                    bill.BillDetails = billList;
                }
                else if (model.BillHeadData.GatherMode == "PType")
                {
                    bill.GoodsDetails = goodsList;
                }
                // ImportType is set after all details, so every bill from this path carries the
                // same value whatever its mode.
                bill.ImportType = 1000;//WMS
                // Any non-positive id, such as an EditBillNumberID of "0", is reduced to -1, the
                // same value a new bill carries.
                if (bill.BillNumberId <= 0)
                {
                    bill.BillNumberId = -1;
                }
                // Draft requests go to Save and all others to Pass. Either way, the result is
                // stored in the shared _BillResultOutput field.
                if (model.Draft)
                {
                    _BillResultOutput = appService.Save(bill);
                }
                else
                {
                    _BillResultOutput = appService.Pass(bill);
                }
                // A non-empty Errors list is returned at once, and Auditing is not attempted.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                else
                {
                    // Only a Success result goes on to auditing, and it does so after both Save
                    // and Pass. The new BillNumberid is copied back first so Auditing acts on the
                    // stored bill rather than on -1.
                    if (_BillResultOutput.Result.Type == MsgType.Success)
                    {
                        bill.BillNumberId = _BillResultOutput.Result.BillNumberid;
                        // The auditing result replaces the save or pass result, so the caller sees
                        // only the auditing outcome.
                        _BillResultOutput = appService.Auditing(bill);
                    }
                    return _BillResultOutput;
                }
            }
            else
            {
                //冲红
                return appService.RedWord(model.BillAuditRedWordParam);
            }
        }
        #endregion

        #region 应付款单
        /// <summary>
        /// 应付账款单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput PaymentBill(SubmitBillReqData model)
        {
            // As in the receivable path, only "1" sets the initial-balance flag used on the header
            // and details.
            bool ini = false;
            if (model.IsIni == "1")
            {
                ini = true;
            }
            // The BillType property must hold the payable type before Bind reads it, because the
            // service is resolved and bound fresh on each call.
            var bt = (BillType)model.BillType;
            BillType = bt;

            #region 初始化单据类
            var appService = Manger.Resolve<IPaymentBillAppService>();
            appService.Bind(this.BillType);
            #endregion

            // A red-word request bypasses all mapping and returns RedWord's result directly.
            if (model.IsRedWord == false)
            {
                // An empty SID defaults to 2 and also drives GetPeriod and each detail row's SID.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                var settleStyle = 0;
                // "Bill" gives 1, "PType" gives 2, and anything else gives 0. These same strings
                // later choose the settlement list.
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
                var acid = 0;
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        acid = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        acid = -9999;
                    }
                }
                //表头数据
                PaymentBillInput bill = new PaymentBillInput()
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
                    SID = sid,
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
                    BillType = bt,
                    Period = GetPeriod(model.ZTDBName, sid),
                    IfYearBill = false,
                    IsIni = ini,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = settleStyle,
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment
                };
                // Details and the multi-account list grow in step from BillBodyData, which must
                // not be null.
                List<PaymentBillDetailInput> details = new List<PaymentBillDetailInput>();
                List<ATypeDetailEntity> multList = new List<ATypeDetailEntity>();//多账户
                int i = 0;
                foreach (var item in model.BillBodyData)
                {
                    // Unlike the receivable detail, each row carries CID parsed with int.Parse
                    // from the header. A null header CID therefore throws here, although the
                    // header's Convert.ToInt32 would have given 0.
                    details.Add(new PaymentBillDetailInput()
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = i,
                        AID = Convert.ToInt32(item.AID),
                        IsIni = ini,
                        Draft = model.Draft,
                        FullName = item.ATypeName,
                        UserCode = item.ATypeCode,
                        RedWord = 0,
                        SID = sid,
                        ShowOrder = int.Parse(item.RowNum),
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        VipID = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        CID =int.Parse(model.BillHeadData.CID),
                        Remarks = item.Comment
                    });
                    // ParID keeps the last five characters of ATypeID, so the ATypeID must be at
                    // least five characters long.
                    multList.Add(new ATypeDetailEntity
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
                        Comment = item.Comment
                    });
                    i++;
                }
                // Both views of the body rows are attached before settlement lists are considered.
                bill.Details = details;
                bill.MultAType = multList;
                List<PaymentDtos.CompleteTotalByGoodsInput> goodsList = new List<PaymentDtos.CompleteTotalByGoodsInput>();
                List<PaymentDtos.CompleteTotalByBillInput> billList = new List<PaymentDtos.CompleteTotalByBillInput>();
                // Without gather rows both lists stay empty, and no settlement is sent in any
                // mode.
                if (model.BillGatherDataList != null && model.BillGatherDataList.Count > 0)
                {
                    //表体数据
                    int m = 0;
                    foreach (var item in model.BillGatherDataList)
                    {
                        // The payable goods DTO names the employee field EId. It is filled from
                        // the header EID through Convert.ToInt32.
                        goodsList.Add(new PaymentDtos.CompleteTotalByGoodsInput()
                        {
                            __RowIndex = m,   //源单行索引  如果数据库发生变化，则需要重新按此来排序
                            BillType = model.BillType,   //当前单据类型
                            CostingMethod = TelriDor.Web.Config.UserConfigSetting.Costing,
                            Draft = model.Draft,
                            EId = Convert.ToInt32(model.BillHeadData.EID),
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            PID = Convert.ToInt32(item.GatherPID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            GoodsBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(item.GatherDetailID),
                            CompleteQTY = Convert.ToDecimal(item.GatherQty),
                            CompleteTotal = Convert.ToDecimal(item.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(item.NGatherTotal),
                            NTaxPrice = Convert.ToDecimal(item.GatherQty),
                            ShowOrder = Convert.ToInt32(item.RowNum)  //行号
                        });
                        // By-bill rows map an empty EID or DealBID to -1 and take the rate and
                        // currency from the header.
                        billList.Add(new PaymentDtos.CompleteTotalByBillInput()
                        {
                            __RowIndex = m,   //源单行索引  如果数据库发生变化，则需要重新按此来排序
                            BillType = model.BillType,  //当前结算单据类型
                            Draft = model.Draft,
                            GoodsBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(item.GatherDetailID),  //明细行InsideID
                            CompleteTotal = Convert.ToDecimal(item.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(item.NGatherTotal),
                            EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? -1 : int.Parse(model.BillHeadData.EID),
                            EFullName = model.BillHeadData.ETypeName,
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? -1 : int.Parse(model.BillHeadData.DealBID),
                            DealBName = model.BillHeadData.DealBTypeName,
                            ShowOrder = Convert.ToInt32(item.RowNum)   //行号
                        });
                        m++;
                    }
                }
                // The payable input exposes the by-bill list as billDetails. An unrecognised
                // GatherMode leaves both lists off the bill.
                if (model.BillHeadData.GatherMode == "Bill")
                {
                    bill.billDetails = billList;
                }
                else if (model.BillHeadData.GatherMode == "PType")
                {
                    bill.GoodsDetails = goodsList;
                }
                // ImportType is fixed for every bill from this path, regardless of draft or
                // settlement mode.
                bill.ImportType = 1000;//WMS
                // A non-positive id is reduced to -1, the same as a new bill.
                if (bill.BillNumberId <= 0)
                {
                    bill.BillNumberId = -1;
                }
                // Save keeps a draft and Pass submits the bill. Either result is stored in the
                // shared _BillResultOutput field.
                if (model.Draft)
                {
                    _BillResultOutput = appService.Save(bill);
                }
                else
                {
                    _BillResultOutput = appService.Pass(bill);
                }
                // Any reported errors end the call before auditing.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                else
                {
                    // On Success the returned BillNumberid is copied back so Auditing targets the
                    // saved bill. A non-success result without errors is returned unchanged.
                    if (_BillResultOutput.Result.Type == MsgType.Success)
                    {
                        bill.BillNumberId = _BillResultOutput.Result.BillNumberid;
                        // The caller receives the auditing result, which replaces the pass or save
                        // result.
                        _BillResultOutput = appService.Auditing(bill);
                    }
                    return _BillResultOutput;
                }
            }
            else
            {
                //冲红
                return appService.RedWord(model.BillAuditRedWordParam);
            }
        }
        #endregion
           
    }
}
