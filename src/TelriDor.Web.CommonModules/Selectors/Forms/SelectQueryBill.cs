/*
 * Builds the view of one bill's upstream and downstream linked bills. Initialize puts the page
 * parameters and user settings into this.Context, and VisibleInit sets every Up/Down flag to false
 * and every data source key to null. GetUpDownBillType then runs
 * Web_SelectQueryBill_CheckUpAndDown, groups the linked bill ids by type into upDic and downDic,
 * and has GetDataSourceMain store one JoinBillQueryDataProvider per group under a context key. The
 * same two dictionaries then decide the grid height, the refresh-button flags and the
 * uplist/downlist JSON. Later, the web methods let the client load one grid: GetOneGridData reads
 * the links again, gathers the ids of one type and direction, and passes them to GetDataSource.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors.Forms.JoinBillQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Page that shows a bill's upstream and downstream linked bills as grids, one data source per
    /// linked bill type.
    /// </summary>
    public class SelectQueryBill : ParamsPagerController<PageParam.Selectors.SelectQueryBillPageParam>
    {
        /// <summary>
        /// Keyed by linked bill type; each value is a comma-separated list of bill ids, e.g. rows
        /// (34, 10) and (34, 12) give "10,12".
        /// </summary>
        Dictionary<int, string> upDic = new Dictionary<int, string>();
        /// <summary>
        /// Same shape as upDic, but for rows whose UpOrDown is not 0. A bill type can appear in
        /// both dictionaries, because the two directions are grouped separately.
        /// </summary>
        Dictionary<int, string> downDic = new Dictionary<int, string>();

        /// <summary>
        /// Everything here goes into this.Context by string key, and later steps can overwrite
        /// earlier values. For example, GridHeight is set to 220 below and GetUpDownBillType may
        /// change it to 520.
        /// </summary>
        public override void Initialize()
        {
            // Base initialization must run first so pageParams is filled before it is read below.
            base.Initialize();
            //冲派生单关联的参数
            this.Context["BillNumberID"] = this.pageParams.BillNumberID;
            this.Context["BillType"] = this.pageParams.BillType;
            // Stores the same bill type again as a plain int, next to the enum value held under
            // "BillType".
            this.Context["billtypeint"] = (int)this.pageParams.BillType;
            // This is the height used when both directions have links. GetUpDownBillType raises it
            // to 520 when either upDic or downDic is empty.
            this.Context["GridHeight"] = 220;
            this.Context["GridWidth"] = 1100;
            // Every flag and data source key is first reset to false/null so the view finds each
            // key; GetUpDownBillType must run after this to switch on only the types that really
            // have links.
            VisibleInit();
            GetUpDownBillType();
            this.Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            this.Context["BillSettings_IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Without the cost price right the column text is masked as "****"; an empty string
            // shows the real value.
            this.Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // Uses the same masking rule as passWordText, but checks the sale price right instead
            // of the cost price right.
            this.Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            this.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;

            //调拨价格显示方式
            if (UserConfigSetting.IfUsePAllotCostPrice == "1")
            {
                // Only the exact string "1" selects the cost-price captions. Any other value, null
                // included, falls to the else branch with the plain captions.
                this.Context["ShowAllotPricrCaption"] = "调拨成本单价";
                this.Context["ShowAllotTotalCaption"] = "调拨成本金额";
            }
            else
            {
                this.Context["ShowAllotPricrCaption"] = "调拨单价";
                this.Context["ShowAllotTotalCaption"] = "调拨金额";
            }


            // This flag is false only for the exact string "0". A value that is neither "0" nor
            // "1" therefore shows the allot money with the plain captions chosen above.
            this.Context["ShowAllotMoney"] = UserConfigSetting.IfUsePAllotCostPrice == "0" ? false : true;

            // True only when the bill being viewed is itself an allot apply bill, whatever its
            // links are.
            this.Context["allotbillshow"] = this.pageParams.BillType == BillType.ALLOT_APPLY_VCHTYPE ? true : false;  //这个是处理调拨申请的时候需多显示信息

        }

        /// <summary>
        /// 获取跳转URL
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolves the page address for a bill type entirely in SelectorUtilsService. Nothing
            // on this page changes the result.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 设置默认显示
        /// </summary>
        #region 设置默认显示

        private void VisibleInit()
        {
            //这里只显示可以操作的的单据
            //并赋值
            #region 上
            this.Context["Up采购退货单"] = false;
            // Each flag key joins "Up" or "Down" with the Chinese bill name, which
            // GetUpDownBillType matches against BillName. Each data source key joins the direction
            // with an English suffix, which GetDataSourceMain writes.
            this.Context["UpBuyBackDataSource"] = null;
            this.Context["Up销售出库单"] = false;
            this.Context["UpSaleDataSource"] = null;
            this.Context["Up组合品销售出库单"] = false;
            this.Context["UpCombinSaleDataSource"] = null;
            this.Context["Up调拨申请单"] = false;
            this.Context["UpAllotApplyDataSource"] = null;
            this.Context["Up采购入库单"] = false;
            this.Context["UpBuyDataSource"] = null;
            this.Context["Up销售退货单"] = false;
            this.Context["UpSaleBackDataSource"] = null;
            this.Context["Up组合品销售退货单"] = false;
            // Combined sale back reuses UpCombinSaleDataSource, the key already reset for combined
            // sale out. GetDataSourceMain likewise stores both bill types under one
            // CombinSaleDataSource key.
            this.Context["UpCombinSaleDataSource"] = null;
            this.Context["Up销售换货单"] = false;
            this.Context["UpSaleGoodsExchangeDataSource"] = null;
            this.Context["Up采购换货单"] = false;
            this.Context["UpBuyGoodsExchangeDataSource"] = null;
            this.Context["Up报价单"] = false;
            this.Context["UpPriceResponseDataSource"] = null;
            this.Context["Up询价单"] = false;
            this.Context["UpAskPriceDataSource"] = null;
            this.Context["Up请购单"] = false;
            this.Context["UpBuyRequestDataSource"] = null;
            this.Context["Up零售退货单"] = false;
            this.Context["UpRetailBackDataSource"] = null;
            this.Context["Up销售订单"] = false;
            this.Context["UpSaleOrderDataSource"] = null;
            this.Context["Up采购订单"] = false;
            this.Context["UpBuyOrderDataSource"] = null;
            this.Context["Up零售单"] = false;
            this.Context["UpRetailDataSource"] = null;
            this.Context["Up组合品销售订单"] = false;
            this.Context["UpCombinOrderDataSource"] = null;
            this.Context["Up同价调拨单"] = false;
            this.Context["UpAllotDataSource"] = null;
            this.Context["Up变价调拨单"] = false;
            this.Context["UpAllotPriceDataSource"] = null;
            // Subcontract receive and subcontract back keys are reset only with the Up prefix
            // here. The Down block below has no matching keys.
            this.Context["Up委外完工验收单"] = false;
            this.Context["Up委外完工退货单"] = false;
            this.Context["UpSubcontractReceiveDataSource"] = null;
            this.Context["UpSubcontractBackDataSource"] = null;
            // These keys were already assigned earlier in this block. The second assignment writes
            // the same false or null value.
            this.Context["Up询价单"] = false;
            this.Context["Up请购单"] = false;
            this.Context["Up报价单"] = false;
            this.Context["UpPriceResponseDataSource"] = null;
            this.Context["UpAskPriceDataSource"] = null;
            this.Context["UpBuyRequestDataSource"] = null;
            #endregion
            #region 下
            // The downstream block covers settlement bills that the upstream block lacks, such as
            // gathering, payment, prepayment and invoices.
            this.Context["Down收款单"] = false;
            this.Context["DownGatheringDataSource"] = null;
            this.Context["Down采购退货单"] = false;
            this.Context["DownBuyBackDataSource"] = null;
            this.Context["Down销售出库单"] = false;
            this.Context["DownSaleDataSource"] = null;
            this.Context["Down组合品销售出库单"] = false;
            this.Context["DownCombinSaleDataSource"] = null;
            this.Context["Down同价调拨单"] = false;
            this.Context["DownAllotDataSource"] = null;
            this.Context["Down变价调拨单"] = false;
            this.Context["DownAllotPriceDataSource"] = null;
            this.Context["Down采购送检单"] = false;
            this.Context["DownBuyPcDataSource"] = null;
            this.Context["Down采购入库单"] = false;
            this.Context["DownBuyDataSource"] = null;
            this.Context["Down销售退货单"] = false;
            this.Context["DownSaleBackDataSource"] = null;
            this.Context["Down组合品销售退货单"] = false;
            this.Context["DownCombinSaleDataSource"] = null;
            this.Context["Down付款单"] = false;
            this.Context["DownPaymentDataSource"] = null;
            this.Context["Down销售换货单"] = false;
            this.Context["DownSaleGoodsExchangeDataSource"] = null;
            this.Context["Down采购换货单"] = false;
            this.Context["DownBuyGoodsExchangeDataSource"] = null;
            this.Context["Down销售发票"] = false;
            this.Context["DownSaleInVoiceDataSource"] = null;
            this.Context["Down采购发票"] = false;
            this.Context["DownBuyInVoiceDataSource"] = null;
            this.Context["Down预收款单"] = false;
            this.Context["DownPreGatheringDataSource"] = null;
            this.Context["Down预付款单"] = false;
            this.Context["DownPrePaymentDataSource"] = null;
            this.Context["Down零售退货单"] = false;
            this.Context["DownRetailBackDataSource"] = null;
            this.Context["Down销售订单"] = false;
            this.Context["DownSaleOrderDataSource"] = null;
            this.Context["Down采购订单"] = false;
            this.Context["DownBuyOrderDataSource"] = null;
            this.Context["Down调拨退回单"] = false;
            this.Context["DownAllotBackDataSource"] = null;
            this.Context["Down调拨申请单"] = false;
            this.Context["DownAllotApplyDataSource"] = null;
            this.Context["Down生产任务"] = false;
            this.Context["DownSelfMadeOrderDataSource"] = null;
            this.Context["Down委外加工任务"] = false;
            this.Context["DownSubcontractOrderDataSource"] = null;
            this.Context["Down采购发票"] = false;
            this.Context["Down销售发票"] = false;
            this.Context["DownInvoiceDataSource"] = null;
            // GetDataSourceMain writes this data source for its numeric case 206, always under the
            // Down key.
            this.Context["Down出库费用分摊单"] = false;
            this.Context["DownOUTSharedBillDataSource"] = null;
            this.Context["Down询价单"] = false;
            this.Context["Down请购单"] = false;
            this.Context["DownAskPriceDataSource"] = null;
            this.Context["DownBuyRequestDataSource"] = null;
            #endregion
        }
        #endregion

        /// <summary>
        /// 获取上下游关系
        /// </summary>
        public void GetUpDownBillType()
        {
            // The database context serves only the link query. Each provider created below gets
            // its own JoinBillQueryPageParam, not this context.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                // The link procedure is keyed by the viewed bill's id and its enum bill type, both
                // taken from pageParams.
                p.Add("@BillNumberID", this.pageParams.BillNumberID);
                p.Add("@BillType", this.pageParams.BillType);
                // Each row describes one linked bill; UpOrDown 0 means upstream, anything else
                // downstream.
                foreach (DataRow dr in ctx.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", p, null, null, CommandType.StoredProcedure, true).AsEnumerable())
                {
                    // Field<int> and Field<long> throw if the column is DBNull or of another type.
                    // BillType, BillNumberID and UpOrDown must therefore come back non-null with
                    // matching types.
                    int billType = dr.Field<int>("BillType");
                    long billNumberID = dr.Field<long>("BillNumberID");
                    int upOrDown = dr.Field<int>("UpOrDown");
                    // A null BillName makes the flag key just "Up" or "Down", so no bill-type flag
                    // is switched on.
                    string billName = dr.Field<string>("BillName");
                    if (upOrDown == 0)
                    {
                        // The view flag key is built from the database BillName, so it only works
                        // when that name matches a key set in VisibleInit.
                        this.Context["Up" + billName] = true;
                        // For example, upstream rows (34, 10) then (34, 12) first add "10", and
                        // this branch turns it into "10,12".
                        if (upDic.ContainsKey(billType))
                        {
                            // Several linked bills of one type are merged into one id list, so
                            // each type gets a single grid and a single query.
                            upDic[billType] = upDic[billType] + "," + billNumberID;
                        }
                        else
                        {
                            // The first id of a type starts the list without a comma, so the
                            // joined form never begins with one.
                            upDic.Add(billType, billNumberID.ToString());
                        }
                    }
                    else
                    {
                        //一个单据只运行查询一次，防止一张单据出现多次
                        this.Context["Down" + billName] = true;
                        if (downDic.ContainsKey(billType))
                        {
                            // Downstream ids are joined the same way as upstream ones, one list
                            // per bill type.
                            downDic[billType] = downDic[billType] + "," + billNumberID;
                        }
                        else
                        {
                            downDic.Add(billType, billNumberID.ToString());
                        }
                    }
                }

                if (upDic.Count > 0)
                {
                    // ShowUpBlock follows only whether any upstream row was found, not whether
                    // GetDataSourceMain knows that row's type.
                    this.Context["ShowUpBlock"] = true;
                    // Uses a snapshot array so the index i can be passed on; only the first group
                    // (i == 0) runs its query right away.
                    var arr = upDic.ToArray();
                    // i restarts at 0 for each direction. So the first upstream group and the
                    // first downstream group each get firstSkipQuery false, and which group comes
                    // first follows the dictionary's enumeration order.
                    for (int i = 0; i < arr.Length; i++)
                    {
                        var key = arr[i].Key;
                        var value = arr[i].Value;
                        // Each call builds a new provider from the joined id list, so a type with
                        // several linked bills gets one grid.
                        GetDataSourceMain(value, key, true, i);
                    }
                }
                else
                {
                    this.Context["ShowUpBlock"] = false;
                }

                if (downDic.Count > 0)
                {
                    // The downstream pass uses its own index, which restarts at 0, as described
                    // for the upstream loop.
                    this.Context["ShowDownBlock"] = true;
                    var arr = downDic.ToArray();
                    for (int i = 0; i < arr.Length; i++)
                    {
                        var key = arr[i].Key;
                        var value = arr[i].Value;
                        GetDataSourceMain(value, key, false, i);
                    }
                }
                else
                {
                    this.Context["ShowDownBlock"] = false;
                }

                //如果是上或者下为空则调节grid的高度
                if (this.downDic.Count == 0 || this.upDic.Count == 0)
                {
                    // With only one direction shown, the single block takes the taller grid height
                    // instead of 220.
                    this.Context["GridHeight"] = 520;
                }

                //刷新按钮是否显示
                if (this.upDic.Count == 0 || (this.upDic.Count > 0 && this.downDic.Count > 0))
                {
                    // Taken together, the if and else make this flag true only when upstream
                    // groups exist and downstream is empty. For example, up 2 and down 0 gives
                    // true, while up 2 and down 3 gives false.
                    this.Context["ShowDownUpFreshButton"] = false;
                }
                else
                {
                    this.Context["ShowDownUpFreshButton"] = true;
                }
                if (this.upDic.Count > 0 && this.downDic.Count == 0)
                {
                    // This is false exactly when ShowDownUpFreshButton is true, so the two refresh
                    // flags are always opposite. For example, up 0 and down 0 gives
                    // ShowDownUpFreshButton false and this flag true.
                    this.Context["ShowUpFreshButton"] = false;
                }
                else
                {
                    this.Context["ShowUpFreshButton"] = true;
                }

                // Builds a JSON array by string concatenation, e.g.
                // [{"billtype":34,"billnumberid":"10,12"}]; with no entries TrimEnd leaves "[]".
                // Ids are numeric, so no escaping is done.
                string upListStr = "[";
                foreach (var item in this.upDic)
                {
                    // The id list is quoted because it may hold commas, while billtype is written
                    // as a bare number. Every entry ends with a comma, which TrimEnd removes from
                    // the last one.
                    upListStr = upListStr + "{\"billtype\":" + item.Key + ",\"billnumberid\":\"" + item.Value + "\"},";
                }
                this.Context["uplist"] = upListStr.TrimEnd(',') + "]";

                string downListStr = "[";
                foreach (var item in this.downDic)
                {
                    downListStr = downListStr + "{\"billtype\":" + item.Key + ",\"billnumberid\":\"" + item.Value + "\"},";
                }
                // downlist has the same format as uplist, built from downDic.
                this.Context["downlist"] = downListStr.TrimEnd(',') + "]";
            }

        }

        /// <summary>
        /// Creates the lazy data source for one linked type and stores it under the view key for
        /// that type and direction; types not listed in the switch are ignored.
        /// </summary>
        public void GetDataSourceMain(string billnumberid, int billtype, bool isUp, int fristNumber)
        {
            // This prefix selects the Up or Down key family that VisibleInit reset.
            string upOrDown = isUp ? "Up" : "Down";
            JoinBillQueryPageParam param = new JoinBillQueryPageParam();
            param.BillType = billtype;
            // BillNumberID carries the comma-joined list from the dictionary, e.g. "10,12", not a
            // single id.
            param.BillNumberID = billnumberid;
            // The operator id comes from the session, so each provider is tied to the signed-in
            // user.
            param.OperatorID = SessionManager.EID;
            // GetDataSource sets the same ExecSql value, so grids built now and grids loaded later
            // by the client use the same setting.
            param.ExecSql = "Web_SelectQueryBill";
            //上游取过一次数据之后就不需要再取了
            if (fristNumber == 0)
            {
                // Groups after the first keep whatever firstSkipQuery default
                // JoinBillQueryPageParam has.
                param.firstSkipQuery = false;
            }

            // The provider is built before the switch, so an unlisted type still creates one,
            // which the default branch then drops.
            JoinBillQueryDataProvider provider = new JoinBillQueryDataProvider(param);
            // The switch is on the raw int type. Each case's key suffix must match a key reset in
            // VisibleInit for the view to find it there.
            switch (billtype)
            {
                #region 这里是有一据的数据填充
                //销售订单
                case (int)BillType.SALEORDER_VCHTYPE:
                    // Sale orders can be linked in either direction, so the prefix comes from
                    // isUp.
                    this.Context[upOrDown + "SaleOrderDataSource"] = provider;
                    break;
                //采购订单
                case (int)BillType.BUYORDER_VCHTYPE:
                    this.Context[upOrDown + "BuyOrderDataSource"] = provider;
                    break;
                //组合品销售订单
                case (int)BillType.COMBINATION_ORDERBILL_VCHTYPE:
                    this.Context[upOrDown + "CombinOrderDataSource"] = provider;
                    break;

                //收款单
                case (int)BillType.GATHERING_VCHTYPE:
                    this.Context[upOrDown + "GatheringDataSource"] = provider;
                    break;

                //付款单
                case (int)BillType.PAYMENT_VCHTYPE:
                    this.Context[upOrDown + "PaymentDataSource"] = provider;
                    break;

                //预收单
                case (int)BillType.PREGATHER_VCHTYPE:
                    this.Context[upOrDown + "PreGatheringDataSource"] = provider;
                    break;

                //预付款
                case (int)BillType.PREPAY_VCHTYPE:
                    this.Context[upOrDown + "PrePaymentDataSource"] = provider;
                    break;

                //采购送检
                case (int)BillType.BuyPc:
                    this.Context[upOrDown + "BuyPcDataSource"] = provider;
                    break;

                //出库费用分摊单
                case 206:
                    // Unlike the other cases, this one ignores isUp and always uses the Down key.
                    this.Context["DownOUTSharedBillDataSource"] = provider;
                    break;

                //销售出库单
                case (int)BillType.SALE_VCHTYPE:
                    this.Context[upOrDown + "SaleDataSource"] = provider;
                    break;

                //采购退货单
                case (int)BillType.BUYBACK_VCHTYPE:
                    this.Context[upOrDown + "BuyBackDataSource"] = provider;
                    break;

                //零售单
                case (int)BillType.RETAILSALE_VCHTYPE:
                    this.Context[upOrDown + "RetailDataSource"] = provider;
                    break;

                //销售退货
                case (int)BillType.SALEBACK_VCHTYPE:
                    this.Context[upOrDown + "SaleBackDataSource"] = provider;
                    break;

                //组合品销售出库单                
                case (int)BillType.COMBINATION_SALEBILL_VCHTYPE:
                    this.Context[upOrDown + "CombinSaleDataSource"] = provider;
                    break;

                //组合品销售退货               
                case (int)BillType.COMBINATION_SALEBACKBILL_VCHTYPE:
                    // This shares the CombinSaleDataSource key with combined sale out. When both
                    // types are linked in one direction, the one handled later replaces the
                    // earlier provider.
                    this.Context[upOrDown + "CombinSaleDataSource"] = provider;
                    break;

                //采购入库单
                case (int)BillType.BUY_VCHTYPE:
                    this.Context[upOrDown + "BuyDataSource"] = provider;
                    break;

                //零售退货单
                case (int)BillType.RetailBackBill:
                    this.Context[upOrDown + "RetailBackDataSource"] = provider;
                    break;

                //销售换货单
                case (int)BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                    this.Context[upOrDown + "SaleGoodsExchangeDataSource"] = provider;
                    break;

                //采购换货单
                case (int)BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                    this.Context[upOrDown + "BuyGoodsExchangeDataSource"] = provider;
                    break;

                //采购发票
                case (int)BillType.INVOICE_BUY_VCHTYPE:
                    // Buy and sale invoices get separate keys here, BuyInVoiceDataSource and
                    // SaleInVoiceDataSource.
                    this.Context[upOrDown + "BuyInVoiceDataSource"] = provider;
                    break;

                //销售发票
                case (int)BillType.INVOICE_SALE_VCHTYPE:
                    this.Context[upOrDown + "SaleInVoiceDataSource"] = provider;
                    break;

                //询价单
                case (int)BillType.PRICEQUERY_VCHTYPE:
                    this.Context[upOrDown + "AskPriceDataSource"] = provider;
                    break;

                //报价单
                case (int)BillType.PRICERESPONSE_VCHTYPE:
                    this.Context[upOrDown + "PriceResponseDataSource"] = provider;
                    break;

                //请购单
                case (int)BillType.BUYREQUESTBILL_VCHTYPE:
                    this.Context[upOrDown + "BuyRequestDataSource"] = provider;
                    break;

                //同价调拨
                case (int)BillType.ALLOT_VCHTYPE:
                    this.Context[upOrDown + "AllotDataSource"] = provider;
                    break;

                //变价调拨
                case (int)BillType.PRICE_ALLOT_VCHTYPE:
                    this.Context[upOrDown + "AllotPriceDataSource"] = provider;
                    break;
                //调拨申请单
                case (int)BillType.ALLOT_APPLY_VCHTYPE:
                    this.Context[upOrDown + "AllotApplyDataSource"] = provider;
                    break;
                //调拨退回单
                case (int)BillType.ALLOT_BACK_VCHTYPE:
                    this.Context[upOrDown + "AllotBackDataSource"] = provider;
                    break;
                //生产任务
                case (int)BillType.SELFMADE_TASKBILL_VCHTYPE:
                    this.Context[upOrDown + "SelfMadeOrderDataSource"] = provider;
                    break;
                //委外加工任务
                case (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE:
                    this.Context[upOrDown + "SubcontractOrderDataSource"] = provider;
                    break;
                //委外完工验收单
                case (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE:
                    this.Context[upOrDown + "SubcontractReceiveDataSource"] = provider;
                    break;

                //委外完工退货单
                case (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE:
                    this.Context[upOrDown + "SubcontractBackDataSource"] = provider;
                    break;
                #endregion
                // Unlisted types get no provider, even though GetUpDownBillType may already have
                // set their Up or Down flag to true.
                default:
                    break;
            }
        }

        #region 获取GridData
        /// <summary>
        /// 获取指定单据的关联查询数据
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetDataSource(string BillNumberID, int BillType)
        {

            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                JoinBillQueryPageParam param = new JoinBillQueryPageParam();
                // BillNumberID can be one id or a comma-joined list, as GetOneGridData passes,
                // e.g. "10,12".
                param.BillNumberID = BillNumberID;
                param.BillType = BillType;
                // Here firstSkipQuery is always false, whereas GetDataSourceMain clears it only
                // for index 0.
                param.firstSkipQuery = false;
                param.OperatorID = SessionManager.EID;
                param.ExecSql = "Web_SelectQueryBill";
                JoinBillQueryDataProvider dafaProvider = new JoinBillQueryDataProvider(param);
                // Returns whatever provider GetQuery(false) produces, built from the parameters
                // above.
                return dafaProvider.GetQuery(false);
            }

        }


        /// <summary>
        /// 获取某一类上游或下游单据的表格数据
        /// </summary>
        /// <param name="parentBillInfo"></param>
        /// <param name="queryBillType"></param>
        /// <param name="isUpOrDown"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetOneGridData(PageParam.Selectors.SelectQueryBillPageParam parentBillInfo, int queryBillType, bool isUpOrDown)
        {
            // The links are read again from the procedure instead of from upDic or downDic.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@BillNumberID", parentBillInfo.BillNumberID);
                p.Add("@BillType", parentBillInfo.BillType);
                var updowndata = ctx.QueryDataTable("Web_SelectQueryBill_CheckUpAndDown", p, null, null, CommandType.StoredProcedure, true);
                StringBuilder sb = new StringBuilder();
                // These are declared outside the loop and keep the values of the last row
                // processed.
                int billType = 0;
                long billNumberID = 0;
                int upOrDown = 0;
                foreach (DataRow dr in updowndata.AsEnumerable())
                {
                    billType = dr.Field<int>("BillType");
                    // Rows of other bill types are skipped before their id and direction are read.
                    if (queryBillType == billType)
                    {
                        billNumberID = dr.Field<long>("BillNumberID");
                        // UpOrDown is read only for rows of the requested type.
                        upOrDown = dr.Field<int>("UpOrDown");
                        // Direction values other than 0 and 1 are matched by neither branch here,
                        // though GetUpDownBillType counts them as downstream.
                        if ((isUpOrDown && upOrDown == 0) || (!isUpOrDown && upOrDown == 1))
                        {
                            // Each match adds a comma before its id, e.g. ids 10 and 12 build
                            // ",10,12". The same id can appear twice if the procedure returns it
                            // twice.
                            sb.Append("," + billNumberID);
                        }
                    }
                }
                
                // Returns null rather than an empty table when no linked bill matches, so the
                // client must handle null.
                if (sb.Length == 0)
                {
                    return null;
                }
                // Removes the leading comma, e.g. ",10,12" becomes "10,12".
                return GetDataSource(sb.ToString().TrimStart(','), queryBillType);
            }
        }
        #endregion
    }
}
