/*
 * Turns a gathering or payment request from the app into the input of the matching receivable or
 * payable service, and submits it. Each method stores the bill type in the BillType property,
 * resolves its service and binds the service to that type. A red-word request goes straight to
 * RedWord. Any other request builds the header, one detail row and one multi-account entry per
 * body line, and settlement rows from the gather list. The bill is then saved as a draft or
 * passed, and when the result type is WithOk it is audited with the returned bill number. Both
 * methods write their outcome to the shared _BillResultOutput field before returning it.
 */
using Galbenia.Web;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Arap;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : VelraLia.Invoker.Basic.BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 收款单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput GatheringBill(SubmitBillReqData model)
        {
            // IfIni is true only for the exact string "1". null, "" or "0" leave it false.
            var IfIni = false;//是否期初

            if (model.IsIni == "1")
            {
                IfIni = true;
            }
            var billtype = (BillType)model.BillType;
            // The BillType property is set before Bind, and Bind is given the property, so the
            // property and billtype hold the same value.
            BillType = billtype;
            var service = Manger.Resolve<IGatheringBillAppService>();
            service.Bind(BillType);

            // A red-word request skips everything below and goes to RedWord with
            // BillAuditRedWordParam, passing false.
            if (model.IsRedWord == false)//判断是否红字
            {
                // An empty or null SID defaults to 2. Any other value must be an integer, or
                // int.Parse throws. The result feeds the header, every detail row and GetPeriod.
                int SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);//部门ID 0是全部

                int SettleStyle = 0;//结算方式
                // The match is exact and case-sensitive: "Bill" gives 1, "PType" gives 2, and any
                // other value, such as "bill" or null, gives 0. The same GatherMode later decides
                // which settlement list is attached, so with 0 neither list is attached.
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
 

                #region  表头数据
                int _AID = 0;
                // With no pay entries, AID stays 0. Exactly one entry supplies its own AID. Two or
                // more set the marker -9999, so three pay entries give -9999.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        _AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        _AID = -9999;
                    }
                }

                 
                // The Logger.Error calls in this method write fixed progress messages at error
                // level. They do not signal a failure.
                Logger.Error("判断是否为多账户");

                // When IfEditBill is "1", the bill keeps EditBillNumberID; otherwise it gets -1.
                // BID and DID map an empty value to -1. DealBID, EID and CID go through
                // Convert.ToInt32, which turns null into 0 and throws FormatException on an empty
                // string. The rate and all money fields go through Convert.ToDecimal, which also
                // maps null to 0.
                var input = new GatheringBillInput()
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,//操作员
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),//制单人
                    MakerName = model.BillHeadData.UserName,//制单人名称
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
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal), //优惠额
                    BillType = billtype,//单据类型
                    AID = _AID,
                    ARAPACID = 0,
                    ATID = 0,
                    Poster = 0,
                    RedReason = "",
                    Period = GetPeriod(model.ZTDBName, SID),
                    IfYearBill = false,
                    IsIni = IfIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = SettleStyle,//折让(1按单结算，2按商品结算）
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                Logger.Error("写表头数据");

                // Custom-field values are copied only when an existing bill is edited. A new bill
                // gets none of them here.
                if (model.BillHeadData.IfEditBill == "1")
                {

                    input.UserDefineIndex = IndexUserDefine(model);
                    input.UserDefineDetail = DetailUserDefine(model);
                }



                #endregion
                #region 表身数据  

                List<GatheringBillDetailInput> Detail = new List<GatheringBillDetailInput>();
                List<ATypeDetailEntity> mlattypeDetail = new List<ATypeDetailEntity>();
                int RowIndex = 0;//行索引
                // Each body line yields one detail row and one multi-account entry at the same
                // position. RowIndex counts from 0, while ShowOrder comes from RowNum. For an
                // edit, EditDetailID must parse. The three Source fields and RowNum are always
                // parsed with int.Parse, so an empty value throws.
                foreach (var item in model.BillBodyData)
                {
                     
                    Detail.Add(new GatheringBillDetailInput
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = RowIndex,
                        AID = Convert.ToInt32(item.AID),
                        IsIni = IfIni,
                        Draft = model.Draft,
                        FullName = item.ATypeName,
                        UserCode = item.ATypeCode,
                        RedWord = 0,
                        SID = SID,
                        ShowOrder = int.Parse(item.RowNum),//行号 ，
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        VipID = string.IsNullOrEmpty(item.VipID)? -1 : int.Parse(item.VipID),
                        OrderBillId = int.Parse(item.SourceDetailID),//上游单子摘要ID,相当于上游单子行ID
                        OrderBillNumberID = int.Parse(item.SourceBillNumberID),//上游单子ID
                        OrderBillType = int.Parse(item.SourceBillType),//上游单子类型
                        Remarks = item.Comment,
 
                    });
                    // ParID drops the last five characters of ATypeID. "00001000020", which has 11
                    // characters, gives "000010". An id of five characters or fewer gives an empty
                    // string.
                    mlattypeDetail.Add(new ATypeDetailEntity//多账户
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,
                        VipId  = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        VipCardCode = item.VipCardCode,//会员卡
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(item.Total),
                        TotalInMoney = Convert.ToDecimal(item.Total),
                        NTotalInMoney = Convert.ToDecimal(item.NTotal),
                        ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                        Comment = item.Comment
                    });
                    RowIndex += 1;
                }

                Logger.Error("写表身数据");
                input.Details = Detail;

                input.MultAType = mlattypeDetail;

                #endregion

                #region 收款明细
                // Each gather line is written to both lists with the same __RowIndex. Only one
                // list is attached below, chosen by GatherMode. When the gather list is null or
                // empty, both lists stay empty.
                List<TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByGoodsInput> mlCompleteTotalByGoodsInput = new List<TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByGoodsInput>();
                List<TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByBillInput> mlCompleteTotalByBillInput = new List<TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByBillInput>();
                  if (model.BillGatherDataList != null && model.BillGatherDataList.Count > 0)
                {
                    int __RowIndex = 0;//索引
                    foreach (var item in model.BillGatherDataList)
                    {
                        mlCompleteTotalByGoodsInput.Add(new TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByGoodsInput
                        {
                            __RowIndex = __RowIndex,
                            BillType = item.GatherBillType,
                            CostingMethod = UserConfigSetting.Costing,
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
                            ShowOrder = Convert.ToInt32(item.RowNum),//行号
                        });
                        // In the by-bill rows, a null or empty EID or DealBID becomes -1. The
                        // header's Convert.ToInt32 turns a null into 0 instead, so a null EID
                        // gives 0 on the header and -1 here.
                        mlCompleteTotalByBillInput.Add(new TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos.CompleteTotalByBillInput
                        {
                            __RowIndex = __RowIndex,
                            BillType = item.GatherBillType,//被收款单据类型
                            Draft = model.Draft,
                            GoodsBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(item.GatherDetailID),
                            CompleteTotal = Convert.ToDecimal(item.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(item.NGatherTotal),
                            NUnCompletetotal = Convert.ToDecimal(item.NGatherTotal),

                            EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? -1 : int.Parse(model.BillHeadData.EID),
                            EFullName = model.BillHeadData.ETypeName,
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? -1 : int.Parse(model.BillHeadData.DealBID),
                            DealBName = model.BillHeadData.DealBTypeName,
                            ShowOrder = Convert.ToInt32(item.RowNum),//行号
                        });
                        __RowIndex += 1;
                    }
                }
                Logger.Error("按商品结算or按单结算");

                // A GatherMode other than "Bill" or "PType" leaves both settlement lists off the
                // input.
                if (model.BillHeadData.GatherMode == "Bill")
                {
                    input.BillDetails = mlCompleteTotalByBillInput;//按单结算
                }
                else if (model.BillHeadData.GatherMode == "PType")
                {
                    input.GoodsDetails = mlCompleteTotalByGoodsInput;//按商品结算
                }
                #endregion
              input.ImportType = 1000;//回填到订单后的订单自动修改与该参数挂钩
                // Any id that is not above zero, such as an EditBillNumberID of "0", is set to -1,
                // the value a new bill already has.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }



                // The whole input is written to the log as JSON before it is submitted.
                Logger.Error("S3请求json :" + JsonConvert.SerializeObject(input));
                // A draft is only saved; any other bill is passed. The result goes into the shared
                // _BillResultOutput field.
                if (model.Draft)
                {
                    _BillResultOutput = service.Save(input);
                }
                else
                {
                    _BillResultOutput = service.Pass(input);
                }

                // Validation errors are returned at once, and no audit runs.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                // A WithOk result is followed by an audit of the same input, which now carries the
                // bill number that Save or Pass returned. The audit result replaces the earlier
                // one.
                if (_BillResultOutput.Result.Type == MsgType.WithOk )
                {
                    input.BillNumberId = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = service.Auditing(input);
                } 
                return _BillResultOutput;
            }
            return service.RedWord(model.BillAuditRedWordParam, false);
        }

 

        /// <summary>
        /// 付款单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput PaymentBill(SubmitBillReqData model)
        {

            // The flow mirrors GatheringBill, with these differences. The header sets no AID,
            // ARAPACID, ATID, Poster or RedReason. An edit copies no custom fields. No progress
            // messages are logged. The by-bill settlement list goes to billDetails. As before,
            // IfIni is true only for the exact string "1".
            var IfIni = false;//是否期初

            if (model.IsIni == "1")
            {
                IfIni = true;
            }
            var billtype = (BillType)model.BillType;
            BillType = billtype;//单据类型
            var service = Manger.Resolve<IPaymentBillAppService>();
            service.Bind(BillType);
            // A red-word request goes straight to the payment service's RedWord.
            if (model.IsRedWord == false)//判断是否红字
            {
                // As in GatheringBill, an empty or null SID becomes 2, and a non-numeric SID
                // throws.
                int SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);//部门ID 0是全部

                int SettleStyle = 0;//结算方式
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

                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        var _AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                }
                #region  表头数据 
                // The header conversions match GatheringBill. An empty BID or DID gives -1, and
                // DealBID, EID and CID use Convert.ToInt32, so null gives 0 and "" throws.
                var input = new PaymentBillInput()
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    Reviser = 0,//操作员
                    Draft = model.Draft,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),//制单人
                    MakerName = model.BillHeadData.UserName,//制单人名称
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
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal), //优惠额
                    BillType = billtype,//单据类型
                    Period = GetPeriod(model.ZTDBName, SID),
                    IfYearBill = false,
                    IsIni = IfIni,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    SettleStyle = SettleStyle,//折让(1按单结算，2按商品结算）
                    BillCode = model.BillHeadData.BillCode,
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                #endregion
                #region 表身数据
                List<PaymentBillDetailInput> Detail = new List<PaymentBillDetailInput>();
                List<ATypeDetailEntity> mlattypeDetail = new List<ATypeDetailEntity>();
                int RowIndex = 0;//行索引
                foreach (var item in model.BillBodyData)
                {
                    // Unlike the gathering detail, each payment row also carries CID, parsed with
                    // int.Parse. A null CID, which the header accepts as 0, throws here as soon as
                    // there is one body line.
                    Detail.Add(new PaymentBillDetailInput
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = RowIndex,
                        AID = Convert.ToInt32(item.AID),
                        IsIni = IfIni,
                        Draft = model.Draft,
                        FullName = item.ATypeName,
                        UserCode = item.ATypeCode,
                        RedWord = 0,
                        SID = SID,
                        ShowOrder = int.Parse(item.RowNum),//行号 ，
                        Total = Convert.ToDecimal(item.Total),
                        NTotal = Convert.ToDecimal(item.NTotal),
                        VipID = string.IsNullOrEmpty(item.VipID) ? -1  : int.Parse(item.VipID),
                        CID = int.Parse(model.BillHeadData.CID),
                        OrderBillId = int.Parse(item.SourceDetailID),//上游单子摘要ID,相当于上游单子行ID
                        OrderBillNumberID = int.Parse(item.SourceBillNumberID),//上游单子ID
                        OrderBillType = int.Parse(item.SourceBillType),//上游单子类型
                        Remarks = item.Comment,
                    });
                    // ParID keeps all but the last five characters of ATypeID, as in
                    // GatheringBill, and is empty for ids of five characters or fewer.
                    mlattypeDetail.Add(new ATypeDetailEntity//多账户
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),//会员卡，
                        VipCardCode =item.VipCardCode,//会员卡,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(item.Total),
                        TotalInMoney = Convert.ToDecimal(item.Total),
                        NTotalInMoney = Convert.ToDecimal(item.NTotal),
                        ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                        Comment = item.Comment
                    });
                    RowIndex += 1;
                }

                input.Details = Detail;
                input.MultAType = mlattypeDetail;
                #endregion
                #region 付款明细
                // Every gather line goes into both lists with a shared __RowIndex. The goods rows
                // here set EId where the gathering version sets EID.
                List<TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByGoodsInput> mlCompleteTotalByGoodsInput = new List<TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByGoodsInput>();
                List<TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByBillInput> mlCompleteTotalByBillInput = new List<TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByBillInput>();
                if (model.BillGatherDataList != null && model.BillGatherDataList.Count > 0)
                {
                    int __RowIndex = 0;//索引
                    foreach (var item in model.BillGatherDataList)
                    {
                        mlCompleteTotalByGoodsInput.Add(new TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByGoodsInput
                        {
                            __RowIndex = __RowIndex,
                            BillType = item.GatherBillType,
                            CostingMethod = UserConfigSetting.Costing,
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
                            ShowOrder = Convert.ToInt32(item.RowNum),//行号
                        });
                        mlCompleteTotalByBillInput.Add(new TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.CompleteTotalByBillInput
                        {
                            __RowIndex = __RowIndex,
                            BillType = item.GatherBillType,//被收款单据类型
                            Draft = model.Draft,
                            GoodsBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            MoneyBillNumberID = Convert.ToInt32(item.GatherBillNumberID),
                            GoodsBillID = Convert.ToInt32(item.GatherDetailID),
                            CompleteTotal = Convert.ToDecimal(item.GatherTotal),
                            NCompleteTotal = Convert.ToDecimal(item.NGatherTotal),
                            NUnCompletetotal = Convert.ToDecimal(item.NGatherTotal),
                            EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? -1 : int.Parse(model.BillHeadData.EID),
                            EFullName = model.BillHeadData.ETypeName,
                            CID = Convert.ToInt32(model.BillHeadData.CID),
                            Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                            DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? -1 : int.Parse(model.BillHeadData.DealBID),
                            DealBName = model.BillHeadData.DealBTypeName,
                            ShowOrder = Convert.ToInt32(item.RowNum),//行号
                        });
                        __RowIndex += 1;
                    }
                }
                // Only "Bill" or "PType" attaches a list. On the payment input, the by-bill list
                // goes to billDetails.
                if (model.BillHeadData.GatherMode == "Bill")
                {
                    input.billDetails = mlCompleteTotalByBillInput;//按单结算
                }
                else if (model.BillHeadData.GatherMode == "PType")
                {
                    input.GoodsDetails = mlCompleteTotalByGoodsInput;//按商品结算
                }
                #endregion 
                input.ImportType = 1000;//回填到订单后的订单自动修改与该参数挂钩
                // Ids that are not above zero are set to -1 before submission.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                // A draft is saved and any other bill is passed. Either result lands in
                // _BillResultOutput.
                if (model.Draft)
                {
                    _BillResultOutput = service.Save(input);
                }
                else
                {
                    _BillResultOutput = service.Pass(input);
                }

                // Validation errors are returned without an audit.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                // A WithOk result triggers Auditing on the same input, carrying the returned bill
                // number. The audit result replaces the earlier one.
                if (_BillResultOutput.Result.Type == MsgType.WithOk)
                {
                    input.BillNumberId = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = service.Auditing(input);
                }
                return _BillResultOutput;

            }
            return service.RedWord(model.BillAuditRedWordParam, false);
        }
    }
}
