/*
 * Reads the database data that bills need: counterparty details, the stocks and workshops the
 * current operator may use, default cargo positions, bill codes and stock quantities for lists of
 * goods. Each lookup opens its own connection from _dbConnectionFacotry and disposes it on return.
 * The Mult* methods open one connection, hand it to per-item or batch helpers and return the same
 * list they were given, with quantity fields filled in place on its PtypeStockDto objects.
 * UserConfigSetting flags (IfBillCode, mngcargospace, PtypeAccountqty, PtypeVirtualStock) decide
 * which queries run and which fields are reset instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;           
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Common.Dto;
using System.Data.SqlClient;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    ///  公共应用服务实现
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region Public Methods

        /// <summary>
        /// 根据往来单位ID查询往来单位信息
        /// </summary>
        /// <param name="bid">ID</param>
        /// <returns></returns>
        public BtypeDto GetBtypeInfo(int bid)
        {
            // Contact names, phones and addresses come from Bas_BType_LinkMan in ShowOrder, each
            // prefixed with the two-character '\\' separator via FOR XML PATH; STUFF(...,1,2,'')
            // then removes the leading separator, so contacts A and B give "A\\B". ISNULL makes
            // Rate 0 when the currency join finds nothing.
            string sql = "SELECT B.FullName,B.BuyDiscount,B.SaleDiscount,B.CID,ISNULL(C.Rate,0) Rate,"
                +@"(SELECT TelAndAddress FROM Bas_BType_Assist WHERE BID=B.BID) as TelAndAddress,
                        (SELECT STUFF((SELECT '\\' + LinkMan FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkMan IS NOT null AND LinkMan <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS LinkMan,
                        (SELECT STUFF((SELECT '\\' + LinkTel FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkTel IS NOT NULL AND LinkTel <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS TEL,
                        (SELECT STUFF((SELECT '\\' + LinkAddress FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkMan IS NOT null AND LinkMan <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS LinkAddress  ,e.eid, e.FullName AS EFullName    
               FROM dbo.bas_btype B 
               LEFT JOIN dbo.Bas_Employee e ON e.EID = B.EID 
               LEFT JOIN dbo.Ac_Currency C ON B.CID = C.CID
               WHERE B.bid=@bid";

            using (var db = _dbConnectionFacotry.Create())
            {
                // FirstOrDefault gives null when no counterparty has this bid.
                return db.Query<BtypeDto>(sql, new { bid = bid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取单据编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        public string GetBillCode(BillCodeDto bill)
        {
            //存批次号时，如果输入批次号，单据号以输入批次号为准，如果没输入，则以订单号为准
            if (bill.TriggerKey.IsNotNullOrEmpty() && !IfReGetBillCode((int)bill.BillType, bill.TriggerKey))
            {
                // A non-empty TriggerKey for which IfReGetBillCode reports no regeneration keeps
                // the caller's code as is. This check runs before the IfBillCode setting, so the
                // existing code is returned even when bill codes are switched off.
                return bill.BillCode;
            }
            //获取单据编码
            var billCode = string.Empty;

            //单据不存单据号
            if (!UserConfigSetting.IfBillCode)
            {
                // With bill codes disabled the result is an empty string, not null.
                return "";
            }

            //单据存单据号
            if (IfAutoBillCode((int)bill.BillType))
            {
                if (string.IsNullOrEmpty(bill.KFullName))
                {
                    // The stock name is filled in only when the operator is permitted exactly one
                    // stock; with zero or several it stays empty. The assignment changes the
                    // caller's BillCodeDto, so the caller also sees the filled name.
                    var _kList = QueryStock();
                    if (_kList != null && _kList.Count == 1)//默认只有一个仓库时，自动引用该仓库
                    {
                        bill.KFullName = _kList[0].Kfullname;
                    }
                }

                if (string.IsNullOrEmpty(bill.wfullname))
                {
                    // Same rule for the workshop: only a single permitted workshop is copied into
                    // the caller's bill.
                    var _wList = QueryWtype();
                    if (_wList != null && _wList.Count == 1)//默认只有一个车间时，自动引用该车间
                    {
                        bill.wfullname = _wList[0].Wfullname;
                    }
                }

                // The auto-coding path passes the bill's names (employee, stock, department,
                // maker, counterparty, workshop) to the overload, along with NeedUpdateCodeSeed.
                billCode = GetBillCode((int)bill.BillType, bill.EFullName, bill.KFullName, bill.BillDate, CheckBillInfo(bill.BillType, 2), bill.SID,
                    bill.BillnumberId, bill.DFullName, bill.MakerName, bill.DealBFullName, bill.wfullname, bill.NeedUpdateCodeSeed);
            }
            else
            {
                // The non-auto path puts the current month and day, as unpadded strings, in the
                // second and third argument slots that the auto path fills with employee and stock
                // names. On March 7 these are "3" and "7". The remaining name arguments are empty.
                billCode = GetBillCode((int)bill.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.BillDate, CheckBillInfo(bill.BillType, 2), bill.SID, bill.BillnumberId, string.Empty, "", "", "", bill.NeedUpdateCodeSeed);
            }
            return billCode;
        }

        /// <summary>
        /// 查询仓库（员工明细仓库权限）
        /// </summary>
        /// <returns></returns>
        public List<StockDto> QueryStock()
        {
            var sqlParames = new SqlDbParameters();
            // Permissions come from F_GetManDetailKType for the operator in the current session,
            // so different users can get different lists.
            sqlParames.Add("@OperatorId", SessionManager.EID);
            using (var db = _dbConnectionFacotry.Create())
            {
                // GetBillCode relies on this list when it decides whether exactly one stock can be
                // auto-filled.
                return db.Query<StockDto>("select k.kid,k.fullname as Kfullname from dbo.F_GetManDetailKType(@OperatorId) f inner join bas_stock k on f.kid=k.kid where k.typeid != '00000' and k.deleted=0", sqlParames).ToList();
            }
        }

        /// <summary>
        /// 查询车间（员工明细车间权限）
        /// </summary>
        /// <returns></returns>
        public List<WorkShopDto> QueryWtype()
        {
            var sqlParames = new SqlDbParameters();
            sqlParames.Add("@OperatorId", SessionManager.EID);
            using (var db = _dbConnectionFacotry.Create())
            {
                // Same permission filter as QueryStock, applied to workshops, which GetBillCode
                // uses to auto-fill the workshop name.
                return db.Query<WorkShopDto>(@" select k.WID,k.fullname as Wfullname from dbo.F_GetManDetailwType(@OperatorId) f
                                                        inner join Bas_Workshop k on f.WID = k.WID where k.typeid != '00000' and k.deleted = 0", sqlParames).ToList();
            }
        }

        /// <summary>
        /// 根据资料档案小类获取仓库设置
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        public StockDto GetAssignKtype(int kid)
        {
            // The filter is on the given KID itself, so a row is returned only if that stock
            // appears in Bas_PType_DefaultStock; with several such rows the first is taken.
            string sql = @"SELECT  DS.KID ,
                                    S.FullName AS Kfullname
                            FROM    dbo.Bas_PType_DefaultStock DS
                                    INNER JOIN dbo.Bas_Stock S ON S.KID = DS.KID
                            WHERE DS.KID = @KID; ";

            using (var db = _dbConnectionFacotry.Create())
            {
                return db.Query<StockDto>(sql, new { KID = kid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 根据往来单位获取价格方案中的最小单价位数（含税单价，不含税单价，单价小数），目前界面调用的地方为购销存中和仓储管理
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        public BtypePriceDto GetBtypePrePriceNum(int bid)
        {
            string sql = "SELECT salepricetype,buypricetype FROM dbo.bas_btype B WHERE B.bid=@bid";

            using (var db = _dbConnectionFacotry.Create())
            {
                // Returns only the sale and buy price type columns, or null when the bid has no
                // row.
                return db.Query<BtypePriceDto>(sql, new { bid = bid }).FirstOrDefault();
            }
        }

        /// <summary>
        /// 返回货物仓位，如果有多个批次记录的仓位信息则返回空
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // When cargo space management is off, no stock query runs and the stock's default
            // cargo is used.
            if (!UserConfigSetting.mngcargospace) return GetDefaultCargo(kid);

            string sql = "SELECT a.cargoid,b.fullname as cargofullname FROM Main_goodsstocks_qty a inner join Bas_cargotype b on a.cargoid=b.cargoid WHERE a.Qty <>0 AND a.PID = @pid AND a.KID = @kid";
            SqlDbParameters parames = new SqlDbParameters();
            parames.Add("@pid", pid);
            parames.Add("@kid", kid);
            // A positive itemid limits the rows to that item; either way GROUP BY reduces them to
            // distinct cargo positions that hold nonzero quantity.
            if (itemid > 0)
            {
                parames.Add("@itemid", itemid);
                sql += " AND a.ItemID = @itemid GROUP BY a.CargoID,b.fullname";
            }
            else
            {
                sql += " GROUP BY a.CargoID,b.fullname";
            }
            List<CargoStockDto> clist = null;
            using (var db = _dbConnectionFacotry.Create())
            {
                clist = db.Query<CargoStockDto>(sql, parames).ToList();
            }
            // A cargo position is returned only when exactly one holds this goods. With none or
            // several (for example stock split over two positions), the product's default cargo
            // for the bill type is used, and failing that the stock default.
            if (clist == null || clist.Count() != 1)
            {
                CargoStockDto cargodto = GetPtypeDefaultCargo(pid, billtype, kid);
                if (cargodto == null) cargodto = this.GetDefaultCargo(kid);//如果取不到商品的仓位则获取默认仓位
                return cargodto;
            }
            return clist.FirstOrDefault();
        }

        /// <summary>
        /// 批量获取商品实仓库存，虚仓库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList, bool isSkipVirtualStock = false)
        {
            // A null list gives a new empty list; otherwise the same list comes back with its
            // items updated.
            List<PtypeStockDto> result = ptypeList ?? new List<PtypeStockDto>();
            if (result.Count <= 0) return result;

            using (var db = _dbConnectionFacotry.Create())//获取实仓数量
            {
                // Only the first item's BillType is checked, so a BenefitAdd list skips the batch
                // query entirely and gets real quantities per item in the loop below.
                if (UserConfigSetting.PtypeAccountqty && ptypeList[0].BillType != BillType.BenefitAdd) //起初单据因为规格还没进服务器，所以不能批量查询
                {
                    GetGoodsStocksQTYBatch(db, ptypeList);
                }
                // The loop runs when virtual stock is wanted or the list is BenefitAdd. A
                // BenefitAdd list with isSkipVirtualStock set still gets its per-item real
                // quantities, but the virtual query inside stays off.
                if (!isSkipVirtualStock || (ptypeList.Count > 0 && ptypeList[0].BillType == BillType.BenefitAdd))
                {
                    #region 获取当前单据的虚仓数据
                    foreach (var ptype in ptypeList)
                    {
                        // Transfer and subcontract-out items get only their fact quantity and skip
                        // the virtual-stock reset below.
                        if (ptype.BillType == BillType.ChangeOut || ptype.BillType == BillType.ChangeIn || ptype.BillType == BillType.SubcontractOut) //调拨入库，调拨出库，委外出库
                        {
                            this.GetFactGoodsStockQty(db, ptype);
                            continue;
                        }
                        if (UserConfigSetting.PtypeAccountqty && ptype.BillType == BillType.BenefitAdd)//起初有独立的虚仓数量和实仓数量
                        {
                            GetGoodsStocksQTY(db, ptype);
                        }
                        else if (ptype.BillType == BillType.BenefitAdd)
                        {
                            // BenefitAdd items with account quantities disabled are cleared to
                            // zero and empty unit strings rather than left as the caller sent
                            // them.
                            ptype.AccountQTY = 0;
                            ptype.SaleUnitQTY = string.Empty;
                            ptype.BuyUnitQTY = string.Empty;
                            ptype.StockUnitQTY = string.Empty;
                        }
                        // VirtualStockQTY is zeroed first, so it reads 0 whenever the virtual
                        // query is disabled or skipped.
                        ptype.VirtualStockQTY = 0;
                        if (UserConfigSetting.PtypeVirtualStock && !isSkipVirtualStock)
                        {
                            this.GetVirtrualStockQty(db, ptype);
                        }
                    }
                    #endregion
                }
            }
            return ptypeList;
        }

        /// <summary>
        /// 批量获取商品实仓库存，虚仓库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsAllStocksQTYAndVirtualAllStockQty(List<PtypeStockDto> ptypeList)
        {
            List<PtypeStockDto> result = ptypeList ?? new List<PtypeStockDto>();
            if (result.Count <= 0) return result;

            using (var db = _dbConnectionFacotry.Create())//获取实仓数量
            {
                #region 获取当前单据的虚仓数据
                foreach (var ptype in ptypeList)
                {
                    if (ptype.BillType == BillType.ChangeOut || ptype.BillType == BillType.ChangeIn || ptype.BillType == BillType.SubcontractOut) //调拨入库，调拨出库，委外出库
                    {
                        this.GetFactGoodsStockQty(db, ptype);
                        continue;
                    }
                    // Unlike the method above, every non-transfer item is cleared when account
                    // quantities are off, not only BenefitAdd items.
                    if (UserConfigSetting.PtypeAccountqty)
                    {
                        GetGoodsAllStocksQTY(db, ptype);
                    }
                    else
                    {
                        ptype.AccountQTY = 0;
                        ptype.SaleUnitQTY = string.Empty;
                        ptype.BuyUnitQTY = string.Empty;
                        ptype.StockUnitQTY = string.Empty;
                    }
                    ptype.VirtualStockQTY = 0;
                    // The all-stock virtual quantity is queried only when virtual stock is
                    // enabled; otherwise the zero set above remains.
                    if (UserConfigSetting.PtypeVirtualStock)
                    {
                        this.GetVirtrualAllStockQty(db, ptype);
                    }
                }
                #endregion

            }
            return ptypeList;
        }

        /// <summary>
        /// 批量获取商品实仓虚仓数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <param name="hasAccountqty"></param>
        /// <param name="hasFactqty"></param>
        /// <param name="hasWorkshopqty"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            List<PtypeStockDto> result = ptypeList ?? new List<PtypeStockDto>();
            if (result.Count <= 0) return result;

            using (var db = _dbConnectionFacotry.Create())//获取实仓数量
            {
                // Account quantities need both the caller's flag and the PtypeAccountqty setting;
                // workshop quantities need only the caller's flag.
                if (hasAccountqty)
                {
                    if (UserConfigSetting.PtypeAccountqty)
                    {
                        GetGoodsStocksQTYBatch(db, ptypeList);
                    }
                }
                if (hasWorkshopqty)
                {
                    GetGoodsWorkShopsQTYBatch(db, ptypeList);
                }
            }
            return ptypeList;
        }

        /// <summary>
        /// 批量获取商品实仓库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            using (var db = _dbConnectionFacotry.Create())//获取实仓数量
            {
                // The first item's BillType decides for the whole list: BenefitAdd items are
                // queried one by one, all other lists in one batch.
                if (ptypeList.Count > 0 && ptypeList.FirstOrDefault().BillType == BillType.BenefitAdd) //起初单据因为规格还没进服务器，所以不能批量查询
                {
                    foreach (var ptype in ptypeList)
                    {
                        GetGoodsStocksQTY(db, ptype);
                    }
                }
                else
                {
                    GetGoodsStocksQTYBatch(db, ptypeList);
                }
            }
            return ptypeList;
        }

        /// <summary>
        /// 批量获取商品所有仓库实际库存数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsAllStocksQTY(List<PtypeStockDto> ptypeList)
        {
            using (var db = _dbConnectionFacotry.Create())//获取实仓数量
            {
                // One query per item against all stocks; there is no batch path here.
                foreach (var ptype in ptypeList)
                {
                    GetGoodsAllStocksQTY(db, ptype);
                }
            }
            return ptypeList;
        }

        /// <summary>
        /// 批量获取商品车间数量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // A StartWorkShopQty list is queried per item, as BenefitAdd is for stocks; other
                // lists use the batch query.
                if (ptypeList.Count > 0 && ptypeList.FirstOrDefault().BillType == BillType.StartWorkShopQty) //起初单据因为规格还没进服务器，所以不能批量查询
                {
                    foreach (var ptype in ptypeList)
                    {
                        GetGoodsWorkShopsQTY(db, ptype);
                    }
                }
                else
                {
                    GetGoodsWorkShopsQTYBatch(db, ptypeList);
                }
            }
            return ptypeList;
        }

        /// <summary>
        /// 批量获取商品委外数量及委外成本价
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsSubcontractQty(List<PtypeStockDto> ptypeList)
        {

            using (var db = _dbConnectionFacotry.Create())
            {
                foreach (var ptype in ptypeList)
                {
                    GetGoodsSubcontractQTY(db, ptype);
                    // CostPrice is overwritten for each item with the subcontract cost for its PID
                    // and DealBID, rounded to the configured price digits.
                    ptype.CostPrice = GetSubcontractCostPrice(db, ptype.PID, ptype.DealBID, DigitConfigSetting.GetRountDigit(DigitType.Price));
                }
            }
            return ptypeList;
        }


        /// <summary>
        /// 获取未完工委外订单的成本价
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pid"></param>
        /// <param name="bid"></param>
        /// <param name="PriceDot"></param>
        /// <returns></returns>
        public decimal GetSubcontractCostPrice(IDbContext db, int pid, int bid, int PriceDot)
        {
            // The scalar function result is read through a dynamic row.
            dynamic query = db.Query("SELECT dbo.F_GetSubcontractStockCostPrice(@pid,@bid,@PriceDot) AS price", new { pid = pid, bid = bid, PriceDot = PriceDot }).FirstOrDefault();
            // A missing row or a NULL price from the function both give 0.
            if (query == null || query.price == null)
            {
                return 0;
            }
            return Convert.ToDecimal(query.price);
        }

        #endregion
    }
}
