/*
 * Fills goods-stock DTOs in place, builds new bill headers, lists the bill types available under
 * the current settings, and looks up costing prices for goods. Each stock or price method opens
 * one connection from _dbConnectionFacotry, reuses it for every item, and returns the list it was
 * given or a list it built. Each NewBill overload first takes the first account currency row and
 * creates a header with NewGoodsBill. The overload that takes billparams then copies remembered
 * values from the previous bill, each under its own user setting. Department info, user-defined
 * defaults, an empty attachment list and the bill code are set last, so they see the final
 * employee and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System.Globalization;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, Galbenia.Dependency.ITransientDependency
    {
        #region 产品相关

        /// <summary>
        /// 获取指定仓库，指定商品的及时库存，并产品信息。（ptypeList 传入ExceptDate,KBaseID查询，），该值修改了ptypeList,修改点(客户端产生的)调用。
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(List<PtypeStockDto> ptypeList)
        {
            // A null list becomes a new empty list; an empty list is returned at once, without
            // opening a connection.
            var l = ptypeList ?? new List<PtypeStockDto>();
            if (l.Count <= 0) return l;

            using (var db = _dbConnectionFacotry.Create())
            {
                // Every DTO is changed in place on one shared connection, so the caller's objects
                // carry the results.
                foreach (var PS in ptypeList)
                {
                    // When account quantity display is off, no stock query runs; the quantity
                    // becomes 0 and the three unit-quantity texts become empty strings.
                    if (UserConfigSetting.PtypeAccountqty)
                        this.GetGoodsAllStocksQTYNotDate(db, PS);
                    else
                    {
                        PS.AccountQTY = 0;
                        PS.SaleUnitQTY =
                        PS.BuyUnitQTY =
                        PS.StockUnitQTY = string.Empty;
                    }
                    PS.VirtualStockQTY = 0M;//获取时清0在获取虚拟库存，防止上次获取，单据haskstock永远为true
                    // Virtual stock is fetched for every item, whether or not account quantities
                    // were queried.
                    this.GetVirtrualAllStockQtyNotDate(db, PS);
                }
            }

            // The same list instance that came in is returned, now filled in.
            return ptypeList;
        }
        /// <summary>
        /// 获取指定仓库，指定商品的虚拟库存。返回相同类
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsVirtualAllStockQty(List<PtypeStockDto> ptypeList)
        {
            // One connection serves all the items; each DTO gets its virtual stock in place.
            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var PS in ptypeList)
                {
                    this.GetVirtrualAllStockQty(db, PS);
                }
            }
            // The returned list is the argument itself, not a copy.
            return ptypeList;

        }

        #endregion

        #region Create Bill

        /// <summary>
        /// 新建一张单据（单据类型，业务员，经手人，仍然备料种类，仓库）
        /// </summary>
        /// <returns></returns>
        public BillHeaderDto NewBill(TelriDor.Web.Models.BillType billType)
        {
            //一、得到账户信息
            var account = GetAccountCurrency().FirstOrDefault();
            //二、得到单据信息
            var billHeader = NewGoodsBill(billType);
            //三、绑定关系及物理数据
            BindBillPhysicalData(billType, billHeader, account);

            // getDInfoByEID returns the header that the later steps work on, so the result is
            // assigned back.
            billHeader = getDInfoByEID(billHeader);//获取部门信息
            billHeader.FileIDList = "";//新弃单初始化附件信息
            // The bill code comes after binding and the department lookup, so it is built from the
            // completed header.
            billHeader.BillCode = GetBillCode(billHeader); //取单据条码
            //单据自定义 默认值赋值
            this.NewBillGetHeaderUserDefine(billType, null, billHeader);

            return billHeader;
        }
        /// <summary>
        /// 新建一张单据（单据类型，业务员，经手人，仍然备料种类，仓库）
        /// </summary>
        /// <returns></returns>
        public BillHeaderDto NewBill(TelriDor.Web.Models.BillType billType, bool ifini)
        {
            //一、得到账户信息
            var account = GetAccountCurrency().FirstOrDefault();
            //二、得到单据信息
            var billHeader = ifini ? NewGoodsBill(billType, true) : NewGoodsBill(billType);
            //三、绑定关系及物理数据
            billHeader.CID = account.CID;
            // This overload copies only the currency, rate, SysRow and BasisType from the account.
            // It does not bind physical data, look up the department or set a bill code; ifini
            // only picks which NewGoodsBill call is made.
            billHeader.Rate = account.Rate;
            billHeader.SysRow = account.SysRow;
            billHeader.BasisType = account.BasisType;
            return billHeader;
        }

        /// <summary>
        /// 新建一张单据(单据类型，业务员，经手人，仍然备料种类，仓库)
        /// </summary>
        /// <returns></returns>
        public BillHeaderDto NewBill(TelriDor.Web.Models.BillType billType, BillHeaderDto billparams)
        {
            //Ini初始化单据应将billparams置空
            _IsIni = billparams != null ? billparams.IsIni : false;
            //一、得到账户信息
            var account = GetAccountCurrency().FirstOrDefault();

            //二、得到单据信息
            var billHeader = NewGoodsBill(billType);

            //三、绑定关系及物理数据
            var ls = BindBillPhysicalData(billType, billHeader, account);
            //四、记忆数据重新赋值
            if (billparams != null)
            {
                //第一次改动重新生产日期
                if (UserConfigSetting.BillMemoryDate)
                {
                    // When date changes are restricted and the user is not an admin, the
                    // remembered date is dropped. The bill gets today's date as yyyy-MM-dd, or
                    // GetOneDayBeginData when _IsIni is set.
                    if (UserConfigSetting.AllowModBillDate != 1 && !UserInfoSetting.IsAdmin)
                    {
                        //会计不允许修改单据日期时，记忆日期时要把上次的单据日期赋回来
                        billHeader.BillDate = _IsIni ? GetOneDayBeginData() : DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                    }
                    else
                    {
                        // Users allowed to change the date keep the previous bill's date.
                        billHeader.BillDate = billparams.BillDate;
                    }

                    // The bill code is rebuilt here because the date it depends on may just have
                    // changed; it is built again at the end as well.
                    billHeader.BillCode = GetBillCode(billHeader); //取单据条码 根据单据重新获取单据条码
                }

                //往来账单位记忆
                if (UserConfigSetting.BillMemoryBtype && billType != BillType.WLCancelAfterVerification)
                {
                    // The business unit and the dealing unit are both copied from the previous
                    // bill.
                    billHeader.BID = billparams.BID;
                    billHeader.BFullName = billparams.BFullName;
                    billHeader.DealBID = billparams.DealBID;
                    billHeader.DealBName = billparams.DealBName;
                    //第三方任务报价单问题修改
                    if (!UserConfigSetting.UsedThirdPartyPay)
                    {
                        // Unless third-party payment is in use, the business unit is overwritten
                        // with the dealing unit, so BID and DealBID end up equal.
                        billHeader.BID = billparams.DealBID;
                        billHeader.BFullName = billparams.DealBName;
                    }
                    YSYFTotalDto xxaa;
                    // Sale bills and exhibition invoice bills read the N-prefixed totals from
                    // GetBtypeNArapInfo. Other bill types use GetBtypeArapInfo and copy its plain
                    // totals into the N-prefixed header fields.
                    if (billparams.BillType == TelriDor.Web.Models.BillType.SALE_VCHTYPE || billparams.BillType == TelriDor.Web.Models.BillType.会展开票)
                    {
                        // A null BID is passed as 0.
                        xxaa = GetBtypeNArapInfo(billparams.BID ?? 0, billparams.SID, billparams.CID, (int)billparams.BillType);//获取信用{应收款余额，预收款余额}
                        billHeader.NARTotal = xxaa.NARTotal;
                        billHeader.NAPTotal = xxaa.NAPTotal;
                        billHeader.NPreAPTotal = xxaa.NPreAPTotal;
                        billHeader.NPreARTotal = xxaa.NPreARTotal;
                        billHeader.NArApBalance = xxaa.NArapBalance;
                        billHeader.NApArBalance = xxaa.NAparBalance;
                    }
                    else
                    {
                        xxaa = GetBtypeArapInfo(billparams.BID ?? 0, billparams.SID, billparams.CID, (int)billparams.BillType);//获取{应收款余额，预收款余额}
                        billHeader.NARTotal = xxaa.ARTotal;
                        billHeader.NAPTotal = xxaa.APTotal;
                        billHeader.NPreAPTotal = xxaa.PreAPTotal;
                        billHeader.NPreARTotal = xxaa.PreARTotal;
                        billHeader.NArApBalance = xxaa.ArapBalance;
                        billHeader.NApArBalance = xxaa.NAparBalance;
                    }
                    //应向左移一位 应收应付新系统没有展示sk,fk,skye,fkye四个向右移一位修改
                    billHeader.ARTotal = xxaa.ARTotal;
                    billHeader.APTotal = xxaa.APTotal;
                    billHeader.PreAPTotal = xxaa.PreAPTotal;
                    billHeader.PreARTotal = xxaa.PreARTotal;
                    billHeader.ArApBalance = xxaa.ArapBalance;
                    billHeader.ApArBalance = xxaa.AparBalance;
                    // The dealing unit, not BID, decides the price type, the discount and the
                    // currency below; a value of 0 skips all of that.
                    int dealBID = (int)billHeader.DealBID;
                    if (dealBID != 0)
                    {
                        BtypePriceDto dt = GetBtypePrePriceNum(dealBID); //获取往来单位默认价格代码
                        // The bill type's integer value is matched against these arrays.
                        // Purchase-side types take the unit's buy price type and buy discount;
                        // sale-side types take the sale ones. Other types keep the defaults set
                        // earlier.
                        int[] BuyBillArray = new int[] { 204, 185, 301, 34, 6, 161, 126 }; //采购类单据数组（返点采购入库单）返点采购单新增
                        int[] SaleBillArray = new int[] { 184, 305, 215, 300, 313, 11, 45, 160, 139, 12, 46 };
                        BtypeDto B = GetBtypeInfo(dealBID);//获取往来单位信息
                        // The unit's currency and rate replace the account's only when its CID is
                        // positive.
                        if (B.CID > 0)
                        {
                            billHeader.CID = B.CID;
                            billHeader.Rate = B.Rate;
                        }
                        if (Array.IndexOf(BuyBillArray, (int)billType) != -1)
                        {
                            billHeader.PrePriceNum = dt.BuyPriceType;
                            // A null discount leaves the header discount unchanged.
                            if (B.BuyDiscount != null)
                            {
                                billHeader.Discount = B.BuyDiscount ?? 0.00M;
                            }
                        }
                        else if (Array.IndexOf(SaleBillArray, (int)billType) != -1)
                        {
                            billHeader.PrePriceNum = dt.SalePriceType;
                            if (B.SaleDiscount != null)
                            {
                                billHeader.Discount = B.SaleDiscount ?? 0.00M;
                            }
                        }
                        // With this setting on, a unit that has an employee (EID not 0) supplies
                        // the bill's employee. The employee-memory block below is then skipped,
                        // because EID is no longer 0.
                        if (UserConfigSetting.Forbtyperefreshetype)//维护+往来单位记忆+强制按往来单位参照业务员/往来单位参照部门
                        {
                            if (B != null && B.EID != 0)
                            {
                                billHeader.EID = B.EID;
                                billHeader.EFullName = B.EFullName;
                            }
                        }
                    }
                    //设置预计付款日期 2019-3-11
                    int[] purchaseArr = { 34, 6, 161 };//采购数组
                    // Only the bill types in these two arrays get an expected payment day
                    // (AlertDay); for other types AlertDay keeps its earlier value.
                    int[] saleArr = { 11, 45, 160, 181, 312 };//销售数组
                    if (Array.IndexOf(purchaseArr, (int)billType) != -1 || Array.IndexOf(saleArr, (int)billType) != -1)
                    {
                        // Payment and gathering bills look up the terms of BID; other types use
                        // DealBID.
                        var btid = (billType == BillType.PAYMENT_VCHTYPE || billType == BillType.GATHERING_VCHTYPE) ? billparams.BID ?? 0 : billparams.DealBID;
                        BtypeMonthDayDto model = GetBtypeMonthDay(btid);//获取往来单位预计付款时间
                        if (model != null)
                        {
                            int day = 0;
                            int item = 0;
                            int month = 0;
                            int day2 = 0;
                            int day3 = 0;
                            // Purchase-side types read the payable terms from the model; the other
                            // listed types read the receivable terms.
                            if (Array.IndexOf(purchaseArr, (int)billType) != -1)//采购订单类取应付
                            {
                                item = model.chkfkmonthday;
                                month = model.apmonth;
                                day2 = model.fkmonthday;
                                day3 = model.paymentLTime;
                            }
                            else//销售类取应收
                            {
                                item = model.chkskmonthday;
                                month = model.armonth;
                                day2 = model.skmonthday;
                                day3 = model.ARLimitTime;
                            }

                            // When item is 1, the due day is counted from the bill's day of month.
                            // The code reads that day as the third dash-separated part of
                            // BillDate, so it relies on the yyyy-MM-dd form.
                            if (item == 1)//生效累计账期时间
                            {
                                string[] datetmp = billHeader.BillDate.Split('-');
                                if (month != 0)//上月后加日期
                                {
                                    DateTime now = DateTime.Now;
                                    DateTime d = new DateTime(now.Year, now.Month, 1);
                                    DateTime dnew = new DateTime(now.Year, now.Month, 1);
                                    DateTime dt2 = dnew.AddMonths(month);
                                    // The month offset is counted from the first of the current
                                    // month, not of the bill's month. Example: in April with month
                                    // 1, day2 10 and bill day 15, the result is (May 1 − April 1 =
                                    // 30) + 10 − 15 = 25.
                                    day = (dt2 - d).Days + day2 - int.Parse(datetmp[2]);
                                }
                                else
                                {
                                    // Without a month offset, a bill day before day2 gives day2
                                    // minus the bill day. Example: day2 10 and bill day 5 give 5.
                                    if (int.Parse(datetmp[2]) < day2)
                                    {
                                        day = day2 - int.Parse(datetmp[2]);
                                    }
                                    else
                                    {
                                        var year = DateTime.Now.Year;
                                        var mon = DateTime.Now.Month;
                                        int days = DateTime.DaysInMonth(year, mon);
                                        // Otherwise the count runs into the next month, using the
                                        // length of the current month. Example: a 30-day month,
                                        // bill day 15 and day2 10 give 30 − 15 + 10 = 25.
                                        day = days - int.Parse(datetmp[2]) + day2;
                                    }
                                }
                            }
                            else//未生效累计账期时间
                            {
                                // When item is not 1, the fixed limit is used directly, except
                                // that 9999 becomes 0.
                                day = day3 == 9999 ? 0 : day3;
                            }
                            // A result of 0 clears AlertDay to null, so no expected payment day is
                            // set.
                            if (day != 0)
                            {
                                billHeader.AlertDay = day;
                            }
                            else
                            {
                                billHeader.AlertDay = null;
                            }
                        }
                    }
                }
                //经手人记忆
                if (!(UserConfigSetting.Forbtyperefreshetype && UserConfigSetting.BillMemoryBtype) || billHeader.EID == 0)
                {
                    if (UserConfigSetting.BillMemoryEtype)
                    {
                        // A login user whose EtypeID is "00001" takes the remembered employee but
                        // not the remembered department.
                        if (SessionManager.GetLoginUserInfo().EtypeID == "00001")
                        {
                            billHeader.EFullName = billparams.EFullName;
                            billHeader.EID = billparams.EID;
                        }
                        else
                        {
                            // With manual employee editing on, the remembered employee and
                            // department are copied. Otherwise the logged-in user becomes the
                            // employee.
                            if (UserConfigSetting.BillEditEmployee)//经手人可手工修改
                            {
                                billHeader.EFullName = billparams.EFullName;
                                billHeader.EID = billparams.EID;
                                billHeader.DFullName = billparams.DFullName;
                                billHeader.DID = billparams.DID;
                            }
                            else
                            {
                                billHeader.EFullName = SessionManager.GetLoginUserInfo().FullName;
                                billHeader.EID = SessionManager.EID;
                            }
                        }
                    }
                    else              //针对版本升级时，基础档案配置（经手人记忆）没有测试好的地方进行处理
                    {
                        //如果没有操作员权限，就按原来的方式读取基础档案中的员工
                        if (ls)
                        {

                        }
                        else if (SessionManager.GetLoginUserInfo().EtypeID == "00001")
                        {
                            // Here the employee is cleared to empty and 0 instead of being taken
                            // from the previous bill.
                            billHeader.EFullName = "";
                            billHeader.EID = 0;
                        }
                        else
                        {
                            if (UserConfigSetting.BillEditEmployee)//经手人可手工修改
                            {
                                billHeader.EFullName = "";
                                billHeader.EID = 0;
                            }
                            else
                            {
                                billHeader.EFullName = SessionManager.GetLoginUserInfo().FullName;
                                billHeader.EID = SessionManager.EID;
                            }
                        }
                    }
                }
                //仓库记忆
                if (UserConfigSetting.BillMemoryStock)
                {
                    // Warehouse memory copies the out, in and main warehouses together, including
                    // null values.
                    billHeader.KOutFullName = billparams.KOutFullName;
                    billHeader.KOutID = billparams.KOutID;

                    billHeader.KInFullName = billparams.KInFullName;
                    billHeader.KInID = billparams.KInID;

                    billHeader.KID = billparams.KID;
                    billHeader.KFullName = billparams.KFullName;
                }
            }
            // The department is looked up only now, after the employee may have changed above.
            billHeader = getDInfoByEID(billHeader);//获取部门信息
            //单据自定义 默认值赋值
            this.NewBillGetHeaderUserDefine(billType, billparams, billHeader);
            billHeader.FileIDList = "";//新弃单初始化附件信息
            // The bill code is built last, from the final date and header values.
            billHeader.BillCode = GetBillCode(billHeader); //取单据条码
            return billHeader;
        }
        #endregion

        #region 基础方法
        /// <summary>
        /// 获取单据类型数据
        /// </summary>
        /// <param name="excludeBillTypes"></param>
        /// <returns></returns>
        public List<BillTypeDto> GetBillTypeList(List<BillType> excludeBillTypes = null)
        {
            // WHERE 1=1 lets each exclusion below be appended as an AND clause.
            var sqlStr = @"SELECT Billtype,BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable FROM dbo.Sys_BillName  
                            WHERE 1=1";

            // This version check removes a fixed set of production and related bill types.
            if (VersionInfo.IsS1OrS3Version())
            {
                //生产简单版生产的单据 “177,178,179,180,182,186,191,197,198,200,196,192,195”
                sqlStr += " AND billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }
            // Type 205 is shown only when Costing is 0 or 2.
            if (UserConfigSetting.Costing != 0 && UserConfigSetting.Costing != 2)
            {
                sqlStr += " AND billtype not in (205)";
            }

            // Type 203 is hidden when CheckCanSerial returns false.
            if (!CheckCanSerial())
            {
                sqlStr += " AND billtype not in (203)";
            }
            //是否启用往来核算
            if (!UserConfigSetting.IsInvoice)
            {
                // The invoice bill types 400–405 are hidden while IsInvoice is off.
                sqlStr += " AND billtype not in (400,401,402,403,404,405)";
            }

            if (excludeBillTypes != null && excludeBillTypes.Count > 0)
            {
                // The caller's exclusions are turned into their enum integer values and joined
                // with commas, so only numbers reach the SQL text. Example: two types whose values
                // are 11 and 45 give "not in(11,45)".
                sqlStr +=
                    $@" and billtype not in({String.Join(",", excludeBillTypes.ToList().ConvertAll(item => ((int)item).ToString()))}) ";
            }

            using (var db = _dbConnectionFacotry.Create())
            {
                // The query runs once, after all the clauses have been added.
                var result = db.Query<BillTypeDto>(sqlStr); return result.ToList();
            }
        }
        #endregion
        /// <summary>
        /// 成本价信息(指定实际单位)  (批量根据成本方案获取核算成本价)
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public List<OutBatchGetCostPriceDto> BatchGetCostPrice(List<TelriDor.Web.BillPublicService.Common.Dto.BatchGetCostPriceDto> dtos)
        {
            // Results are collected here and also serve as the set of PID/KID/Qty triples already
            // priced.
            List<OutBatchGetCostPriceDto> result = new List<OutBatchGetCostPriceDto>();
            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var item in dtos)
                {
                    // An input whose PID, KID and Qty all match an earlier one is skipped. The
                    // output therefore has one entry per distinct triple, in order of first
                    // appearance, and can be shorter than the input.
                    if (result.Any(a => a.PID == item.PID &&  a.KID == item.KID&&  a.Qty == item.Qty))
                    {
                        continue;
                    }
                    decimal costprice = 0;
                    // Each distinct triple costs one call to the scalar function
                    // F_GetCostingPrice.
                    var info = db.Query("SELECT dbo.F_GetCostingPrice(@pid,@kid,@qty) AS costprice", new { pid = item.PID, kid = item.KID, qty = item.Qty }).FirstOrDefault();
                    // A missing row or a null price gives a cost price of 0.
                    if (info != null && info.costprice != null)
                    {
                        costprice = info.costprice;
                    }
                    result.Add(new OutBatchGetCostPriceDto() { PID = item.PID, KID = item.KID, Qty = item.Qty, CostPrice = costprice });
                }
            }

            // Each entry echoes the input's PID, KID and Qty, so callers can match prices back by
            // those three values.
            return result;
        }
    }
}
