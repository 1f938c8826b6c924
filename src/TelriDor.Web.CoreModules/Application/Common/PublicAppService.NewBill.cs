/*
 * Prepares new bill headers and goods rows for data entry: it picks a row's default price and
 * warehouse/cargo location, checks accounts for stopped ones, and loads header custom-field
 * settings and the allowed bill-type list. The NewBill overloads start from NewGoodsBill and
 * account-currency data. Depending on user config flags, they optionally copy remembered values
 * from a previous bill, then fill the department and bill code last. Each query opens and disposes
 * its own connection from _dbConnectionFacotry. The two-argument NewBill writes the shared
 * instance field _IsIni before anything else, so later steps on the same instance see that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Extensions;
using Galbenia.Extension;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.FileService.Application;
using TelriDor.DbConnection.GraspDbContexts;
using TelriDor.Web.Core.BillCode;
using TelriDor.Web.Core.Logger;
using TelriDor.Web.CoreModules.Application.Common.Editions;
using TelriDor.Web.ConfigModules.Application.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Utility;
using TelriDor.Web.Core.Users;
using TelriDor.Web.Config;
using TelriDor.Web.Caches.Application;
using System.Data.SqlClient;
using TelriDor.Web.Core.PublicService;

namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 统一为模块化分出来的Api共享服务，统一为瘦身API接口
    /// <para>内部函数命名规则：以Api调用的数据库的表、视图、函数、存储过程功能名称优先，若无以代码划分块功能名称加一。</para>
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region 初始化报单-设置价格默认选择

        /// <summary>
        /// 设置价格类型选择
        /// </summary>
        /// <param name="ptype">商品查询结果行</param>
        /// <param name="defaultPriceSelect"></param>
        public void SetDefaultPrice(OutPtypePriceStockCargoAccountDto ptype, int defaultPriceSelect)
        {
            // Maps the numeric selection to one of the row's price fields. Only the matched cases
            // write DefaultPrice, so 23 and any unlisted value leave whatever DefaultPrice the row
            // already had.
            switch (defaultPriceSelect)
            {
                case 1:  //默认价格1
                    ptype.DefaultPrice = ptype.PreBuyPrice1; break;
                case 2:  //默认价格2
                    ptype.DefaultPrice = ptype.PreBuyPrice2; break;
                case 3:  //默认价格3
                    ptype.DefaultPrice = ptype.PreBuyPrice3; break;
                case 4:  //默认价格4
                    ptype.DefaultPrice = ptype.PreBuyPrice4; break;
                case 5:  //默认价格5
                    ptype.DefaultPrice = ptype.PreBuyPrice5; break;
                case 6:  //默认价格6
                    ptype.DefaultPrice = ptype.TopBuyPrice; break;
                case 20://主账套参考成本价
                    // Cost price comes from GetStockCostPrice for the row's PID and KID, rounded
                    // to the buy-price digit setting. A result of -1 is turned into null, so the
                    // row gets no default instead of a negative price.
                    var defaultprice = GetStockCostPrice(ptype.PID, ptype.KID, DigitConfigSetting.GetRountDigit(DigitType.BuyPrice));
                    ptype.DefaultPrice = (defaultprice == -1 ? (decimal?)null : defaultprice); break;
                case 21://参考成本价
                    ptype.DefaultPrice = ptype.ReferCostPrice; break;
                case 22://零售价
                    ptype.DefaultPrice = ptype.RecPrice; break;
                case 24://商品类别零售价
                    // A zero category-level price falls back to StypeRecSalePrice. For example,
                    // amgrecstypesaleprice 0 and StypeRecSalePrice 12.5 gives 12.5, while
                    // amgrecstypesaleprice 8 gives 8.
                    ptype.DefaultPrice = ptype.amgrecstypesaleprice == 0 ? ptype.StypeRecSalePrice : ptype.amgrecstypesaleprice; break;
                case 23://不默认任何价格
                default://默认不选 
                    break;
            }
        }

        /// <summary>
        /// 为商品行数据绑定默认仓库和对方单位-新增或报单 -通过数据库函数获取
        /// </summary>
        /// <param name="ptypeRow">商品查询结果行</param>
        /// <param name="ptype">列表查询条件</param>
        public void doSetPtypeRowKtypeInfo(OutPtypePriceStockCargoAccountDto ptypeRow, InSearchPTypeListInput ptype,
            HeadKtype headKtype, BodyKtype bodyKtype, FocusedRowKtype focusedRowKtype, BillType BillType)
        {
            // Single-warehouse mode: the header warehouse wins, then the focused row's. If neither
            // has a Kid above zero, KID and KFullName stay as they came in.
            if (!MulStockSetting.GetIsMulStock(BillType))//若单仓库启用处理： 表头为空时表体为空时
            {
                if (headKtype.Kid > 0)
                {
                    ptypeRow.KID = headKtype.Kid;
                    ptypeRow.KFullName = headKtype.Kfullname;
                }
                else if (focusedRowKtype.Kid > 0)
                {
                    ptypeRow.KID = focusedRowKtype.Kid;
                    ptypeRow.KFullName = focusedRowKtype.Kfullname;
                }
            }
            else
            {
                // Multi-warehouse precedence is focused row, then AssignKid from the search input,
                // then body, then header. Only the first one with a positive Kid is used.
                if (focusedRowKtype.Kid > 0)
                {
                    ptypeRow.KID = focusedRowKtype.Kid;
                    ptypeRow.KFullName = focusedRowKtype.Kfullname;

                    // When the focused row supplies both warehouse and cargo, both are copied and
                    // the return skips the cargo lookup below entirely.
                    if (focusedRowKtype.Cargoid > 0)
                    {
                        ptypeRow.CargoId = focusedRowKtype.Cargoid;
                        ptypeRow.Cargofullname = focusedRowKtype.Cargofullname;
                        return;//直接返回
                    }
                }
                else if (ptype.AssignKid > 0)
                {
                    ptypeRow.KID = ptype.AssignKid;
                    ptypeRow.KFullName = ptype.AssignKfullname;
                }
                else if (bodyKtype.Kid > 0)
                {
                    ptypeRow.KID = bodyKtype.Kid;
                    ptypeRow.KFullName = bodyKtype.Kfullname;
                }
                else if (headKtype.Kid > 0)
                {
                    ptypeRow.KID = headKtype.Kid;
                    ptypeRow.KFullName = headKtype.Kfullname;
                }
            }

            // Also reached in multi-warehouse mode when the focused row has a cargo but no
            // warehouse; the cargo is still copied even though KID came from elsewhere.
            if (focusedRowKtype.Cargoid > 0)
            {
                ptypeRow.CargoId = focusedRowKtype.Cargoid;
                ptypeRow.Cargofullname = focusedRowKtype.Cargofullname;
            }
            else
            {
                //检查商品查询库存表唯一货位取出默认货位
                CargoStockDto stockcargoset = GetGoodsOnlyCargo(ptypeRow.PID, ptypeRow.KID, ptypeRow.ItemId, BillType);

                if (stockcargoset == null)
                {
                    // With no unique cargo in stock, the search input's assigned location is
                    // tried. Only CargoID and CargoFullName are copied onto the row later; its Kid
                    // fields are not.
                    stockcargoset = new CargoStockDto { Kid = ptype.AssignKid, Kfullname = ptype.AssignKfullname, CargoID = ptype.AssignCargoid, CargoFullName = ptype.AssignCargofullname };
                    if (stockcargoset.CargoID == 0)
                    {
                        // With no assigned cargo either (CargoID 0), the warehouse's default cargo
                        // is used. If that is null too, the method returns and leaves the row's
                        // cargo fields untouched.
                        stockcargoset = GetDefaultCargo(ptypeRow.KID);
                        if (stockcargoset == null) return;
                    }
                }
                ptypeRow.CargoId = stockcargoset.CargoID;
                ptypeRow.Cargofullname = stockcargoset.CargoFullName;
            }
        }
        #endregion

        #region 报表具体控制方法
        //1.0、判断科目修改账户时，引用科目是否引用停用账户
        /// <summary>
        /// 判断科目修改账户时，引用科目是否引用停用账户
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        public string GetAccounIsUse(string aids, string afullnames)
        {
            // An empty message means no stopped account was found. It is also returned when either
            // list is null or empty.
            string strMsg = string.Empty;
            if (!String.IsNullOrEmpty(aids) && !String.IsNullOrEmpty(afullnames))
            {
                // IDs and names are paired by position after splitting on commas, so the names
                // must line up index for index with the IDs.
                string[] aid = aids.Split(',');
                string[] afullname = afullnames.Split(',');
                using (var db = _dbConnectionFacotry.Create())
                {
                    for (int i = 0; i < aid.Count(); i++)
                    {
                        // A row in Ac_Items with Deleted=1 marks the account as stopped, and an
                        // entry that isn't an integer makes Convert.ToInt32 throw. The first hit
                        // returns immediately: with "12,15" and "Cash,Bank" where 15 is deleted,
                        // the message names Bank.
                        var acinusefields = db.QueryFirstOrDefault(@"SELECT TOP 1 1 FROM Ac_Items WHERE aid=@aid AND Deleted=1", new { aid = Convert.ToInt32(aid[i]) });
                        if (acinusefields != null)
                        {
                            strMsg = String.Format("{0}是停用账户，请确认后重试！", afullname[i].ToString());
                            return strMsg;
                        }
                    }
                }
            }
            return strMsg;
        }
        #endregion

        #region 0.1、报单-获取分类表头自定义列表

        /// <summary>
        /// 获取单据表头自定义分类
        /// </summary>
        /// <returns></returns>
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // The module ID is read first on its own connection and is 0 when no header
                // configuration row exists. Both it and the bill type are passed to the stored
                // procedure.
                var configModuleID = GetConfigModuleID(billtype);
                var query = db.Query<BillHeaderDiyDto>(@"GP_GetBillHeaderDiy", new { ConfigModuleID = configModuleID, @Billtype = billtype }, null, true, commandType: CommandType.StoredProcedure);
                return query.ToList();
            }
        }

        private int GetConfigModuleID(int billtype)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // DetailPart=0 restricts the lookup to the header part of the bill's column
                // configuration. Only the first matching row is read.
                var sql = string.Format("SELECT ConfigModuleID FROM Sys_Column_ConfigMoudle where BillType={0} AND DetailPart=0", billtype.ToString());
                var query = db.QueryFirstOrDefault(sql);
                if (query != null)
                    return Convert.ToInt32(query.ConfigModuleID);
                else
                    return 0;
            }
        }
        #endregion

        #region 0.2、报单-初始自定义 下拉列表和多行文本框列表

        /// <summary>
        /// 报单-获取初始自定义数据源
        /// </summary>
        /// <param name="typeid">0 报单-单据表头自定义</param>
        /// <param name="type">单据表头自定义</param>
        /// <returns>单据表头自定义：列表/下拉列表/多行文本框列表</returns>
        public object GetBaseData(int typeid, string type)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Returns the first row of the procedure's result as a dynamic object, or null if
                // it returns no rows.
                var query = db.QueryFirstOrDefault(@"Web_CustomLoadDisplayField", new { TypeId = typeid, Type = type }, null, null, CommandType.StoredProcedure);
                return query;
            }
        }
        #endregion

        #region 1.0、报单-初始化新对象按照类型

        //1.2 新建单据
        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public BillHeaderDto NewBill(BillType billType)
        {
            // Only the first currency row is used. BindBillPhysicalData fills the new header from
            // it before the department and code are derived.
            var res = GetAccountCurrency().FirstOrDefault();
            var ret = NewGoodsBill(billType);
            BindBillPhysicalData(billType, ret, res);
            // The department is derived from the salesperson. The bill code is generated after
            // this, so it sees the finished header.
            ret = getDInfoByEID(ret);
            ret.FileIDList = "";
            #region 单据编码
            ret.BillCode = GetBillCode(ret);
            #endregion
            // Passing null means no remembered bill is applied to the header custom fields.
            NewBillGetHeaderUserDefine(billType, null, ret);
            return ret;
        }
        #endregion

        #region 1.1 ESP4.2.0 拆分并改为公共方法
        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billparams">记忆单据用</param>
        /// <returns></returns>
        public BillHeaderDto NewBill(BillType billType, BillHeaderDto billparams)
        {
            // _IsIni lives on the instance and is set before any other step. It decides the bill
            // date chosen below when date memory is on.
            _IsIni = billparams != null ? billparams.IsIni : false;
            var res = GetAccountCurrency().FirstOrDefault();
            var ret = NewGoodsBill(billType);
            var ifprobindrela = BindBillPhysicalData(billType, ret, res);//物理数据绑定并判断是否来自关联商品对应的客户供应商
            if (billparams != null)
            {
                #region 记忆单据日期  记忆单据用
                // Users who may not change dates and aren't admin get today's date, or
                // GetOneDayBeginData for initial bills. Everyone else keeps the remembered date.
                // The code is regenerated here because it depends on the date.
                if (UserConfigSetting.BillMemoryDate)
                {
                    if (UserConfigSetting.AllowModBillDate != 1 && !UserInfoSetting.IsAdmin)
                        ret.BillDate = !_IsIni ? DateTime.Now.Date.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : GetOneDayBeginData();
                    else
                        ret.BillDate = billparams.BillDate;
                    ret.BillCode = GetBillCode(ret);
                }
                #endregion
                #region 记忆往来单位 记忆单据用
                // Remembered trading unit applies to every bill type except the profit-share bill.
                if (UserConfigSetting.BillMemoryBtype && billType != BillType.BILLPROFITSHARE)//非利润提成单
                {
                    ret.BID = billparams.BID;//记录当前的往来单位ID; 若往来单位核算方式为按往来单位核算则预收付金额按照往来单位的账。 
                    ret.BFullName = billparams.BFullName;
                    ret.DealBID = billparams.DealBID;
                    ret.DealBName = billparams.DealBName;
                    // Without third-party payment, the bill's unit is replaced by the remembered
                    // deal unit, so BID ends up equal to DealBID.
                    if (!UserConfigSetting.UsedThirdPartyPay)//没有启动第三方支付 
                    {
                        ret.BID = billparams.DealBID;
                        ret.BFullName = billparams.DealBName;
                    }

                    #region 外币单据记忆付款（BgoodsBill）
                    YSYFTotalDto amount;
                    // Borrowing and funds-plan bills take the N-prefixed foreign figures from
                    // GetBtypeNArapInfo. All other types copy the plain totals into the N fields
                    // as well.
                    if (billparams.BillType == BillType.BillBorrowings || billparams.BillType == BillType.BILLFUNDSPLAN)
                    {
                        // Balances are looked up with the remembered bill's BID, SID, CID and bill
                        // type, not with the new header's values.
                        amount = GetBtypeNArapInfo(billparams.BID ?? 0, billparams.SID, billparams.CID, (int)billparams.BillType);
                        ret.NARTotal = amount.NARTotal;
                        ret.NAPTotal = amount.NAPTotal;
                        ret.NPreAPTotal = amount.NPreAPTotal;
                        ret.NPreARTotal = amount.NPreARTotal;
                        ret.NArApBalance = amount.NArapBalance;
                        ret.NApArBalance = amount.NAparBalance;
                    }
                    else
                    {
                        amount = GetBtypeArapInfo(billparams.BID ?? 0, billparams.SID, billparams.CID, (int)billparams.BillType);
                        ret.NARTotal = amount.ARTotal;
                        ret.NAPTotal = amount.APTotal;
                        ret.NPreAPTotal = amount.PreAPTotal;
                        ret.NPreARTotal = amount.PreARTotal;
                        ret.NArApBalance = amount.ArapBalance;
                        ret.NApArBalance = amount.NAparBalance;
                    }
                    ret.ARTotal = amount.ARTotal;//往来单位应收账款
                    ret.APTotal = amount.APTotal;//往来单位应付账款
                    ret.PreAPTotal = amount.PreAPTotal;//往来单位预付账款
                    ret.PreARTotal = amount.PreARTotal;//往来单位预收账款
                    ret.ArApBalance = amount.ArapBalance;//往来信誉额度 
                    ret.ApArBalance = amount.AparBalance;//往来欠款额度
                    #endregion

                    // The unit's stored price type is chosen by bill-type code. The first list
                    // gets BuyPriceType and the second gets SalePriceType, so type 34 gets the buy
                    // type. Unlisted types and a BID of 0 leave PrePriceNum unchanged.
                    var bid = billparams.BID ?? 0;//记录当前往来单位报单时使用的价格类型
                    if (bid != 0)
                    {
                        var postDto = GetBtypePrePriceNum(bid);
                        //采购、退货、开票金额、收款、内转、入仓、付保证金 
                        if (Array.IndexOf(new[] { 204, 185, 301, 34, 6, 161, 126 }, (int)billType) != -1)
                        {
                            ret.PrePriceNum = postDto.BuyPriceType;
                        }
                        //销售、换货、开票金额、付款、内转、出仓、日常开支
                        else if (Array.IndexOf(new[] { 184, 305, 215, 300, 313, 11, 45, 160, 139, 12, 46 }, (int)billType) != -1)
                        {
                            ret.PrePriceNum = postDto.SalePriceType;
                        }
                    }

                    // The alert day comes from the unit's payment terms. The unit is BID for
                    // BILLREC and BillReserveMap and DealBID otherwise. A limit of 0 becomes null,
                    // meaning no alert.
                    if (Array.IndexOf(new[] { 34, 6, 161 }, (int)billType) != -1 || Array.IndexOf(new[] { 11, 45, 160, 181, 312 }, (int)billType) != -1)
                    {
                        var lid = billType == BillType.BILLREC || billType == BillType.BillReserveMap ? billparams.BID ?? 0 : billparams.DealBID;
                        var lt = GetBtypeMonthDay(lid);
                        if (lt != null)
                        {
                            //采购、退货、销售、换货
                            if (Array.IndexOf(new[] { 34, 6, 161 }, (int)billType) != -1)
                            {
                                // Codes 34, 6 and 161 use the payment time limit.
                                ret.AlertDay = lt.paymentLTime == 0 ? (int?)null : lt.paymentLTime;
                            }

                            //收款、报价
                            if (Array.IndexOf(new[] { 11, 45, 160, 181, 312 }, (int)billType) != -1)
                            {
                                // Codes 11, 45, 160, 181 and 312 use the receivable time limit
                                // instead.
                                ret.AlertDay = lt.ARLimitTime == 0 ? (int?)null : lt.ARLimitTime;
                            }
                        }
                    }

                }
                #endregion
                #region 启用往来单位刷新业务员 记忆单据用
                // When salesperson refresh and unit memory are both on, the unit's own salesperson
                // replaces the default, unless the unit is missing or has EID 0.
                if (UserConfigSetting.Forbtyperefreshetype && UserConfigSetting.BillMemoryBtype)
                {
                    //获取往来单位业务员
                    var btypeInfo = GetBtypeInfo(billparams.BID ?? 0);
                    if (btypeInfo != null && btypeInfo.EID != 0)
                    {
                        ret.EID = btypeInfo.EID;
                        ret.EFullName = btypeInfo.EFullName;
                    }
                }
                #endregion
                #region  记忆业务员 记忆单据用
                // Runs when that refresh is off or produced no salesperson, so a refreshed
                // salesperson is never overwritten.
                if (!(UserConfigSetting.Forbtyperefreshetype && UserConfigSetting.BillMemoryBtype) || ret.EID == 0)
                {
                    //记忆业务员
                    if (UserConfigSetting.BillMemoryEtype)
                    {
                        // For a login whose EtypeID is "00001", the remembered salesperson is
                        // copied as is.
                        if (SessionManager.GetLoginUserInfo().EtypeID == "00001")
                        {
                            ret.EFullName = billparams.EFullName;
                            ret.EID = billparams.EID;
                        }
                        else
                        {
                            //双方改单
                            if (UserConfigSetting.BillEditEmployee)
                            {
                                ret.EFullName = billparams.EFullName;
                                ret.EID = billparams.EID;
                                ret.DFullName = billparams.DFullName;
                                ret.DID = billparams.DID;
                            }
                            else
                            {
                                ret.EFullName = SessionManager.GetLoginUserInfo().FullName;
                                ret.EID = SessionManager.EID;
                            }
                        }
                    }
                    else
                    {
                        // Without salesperson memory, the salesperson is cleared or set to the
                        // logged-in user. This is skipped when BindBillPhysicalData reported the
                        // unit came from related goods, which keeps the bound salesperson.
                        if (!ifprobindrela)
                        {
                            if (SessionManager.GetLoginUserInfo().EtypeID == "00001")
                            {
                                ret.EFullName = "";
                                ret.EID = 0;
                            }
                            else
                            {
                                //双方改单
                                if (UserConfigSetting.BillEditEmployee)
                                {
                                    ret.EFullName = "";
                                    ret.EID = 0;
                                }
                                else
                                {
                                    ret.EFullName = SessionManager.GetLoginUserInfo().FullName;
                                    ret.EID = SessionManager.EID;
                                }
                            }
                        }
                    }
                }
                #endregion
                #region 记忆仓库 记忆单据用
                // Out, in and main warehouses are all copied together from the remembered bill.
                if (UserConfigSetting.BillMemoryStock)
                {
                    ret.KOutFullName = billparams.KOutFullName;
                    ret.KOutID = billparams.KOutID;
                    ret.KInFullName = billparams.KInFullName;
                    ret.KInID = billparams.KInID;
                    ret.KID = billparams.KID;
                    ret.KFullName = billparams.KFullName;
                }
                #endregion
            }
            // The department is fetched only after the salesperson is final. The custom fields get
            // billparams so remembered values can apply there too.
            ret = getDInfoByEID(ret);//获取部门
            NewBillGetHeaderUserDefine(billType, billparams, ret);
            ret.FileIDList = "";
            #region 单据编码
            // The final bill code, generated after every header field is set.
            ret.BillCode = GetBillCode(ret);
            #endregion
            return ret;
        }
        #endregion

        #region 1.3 报单-新增单据
        //新建单据2
        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="ifini">是否初始化期初单据</param>
        public BillHeaderDto NewBill(BillType billType, bool ifini)
        {
            // The initial-bill variant copies only the currency fields. It does not call
            // BindBillPhysicalData and sets no department, custom fields or bill code.
            var res = GetAccountCurrency().FirstOrDefault();
            var ret = !ifini ? NewGoodsBill(billType) : NewGoodsBill(billType, true);
            ret.CID = res.CID;
            ret.Rate = res.Rate;
            ret.SysRow = res.SysRow;
            ret.BasisType = res.BasisType;
            return ret;
        }
        #endregion

        #region 2.0、报单-检查是否启用序列号版本功能可用
        /// <summary>
        /// 检查是否启用序列号版本功能可用
        /// </summary>
        public bool CheckCanSerial()
        {
            // Serial-number bill type 203 is offered only in these versions, as GetBillTypeList
            // shows.
            return VersionInfo.IsS1OrS3Version();
        }
        #endregion

        #region 3.0、报单-获得该公司单据列表

        /// <summary>
        /// 获取单据类型列表
        /// </summary>
        /// <returns></returns>
        public List<BillTypeDto> GetBillTypeList(List<BillType> excludeBillTypes = null)
        {
            // WHERE 1=1 lets each filter below be appended with a leading AND.
            var sql = @"SELECT Billtype,BillName,BillModule,BillModuleName,SortId,IndexTable,DetailTable FROM dbo.Sys_BillName  
WHERE 1=1";

            if (VersionInfo.IsS1OrS3Version())
            {
                sql += " AND billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }
            // Only costing modes 0 and 2 keep type 205; any other value removes it.
            if (UserConfigSetting.Costing != 0 && UserConfigSetting.Costing != 2)//0、出库计算成本价，2、出入库计算成本价，亦允许成加工入库单手工录入商品成本；而1、入库计算成本价，不允许录入成本价。
            {
                sql += " AND billtype not in (205)";
            }

            if (!CheckCanSerial())
            {
                sql += " AND billtype not in (203)";
            }

            if (!UserConfigSetting.IsInvoice)
            {
                sql += " AND billtype not in (400,401,402,403,404,405)";
            }

            if (excludeBillTypes != null && excludeBillTypes.Count > 0)
            {
                // Excluded enum values are cast to int and joined with commas. A null or empty
                // list adds no clause.
                sql = sql + " and billtype not in(" + string.Join(",", excludeBillTypes.ToList().ConvertAll(item => ((int)item).ToString())) + ") ";
            }
            using (var db = _dbConnectionFacotry.Create())
            {
                // Buffered query, so results are read fully before the connection is disposed.
                var query = db.Query<BillTypeDto>(sql, null, null, true, null, null);
                return query.ToList();
            }
        }
        #endregion

    }
}
