/*
 * Exposes one tenant's price-tracking options, which are read from a hash held in AppCache under
 * the PriceTrack key. Every property goes through Setting, which looks the hash up again for the
 * current session's tenant on each access, and then reads one lowercased key from it. Two list
 * properties turn integer flags into the bill types that take part in sale or purchase price
 * tracking. The boolean properties expose the same flags one at a time. InvalidateCache removes
 * the cached entry, either for the session's account and company or for ids the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor;
namespace TelriDor.Web.Config
{
    /// <summary>
    /// The class holds no state of its own. Reading SalePriceTrackBills makes nine Setting lookups
    /// and BuyPriceTrackBills makes eight, one for each flag checked.
    /// </summary>
    public static class PriceTrackSetting
    {
        /// <summary>
        /// The same key text is used both to read the entry and to remove it, so both come from
        /// this one property.
        /// </summary>
        public static string Key { get { return ClientCacheKeyItems.PriceTrack.ToString(); } }

        static PriceTrackSetting()
        {

        }

        public static IHashObject Setting
        {
            get
            {
                // The tenant is taken from a new UserContext on every call, so the result always
                // follows the session that is active at the time of the read.
                var data = AppCache.Get(Key, new TelriDor.Runtime.Session.UserContext().ToSessionTenant());
                if (data == null)
                {
                    // On a miss, the empty hash built here is returned without being stored, so
                    // every lookup below finds no key. The Version stamp is set but is not read
                    // again in this getter.
                    data = new CacheDataResult();
                    data.Data = new HashObject();
                    data.Version = DateTime.Now;
                }
                // The as cast gives null instead of throwing when the cached Data is not an
                // IHashObject.
                return data.Data as IHashObject;
            }
        }
        /// <summary> 变更服务器配置信息后需更新缓存数据 </summary>
        public static void InvalidateCache()
        {
            // The account and company come from SessionManager, so this overload relies on a
            // current session.
            AppCache.CacheMgrs?.Remove(Key, 0, SessionManager.AccountId(), SessionManager.CompanyID);
        }
        /// <summary>
        /// Callers with no session supply the account and company themselves. The other arguments
        /// are the same as in the session overload.
        /// </summary>
        public static void InvalidateCache(int tenantId, long companyID)
        {
            AppCache.CacheMgrs?.Remove(Key, 0, tenantId, companyID);
        }
        #region 所有设置项

        #region 采购价格跟踪

        /// <summary>
        /// 采购价格策略 0-最近一次采购价 1-最高采购价  2-最低采购价
        /// </summary>
        public static int BuyBtypeFlag
        {
            // No fallback value is passed to GetValue here, or in the other int properties below.
            get
            {
                // Every key here is looked up lowercased, so stored keys must be lowercase.
                return Setting.GetValue<int>("BuyBtypeFlag".ToLower());
            }
        }

        #endregion

        #region 销售价格跟踪

        /// <summary>
        /// Same lowercase-key lookup as BuyBtypeFlag.
        /// </summary>
        public static int salepricetrack
        {
            get
            {
                // The literal is already lowercase, so ToLower leaves it unchanged and the stored
                // key must be exactly "salepricetrack".
                return Setting.GetValue<int>("salepricetrack".ToLower());
            }
        }

        public static int buypricetrack
        {
            get
            {
                // The key is read as "buypricetrack". The int value is returned as stored, not
                // turned into a bool.
                return Setting.GetValue<int>("buypricetrack".ToLower());
            }
        }

        public static int enableentrustprocessingpricetracking
        {
            get
            {
                // The key is read as "enableentrustprocessingpricetracking". This value is not one
                // of the flags that either bill list checks.
                return Setting.GetValue<int>("enableentrustprocessingpricetracking".ToLower());
            }
        }

        /// <summary>
        /// 当前客户最近一次销售记录价格 0-直接加载当前商品预设价格 1-最近一次销售价格衡量
        /// </summary>
        public static int SaleBtypeFlag
        {
            get
            {
                // "SaleBtypeFlag" lowercases to "salebtypeflag". A stored value of 1 selects the
                // last-sale-price option described above.
                return Setting.GetValue<int>("SaleBtypeFlag".ToLower());
            }
        }
        #endregion

        #region  查询业务类别最近单价设置

        public static int RecentlyPriceTrack
        {
            get
            {
                // The key is read as "recentlypricetrack".
                return Setting.GetValue<int>("RecentlyPriceTrack".ToLower());
            }
        }

        public static int BuyPriceTrackField
        {
            get
            {
                // The key is read as "buypricetrackfield". The number is returned raw, and no
                // mapping to a field happens here.
                return Setting.GetValue<int>("BuyPriceTrackField".ToLower());
            }
        }

        public static int SalePriceTrackField
        {
            get
            {
                // The key is read as "salepricetrackfield", in the same way as the purchase field
                // above.
                return Setting.GetValue<int>("SalePriceTrackField".ToLower());
            }
        }

        /// <summary>
        /// 销售价格 计算单据值 0-不计算 1-计算
        /// </summary>
        public static List<BillType> SalePriceTrackBills
        {
            get
            {
                // List order follows the order of the checks. Each flag counts as on for any
                // non-zero value.
                List<BillType> result = new List<BillType>();
                // Example: quotepricebill=1, retailbill=3 and commissionbill6=1, with every other
                // flag 0, gives [PRICERESPONSE_VCHTYPE, RETAILSALE_VCHTYPE,
                // COMMISSION_SALE_BACK_VCHTYPE].
                if (Setting.GetValue<int>("QuotePriceBill".ToLower()) != 0)
                {
                    result.Add(BillType.PRICERESPONSE_VCHTYPE);
                }
                if (Setting.GetValue<int>("SaleOrderBill".ToLower()) != 0)
                {
                    result.Add(BillType.SALEORDER_VCHTYPE);
                }
                // Gated by "salebill" and adds BillType.SALEBACK_VCHTYPE. The Sale property below reads
                // the same key.
                if (Setting.GetValue<int>("SaleBill".ToLower()) != 0)
                {
                    result.Add(BillType.SALEBACK_VCHTYPE);
                }
                if (Setting.GetValue<int>("RetailBill".ToLower()) != 0)
                {
                    result.Add(BillType.RETAILSALE_VCHTYPE);
                }
                if (Setting.GetValue<int>("SaleBackBill".ToLower()) != 0)
                {
                    result.Add(BillType.SALEBACK_VCHTYPE);
                }
                // CommissionBill5/6/7 map to CommissionBill571/572/573. The boolean properties
                // below use the same keys.
                if (Setting.GetValue<int>("CommissionBill5".ToLower()) != 0)
                {
                    result.Add(BillType.COMMISSION_SALE_SEND_VCHTYPE);
                }
                if (Setting.GetValue<int>("CommissionBill6".ToLower()) != 0)
                {
                    result.Add(BillType.COMMISSION_SALE_BACK_VCHTYPE);
                }
                if (Setting.GetValue<int>("CommissionBill7".ToLower()) != 0)
                {
                    result.Add(BillType.COMMISSION_SALE_GATHERING_VCHTYPE);
                }
                if (Setting.GetValue<int>("SaleGoodsExchangeBills".ToLower()) != 0)
                {
                    result.Add(BillType.SALEGOODS_EXCHANGE_VCHTYPE);
                }
                // A new list is built on each read, so a caller that changes it does not change
                // the settings. When all flags are 0 the list is empty, not null.
                return result;
            }
        }
        
        /// <summary>
        /// 采购价格 计算单据值 0-不计算 1-计算
        /// </summary>
        public static List<BillType> BuyPriceTrackBills
        {
            get
            {
                List<BillType> result = new List<BillType>();
                // Same rule as the sale list: a non-zero flag adds the bill type in check order.
                if (Setting.GetValue<int>("AskPriceBill".ToLower()) != 0)
                {
                    // Example: buybill=1 and commissionbill3=2 gives [BUY_VCHTYPE,
                    // COMMISSION_BUY_GATHERING_VCHTYPE]. Values other than 1 count as on too.
                    result.Add(BillType.PRICEQUERY_VCHTYPE);
                }
                if (Setting.GetValue<int>("BuyOrderBill".ToLower()) != 0)
                {
                    result.Add(BillType.BUYORDER_VCHTYPE);
                }
                if (Setting.GetValue<int>("BuyBill".ToLower()) != 0)
                {
                    result.Add(BillType.BUY_VCHTYPE);
                }
                if (Setting.GetValue<int>("BuyBackBill".ToLower()) != 0)
                {
                    result.Add(BillType.BUYBACK_VCHTYPE);
                }
                if (Setting.GetValue<int>("BuyGoodsExChangeBill".ToLower()) != 0)
                {
                    result.Add(BillType.BUYGOODS_EXCHANGE_VCHTYPE);
                }
                // CommissionBill1/2/3 map to CommissionBill541/542/543.
                if (Setting.GetValue<int>("CommissionBill1".ToLower()) != 0)
                {
                    result.Add(BillType.COMMISSION_BUY_SEND_VCHTYPE);
                }
                if (Setting.GetValue<int>("CommissionBill2".ToLower()) != 0)
                {
                    result.Add(BillType.COMMISSION_BUY_BACK_VCHTYPE);
                }
                if (Setting.GetValue<int>("CommissionBill3".ToLower()) != 0)
                {
                    result.Add(BillType.COMMISSION_BUY_GATHERING_VCHTYPE);
                }
                // As with the sale list, every read returns a new list, and it is empty when no
                // flag is set.
                return result;
            }
        }

        #region 各单据简略值
        /// <summary>
        /// Each flag below reads the same key as the matching entry in the lists above, so the two
        /// stay consistent.
        /// </summary>
        public static bool PriceRespone
        {
            get
            {
                // The property is named PriceRespone, but it reads the "quotepricebill" key that
                // gates PRICERESPONSE_VCHTYPE.
                return Setting.GetValue<int>("QuotePriceBill".ToLower()) != 0;
            }
        }

        public static bool SaleOrder
        {
            get
            {
                return Setting.GetValue<int>("SaleOrderBill".ToLower()) != 0;
            }
        }

        public static bool Sale
        {
            get
            {
                // This reads "salebill", the same key as the third check in SalePriceTrackBills.
                return Setting.GetValue<int>("SaleBill".ToLower()) != 0;
            }
        }

        public static bool RetailSale
        {
            get
            {
                // This reads "retailbill", which gates RETAILSALE_VCHTYPE in the sale list.
                return Setting.GetValue<int>("RetailBill".ToLower()) != 0;
            }
        }

        public static bool SaleBack
        {
            get
            {
                // This reads "salebackbill", which is the fifth check in the sale list.
                return Setting.GetValue<int>("SaleBackBill".ToLower()) != 0;
            }
        }

        /// <summary>
        /// Same key as CommissionBill571 in SalePriceTrackBills.
        /// </summary>
        public static bool CommissionSaleSend
        {
            get
            {
                return Setting.GetValue<int>("CommissionBill5".ToLower()) != 0;
            }
        }
        public static bool CommossionSaleBack
        {
            get
            {
                // This reads "commissionbill6", the same key that adds
                // COMMISSION_SALE_BACK_VCHTYPE.
                return Setting.GetValue<int>("CommissionBill6".ToLower()) != 0;
            }
        }

        public static bool CommissionSaleGathering
        {
            get
            {
                // This reads "commissionbill7", the same key that adds
                // COMMISSION_SALE_GATHERING_VCHTYPE.
                return Setting.GetValue<int>("CommissionBill7".ToLower()) != 0;
            }
        }

        public static bool SaleGoodsExchange
        {
            get
            {
                // The stored key is plural, "salegoodsexchangebills", unlike the singular
                // purchase-side key.
                return Setting.GetValue<int>("SaleGoodsExchangeBills".ToLower()) != 0;
            }
        }



        public static bool PriceQuery
        {
            get
            {
                // PriceQuery reads "askpricebill", which gates PRICEQUERY_VCHTYPE in the purchase
                // list.
                return Setting.GetValue<int>("AskPriceBill".ToLower()) != 0;
            }
        }

        public static bool BuyOrder
        {
            get
            {
                return Setting.GetValue<int>("BuyOrderBill".ToLower()) != 0;
            }
        }

        public static bool Buy
        {
            get
            {
                // This reads "buybill", which gates BUY_VCHTYPE.
                return Setting.GetValue<int>("BuyBill".ToLower()) != 0;
            }
        }

        public static bool BuyBack
        {
            get
            {
                // This reads "buybackbill", which gates BUYBACK_VCHTYPE.
                return Setting.GetValue<int>("BuyBackBill".ToLower()) != 0;
            }
        }

        public static bool BuyGoodsExchange
        {
            get
            {
                // "BuyGoodsExChangeBill" lowercases to "buygoodsexchangebill", so the mixed case
                // in the source has no effect on the lookup.
                return Setting.GetValue<int>("BuyGoodsExChangeBill".ToLower()) != 0;
            }
        }


        /// <summary>
        /// Same key as CommissionBill541 in BuyPriceTrackBills.
        /// </summary>
        public static bool CommissionBuySend
        {
            get
            {
                return Setting.GetValue<int>("CommissionBill1".ToLower()) != 0;
            }
        }
        public static bool CommissionBuyBack
        {
            get
            {
                // This reads "commissionbill2", the same key that adds
                // COMMISSION_BUY_BACK_VCHTYPE.
                return Setting.GetValue<int>("CommissionBill2".ToLower()) != 0;
            }
        }

        public static bool CommissionBuyGathering
        {
            get
            {
                // This reads "commissionbill3", the same key that adds
                // COMMISSION_BUY_GATHERING_VCHTYPE.
                return Setting.GetValue<int>("CommissionBill3".ToLower()) != 0;
            }
        }

        /// <summary>
        /// The transfer-out and transfer-in flags are not part of either bill list.
        /// </summary>
        public static bool DBCKPriceTrack
        {
            get
            {
                // Any non-zero value turns tracking on for this flag.
                return Setting.GetValue<int>("dbckpricetrack".ToLower()) != 0;
            }
        }
        public static bool DBRKPriceTrack
        {
            get
            {
                // This reads "dbrkpricetrack" with the same non-zero rule as the flag above.
                return Setting.GetValue<int>("dbrkpricetrack".ToLower()) != 0;
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
