/*
 * Builds the data and the list of printable header fields for a bill's print page, starting from
 * the page's own values and adding details about the bill's counterparties read from the database.
 * Exuecte copies the page data into a result dictionary, then fills it with lookups for the
 * dealing unit and the settlement unit: the base record, numbered contacts, the credit limit and,
 * for the settlement unit only, receivable and payable balances. Each lookup registers label-key
 * pairs in the shared field list and returns a dictionary that the caller merges into the result
 * with CopyTo. Each query opens its own database context, resolved from the IoC container, and
 * disposes of it before returning.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CommonModules.Print
{
    /// <summary>
    /// Base provider for subclasses to extend: the constructor sets up the four shared members, and
    /// Exuecte, which is virtual, runs the default assembly that an override can wrap or replace.
    /// </summary>
    public abstract class DefaultPrintMasterProvider : IPrintMasterProvider
    {
        /// <summary>
        /// Page data passed to the constructor. The code reads billtype, dealbid, bid, sid, cid and
        /// other keys from it, and Exuecte first copies all of it into ReturnData.
        /// </summary>
        protected IHashObject SourceData { get; set; }

        /// <summary>
        /// Field definitions for the print layout. The Append and Get helpers add label-key pairs
        /// here, and Exuecte hands this same instance back in the result.
        /// </summary>
        protected PrintMasterFieldsList FieldsList { get; set; }

        /// <summary>
        /// Output dictionary. It starts as a copy of SourceData and then receives each lookup
        /// dictionary through CopyTo, in the order AppendBtypeAndDealType calls them.
        /// </summary>
        protected IHashObject ReturnData { get; set; }
        /// <summary>
        /// Visibility flags for the page. A BtypeVisible below 0 skips every counterparty lookup,
        /// and a DealVisible below -1 skips only the settlement-unit block.
        /// </summary>
        protected PrintPageControlsStatus ControlsStatus { get; set; }


        /// <summary>
        /// Stores the status and page data and creates new, empty field and result containers, so
        /// nothing is shared between provider instances.
        /// </summary>
        public DefaultPrintMasterProvider(PrintPageControlsStatus controlsStatus, IHashObject pageData)
        {
            SourceData = pageData;
            FieldsList = new PrintMasterFieldsList();
            ReturnData = new HashObject();
            ControlsStatus = controlsStatus;
        }

        /// <summary>
        /// The page data is copied first, so every later lookup is merged into a dictionary that
        /// already holds the bill's own values. A MessageException from the dealing-unit check
        /// propagates out of this method and no result is returned.
        /// </summary>
        public virtual PrintMasterDataResult Exuecte()
        {
            PrintMasterDataResult rs = new PrintMasterDataResult();
            //获取整个表的数据， 部分复杂的字段，需要子类重新计算
            SourceData.CopyTo(ReturnData);

            //追加往来单位和结算单位相关的字段
            AppendBtypeAndDealType(FieldsList);

            //追加数量的相关字段
            MultAtype(FieldsList);

            // The result holds the same field list and dictionary instances the helpers filled,
            // not copies of them.
            rs.Fields = FieldsList;
            rs.Data = ReturnData;
            return rs;
        }

        /// <summary>
        /// 数量相关字段
        /// </summary>
        /// <param name="fieldsList"></param>
        private void MultAtype(PrintMasterFieldsList fieldsList)
        {
            IHashObject bdata = new HashObject();
            bool hasbatchnumber = true;
            // When the page data lacks these keys, costsale defaults to false, billtype to -1 and
            // billnumberid to an empty string.
            var costsale = this.SourceData.GetValue<bool>("costsale", false);
            var billtype = (BillType)this.SourceData.GetValue<int>("billtype", -1);
            var billnumberid = this.SourceData.GetValue<string>("billnumberid", "");
            //编号ID
            if (billnumberid.CheckExists("11,34,6,161,145", ',')
                && !string.IsNullOrEmpty(billnumberid) && !billnumberid.Equals("-1"))
            {
                // This applies only to a billnumberid that the list check accepts and that is
                // neither empty nor "-1". The flag is then true when the cost-price limit is on,
                // or when the bill is a VipSale with costsale false. For example, with the limit
                // off, a VipSale with costsale true gives false. When the branch is skipped, the
                // flag stays true.
                hasbatchnumber = LimitSetting.LIMIT_CHECKCOSTPRICE || (billtype == BillType.VipSale && !costsale);
            }

            // True only when the page data has a non-empty afullname and the flag above is true.
            bool usesBatchNumber = !String.IsNullOrEmpty(this.SourceData.GetValue<string>("afullname", "")) && hasbatchnumber;
            bdata.CopyTo(ReturnData);
        }
        /// <summary>
        /// 增加自己需要的字段
        /// </summary>
        private void CustomData()
        {

        }

        /// <summary>
        /// 转换Atype的值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        string SetAtypeValues(IHashObject data)
        {
            return "";
        }

        /// <summary>
        /// 追加地址信息
        /// </summary>
        /// <param name="fieldsList"></param>
        private void AppendBtypeAndDealType(PrintMasterFieldsList fieldsList)
        {
            // A negative BtypeVisible ends the method before the validation, so no counterparty
            // fields are added and no exception is raised.
            if (this.ControlsStatus.BtypeVisible < 0)
                return;
            BillType billtype = (BillType)SourceData.GetValue<int>("billtype", -1);
            // Bill types 212 and 213, and type 57 with adpricetype 0, pass without a dealing unit.
            // Every other bill type needs a dealbid key with a non-empty value. For example,
            // billtype 57 with adpricetype 1 and no dealbid key throws.
            if (!((int)billtype == 212 || (int)billtype == 213 || ((int)billtype == 57 && SourceData.GetValue<int>("adpricetype") == 0))
                && (!SourceData.ContainsKey("dealbid") || (SourceData.ContainsKey("dealbid") && string.IsNullOrEmpty(SourceData["dealbid"].ToString()))))
            {
                // Throwing here stops Exuecte before any counterparty field or lookup data is
                // added.
                throw new TelriDor.MessageException("往来单位为空或往来单位不在您权限范围内！");
            }
            //往来单位
            int sid = SourceData.GetValue<int>("sid", -1);  //帐套
            // Here sid and cid both default to -1, while AppendDeal and AppendBtype read cid with
            // a default of 0. The helpers below treat an id of 0 or less as absent.
            int cid = SourceData.GetValue<int>("cid", -1);//分店
            // dealbid and bid are read without explicit defaults. They feed the contact, credit
            // and balance lookups, which return empty dictionaries when the id is 0 or less.
            int dealbid = SourceData.GetValue<int>("dealbid");//往来单位
            int bid = SourceData.GetValue<int>("bid"); //结算单位

            //合并往来单位到数据集中
            AppendDeal(FieldsList).CopyTo(ReturnData);
            // The dealing unit is merged in three steps: the base record, then the contacts under
            // unprefixed numbered keys, then the credit value under the unprefixed btypecredit
            // key.
            GetLinkMan(FieldsList, dealbid, 0).CopyTo(ReturnData);
            GetCredit(FieldsList, 0, dealbid, sid).CopyTo(ReturnData);
            //合并结算单位到数据集中
            AppendBtype(FieldsList).CopyTo(ReturnData);
            // The settlement unit repeats the pattern with type 1, so its contact and credit keys
            // carry the s_ prefix.
            GetLinkMan(FieldsList, bid, 1).CopyTo(ReturnData);
            GetCredit(FieldsList, 1, bid, sid).CopyTo(ReturnData);
            // Balances are fetched only for bid, the settlement unit, and their keys such as
            // artotal carry no prefix.
            GetArAp(FieldsList, 1, bid, sid, cid).CopyTo(ReturnData);
            CustomData();

        }

        /// <summary>
        /// 往来单位相关的信息
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        protected IHashObject AppendDeal(PrintMasterFieldsList fields)
        {

            // The two entries marked true are the dealing-unit name and the warehouse. Their keys
            // come from the page data, not from the query below, which does not select them.
            fields.AddField("往来单位：", "dealbname", true);
            fields.AddField("出库仓库：", "kfullname", true);
            // The keys from here on match the DealData_Index column aliases apart from case. The
            // exception is btypecredit, whose value GetCredit supplies.
            fields.AddField("往来单位-编号", "usercode", false);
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
            fields.AddField("往来单位-信用额度", "btypecredit", false);
            fields.AddField("往来单位-收款期限", "arlimittime", false);
            fields.AddField("往来单位-付款期限", "btypepaymentltime", false);
            //往来单位
            var data = DealData_Index(SourceData.GetValue<int>("dealbid", 0), SourceData.GetValue<int>("sid", -1), SourceData.GetValue<int>("cid", 0), SourceData.GetValue<int>("bid", 0));
            // When no row matches, an empty dictionary is returned, so the fields added above stay
            // registered but this lookup supplies no values for them.
            if (data == null) return new HashObject();
            // A stored limit of 9999 is blanked rather than printed.
            if (data.GetValue<int>("arlimittime") == 9999)
            {
                data["arlimittime"] = "";
            }
            return data;
        }

        /// <summary>
        /// Loads one dealing-unit record from bas_Btype joined to its assist row, or returns null
        /// when no row matches the id and the typeid prefixes.
        /// </summary>
        private IHashObject DealData_Index(int dealbid, int sid, int cid, int bid)
        {

            //是否有分店ID如果有，那么往来单位必须是关联改分店的
            string brSql = cid == 0 ? "" : " and br.cid =@cid ";
            // bid falls back to dealbid. The query here filters on @dealbid, so this fallback only
            // changes the value of the @bid parameter.
            if (bid <= 0)
            {
                bid = dealbid;
            }
            // The LEFT JOIN keeps a unit that has no assist row. IsNull turns missing text into
            // empty strings and missing terms into 0, and a stored term of 9999 also becomes 0.
            // The typeid filter limits the unit to the two prefix patterns built below.
            string sql = string.Format(@"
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
                                                ,  IsNull(btypeAss.Bank,'') Bank, IsNull(BankName,'') as BankName
                                                , IsNull(btypeAss.BankAndAcount,'') as BankAndAcount
                                                ,  IsNull(btypeAss.Comment,'') as btypeComment
                                                , IsNull(btype.UserCode,'') as UserCode
                                                , CASE WHEN btypeAss.paymentLTime=9999 THEN 0 ELSE IsNull(btypeAss.paymentLTime,0) END as btypepaymentLTime
                                                ,btype.salepricetype
                                                ,btype.buypricetype
                                         From bas_Btype  btype
                                         LEFT JOIN bas_Btype_Assist btypeAss  ON btype.bid=btypeAss.bid
                                         Where btype.bid = @dealbid and (btype.typeid like @manbty or btype.typeid like @manbty2)", brSql);
            // The two user settings give typeid prefixes. The literal "00000" is cleared, so its
            // pattern becomes "%", which matches every non-null typeid.
            string manbty = UserInfoSetting.PublicManBty, manbty2 = UserInfoSetting.PublicManBty2;
            if (manbty == "00000")
            {
                manbty = "";
            }
            if (manbty2 == "00000")
            {
                manbty2 = "";
            }
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@dealbid", dealbid);
                parameters.Add("@bid", bid);
                parameters.Add("@sid", sid);
                parameters.Add("@cid", cid);
                // The trailing % makes this a prefix match. For example, a prefix of "0001"
                // becomes "0001%", which matches typeid "000102" but not "000201".
                parameters.Add("@manbty", string.Format("{0}{1}", manbty, "%"));
                parameters.Add("@manbty2", string.Format("{0}{1}", manbty2, "%"));
                var result = db.Select(sql, parameters);
                // Only the first row is used; with several matches, the rest are ignored.
                if (result.Count == 0) return null;
                return result[0];

            }
        }

        /// <summary>
        /// Adds the settlement-unit fields, and its data under the s_ prefix, when the bill type
        /// calls for them.
        /// </summary>
        private IHashObject AppendBtype(PrintMasterFieldsList fields)
        {
            // The list is rebuilt on each call and is used here only for the membership test.
            var fieldList = Btype_BillTypeList();
            BillType billtype = (BillType)SourceData.GetValue<int>("billtype", -1);

            // Bill types outside the list get nothing, with one exception: WWSale continues when
            // adpricetype is non-zero. So WWSale with adpricetype 2 passes, and WWSale with 0
            // returns an empty dictionary.
            if (!fieldList.Contains(billtype))
            {
                if (billtype != BillType.WWSale || (billtype == BillType.WWSale && SourceData.GetValue<int>("adpricetype") == 0))
                    return new HashObject();
            }
            // A DealVisible of -1 or higher continues; only values below -1 skip the block.
            if (this.ControlsStatus.DealVisible < -1)
                return new HashObject();
            // The labels are registered before the query, so they stay in the field list even when
            // BtypeData_Index finds no row.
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
            fields.AddField("结算单位-联系人1", "s_linkman1", false);
            fields.AddField("结算单位-联1电话", "s_linktel1", false);
            fields.AddField("结算单位-联1手机", "s_linkmobile1", false);
            fields.AddField("结算单位-联1地址", "s_linkaddress1", false);
            fields.AddField("结算单位-联系人2", "s_linkman2", false);
            fields.AddField("结算单位-联2电话", "s_linktel2", false);
            fields.AddField("结算单位-联2手机", "s_linkmobile2", false);
            fields.AddField("结算单位-联2地址", "s_linkaddress2", false);
            fields.AddField("结算单位-信用额度", "s_btypecredit", false);
            fields.AddField("结算单位-收款期限", "s_arlimittime", false);
            fields.AddField("结算单位-付款期限", "s_btypepaymentltime", false);
            //结算单位
            var data = BtypeData_Index(SourceData.GetValue<int>("dealbid", 0), SourceData.GetValue<int>("sid", -1), SourceData.GetValue<int>("cid", 0), SourceData.GetValue<int>("bid", 0));
            // When no row matches, an empty dictionary is returned while the s_ fields stay
            // registered.
            if (data == null) return new HashObject();
            // The 9999 check works the same way as in AppendDeal, but on the s_ key.
            if (data.GetValue<int>("s_arlimittime") == 9999)
            {
                data["s_arlimittime"] = "";
            }
            return data;
        }
        private IHashObject BtypeData_Index(int dealbid, int sid, int cid, int bid)
        {

            //是否有分店ID如果有，那么往来单位必须是关联改分店的
            string brSql = cid == 0 ? "" : " and br.cid =@cid ";
            // When the bill has no separate settlement unit, bid takes dealbid, and the settlement
            // fields show the dealing unit itself. For example, bid 0 and dealbid 37 query unit
            // 37.
            if (bid <= 0)
            {
                bid = dealbid;
            }
            // The filter here is on @bid, which holds the settlement unit, or the dealing unit
            // after the fallback above.
            string sql = string.Format(@"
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
                                                --, IsNull(ARLimit,0) as ARLimit
                                                , CASE WHEN ARLimitTime=9999 THEN 0 ELSE IsNull(ARLimitTime,0) END as s_ARLimitTime
                                                ,  IsNull(btypeAss.Bank,'') s_Bank, IsNull(BankName,'') as s_BankName
                                                , IsNull(btypeAss.BankAndAcount,'') as s_BankAndAcount
                                                ,  IsNull(btypeAss.Comment,'') as s_btypeComment
                                                , IsNull(btype.UserCode,'') as s_UserCode
                                                , CASE WHEN btypeAss.paymentLTime=9999 THEN 0 ELSE IsNull(btypeAss.paymentLTime,0) END as s_btypepaymentLTime
                                                ,btype.salepricetype as s_salepricetype
                                                ,btype.buypricetype as s_buypricetype
                                         From bas_Btype  btype
                                         LEFT JOIN bas_Btype_Assist btypeAss  ON btype.bid=btypeAss.bid
                                         Where btype.bid = @bid and (btype.typeid like @manbty or btype.typeid like @manbty2)", brSql);
            // Same prefix rule as DealData_Index: "00000" is cleared, so its pattern matches any
            // typeid.
            string manbty = UserInfoSetting.PublicManBty, manbty2 = UserInfoSetting.PublicManBty2;
            if (manbty == "00000")
            {
                manbty = "";
            }
            if (manbty2 == "00000")
            {
                manbty2 = "";
            }
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@dealbid", dealbid);
                parameters.Add("@bid", bid);
                parameters.Add("@sid", sid);
                parameters.Add("@cid", cid);
                parameters.Add("@manbty", string.Format("{0}{1}", manbty, "%"));
                parameters.Add("@manbty2", string.Format("{0}{1}", manbty2, "%"));
                // Returns the first row, or null when no row matches.
                var result = db.Select(sql, parameters);
                if (result.Count == 0) return null;
                return result[0];

            }
        }

        /// <summary>
        /// 哪些单据类型需要打印往来单位信息
        /// </summary>
        /// <returns></returns>
        IList<BillType> Btype_BillTypeList()
        {
            // Bill types that carry settlement-unit details. AppendBtype tests membership with
            // Contains.
            return new List<BillType>() {
                BillType.SOrder,BillType.SPriceChg,BillType.VipSale,BillType.VipSaleBack,BillType.Sale,
                BillType.STypeIn_NoAp,BillType.STypeOut_NoAp,BillType.PTypeIn_NoAr,BillType.PTypeOut_NoAr,BillType.Btype_OtherIn,
                BillType.POrder,BillType.PPriceChg,BillType.VipPurchase,BillType.VipPBack,BillType.Purchase,BillType.VipPIn,
                BillType.VipPTypeIn, BillType.VipPTypeOut, BillType.VipSTypeIn,
                BillType.VipSTypeOut,BillType.ALocationBillCanLineUp,BillType.ALocationBillCanNotLineUp,
                BillType.WW_Order_Buy,BillType.WW_Order_BuyBack,BillType.WW_Order_Sale,BillType.WW_Order_SaleBack,
                BillType.WW_Order_PriceChange,BillType.WW_XPContractInBill,BillType.WW_XPContractOutBill,
                BillType.VipPContract ,BillType.WW_XPContractBuyChangeBill,BillType.WW_XPContractSaleChangeBill,
                BillType.WW_XYContract,BillType.WW_XYContractOut,
                BillType.WW_XY_BuyChange,BillType.WW_XY_SaleChange,
                BillType.WW_VPContractIn,BillType.WW_VPContractOut,
                BillType.WW_VPBuyChange,BillType.WW_VPSaleChange,
                BillType.WIP_VPlan_InBill , BillType.WIP_VPlan_OutBill,BillType.VipWW_GoodsCheck_InBill,
                BillType.Btype_WorkOrder,BillType.Btype_WorkTransfer,BillType.Btype_WorkCallIn,BillType.Btype_WorkCallOut,BillType.Btype_WorkRejectsIn,
                BillType.Btype_OtherOut
            };
        }

        /// <summary>
        /// 追加 应收应付金额的数据信息
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        private IHashObject GetArAp(PrintMasterFieldsList fields, int types, int bid, int sid, int cid)
        {
            //是否有分店ID如果有，那么往来单位必须是关联改分店的
            string brSql = cid <= 0 ? "" : " and br.cid =@cid ";
            var t = GetBaseBtypeType(types);//根据参数是往来单位还是结算单位获取对应的名称
            string columnPfox = t[0], filedName = t[1];
            // billtype is read without an explicit default and tested against the seven types in
            // CheckBillType.
            int billtype = SourceData.GetValue<int>("billtype");
            if (CheckBillType(billtype))
            {
                // Each balance field is offered only when its limit setting is on. The query below
                // still runs and returns both values either way.
                if (TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL)
                {
                    fields.AddField("应收金额", "artotal", false);
                }
                if (TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL)
                {
                    fields.AddField("应付金额", "aptotal", false);
                }
            }
            //往来单位对应的预收预付合计
            IHashObject ret = new HashObject();
            // When the unit or the account id is missing, an empty dictionary is returned,
            // although the fields above may already have been added.
            if (bid <= 0 || sid <= 0) return ret;
            // Balances are net of prepayments: nArTotal 500 and nPreARTotal 120 give artotal 380.
            // The b-prefixed columns carry the raw totals, and the c-prefixed columns are the
            // constant 0.
            string sql = @"  SELECT TOP 1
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
            // The branch filter is appended only when cid is above 0, and its alias br matches the
            // table alias in this query.
            sql += brSql;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bid", bid);
                parameters.Add("@sid", sid);
                parameters.Add("@cid", cid);
                // When no row matches, the method returns an empty dictionary.
                IHashObject p = db.SelectFirstRow(sql, parameters) ?? new HashObject();
                ret = p;
            }
            return ret;
        }

        /// <summary>
        /// Reads every contact row of one unit and flattens the rows into numbered keys, starting
        /// at 1 for the first row returned.
        /// </summary>
        private IHashObject GetLinkMan(PrintMasterFieldsList fields, int bid, int types)
        {
            // When the unit id is 0 or less, an empty dictionary is returned and no contact fields
            // are added.
            if (bid <= 0) return new HashObject();
            var t = GetBaseBtypeType(types);
            string columnPfox = t[0], filedName = t[1];

            string sql = @"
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
            IHashObjectList rs = new HashObjectList();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bid", bid);
                // A null result becomes an empty list, which yields an empty dictionary and no
                // fields.
                rs = db.Select(sql, parameters) ?? new HashObjectList();
            }
            IHashObject reItem = new HashObject();
            int linkCount = 0;
            // linkCount is the running row number and, after the loop, the number of contacts,
            // which sets how many field groups are registered.
            rs.ToList().ForEach(item =>
            {
                linkCount++;
                // Each key joins the prefix, the column name and the number. For example, the
                // second contact of a settlement unit is stored under s_linkman2.
                reItem[string.Format("{0}linkman{1}", columnPfox, linkCount)] = item.GetValue<string>("linkman", "");
                reItem[string.Format("{0}linkcall{1}", columnPfox, linkCount)] = item.GetValue<string>("linkcall", "");
                reItem[string.Format("{0}linktel{1}", columnPfox, linkCount)] = item.GetValue<string>("linktel", "");
                reItem[string.Format("{0}linkmobile{1}", columnPfox, linkCount)] = item.GetValue<string>("linkmobile", "");
                reItem[string.Format("{0}linkpost{1}", columnPfox, linkCount)] = item.GetValue<string>("linkpost", "");
                reItem[string.Format("{0}linkaddress{1}", columnPfox, linkCount)] = item.GetValue<string>("linkaddress", "");
                reItem[string.Format("{0}linkemail{1}", columnPfox, linkCount)] = item.GetValue<string>("linkemail", "");
                reItem[string.Format("{0}linkcomment{1}", columnPfox, linkCount)] = item.GetValue<string>("linkcomment", "");
            });
            // Only the name, form of address, phone, mobile and address are registered as fields.
            // linkpost, linkemail and linkcomment go into the data only.
            for (int i = 1; i <= linkCount; i++)
            {
                fields.AddField(string.Format("{0}-联系人{1}", filedName, i), string.Format("{0}linkman{1}", columnPfox, i), false);
                fields.AddField(string.Format("{0}-联{1}称呼", filedName, i), string.Format("{0}linkcall{1}", columnPfox, i), false);
                fields.AddField(string.Format("{0}-联{1}电话", filedName, i), string.Format("{0}linktel{1}", columnPfox, i), false);
                fields.AddField(string.Format("{0}-联{1}手机", filedName, i), string.Format("{0}linkmobile{1}", columnPfox, i), false);
                fields.AddField(string.Format("{0}-联{1}地址", filedName, i), string.Format("{0}linkaddress{1}", columnPfox, i), false);
            }
            return reItem;
        }

        /// <summary>
        /// 获取往来单位、或者结算单位的公共属性
        /// </summary>
        /// <param name="type">0为往来单位(没有前缀) 1未结算单位(为字段加上s_前缀)</param>
        /// <returns>第一个为字段 第二个为标签名称</returns>
        private string[] GetBaseBtypeType(int type)
        {
            // Any type other than 1 returns the dealing-unit pair: an empty prefix and the
            // dealing-unit label.
            string[] result = new string[2];
            result[0] = "";
            result[1] = "往来单位";
            if (type == 1)
            {
                result[0] = "s_";
                result[1] = "结算单位";
            }
            return result;
        }
        /// <summary>
        /// 往来单位信用额度
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="types">0为往来单位(没有前缀) 1未结算单位(为字段加上s_前缀)</param>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        private IHashObject GetCredit(PrintMasterFieldsList fields, int types, int bid, int sid)
        {
            var t = GetBaseBtypeType(types);
            string columnPfox = t[0], vfiledName = t[1];
            // The field is registered before the id check, so it appears even when no credit is
            // looked up. Its key is the unprefixed btypecredit for both unit types.
            fields.AddField(string.Format("{0}-信用额度", vfiledName), "btypecredit", false);
            IHashObject reHash = new HashObject();
            // When the unit or the account id is 0 or less, an empty dictionary is returned.
            if (bid <= 0 || sid <= 0) return reHash;
            // Credit is cast to text, and a NULL credit becomes an empty string.
            string sql = @"  SELECT TOP 1    IsNull(CAST(Credit AS VARCHAR),'') as btypecredit  FROM bas_btype_credit where bid=@bid and sid=@sid ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@bid", bid);
                parameters.Add("@sid", sid);
                IHashObject p = db.SelectFirstRow(sql, parameters) ?? new HashObject();
                // The value is stored under the prefixed key, for example s_btypecredit for type
                // 1. When no row matches, p is empty and the value comes from GetValue's default.
                reHash[string.Format("{0}btypecredit", columnPfox)] = p.GetValue<string>("btypecredit");
            }
            return reHash;
        }

        /// <summary>
        /// Returns true for the seven sale, purchase and return types listed. GetArAp uses it to
        /// decide whether to offer the balance fields.
        /// </summary>
        bool CheckBillType(int billtype)
        {
            // The entries are boxed ints, and ArrayList.IndexOf compares with Equals, so an int
            // argument matches a boxed entry of the same value.
            ArrayList arrBilltype = new ArrayList();
            arrBilltype.Add(Convert.ToInt32(BillType.VipSale));
            arrBilltype.Add(Convert.ToInt32(BillType.VipSaleBack));
            arrBilltype.Add(Convert.ToInt32(BillType.VipPurchase));
            arrBilltype.Add(Convert.ToInt32(BillType.VipPBack));
            arrBilltype.Add(Convert.ToInt32(BillType.Sale));
            arrBilltype.Add(Convert.ToInt32(BillType.SALEBACK_VCHTYPE));
            arrBilltype.Add(Convert.ToInt32(BillType.Purchase));


            if (arrBilltype.IndexOf(billtype) >= 0)
                return true;
            else
                return false;
        }
    }
}
