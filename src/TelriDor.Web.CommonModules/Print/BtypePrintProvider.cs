/*
 * Builds the printable header data for a bill: it registers caption-to-key fields and fills
 * matching values for a deal party, a settlement party, or both, then adds the audit trail. The
 * constructor reads the ids and bill type from the request parameters. Exuecte then runs the deal
 * section, the settlement section and the audit lookup in that order. Each step registers its
 * fields on the inherited FieldsList and copies its values into the inherited ReturnData, so the
 * two collections are shared across all steps. Deal values use unprefixed keys, while settlement
 * values use the "s_" prefix, so both parties can sit in one data set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.Print
{
    /// <summary>
    /// 单据打印-------往来单位打印包括：往来单位、结算单位、往来(结算)单位联系人、往来(结算)单位信用、往来(结算)单位应付应收
    /// </summary>
    public class BtypePrintProvider : PrintMasterProvider
    {
        private int Sid { get; set; }
        /// <summary>
        /// Value of the "cid" parameter, or -1; a positive value adds a br.cid filter to the
        /// balance query.
        /// </summary>
        private int Cid { get; set; }
        /// <summary>
        /// Settlement party id: taken from "bid", but replaced by DealBid in the constructor when
        /// deal printing is on and third-party pay is off.
        /// </summary>
        private int Bid { get; set; }
        /// <summary>
        /// Deal party id from "dealbid", normalised by getDealBID so a missing or blank value
        /// becomes 0.
        /// </summary>
        private int DealBid { get; set; }
        /// <summary>
        /// The "billtype" parameter cast to the enum; it drives which sections are gated in or out.
        /// </summary>
        private BillType billType { get; set; }
        private bool IsBtype { get; set; }//是否打印结算单位
        private bool IsDeal { get; set; }//是否打印往来单位
        /// <summary>
        /// Bill id used for the audit trail and the post-bill receivable lookup; -1 when absent,
        /// which makes both return empty data.
        /// </summary>
        private long Billnumberid { get; set; }
        /// <summary>
        /// The same "billtype" parameter kept as a raw int for AuditPerson, which skips its query
        /// when it is not positive.
        /// </summary>
        private int BiltypeId { get; set; }

        /// <summary>
        /// isBtype turns on the settlement section and isDeal the deal section; both may be true
        /// together.
        /// </summary>
        public BtypePrintProvider(bool isBtype, bool isDeal, IHashObject param)
            : base(param)
        {
            this.IsBtype = isBtype;
            this.IsDeal = isDeal;
            this.billType = (BillType)param.GetValue<int>("billtype", -1);
            this.Sid = param.GetValue<int>("sid", -1);
            this.Cid = param.GetValue<int>("cid", -1);
            // DealBid is read before Bid so that the override below can copy it.
            this.DealBid = getDealBID(param);
            this.Bid = param.GetValue<int>("bid", -1);
            // With deal printing on and third-party pay off, the settlement section reads the deal
            // party's records; e.g. dealbid=12 and bid=30 give Bid=12.
            if (this.IsDeal && !UserConfigSetting.UsedThirdPartyPay)
            {
                this.Bid = this.DealBid;
            }
            this.Billnumberid = param.GetValue<long>("billnumberid", -1);
            this.BiltypeId = param.GetValue<int>("billtype", -1);
        }

        /// <summary>
        /// Section order matters only for ReturnData: each CopyTo adds into the same object, so a
        /// key written by a later step would follow an earlier one.
        /// </summary>
        public override PrintMasterDataResult Exuecte()
        {
            PrintMasterDataResult result = new PrintMasterDataResult();
            this.AppendDealType();
            this.AppendBtype();
            // The audit section runs regardless of the two flags, so every printout gets the
            // AuditPerson field.
            this.AuditPerson(this.FieldsList, this.Billnumberid, this.BiltypeId).CopyTo(this.ReturnData);
            result.Fields = this.FieldsList;
            result.Data = this.ReturnData;
            return result;
        }
        #region 往来单位打印

        /// <summary>
        /// Adds the deal party's basic data, contacts and credit limit under unprefixed keys when
        /// IsDeal is set.
        /// </summary>
        private void AppendDealType()
        {
            //不是存货往来单位可以不需要往来单位信息
            if (!this.IsDeal)
            {
                return;
            }
            // Wholesale orders, and package bills whose adpricetype is 0, print the deal section
            // even without a dealbid; every other bill type needs a positive dealbid. E.g. a sale
            // delivery with dealbid blank returns here, while a wholesale order goes on and
            // queries with DealBid 0.
            if (billType != BillType.WholesaleOrder && billType != BillType.WholesaleWgOrder
               && (billType != BillType.PackageBill || this.paramsData.GetValue<int>("adpricetype") != 0))
            {
                // getDealBID is called again on paramsData rather than reading DealBid, so the
                // check follows the current parameter set.
                if (!paramsData.ContainsKey("dealbid") || getDealBID(paramsData) <= 0)
                    return;
            }
            // Types 0 passed below select unprefixed keys and the 往来单位 caption prefix.
            this.GetDeal(this.FieldsList).CopyTo(this.ReturnData);
            this.GetLinkMan(this.FieldsList, DealBid, 0).CopyTo(this.ReturnData);
            this.GetCredit(this.FieldsList, 0, DealBid, Sid).CopyTo(this.ReturnData);//信用额度
        }
        /// <summary>
        /// Returns 0 for a missing key, a blank or whitespace value, and otherwise the parsed int
        /// with 0 as the fallback, so callers can test for "no deal party" with &lt;= 0.
        /// </summary>
        private int getDealBID(IHashObject paramsData)
        {
            if (!paramsData.ContainsKey("dealbid"))
            {
                return 0;
            }
            if (String.IsNullOrWhiteSpace(paramsData["dealbid"].ToString()))
            {
                return 0;
            }
            return paramsData.GetValue<int>("dealbid", 0);
        }
        /// <summary>
        /// 往来单位基本信息
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        protected IHashObject GetDeal(PrintMasterFieldsList fields)
        {
            fields.AddField("往来单位-编号","usercode",false);
            fields.AddField("往来单位-电话1", "tel1", false);
            fields.AddField("往来单位-电话2", "tel2", false);
            fields.AddField("往来单位-电话3", "tel3", false);
            fields.AddField("往来单位-传真", "fax", false);
            fields.AddField("往来单位-电子邮件", "email", false);
            fields.AddField("往来单位-网络地址", "www", false);
            fields.AddField("往来单位-邮编", "postcode", false);
            fields.AddField("往来单位-地址", "telandaddress", false);
            fields.AddField("往来单位-银行账号", "bankandacount", false);
            fields.AddField("往来单位-银行户名", "bank", false);
            fields.AddField("往来单位-开户银行", "bankname", false);
            fields.AddField("往来单位-税号", "taxnumber", false);
            fields.AddField("往来单位-备注", "btypecomment", false);
            fields.AddField("往来单位-收款期限", "arlimittime", false);//--停用
            fields.AddField("往来单位-付款期限", "btypepaymentltime", false);
            fields.AddField("结算单位-类型", "btypetype", false);//20150421，打款确认单用
            // Bid is passed as the fallback id; DealData_Index filters only on the dealbid it
            // receives.
            IHashObject data = DealData_Index(DealBid, Sid, Cid, Bid);
            if (data == null) return new HashObject();
            //停用时间，如果为9999转为空
            if (data.GetValue<Int32>("arlimittime") == 9999)
            {
                data["arlimittime"] = "";
            }
            return data;
        }
        //打印往来单位

        private IHashObject DealData_Index(int dealbid, int sid, int cid, int bid)
        {
            // Built from cid but the query text below has no placeholder for it, so String.Format
            // leaves the SQL unchanged.
            String sqlExtraCidWhere = cid == 0 ? "" : " and br.cid =@cid ";
            // A non-positive bid falls back to the deal id before binding; e.g. bid=-1 with
            // dealbid=12 binds @bid=12.
            if (bid <= 0)
            {
                bid = dealbid;
            }
            String sql = String.Format(
                 @"
                                                Select
                                                  IsNull(btypeAss.TelAndAddress,'') as TelAndAddress
                                                , IsNull(btypeAss.PostCode,'') as postcode
                                                , IsNull(btypeAss.Tel1,'') as Tel1
                                                , IsNull(btypeAss.Tel2,'') as Tel2
                                                , IsNull(btypeAss.Tel3,'') as Tel3
                                                , IsNull(btypeAss.TaxNumber,'') as TaxNumber
                                                , IsNull(btypeAss.Fax,'') as Fax
                                                , IsNull(btypeAss.WWW,'') as WWW
                                                , IsNull(btypeAss.Email,'') as Email
                                                --, IsNull(ARLimit,0) as ARLimit
                                                , CASE WHEN ARLimitTime=9999 THEN 0 ELSE IsNull(ARLimitTime,0) END as ARLimitTime
                                                ,  IsNull(btypeAss.Bank,'') Bank
                                                , IsNull(BankName,'') as BankName
                                                , IsNull(btypeAss.BankAndAcount,'') as BankAndAcount
                                                ,  IsNull(btypeAss.Comment,'') as btypeComment
                                                , IsNull(btype.UserCode,'') as UserCode
                                                , CASE WHEN btypeAss.paymentLTime=9999 THEN 0 ELSE IsNull(btypeAss.paymentLTime,0) END as btypepaymentLTime
                                                ,btype.salepricetype
                                                ,btype.buypricetype
                                                ,btype.IsClient
                                                ,(CASE WHEN btype.IsClient=1 then '客户' ELSE '供货商' END)as btypetype
                                         From bas_Btype  btype
                                         LEFT JOIN bas_Btype_Assist btypeAss  ON btype.bid=btypeAss.bid
                                         Where btype.bid = @dealbid and (btype.typeid like @manbty or btype.typeid like @manbty2)",
                 sqlExtraCidWhere);
            // Two management-category prefixes restrict which typeids are visible; a row matches
            // if its typeid starts with either one.
            String manBty = TelriDor.Web.Config.UserInfoSetting.PublicManBty;
            String manBty2 = TelriDor.Web.Config.UserInfoSetting.PublicManBty2;
            // "00000" is cleared so the pattern becomes just "%", which matches any non-null
            // typeid and lifts the restriction for that prefix.
            if (manBty == "00000")
            {
                manBty = "";
            }
            if (manBty2 == "00000")
            {
                manBty2 = "";
            }

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@dealbid", dealbid);//往来单位ID
                param.Add("@bid", bid);//结算单位ID
                param.Add("@sid", sid);//机构Id
                param.Add("@cid", cid);//分支机构Id
                // Appends the SQL wildcard to the prefix, e.g. prefix "001" gives "001%" for the
                // LIKE match.
                param.Add("@manbty", String.Format("{0}{1}", manBty, "%"));//管理类别
                param.Add("@manbty2", String.Format("{0}{1}", manBty2, "%"));//管理类别2

                IHashObjectList reItem = dbContext.Select(sql, param);
                // Returns null when nothing matches; GetDeal turns that into an empty HashObject.
                if (reItem.Count == 0) return null;
                return reItem[0];
            }
        }



        #endregion

      
        #region 结算单位打印
        /// <summary>
        /// Adds the settlement party's basic data, contacts, credit, receivable/payable balances,
        /// and for business orders the post-bill receivables, all under "s_" keys.
        /// </summary>
        private void AppendBtype()
        {
            //不是需要打印结算单位
            if (!this.IsBtype)
            {
                return;
            }
            this.GetBtype(this.FieldsList).CopyTo(this.ReturnData);
            this.GetLinkMan(this.FieldsList, this.Bid, 1).CopyTo(this.ReturnData);
            this.GetCredit(this.FieldsList, 1, this.Bid, this.Sid).CopyTo(this.ReturnData);//信用额度
            // Balances are read for the settlement party only; the deal section has no matching
            // call.
            this.GetArAp(this.FieldsList, 1, this.Bid, this.Sid, this.Cid).CopyTo(this.ReturnData);
            // Only business orders print the post-bill receivable figures.
            if(this.billType == BillType.BusinessOrder)
            {
                this.GetPostArAp(this.FieldsList, this.Billnumberid, this.Bid, this.Sid).CopyTo(this.ReturnData);
            }
        }
        /// <summary>
        /// 获取后欠款==累计应收
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="billnumberid"></param>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        private IHashObject GetPostArAp(PrintMasterFieldsList fields, Int64 billnumberid, Int32 bid, Int32 sid)
        {
            fields.AddField("累计应收_不包含预收", "sumartotal", true);
            fields.AddField("累计应收_包含预收", "sumartotalwithys", true);
            IHashObject result = new HashObject();
            if (billnumberid <= 0 || bid <= 0 || sid <= 0) return result;
            // Without the receivable-balance right the figures are masked with "****" instead of
            // being read.
            if (!LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL)
            {
                result["sumartotal"] = "****";
                result["sumartotalwithys"] = "****";
                return result;
            }
            // Both sums come from this bill's sale index row. With ARTotal 500, APTotal 100,
            // PreARTotal 50 and PreAPTotal 20, sumartotal is 400 and sumartotalwithys is
            // 500-50-100+20 = 370. ISNULL wraps the whole difference, so a null in any column
            // yields 0.
            String sql = @" select 
                            DBO.F_RoundTotal(ISNULL((ARTotal-APTotal),0)) AS sumartotal,
                            DBO.F_RoundTotal(ISNULL((ARTotal-PreARTotal-APTotal+PreAPTotal),0)) AS sumartotalwithys 
                            from Bill_SaleIndex
                            WHERE BillNumberId=@BillNumberId AND SID=@SID AND BID=@BID ";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@BillNumberId", billnumberid);//单据Id
                param.Add("@SID", sid);
                param.Add("@BID", bid);
                IHashObject tempResult = dbContext.SelectFirstRow(sql, param);
                // No index row for this bill, party and sid gives an empty object, so the
                // registered fields print blank.
                if (tempResult == null)
                    tempResult = new HashObject();
                result = tempResult;
                return result;
            }
        }

        /// <summary>
        /// 结算单位基本信息
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private IHashObject GetBtype(PrintMasterFieldsList fields)
        {
            // Bill types outside the list pass only when they are package bills with a non-zero
            // adpricetype; e.g. a package bill with adpricetype 0 returns empty here.
            if (!Btype_BillTypeList().Contains(this.billType))
            {
                if (this.billType != BillType.PackageBill || paramsData.GetValue<Int32>("adpricetype") == 0)
                    return new HashObject();
            }
            fields.AddField("结算单位-编号", "s_usercode", false);
            fields.AddField("结算单位-电话1", "s_tel1", false);
            fields.AddField("结算单位-电话2", "s_tel2", false);
            fields.AddField("结算单位-电话3", "s_tel3", false);
            fields.AddField("结算单位-传真", "s_fax", false);
            fields.AddField("结算单位-电子邮件", "s_email", false);
            fields.AddField("结算单位-网络地址", "s_www", false);
            fields.AddField("结算单位-邮编", "s_postcode", false);
            fields.AddField("结算单位-地址", "s_telandaddress", false);
            fields.AddField("结算单位-银行账号", "s_bankandacount", false);
            fields.AddField("结算单位-银行户名", "s_bank", false);
            fields.AddField("结算单位-开户银行", "s_bankname", false);
            fields.AddField("结算单位-税号", "s_taxnumber", false);
            fields.AddField("结算单位-备注", "s_btypecomment", false);

            // Fixed captions for the first two contacts; GetLinkMan registers the same keys again
            // with numbered captions for every contact it finds.
            fields.AddField("结算单位-联系人1", "s_linkman1", false);
            fields.AddField("结算单位-联1电话", "s_linktel1", false);
            fields.AddField("结算单位-联1手机", "s_linkmobile1", false);
            fields.AddField("结算单位-联1地址", "s_linkaddress1", false);

            fields.AddField("结算单位-联系人2", "s_linkman2", false);
            fields.AddField("结算单位-联2电话", "s_linktel2", false);
            fields.AddField("结算单位-联2手机", "s_linkmobile2", false);
            fields.AddField("结算单位-联2地址", "s_linkaddress2", false);

            fields.AddField("结算单位-收款期限", "s_arlimittime", false);//--停用
            fields.AddField("结算单位-付款期限", "s_btypepaymentltime", false);

            fields.AddField("结算单位-类型", "s_btypetype", false);//20150421，打款确认单用

            // this.Bid is the lookup id; DealBid is used only if Bid is not positive.
            IHashObject data = BtypeData_Index(DealBid, Sid, Cid, this.Bid);
            if (data == null) return new HashObject();
            //停用时间，如果为9999转为空
            if (data.GetValue<Int32>("arlimittime") == 9999)
            {
                data["arlimittime"] = "";
            }
            return data;
        }

        //打印结算单位

        private IHashObject BtypeData_Index(int dealbid, int sid, int cid, int bid)
        {
            // As in DealData_Index, the query text has no placeholder, so this fragment is not
            // inserted.
            String sqlExtraCidWhere = cid == 0 ? "" : " and br.cid =@cid ";
            if (bid <= 0)
            {
                bid = dealbid;
            }
            String sql = String.Format(
                 @"
                                                Select
                                                  IsNull(btypeAss.TelAndAddress,'') as s_TelAndAddress
                                                , IsNull(btypeAss.PostCode,'') as s_postcode
                                                , IsNull(btypeAss.Tel1,'') as s_Tel1
                                                , IsNull(btypeAss.Tel2,'') as s_Tel2
                                                , IsNull(btypeAss.Tel3,'') as s_Tel3
                                                , IsNull(btypeAss.TaxNumber,'') as s_TaxNumber
                                                , IsNull(btypeAss.Fax,'') as s_Fax
                                                , IsNull(btypeAss.WWW,'') as s_WWW
                                                , IsNull(btypeAss.Email,'') as s_Email
                                                --, IsNull(ARLimit,0) as s_ARLimit
                                                , CASE WHEN ARLimitTime=9999 THEN 0 ELSE IsNull(ARLimitTime,0) END as s_ARLimitTime
                                                ,  IsNull(btypeAss.Bank,'') s_bank
                                                , IsNull(BankName,'') as s_BankName
                                                , IsNull(btypeAss.BankAndAcount,'') as s_BankAndAcount
                                                ,  IsNull(btypeAss.Comment,'') as s_btypeComment
                                                , IsNull(btype.UserCode,'') as s_UserCode
                                                , CASE WHEN btypeAss.paymentLTime=9999 THEN 0 ELSE IsNull(btypeAss.paymentLTime,0) END as s_btypepaymentLTime
                                                ,btype.salepricetype as s_salepricetype
                                                ,btype.buypricetype as s_buypricetype
                                                ,btype.IsClient  as s_IsClient
                                                ,(CASE WHEN btype.IsClient=1 then '客户' ELSE '供货商' END)as s_btypetype
                                         From bas_Btype  btype
                                         LEFT JOIN bas_Btype_Assist btypeAss  ON btype.bid=btypeAss.bid
                                         Where btype.bid = @bid and (btype.typeid like @manbty or btype.typeid like @manbty2)",
                     sqlExtraCidWhere);
            // Same management-category prefix handling as DealData_Index: "00000" means no
            // restriction for that prefix.
            String manBty = TelriDor.Web.Config.UserInfoSetting.PublicManBty;
            String manBty2 = TelriDor.Web.Config.UserInfoSetting.PublicManBty2;
            if (manBty == "00000")
            {
                manBty = "";
            }
            if (manBty2 == "00000")
            {
                manBty2 = "";
            }

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@dealbid", dealbid);//往来单位ID
                param.Add("@bid", bid);//结算单位ID
                param.Add("@sid", sid);//机构Id
                param.Add("@cid", cid);//分支机构Id
                param.Add("@manbty", String.Format("{0}{1}", manBty, "%"));//管理类别
                param.Add("@manbty2", String.Format("{0}{1}", manBty2, "%"));//管理类别2

                IHashObjectList reItem = dbContext.Select(sql, param);
                // Returns null when the party is missing or outside both category prefixes;
                // GetBtype returns empty data then.
                if (reItem.Count == 0) return null;
                return reItem[0];
            }
        }

        #endregion

        /// <summary>
        /// 打印类型对应的往来单位单据
        /// </summary>
        /// <returns></returns>
        private IList<BillType> Btype_BillTypeList()
        {
            //-必须是主营业务中的单据
            return new List<BillType> {
                 BillType.PurchasePrice,
                BillType.PurchasePriceCash,
                BillType.BusinessOrder,
                BillType.RestaurantOrder,
                BillType.SaleDelivery,
                BillType.PurchaseBill,
                BillType.PurchaseBillCash,
                BillType.PurchaseInspect,
                BillType.PurchaseInspectCash,
                BillType.PurchaseInspectTax,
                BillType.PurchasePriceTax,
                BillType.PurchasePriceTaxCash,
                BillType.SaleDeliveryReject,
                BillType.SaleDeliveryChange,
                BillType.BusinessApproach,
                BillType.SalePrice,
                BillType.PurchaseRejectTax,
                BillType.PurchaseRejectTaxCash,
                BillType.PurchasePayment,
                BillType.PurchasePaymentCash,
                BillType.SALE_VCHTYPE,
                BillType.SaleReject,
                BillType.SaleBillOld,
                BillType.MacaoSaleBill,
                BillType.PurchaseRejectPriceTax,
                BillType.PurchaseRejectPriceTaxTax,
                BillType.SaleRejectPriceTax,
                BillType.SaleRejectPriceTaxTax,
                BillType.SaleDeliveryBackTax,
                BillType.SaleDeliveryTax,
                BillType.WholesaleOrder,
                BillType.WholesaleWgOrder,
                BillType.SaleAdjust,
                BillType.SaleAdjTax,
                BillType.SaleSubsidy,
                BillType.SaleSubsidyTax,
                BillType.CostInAdjTax,
                BillType.PriceAdjustOrder,
                BillType.PriceAdjustInspectOrder,
                BillType.PriceAdjustSaleOrder,
                BillType.PriceAdjustSaleOrderTax,
                BillType.CostAdjustOrder,
                BillType.CostAdjustOrderTax,
                BillType.PayPlan,
                BillType.PayApply,
                BillType.PayApplyPayment,
                BillType.AdvanceApply,
                BillType.AdvanceApplyPayment,
                BillType.DealPayment
            };
        }
        /// <summary>
        /// 应付/应收
        /// 类型(0:往来单位，1：结算单位)
        /// </summary>
        /// <returns></returns>
        private IHashObject GetArAp(PrintMasterFieldsList fields, Int32 types, Int32 bid, Int32 sid, Int32 cid)
        {
            //往来单位对分支机构不可见，分支机构可以无权进入，结算单位对分支机构是可见的，分支机构有权进入都可以看到
            String sqlExtraCidWhere = cid <= 0 ? "" : " and br.cid =@cid ";

            String[] baseBtypeType = GetBaseBtypeType(types);
            String columnPfox = baseBtypeType[0], columnTextPfox = baseBtypeType[1];
            // Each right adds its field on its own, so a user may see receivables without payables
            // or the reverse.
            if (CheckBillType((Int32)this.billType))
            {
                if (LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL)
                {
                    fields.AddField("应收金额", "artotal", false);
                }
                if (LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL)
                {
                    fields.AddField("应付金额", "aptotal", false);
                }
            }
            IHashObject result = new HashObject();
            // A missing party or sid returns no values, leaving any registered balance fields
            // blank.
            if (bid <= 0 || sid <= 0) return result;

            // artotal and aptotal are the totals net of prepayments; e.g. nArTotal 1000 and
            // nPreARTotal 200 give artotal 800, while bartotal keeps 1000 and bystotal 200. The
            // c-prefixed columns are always 0. TOP 1 keeps one row when several match.
            var sql = @"  SELECT TOP 1
                                                (IsNull(br.nArTotal,0)-IsNull(br.nPreARTotal,0)) as artotal
                                                ,(IsNull(br.nApTotal,0)-IsNull(br.nPreAPTotal,0)) as aptotal
                                                ,IsNull(br.nArTotal,0) as bartotal
                                                ,IsNull(br.nApTotal,0) as baptotal
                                                ,IsNull(br.nPreARTotal,0) as bystotal
                                                ,IsNull(br.nPreAPTotal,0) as byftotal
                                                ,0 as cartotal
                                                ,0 as captotal
                                                ,0 as cystotal
                                                ,0 as cyftotal
                                                FROM Main_BType_ARAPTotal  br where bid=@bid and sid=@sid ";

            sql += sqlExtraCidWhere;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@bid", bid);
                param.Add("@sid", sid);
                param.Add("@cid", cid);

                IHashObject reItem = dbContext.SelectFirstRow(sql, param);
                if (reItem == null)
                    reItem = new HashObject();
                result = reItem;
                return result;
            }
        }
        /// <summary>
        /// 往来/结算单位联系人
        /// 类型(0:往来单位，1：结算单位)
        /// </summary>
        /// <returns></returns>
        private IHashObject GetLinkMan(PrintMasterFieldsList fields, Int32 bid, Int32 types)
        {
            // Returns empty data, with no fields registered, when no party id is known.
            if (bid <= 0) return new HashObject();
            String[] baseBtypeType = this.GetBaseBtypeType(types);
            String columnPfox = baseBtypeType[0], columnTextPfox = baseBtypeType[1];
            // Ordering by bid does not order rows within one party, so contact numbering follows
            // the order the database returns them in.
            String sql = @"
                    SELECT
                    [linkman]
                    ,[linksex]
                    ,[linkbirthday]
                    ,[linkjob]
                    ,[linkcall]
                    ,[linktel]
                    ,[linkmobile]
                    ,[linkpost]
                    ,[linkaddress]
                    ,[linkemail]
                    ,[linkcomment]
                    ,[showorder]
                    FROM bas_btype_LinkMan  where bid=@bid order by bid ";

            IHashObjectList reItem = new HashObjectList();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@bid", bid);
                IHashObjectList list = dbContext.Select(sql, param);
                // A null result is treated as no contacts.
                if (list == null)
                    list = new HashObjectList();
                reItem = list;
            }
            IHashObject resultList = new HashObject();
            //使用连接的方式进行数据整合
            Int32 linkCount = 0;
            // The counter is bumped on the first key of each row, so all keys of one contact share
            // its number; e.g. two contacts with types 1 yield s_linkman1 and s_linkman2.
            reItem.ToList().ForEach(item =>
            {

                resultList[columnPfox + "linkman" + (++linkCount)] = item.GetValue<String>("linkman", "");
                resultList[columnPfox + "linkcall" + linkCount] = item.GetValue<String>("linkcall", "");
                resultList[columnPfox + "linktel" + linkCount] = item.GetValue<String>("linktel", "");
                resultList[columnPfox + "linkmobile" + linkCount] = item.GetValue<String>("linkmobile", "");
                // Post, email and comment values are stored but no field is registered for them
                // below, so they stay out of the field list.
                resultList[columnPfox + "linkpost" + linkCount] = item.GetValue<String>("linkpost", "");
                resultList[columnPfox + "linkaddress" + linkCount] = item.GetValue<String>("linkaddress", "");
                resultList[columnPfox + "linkemail" + linkCount] = item.GetValue<String>("linkemail", "");
                resultList[columnPfox + "linkcomment" + linkCount] = item.GetValue<String>("linkcomment", "");
            });
            // Registers five fields per contact found; with no contacts the loop does nothing and
            // no contact fields are added.
            for (int index = 1; index <= linkCount; index++)
            {
                fields.AddField(String.Format("{0}-联系人", columnTextPfox) + index, String.Format("{0}linkman{1}", columnPfox, index), false);
                fields.AddField(String.Format("{0}-联{1}称呼", columnTextPfox, index), String.Format("{0}linkcall{1}", columnPfox, index), false);
                fields.AddField(String.Format("{0}-联{1}电话", columnTextPfox, index), String.Format("{0}linktel{1}", columnPfox, index), false);
                fields.AddField(String.Format("{0}-联{1}手机", columnTextPfox, index), String.Format("{0}linkmobile{1}", columnPfox, index), false);
                fields.AddField(String.Format("{0}-联{1}地址", columnTextPfox, index), String.Format("{0}linkaddress{1}", columnPfox, index), false);
            }
            return resultList;
        }

        /// <summary>
        /// 基础往来单位----
        /// 结算单位为1
        /// 往来单位为0
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private String[] GetBaseBtypeType(Int32 type)
        {
            String[] baseBtypeType = new String[2];
            baseBtypeType[0] = "";
            baseBtypeType[1] = "往来单位";
            if (type == 1)
            {
                baseBtypeType[0] = "s_";
                baseBtypeType[1] = "结算单位";
            }
            return baseBtypeType;
        }

        /// <summary>
        /// Always registers the credit field, then fills it from the first credit row for the party
        /// and sid; types chooses the key prefix exactly as in GetLinkMan.
        /// </summary>
        private IHashObject GetCredit(PrintMasterFieldsList fields, Int32 types, Int32 bid, Int32 sid)
        {
            String[] baseBtypeType = GetBaseBtypeType(types);
            String columnPfox = baseBtypeType[0], columnTextPfox = baseBtypeType[1];
            fields.AddField(String.Format("{0}-信用额度", columnTextPfox), String.Format("{0}btypecredit", columnPfox), false);
            IHashObject result = new HashObject();
            // Without a party id or sid the field is registered but left without a value.
            if (bid <= 0 || sid <= 0) return result;

            String sql = @"  SELECT TOP 1   dbo.F_ClearInvalidDecimal(ISNULL(Credit,'')) as btypecredit  FROM bas_btype_credit where bid=@bid and sid=@sid ";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@bid", bid);
                param.Add("@sid", sid);

                IHashObject reItem1 = dbContext.SelectFirstRow(sql, param);
                if (reItem1 == null)
                    reItem1 = new HashObject();

                var reItem = reItem1;
                // The value is stored under the prefixed key, e.g. s_btypecredit for the
                // settlement party, matching the registered field.
                result[String.Format("{0}btypecredit", columnPfox)] = reItem.GetValue<String>("btypecredit");

            }
            return result;
        }

        /// <summary>
        /// True for seven sale-side bill types; GetArAp uses it to decide whether to register the
        /// balance fields.
        /// </summary>
        private Boolean CheckBillType(Int32 billtype)
        {
            ArrayList list = new ArrayList();
            list.Add((Convert.ToInt32(BillType.BusinessOrder)));
            list.Add((Convert.ToInt32(BillType.WeatherSaleBill)));

            list.Add((Convert.ToInt32(BillType.RestaurantOrder)));
            list.Add((Convert.ToInt32(BillType.SaleDelivery)));
            list.Add((Convert.ToInt32(BillType.SaleDeliveryReject)));
            list.Add((Convert.ToInt32(BillType.SaleDeliveryChange)));
            list.Add((Convert.ToInt32(BillType.BusinessApproach)));

            // ArrayList.IndexOf compares with Equals, so the boxed int argument matches the boxed
            // ints added above.
            return list.IndexOf(billtype) >= 0;
        }
        /// <summary>
        /// 增加审核人
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="billnumberid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private IHashObject AuditPerson(PrintMasterFieldsList fields, Int64 billnumberid, Int32 billtype)
        {
            // Registered before the checks, so the field appears even when the bill id or type is
            // missing and the value stays unset.
            fields.AddField("审核人：", "AuditPerson", true);//如果显示多个审核人加【：】

            IHashObject result = new HashObject();
            if (billnumberid <= 0) return result;
            if (billtype <= 0) return result;
            StringBuilder personStr = new StringBuilder();
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@BillNumberId", billnumberid);
                param.Add("@BillType", billtype);
                // Joins audit events to employees on the auditor id to get full names; events
                // whose auditor has no employee row are dropped by the inner join.
                var billEvent = dbContext.Query<Bill_AuditingEventModel>("SELECT b.fullname as AuditName,AudtingTime from Bill_AuditingEvent a inner join Bas_Employee b\r\n                            on a.AuditEID = b.EID WHERE BillNumberId=@BillNumberId AND BillType=@BillType order by AudtingTime desc", param).ToList();
                if (billEvent.Count > 0)
                {
                    foreach (var item in billEvent)
                    {
                        // Each event becomes "name,yyyy-MM-dd HH:mm:ss;" followed by a CRLF, so
                        // several audits print on separate lines.
                        personStr.Append(item.AuditName + "," + item.AudtingTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                        personStr.Append("\r\n");
                    }
                }
            }
            // With no events the value is an empty string rather than absent.
            result["AuditPerson"] = personStr.ToString();
            return result;
        }
    }
}
