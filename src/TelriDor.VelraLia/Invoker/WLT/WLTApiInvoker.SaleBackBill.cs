/*
 * Turns a submitted sale-return request into the bill service's input and then saves or posts it
 * and audits it; a red-word request is passed straight to the service's red-word call instead. On
 * the normal path the header is built from BillHeadData, one detail row from each BillBodyData
 * row, and one settlement entry from each BillPayDataList row, after some values are filled from
 * database lookups. Save is called for drafts and Pass otherwise, then Auditing runs only when
 * that result is WithOk. A negative-stock confirmation triggers one more Save or Pass call. The
 * _BillResultOutput field holds each service result in turn, and the last one is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto.Enum;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Dto.Output.MainBill;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using JalviTec.ORM;
using Formatting = Newtonsoft.Json.Formatting;
using TelriDor.VelraLia.Invoker.WLT;
using Microsoft.SqlServer.Server;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker:BasicInvoker
    {


        #region 销售退货单

        /// <summary>
        /// 销售退货单保存,保存完成审核,若是红单，红冲
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput SaleBackBill(SubmitBillReqData model)
        {
            // Per-request bill type, written into the header; the service is bound to it as well.
            BillType billType = (BillType)model.BillType;
            // The service is resolved and bound before the red-word branch, so the red-word call
            // at the end also runs against the bound instance.
            ISaleBackBillAppService saleBackBillAppService = Manger.Resolve<ISaleBackBillAppService>();
            saleBackBillAppService.Bind(billType);
            // Only a request with IsRedWord equal to false builds and submits a bill; every other
            // request skips to the RedWord call at the end, which uses BillAuditRedWordParam and
            // none of the head, body or pay data.
            if (model.IsRedWord == false)
            {
                // An empty SID defaults to 2, so "" gives 2 and "7" gives 7; any other text must
                // parse as an integer or int.Parse throws.
                int sId = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                bool IfMulAccount = false;
                int aID = 0;
                // Account choice: a null or empty pay list leaves aID at 0 with IfMulAccount
                // false; exactly one row uses that row's AID; two or more rows set aID to -9999
                // and mark the bill as multi-account.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        aID = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        aID = -9999;
                        IfMulAccount = true;
                    }
                }
                // Stays -1 unless an edited bill's stored index row supplies a member ID.
                int VipIDNum = -1;
                //修改部分
                if (model.BillHeadData.IfEditBill == "1")
                {
                    // For an edit, the existing bill's index is read by its number and type, and
                    // the member ID from its first row is carried over; when no row comes back,
                    // VipIDNum stays -1.
                    DataTable BillSettlementIndex = GetBillindex(model.ZTDBName, model.BillHeadData.EditBillNumberID,
                        model.BillType);
                    if (BillSettlementIndex.Rows.Count > 0)
                    {
                        VipIDNum = int.Parse(BillSettlementIndex.Rows[0]["VIPID"].ToString());
                    }
                }
                // New bills get BillNumberID -1 and edits get EditBillNumberID. CreateDate goes
                // through a millisecond format string, so any precision below a millisecond is
                // dropped. PrePriceNum comes from Enum.Parse of PriceType, which accepts an enum
                // name or a numeric string. Period is looked up with the resolved sId, and
                // AlertDay parses the string from GetAlertDayAR, so a non-numeric value there
                // throws.
                var billInfo = new SaleBackBillInput
                {
                    BillNumberID = (model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1),
                    ModifyAuditBill = 0,
                    RedWord = 0,
                    Poster = 0,
                    Reviser = 0,
                    CheckIndex = -1,
                    WriteOff = 0,
                    RedReason = "",
                    CarrierUnitID = 0,
                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                    NServiceDiscountMoney = 0,
                    ServiceDiscountMoney = 0,
                    NDiscountMoney = Convert.ToDecimal(model.BillHeadData.NDiscountMoney),
                    DiscountMoney = Convert.ToDecimal(model.BillHeadData.DiscountMoney),
                    FromBillNumberID = (string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID)),
                    FromBillType = model.SourceBillType,
                    VipCzMoney = 0,
                    VipId = VipIDNum,//关联会员ID
                    AuditorName = "",
                    Auditor = 0,
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    PrePriceNum = (int)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
                    Period = GetPeriod(model.ZTDBName, sId),
                    AlertDay = int.Parse(GetAlertDayAR(model.ZTDBName, model.BillHeadData.AppBillID)),//账期
                    IfMulAccount = IfMulAccount,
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
                    SID = sId,
                    SFullName = model.BillHeadData.STypeName,
                    KInID = Convert.ToInt32(model.BillHeadData.KIDIn),
                    KInFullName = model.BillHeadData.KTypeNameIn,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = billType, // 销售退货单
                    IsIni = false,
                    BillCode = model.BillHeadData.BillCode,
                    ARAPACID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                    AID = aID,//多账户使用时没用了
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),//优惠额
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    FileIDList = "",
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                //自定义索引是个json
                //云平台原系统有单据类型8000自定义索引数组
                billInfo.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
                billInfo.ImportType = 1000;
                // A non-positive number is normalised to -1, so an edit whose EditBillNumberID is
                // "0" is sent the same way as a new bill.
                if (billInfo.BillNumberID <= 0)
                {
                    billInfo.BillNumberID = -1;
                }

                // Filled in BillBodyData order, one entry per body row.
                List<SaleBackBillDetailInput> detailList = new List<SaleBackBillDetailInput>();
                #region 单据表头

                // Reassigned only for rows that have no cargo. If GetStockCargoInfo returns null,
                // the row keeps its empty or "0" cargo values.
                StockCargoModel Strge = new StockCargoModel();
                // Zero-based row position written to __RowIndex and advanced once per body row.
                int xh = 0;
                foreach (var p in model.BillBodyData)
                {
                    bool IsGift = false;
                    // Only the exact string "1" marks a row as a gift.
                    if (p.GiftType == "1")
                    {
                         IsGift = true;
                    }
                    // A missing or "0" inbound cargo is replaced with the cargo found for the
                    // row's inbound stock (KIDIn), and the row object itself is updated before
                    // mapping.
                    if (string.IsNullOrEmpty(p.CargoIDIn) || p.CargoIDIn == "0")
                    {
                        Strge = GetStockCargoInfo(model.ZTDBName,p.KIDIn);
                        if (Strge != null)
                        {
                            p.CargoIDIn = Strge.CargoID;
                            p.CargoNameIn = Strge.CargoFullName;
                        }
                    }
                    #region 平均售价
                    bool IsInputCostPrice = false;
                    // For costing method "3", the cost price is read from Bas_PType_Price for the
                    // row's product and MUID and overwrites GoodsCostPrice. IsInputCostPrice is
                    // set to true even when no price row is found.
                    if (p.CostingMethod == "3")
                    {
                        string sql = string.Format("SELECT RecAmgSTypeBuyPrice FROM dbo.Bas_PType_Price WHERE PID=@PID AND UID=@UID ");
                        // A connection to the request's ZTDBName database is opened for each
                        // costing-method-3 row and released by the using block.
                        using (var conn = Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                        {
                            
                            SqlDbParameters param = new SqlDbParameters();
                            param.Add("@PID", p.PID);
                            param.Add("@UID", p.MUID);
                            var reslt = conn.SelectFirstRow(sql, param);
                            if (reslt != null)
                            {
                                p.GoodsCostPrice = reslt.GetValue<string>("recamgstypebuyprice");
                            }
                            
                        }

                        IsInputCostPrice = true;
                    }
                    #endregion
                    
                    // Prices without the M prefix are per base unit and are found by dividing the
                    // entered unit price by UnitRate. For example, UnitPrice 24 with UnitRate 12
                    // gives Price 2 and MPrice 24; a UnitRate of "0" throws DivideByZeroException.
                    // GoodsCostTotal is BaseQty × GoodsCostPrice, so 12 × 2.5 gives 30. Side-unit
                    // fields fall back to -1 or 0 when SideUID is empty. Blank source fields
                    // become -1, or BillTypeToId.NULL for the source type.
                    detailList.Add(new SaleBackBillDetailInput
                    {
                        ID = (model.BillHeadData.IfEditBill == "1" ? int.Parse(p.EditDetailID):-1),
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID):-1,
                        __RowIndex = xh,
                        IsIni = 0,
                        KID = Convert.ToInt32(p.KIDIn),
                        KFullName = p.KTypeNameIn,
                        CargoID = Convert.ToInt32(p.CargoIDIn),
                        CargofullName = p.CargoNameIn,
                        PID = int.Parse(p.PID),
                        FullName = p.PTypeName,
                        UserCode = p.PTypeCode,
                        IsService = p.IsService == "1" ? true : false,
                        CostingMethod = int.Parse(p.CostingMethod),
                        PriceSource = p.PriceSource,
                        IsGift = IsGift,
                        IsBaseUnitID = p.MUID == p.UID ? true : false,//选中基本单位
                        Qty = decimal.Parse(p.BaseQty),
                        MQty = decimal.Parse(p.UnitQty),
                        Price = decimal.Parse(p.UnitPrice) / decimal.Parse(p.UnitRate),
                        NPrice = decimal.Parse(p.NUnitPrice)/ decimal.Parse(p.UnitRate), 
                        MPrice = decimal.Parse(p.UnitPrice),
                        NMPrice = decimal.Parse(p.NUnitPrice), 
                        Total = decimal.Parse(p.Total),
                        NTotal = decimal.Parse(p.NTotal),
                        Tax = decimal.Parse(p.TaxRate), 
                        TaxPrice = decimal.Parse(p.TaxPrice) / decimal.Parse(p.UnitRate), 
                        NTaxPrice = decimal.Parse(p.NTaxPrice) / decimal.Parse(p.UnitRate),
                        MTaxPrice = decimal.Parse(p.TaxPrice), 
                        NMTaxPrice = decimal.Parse(p.NTaxPrice),
                        TaxMoney = decimal.Parse(p.TaxMoney),
                        NTaxMoney = decimal.Parse(p.NTaxMoney) ,
                        TaxTotal = decimal.Parse(p.TaxTotal), 
                        NTaxTotal = decimal.Parse(p.NTaxTotal),
                        Discount = decimal.Parse(p.Discount),
                        DiscountPrice = decimal.Parse(p.DiscountPrice)/ decimal.Parse(p.UnitRate), 
                        NDiscountPrice = decimal.Parse(p.NDiscountPrice) / decimal.Parse(p.UnitRate), 
                        MDiscountPrice = decimal.Parse(p.DiscountPrice),
                        NMDiscountPrice = decimal.Parse(p.NDiscountPrice),
                        DiscountTotal = decimal.Parse(p.DiscountTotal),
                        NDiscountTotal = decimal.Parse(p.NDiscountTotal),
                        UID = int.Parse(p.UID),
                        MUID = int.Parse(p.MUID),
                        MUnitRate = decimal.Parse(p.UnitRate),//换算系数
                        MUnitMsg = "",
                        GoodsNumber = p.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(p.GoodsCostOrder) ? 0 : int.Parse(p.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(p.GoodsCostPrice) ? 0 : decimal.Parse(p.GoodsCostPrice),
                        IsInputCostPrice = IsInputCostPrice,
                        GoodsCostTotal = string.IsNullOrEmpty(p.GoodsCostPrice) ? 0 : decimal.Parse(p.BaseQty) * decimal.Parse(p.GoodsCostPrice),
                        ProduceDate = p.ProduceDate,
                        ValidDate = p.ValidDate,
                        FloatUID = string.IsNullOrEmpty(p.SideUID)?-1:int.Parse(p.SideUID),
                        FloatUnit = p.SideUnitName??"",
                        FloatUnitRate = string.IsNullOrEmpty(p.SideUnitRate)?0:decimal.Parse(p.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(p.SideUID)?0:decimal.Parse(p.SideUnitQty),
                        Serial = p.Serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = p.Comment,
                        Draft = false,
                        BillDate = model.BillHeadData.BillDate,
                        ShowOrder = int.Parse(p.RowNum),
                        SID = sId,
                        RedWord = 0,
                        EID = Convert.ToInt32(model.BillHeadData.EID),
                        EFullName = model.BillHeadData.ETypeName,
                        OldBillNumberID = (string.IsNullOrEmpty(p.SourceBillNumberID) ? -1 : int.Parse(p.SourceBillNumberID)),
                        OldBillType = (int)(p.SourceBillType.IsNullOrWhiteSpace() ? BillTypeToId.NULL : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), p.SourceBillType)),
                        OldBillID = (string.IsNullOrEmpty(p.SourceDetailID) ? -1 : int.Parse(p.SourceDetailID)),
                    });
                    // Advanced after each row, so __RowIndex runs 0, 1, 2… alongside ShowOrder,
                    // which comes from RowNum.
                    xh++;
                }

                // Attached only after every body row has been parsed, so a parse failure on any
                // row throws before any service call is made.
                billInfo.Details = detailList;
                #endregion
                #region
                //多账户结算信息
                List<ATypeDetailEntity> ATypeDetailEntityList = new List<ATypeDetailEntity>();
                // One settlement entry per pay row.
                if (model.BillPayDataList != null)
                {
                    // Each settlement entry copies Total into both Total and TotalInMoney. An
                    // empty VipID becomes -1. ParID is ATypeID with its last five characters
                    // removed, so "0000100001" gives "00001", and an ID of five characters or
                    // fewer gives "".
                    foreach (var page in model.BillPayDataList)
                    {
                        ATypeDetailEntityList.Add(new ATypeDetailEntity
                        {
                            AID = Convert.ToInt32(page.AID),
                            ATypeID = page.ATypeID,
                            AFullName = page.ATypeName,
                            BillType = model.BillType,
                            VipId = (string.IsNullOrEmpty(page.VipID) ? -1 : int.Parse(page.VipID)),//会员ID
                            VipCardCode = page.VipCardCode,//会员卡号
                            VipTotal = 0,//会员金额
                            PayType = 0,
                            Total = Convert.ToDecimal(page.Total),
                            TotalInMoney = Convert.ToDecimal(page.Total),
                            NTotalInMoney = Convert.ToDecimal(page.NTotal),
                            ParID = page.ATypeID.Substring(0, Math.Max(0, page.ATypeID.Length - 5)),
                            Comment = page.Comment
                        });
                    }
                }

                // Set on every non-red request; with no pay rows this is an empty list, not null.
                billInfo.MultAType = ATypeDetailEntityList;
                #endregion
                // Drafts go to Save and all other bills go to Pass. Both results can still go on
                // to auditing below.
                if (model.Draft == true)
                {
                    _BillResultOutput = saleBackBillAppService.Save(billInfo); //保存的接口
                }
                else
                {
                    _BillResultOutput = saleBackBillAppService.Pass(billInfo);//过账的接口
                }

                // Any reported error returns at once, with no retry and no audit.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                else if (_BillResultOutput.Result.Type == MsgType.WithBillConfirm)//负库存增加---审核
                {
                    // Only the negative-stock confirmation message leads to a retry; any other
                    // confirmation message falls through. The retry sets CheckIndex to -1, its
                    // starting value, and repeats the same Save or Pass call once. The retry's
                    // result is not checked for errors here and goes straight to the WithOk check.
                    if (_BillResultOutput.Result.Message.Contains("会造成库存数量为负"))
                    {
                        billInfo.CheckIndex = -1;
                        if (model.Draft == true)
                        {
                            _BillResultOutput = saleBackBillAppService.Save(billInfo);//保存接口
                        }
                        else
                        {
                            _BillResultOutput = saleBackBillAppService.Pass(billInfo);//过账的接口
                        }   
                    }
                }
                // Auditing runs only after a WithOk result. Because of this, a draft saved with
                // WithOk is audited too.
                if (_BillResultOutput.Result.Type == MsgType.WithOk)
                {
                    // The bill number from the save or post result replaces the -1 used for new
                    // bills, so the audit targets the bill that was just stored.
                    billInfo.BillNumberID = _BillResultOutput.Result.BillNumberid;

                    _BillResultOutput = saleBackBillAppService.Auditing(billInfo);//审核的接口
                }
                
                // This is the audit result when auditing ran; otherwise it is the last Save or
                // Pass result, including an unresolved confirmation.
                return _BillResultOutput;
            }
            // The red-word path sends only BillAuditRedWordParam with false; no header, detail or
            // settlement data is built.
            return saleBackBillAppService.RedWord(model.BillAuditRedWordParam, false);
        }
        #endregion
    }

}
