/*
 * Sets up the sales or purchase reconciliation query page. NType "0" selects the sales variant,
 * and any other value, including null, selects purchase. Initialize first fills panel flags,
 * default dates, the business-unit scope and the currency list through BindData. It then adds a
 * BillDzQueryDataProvider, built from the same page parameters, for the grid, plus display
 * switches taken from user settings. GetPageInfo picks the page ID and title by the same NType
 * test, and GetLoadUrl lets the client fetch a bill's load URL.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;


namespace TelriDor.Web.ReportModules.Arap.BillDzQuery
{
    [NeedLogin]
    public class BillDzQuery : ReportBaseController<BillDzQueryPageParam>
    {
        public BillDzQuery()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            BindData();

            Context["ntype"] = pageParams.NType;
            Context["DataSource"] = new BillDzQueryDataProvider(pageParams);
            //根据组合商品开关，隐藏或显示网格中组合数量与单价字段
            Context["showCombination"] = UserConfigSetting.CombinAtionProduct;
            Context["showStype"] = UserConfigSetting.IfSType;
            if (pageParams.NType == "0")
            {
                Context["title"] = "销售对账查询";
            }
            else
            {
                Context["title"] = "采购对账查询";
            }

        }

        public override ReportPageInfo GetPageInfo()
        {
            if (pageParams.NType == "0")
            {
                return new ReportPageInfo()
                {
                    PageID = " LIMIT_SALE_QUERYACCOUNT",
                    PageTitle = "销售对账查询"
                };
            }
            return new ReportPageInfo()
            {
                PageID = " LIMIT_BUY_QUERYACCOUNT",
                PageTitle = "采购对账查询"
            };
        }

        private void BindData()
        {
            if (pageParams.NType == "0")
            {
                Context["showxspanel"] = true;
                Context["showcgpanel"] = false;
            }
            else
            {
                Context["showxspanel"] = false;
                Context["showcgpanel"] = true;
            }
            Context["startdate"] = UserConfigSetting.NowDate;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Scope code for the business-unit selector: 3 when the setting covers all units,
            // otherwise 1 on the sales page and 2 on the purchase page. For example, BtypeAll
            // false with NType "1" gives 2.
            int btypeall = 1;
            if (UserConfigSetting.BtypeAll)
            {
                btypeall = 3; //往来单位全部结转
            }
            else
            {
                if (pageParams.NType == "0")  //销售
                {
                    btypeall = 1;//客户
                }
                else
                {
                    btypeall = 2;//供应商
                }
            }
            Context["btypeall"] = btypeall;
            Context["jsitems"] = VersionInfo.IsS6Version() ? "9=全部,0=无,1=按单结算,2=按商品结算" : "9=全部,0=无,1=按单结算,2=按商品结算";

            Context["accurrency"] = GetAC_CURRENCY();
        }

        private IHashObjectList GetAC_CURRENCY()
        {
            for (int i = 0; i < 3; i++)
            {
                using (var dbContext = CreateDbContext(""))
                {
                    var dt = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM AC_CURRENCY",
                        null);
                    dt.Insert(0, new HashObject
                                {
                                    {"cid", 0},
                                    {"cfullname", "所有币种"}
                                });
                }

            }

            // The result table gets an extra first row with cid 0 and the all-currencies caption.
            // The data provider treats Cid 0 as "no single currency chosen" when it decides which
            // foreign-currency totals to sum.
            using (var dbContext = CreateDbContext(""))
            {
                var dt = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM AC_CURRENCY",
                    null);
                dt.Insert (0, new HashObject
                            {
                                {"cid", 0},
                                {"cfullname", "所有币种"}
                            });
                return dt;
            }
        }

        /// <summary>
        /// Callable from client-side Ajax. It only passes the bill type on to SelectorUtilsService
        /// and returns its result.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
