/*
 * Builds the list of units that the unit conversion page shows for one product, and stores it in
 * Context["list"] along with a codeVisible flag. If the request carries nofloat, InitContext reads
 * three things from the database: the store's price type, the VIP card's discount type and the
 * bill type's price-tracking setup. From these it assembles one SQL query that returns a row per
 * unit, with fallback prices, VIP columns and, where tracking applies, tracked prices. Without
 * nofloat, SetMoreUnitData filters unit rows the request already supplied, and no query runs.
 * Every query in the database path shares one SqlDbParameters set, which grows as each step adds
 * its parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Domain;
using JalviTec.Standard;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base
{
    /// <summary>
    /// Page reached only through login, whose whole job is to fill Context with the unit list and
    /// the code-column flag during Initialize.
    /// </summary>
    [NeedLogin]
    public class UnitConvertSet : Page
    {
        public override void Initialize()
        {
            // The base page setup runs first, and then this page's Context values are filled in.
            base.Initialize();
            InitContext();
        }

        private void InitContext()
        {
            // The code column is visible only when double units are on and the extended entry code
            // is off; any other combination hides it.
            this.Context["codeVisible"] = (UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT);
            
            // Only the presence of the nofloat key picks the database path. A request with nofloat
            // present but blank still queries the database, though noFloatString stays empty, so
            // floating-rate units are kept.
            if (pageParams.ContainsKey("nofloat"))
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // This one parameter set is reused by every query below, so each later query
                    // also receives all the parameters added before it.
                    var dbParameters = new SqlDbParameters();
                    // sid is read as an int with no default here, while @sidText further down
                    // reads the same key as a string defaulting to "1".
                    dbParameters.Add("@sid", pageParams.GetValue<int>("sid"));
                    // A PriceType of 1 ties the store-price joins built below to the requested
                    // store; any other value leaves them unfiltered by store.
                    int iSPPtype = dbContext.ExecuteScalar<int>("SELECT PriceType FROM bas_stype WHERE SID = @sid", dbParameters);

                    dbParameters.Add("@vipCardCode", pageParams.GetValue<string>("vipcardno", ""));
                    // TOP 1 caps this at one row, so the check below only separates "card found"
                    // from "no card found".
                    var vipDs = dbContext.QueryDataTable(@"SELECT TOP 1
                                                                b.discounttype ,
                                                                b.cardtypediscount
                                                        FROM    dbo.Bas_VipCard a
                                                                LEFT JOIN dbo.Bas_VipCardType b ON a.VipCardTypeId = b.VipCardTypeId
                                                        WHERE   a.VipCardCode = @vipCardCode", dbParameters, null, null, System.Data.CommandType.Text, true);
                    // With no matching card these stay 0, and the VIP columns below then fall to
                    // their plain default of zeros.
                    int iDiscode = 0;
                    decimal dSingleDisCode = 0;
                    if (vipDs.Rows.Count == 1)
                    {
                        iDiscode = Convert.ToInt32(vipDs.Rows[0]["discounttype"]);
                        // Only discount type 10 carries a card-level discount rate; the other
                        // types read their value from the VipGoods columns instead.
                        if (iDiscode == 10)
                        {
                            dSingleDisCode = Convert.ToDecimal(vipDs.Rows[0]["cardtypediscount"]);
                        }
                    }
                    string spPriceString = "";
                    dbParameters.Add("@sidText", pageParams.GetValue<string>("sid", "1") ?? "");
                    // With price type 1, both the unit price table c and the BasePrice subquery
                    // are limited to the requested store; otherwise every store's rows can join.
                    if (iSPPtype == 1)
                    {
                        spPriceString = @" LEFT JOIN bas_PType_StypePrice c ON c.pid = p.pid  AND c.UID =put.UID AND c.sid= @sidText
                            LEFT JOIN  (
					            SELECT PreBuyPrice1,PreBuyPrice2,PreBuyPrice3,PreBuyPrice4,PreBuyPrice5,
						           PreSalePrice1,PreSalePrice2,PreSalePrice3,PreSalePrice4,PreSalePrice5,
						           PreSalePrice6,PreSalePrice7,PreSalePrice8,PreSalePrice9,PreSalePrice10,
						           pid
					            FROM bas_PType_Price WHERE isbaseunitid=1 AND sid=@sidText) BasePrice ON c.pid=BasePrice.pid";
                    }
                    else
                    {
                        spPriceString = @" LEFT JOIN bas_PType_StypePrice c ON c.pid = p.pid  AND c.UID =put.UID 
                            LEFT JOIN  (
					            SELECT PreBuyPrice1,PreBuyPrice2,PreBuyPrice3,PreBuyPrice4,PreBuyPrice5,
						            PreSalePrice1,PreSalePrice2,PreSalePrice3,PreSalePrice4,PreSalePrice5,
						            PreSalePrice6,PreSalePrice7,PreSalePrice8,PreSalePrice9,PreSalePrice10,
						            pid
					            FROM bas_PType_Price WHERE isbaseunitid=1
                            ) BasePrice ON c.pid=BasePrice.pid";
                    }
                    // This default holds when iDiscode is 0, which also means no card row was
                    // found.
                    string disCodeString = " 0 AS VipDiscount, 0 as VipPrice, ";
                
                    // Types matched by this list take the per-goods VIP price and leave the
                    // discount at 0.
                    if (ApplicationUtil.CheckExists(Convert.ToString(iDiscode), "5,6,7,,8,9"))
                    {
                        disCodeString = " 0 AS VipDiscount, s.VipPrice as VipPrice, ";
                    } else if (iDiscode == 10)
                    {
                        // The card discount goes into the SQL as a literal. For example, a
                        // cardtypediscount of 0.9 produces "0.9 AS VipDiscount, 0 as VipPrice, ".
                        disCodeString = dSingleDisCode + " AS VipDiscount, 0 as VipPrice, ";
                    } else if (iDiscode != 0)
                    {
                        // Any other nonzero type picks the numbered discount column. For example,
                        // iDiscode 3 produces "s.VipDiscount3 AS VipDiscount, 0 AS VipPrice, ".
                        disCodeString = " s.VipDiscount" + iDiscode + " AS VipDiscount, 0 AS VipPrice, ";
                    }
                    string sqlUnit = string.Empty;
                    if (!string.IsNullOrEmpty(pageParams.GetValue<string>("filter")))
                    {
                        dbParameters.Add("@filter", pageParams.GetValue<string>("filter"));
                        // The filter is matched anywhere inside the unit's user code or full name.
                        // When it is empty, no condition is added and every unit passes.
                        sqlUnit = " and (pu.usercode like '%' + @filter + '%' or pu.fullname like '%' + @filter + '%') ";
                    }

                    string sqlPtypeTrackTableName = string.Empty;
                    string btypeTracktrype = string.Empty;
                    // A value of -1 means price tracking does not apply, and that sends the query
                    // to the branch without tracking.
                    int btypeFlag = -1;
                    string currBtypeId = "";
                    dbParameters.Add("@billtype", pageParams.GetValue<string>("billtype") ?? "");
                    // Only the first setting row for the bill type with getsettype 2 is used; it
                    // names the tracking table and says whether the bill buys or sells.
                    var dtTrackSet = dbContext.QueryDataTable("select tracktablename,buysaletype from [bas_PriceTrackNameBillSet] where billtype=@billtype and getsettype=2",
                        dbParameters, null, null, System.Data.CommandType.Text, true);
                    if (dtTrackSet.Rows.Count >= 1)
                    {
                        sqlPtypeTrackTableName = dtTrackSet.Rows[0]["tracktablename"].ToString();
                        btypeTracktrype = dtTrackSet.Rows[0]["buysaletype"].ToString();
                        // buysaletype "1" takes the buy-side flag and "2" the sale-side flag. Any
                        // other value leaves btypeFlag at -1.
                        if (btypeTracktrype == "1")
                            btypeFlag = PriceTrackSetting.BuyBtypeFlag;
                        else if (btypeTracktrype == "2")
                            btypeFlag = PriceTrackSetting.SaleBtypeFlag;
                        // Flag 0 tracks against the bill's bid and flag 1 against dealbid. Any
                        // other flag leaves currBtypeId empty, so the tracking join matches only
                        // rows whose bid is empty.
                        if (btypeFlag == 0)
                        {
                            currBtypeId = pageParams.GetValue<string>("bid");
                        }
                        else if (btypeFlag == 1)
                        {
                            currBtypeId = pageParams.GetValue<string>("dealbid");
                        }
                    }
                    dbParameters.Add("@newptypeid", pageParams.GetValue<string>("newptypeid") ?? "");
                    // This parameter is always added, even when empty, because the tracking branch
                    // refers to @currBtypeId in its join.
                    dbParameters.Add("@currBtypeId", currBtypeId ?? "");
                    // nofloat asks for the fixed-rate units alone (RateType 0, as the moreunitdata list keeps):
                    // the page writes that condition itself, and no text of the request goes into the SQL
                    string noFloatString = string.IsNullOrWhiteSpace(pageParams.GetValue<string>("nofloat", "")) ? "" : " and put.RateType = 0 ";
                    // The tracking branch needs both a usable flag and a table name; if either is
                    // missing, the assist-table branch runs.
                    if (btypeFlag != -1 && !string.IsNullOrEmpty(sqlPtypeTrackTableName))
                    {
                        // Each PrePriceN and PreBuyPriceN uses the unit's own price from c when it
                        // is nonzero. Otherwise it scales the base-unit price by the unit rate.
                        // For example, a base PreSalePrice1 of 2.50 with UnitRate 12 becomes
                        // dbo.F_RoundPrice(30.00). A missing rate counts as 1, so the base unit
                        // keeps the base price. Placeholders {6}, {10}, {2} and {11} receive the
                        // store joins, the VIP columns, the rate filter and the name filter. {5}
                        // and {12} pin the tracking join to the cid and flag, and the tracking
                        // table's name is spliced in directly.
                        this.Context["list"] = dbContext.Select(string.Format(@"  select DISTINCT pu.UserCode,pu.FullName,put.RateType,put.uid,case when put.isbaseunitid = 1 then 1 else null end as isdefaultunit,put.EntryCode,isnull(put.UnitRate,1) as oldrate,
                                                                                    pt.discountrate as  discounttrack,
                                                                                    pt.discountprice as discountpricetrack,
                                                                                    pt.price as pricetrack,
                                                                                    0 AS RecPrice,
                                                                                    CASE WHEN ISNULL(c.PreSalePrice1,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice1,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice1 END AS PrePrice1,
			                                                            CASE WHEN ISNULL(c.PreSalePrice2,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice2,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice2 END AS PrePrice2,
			                                                            CASE WHEN ISNULL(c.PreSalePrice3,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice3,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice3 END AS PrePrice3,
			                                                            CASE WHEN ISNULL(c.PreSalePrice4,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice4,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice4 END AS PrePrice4,
			                                                            CASE WHEN ISNULL(c.PreSalePrice5,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice5,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice5 END AS PrePrice5,
			                                                            CASE WHEN ISNULL(c.PreSalePrice6,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice6,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice6 END AS PrePrice6,
			                                                            CASE WHEN ISNULL(c.PreSalePrice7,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice7,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice7 END AS PrePrice7,
			                                                            CASE WHEN ISNULL(c.PreSalePrice8,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice8,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice8 END AS PrePrice8,
			                                                            CASE WHEN ISNULL(c.PreSalePrice9,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice9,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice9 END AS PrePrice9,
			                                                            CASE WHEN ISNULL(c.PreSalePrice10,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice10,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice10 END AS PrePrice10,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice1,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice1,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice1 END AS PreBuyPrice1,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice2,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice2,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice2 END AS PreBuyPrice2,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice3,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice3,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice3 END AS PreBuyPrice3,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice4,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice4,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice4 END AS PreBuyPrice4,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice5,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice5,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice5 END AS PreBuyPrice5,
			                                                                        ISNULL(c.RetailPrice,0) as PrePrice11,
			                                                                        ISNULL(c.TopSalePrice,0) as PrePrice12,
			                                                                        ISNULL(c.LowSalePrice,0) as PrePrice13,
			                                                                        ISNULL(c.TopBuyPrice,0) as PreBuyPrice6,
			                                                                        ISNULL(c.RetailPrice,0) as PreBuyPrice7,
                                                                                    {10}
                                                                                    PromotePrice = 0
                                                                        from bas_PType_price as put
                                                                        join bas_PType_Unit as pu on pu.UId=put.UId
                                                                        left join bas_ptype p on put.pid = p.pid
                                                                        {6}
                                                                        left join " + sqlPtypeTrackTableName + @"  pt on put.pid = pt.pid and put.Uid = pt.uid and pt.bid = @currBtypeId and pt.sid = @sidText and pt.cid = '{5}'  and pt.btypeflag = {12}
                                                                        left join Bas_VipGoods s ON 1=1 and s.UID = p.saleunitid
                                                                        where p.pid=@newptypeid and put.isuse=1 {2} {11}-- and  put.uid={1}", pageParams.GetValue<string>("newptypeid"), pageParams.GetValue<int>("unitid", 1), noFloatString, currBtypeId, pageParams.GetValue<string>("sid", "1"), pageParams.GetValue<int>("cid", 0), spPriceString, pageParams.GetValue<string>("billdate", DateTime.Now.ToString()),
                                                                        pageParams.GetValue<string>("kid", ""), pageParams.GetValue<string>("eid", ""), disCodeString, sqlUnit, btypeFlag), dbParameters, null, null, System.Data.CommandType.Text, true);
                    }
                    else
                    {

                        // This branch has no tracking table, so its track columns are constant
                        // zeros. Units are limited by the assist table instead of put.isuse.
                        // Because ua.IsUse=1 sits in the WHERE clause, a unit with no assist row
                        // is dropped even though ua is left-joined. This branch also returns
                        // UnitRate, which the tracking branch does not.
                        this.Context["list"] = dbContext.Select(string.Format(@"  select DISTINCT pu.UserCode,pu.FullName,put.RateType,put.UnitRate,case when put.isbaseunitid = 1 then 1 else null end as isdefaultunit,put.Uid,put.EntryCode,isnull(put.UnitRate,1) as oldrate,
                                                                                    0 as discounttrack,
                                                                                    0 as discountpricetrack,
                                                                                    0 as pricetrack,
                                                                                    0 AS RecPrice,
                                                                                    CASE WHEN ISNULL(c.PreSalePrice1,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice1,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice1 END AS PrePrice1,
			                                                            CASE WHEN ISNULL(c.PreSalePrice2,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice2,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice2 END AS PrePrice2,
			                                                            CASE WHEN ISNULL(c.PreSalePrice3,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice3,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice3 END AS PrePrice3,
			                                                            CASE WHEN ISNULL(c.PreSalePrice4,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice4,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice4 END AS PrePrice4,
			                                                            CASE WHEN ISNULL(c.PreSalePrice5,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice5,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice5 END AS PrePrice5,
			                                                            CASE WHEN ISNULL(c.PreSalePrice6,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice6,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice6 END AS PrePrice6,
			                                                            CASE WHEN ISNULL(c.PreSalePrice7,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice7,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice7 END AS PrePrice7,
			                                                            CASE WHEN ISNULL(c.PreSalePrice8,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice8,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice8 END AS PrePrice8,
			                                                            CASE WHEN ISNULL(c.PreSalePrice9,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice9,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice9 END AS PrePrice9,
			                                                            CASE WHEN ISNULL(c.PreSalePrice10,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreSalePrice10,0)*ISNULL(put.UnitRate,1)) ELSE c.PreSalePrice10 END AS PrePrice10,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice1,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice1,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice1 END AS PreBuyPrice1,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice2,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice2,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice2 END AS PreBuyPrice2,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice3,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice3,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice3 END AS PreBuyPrice3,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice4,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice4,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice4 END AS PreBuyPrice4,
			                                                            CASE WHEN ISNULL(c.PreBuyPrice5,0)=0 THEN dbo.F_RoundPrice(ISNULL(BasePrice.PreBuyPrice5,0)*ISNULL(put.UnitRate,1)) ELSE c.PreBuyPrice5 END AS PreBuyPrice5,
			                                                                        ISNULL(c.RetailPrice,0) as PrePrice11,
			                                                                        ISNULL(c.TopSalePrice,0) as PrePrice12,
			                                                                        ISNULL(c.LowSalePrice,0) as PrePrice13,
			                                                                        ISNULL(c.TopBuyPrice,0) as PreBuyPrice6,
			                                                                        ISNULL(c.RetailPrice,0) as PreBuyPrice7,
                                                                                    {10}
                                                                                    PromotePrice = 0
                                                                        from bas_ptype_price as put
                                                                        join bas_ptype_unit as pu on pu.UId=put.UId
                                                                        left join bas_ptype p on put.pid = p.pid
                                                                        {6}
                                                                        left join Bas_VipGoods s ON 1=1  and s.uid = p.saleunitid
                                                                        LEFT JOIN dbo.Bas_PType_Unit_Assist ua ON ua.PID = put.PID AND ua.UId = put.UID
                                                                        where p.pid=@newptypeid and ua.IsUse=1 {2} {11} --and  put.UID={1} ", pageParams.GetValue<string>("newptypeid"), pageParams.GetValue<int>("unitid", 1), noFloatString, currBtypeId, pageParams.GetValue<string>("sid", "1"), pageParams.GetValue<int>("cid", 0), spPriceString, pageParams.GetValue<string>("billdate", DateTime.Now.ToString()),
                                                                        pageParams.GetValue<string>("kid", ""), pageParams.GetValue<string>("eid", ""), disCodeString, sqlUnit, btypeFlag), dbParameters, null, null, System.Data.CommandType.Text, true);
                    }
                }
            }
            else
            {
                // Without nofloat, the list comes from the unit rows sent in the request and no
                // database query runs.
                SetMoreUnitData();
            }


        }

        /// <summary>
        /// Rebuilds the list from the request's moreunitdata rows, keeping only fixed-rate units
        /// that match the text filter. The kept rows are the same objects that came in, not copies.
        /// </summary>
        private void SetMoreUnitData()
        {
            // moreunitdata is expected to be a list whose items can be cast to IHashObject; any
            // other item type fails at the cast in the loop.
            var rows = pageParams["moreunitdata"] as System.Collections.IList;

            var filter = pageParams.GetValue<string>("filter", "");
            System.Collections.IList newData = new HashObjectList();

            foreach (var arrayrow in rows)
            {
                var row = (IHashObject)arrayrow;
                // A row with no ratetype counts as "0" and is kept, while any other value, such as
                // "1", is dropped.
                if (row.GetValue<string>("ratetype", "0") == "0")
                {

                    // Matching uses string.Contains, which is case-sensitive, unlike the SQL LIKE
                    // in the database path. When the filter is empty, the check short-circuits and
                    // Contains is never called. For example, filter "BOX" keeps a row with
                    // fullname "BOX12" but not one with "box12".
                    if (string.IsNullOrEmpty(filter) || row.GetValue<string>("usercode").Contains(filter) || row.GetValue<string>("fullname").Contains(filter))
                    {
                        newData.Add(row);
                    }
                }
            }

            // The same Context key is used on both paths, so the page reads the list the same way
            // whichever source filled it.
            this.Context["list"] = newData;
        
        }
    }
}
