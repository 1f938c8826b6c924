/*
 * Serves bill-entry screens. It reads a trading unit's receivable and payable totals, builds bill
 * codes, and finds stocks, cargo locations and stock quantities. Each method opens its own
 * connection from the injected factory inside a using block, so nothing database-related is shared
 * between calls. Queries are parameterized SQL or stored procedures mapped to DTOs; when nothing
 * matches, callers get null, a zero-filled DTO or a fallback, depending on the method. Both public
 * bill-code paths end in the eleven-argument GetBillCode overload. Cargo lookups try stock rows
 * first, then the product's default cargo, then the stock's default cargo.
 */
using TelriDor.Versions;
using TelriDor.Versions.Sport;
using TelriDor.Web.BillPublicService.MultipleAccount;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Collections;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Dtos;
using TelriDor.Web.CommonModules.Enums;
using TelriDor.Web.Conversion;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Common;
using TelriDor.DbConnection;
using TelriDor.Security;
using TelriDor.Web.Models;
using TelriDor.Web.Repository.BthirdLingKaoHu.Dtos;
using TelriDor.Web.Util;
using Galbenia.Collections.Extensions;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using System;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Connection factory behind every query here; each Create() result is disposed at the end
        /// of its using block, so callers never hold a connection.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;

        private MultipleAccountAsBillService multAccountAppService;

        public bool _IsIni { get; set; } = false;

        /// <summary>
        /// Starts empty for every new instance.
        /// </summary>
        private Dictionary<int, string> PriceSourceDic = new Dictionary<int, string>();

        /// <summary>
        /// Both dependencies come from the container; the constructor only stores them.
        /// </summary>
        public PublicAppService(IDbContextFactory dbConnectionFacotry, MultipleAccountAsBillService _multAccountAppService)
        {
            _dbConnectionFacotry = dbConnectionFacotry;
            multAccountAppService = _multAccountAppService;
        }

        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // Runs stored procedure Web_GetAtype with the bill type, the account set and the
            // current session's EID, and returns the first row, or null when the procedure returns
            // none.
            using (var conn = _dbConnectionFacotry.Create())
            {
                var r = conn.Query<ACBillAtypeDto>("Web_GetAtype", new { billType = billType, sid = sid,EID=SessionManager.EID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                return r;
            }
        }

        #region 查出往来单位的应收应付信息
        /// <summary>
        /// 查出往来单位的应收应付信息
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <param name="sid">账套号</param>
        /// <param name="cid">0:本位币,>0:外币</param>
        /// <returns></returns>
        public YSYFTotalDto GetBtypeNArapInfo(int bid, int sid, int cid, int billType)
        {
            // The two balance columns are negations of each other: with AR 100, PreAR 20, AP 50,
            // PreAP 10, arapbalance = (100-20)-(50-10) = 40 and aparbalance = 50-100+20-10 = -40.
            // The n-prefixed columns apply the same formulas to the n-prefixed totals, and isnull
            // makes a missing total count as 0.
            string sql = @"  select TOP 1 isnull(nARTotal,0) as nartotal,
                                isnull(npreartotal,0) as npreartotal,
                                isnull(naptotal,0) as naptotal,
                                isnull(npreaptotal,0) as npreaptotal,
                                isnull(ARTotal,0) as artotal,
                                isnull(preartotal,0) as preartotal,
                                isnull(aptotal,0) as aptotal,
                                isnull(preaptotal,0) as preaptotal
                                ,(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as aparbalance
                                ,(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as arapbalance
                                ,(isnull(nAPTotal,0)-isnull(nARTotal,0)+isnull(nPreARTotal,0)-isnull(nPreAPTotal,0))  as naparbalance
                                ,(isnull(nartotal,0)-isnull(nPreARTotal,0)-(isnull(naptotal,0)-isnull(nPreAPTotal,0)))  as narapbalance ";
            // Filtering on cid as well as bid and sid narrows the read to a single currency row;
            // TOP 1 keeps only one row even if several match.
            sql += @" from MAIN_btype_araptotal where bid=@bid and sid=@sid   and cid=@cid ";
            YSYFTotalDto YSYFTotalDto = null;
            using (var conn = _dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@bid", bid);
                param.Add("@sid", sid);
                param.Add("@cid", cid);
                YSYFTotalDto = conn.Query<YSYFTotalDto>(sql, param).FirstOrDefault();

            }
            // The credit flag is computed only when a totals row exists, from the unit and account
            // set alone.
            if (YSYFTotalDto != null )
            {
                YSYFTotalDto.IsArapOverCredit = this.JudgeCredit(bid, sid);

            }
            else
            {
                // With no totals row, callers still get a non-null DTO with every amount at 0 and
                // the credit flag off.
                YSYFTotalDto = new YSYFTotalDto();
                YSYFTotalDto.ARTotal = 0M;
                YSYFTotalDto.APTotal = 0M;
                YSYFTotalDto.PreARTotal = 0M;
                YSYFTotalDto.PreAPTotal = 0M;
                YSYFTotalDto.ArapBalance = 0M;
                YSYFTotalDto.AparBalance = 0M;
                YSYFTotalDto.NARTotal = 0M;
                YSYFTotalDto.NAPTotal = 0M;
                YSYFTotalDto.NPreARTotal = 0M;
                YSYFTotalDto.NPreAPTotal = 0M;
                YSYFTotalDto.NArapBalance = 0M;
                YSYFTotalDto.NAparBalance = 0M;
                YSYFTotalDto.IsArapOverCredit = false;

            }

            return YSYFTotalDto;
        }
        /// <summary>
        /// 查出往来单位的应收应付信息
        /// </summary>
        /// <param name="bid">往来单位id</param>
        /// <param name="sid">账套号</param>
        /// <param name="cid">0:本位币,>0:外币</param>
        /// <returns></returns>
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Unlike GetBtypeNArapInfo, this sums over every currency row of the unit, and the
            // n-prefixed columns are computed from the plain columns, so NARTotal equals ARTotal
            // and so on.
            string sql = @" select
                                sum(isnull(artotal,0)) as artotal,
                                sum(isnull(preartotal,0)) as preartotal,
                                sum(isnull(aptotal,0)) as aptotal,
                                sum(isnull(preaptotal,0)) as preaptotal
                                ,sum(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as aparbalance
                                ,sum(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as arapbalance
                                ,sum(isnull(artotal,0)) as nartotal
                                ,sum(isnull(preartotal,0)) as npreartotal,
                                sum(isnull(aptotal,0)) as naptotal,
                                sum(isnull(preaptotal,0)) as npreaptotal
                                ,sum(isnull(APTotal,0)-isnull(ARTotal,0)+isnull(PreARTotal,0)-isnull(PreAPTotal,0))  as naparbalance
                                ,sum(isnull(artotal,0)-isnull(PreARTotal,0)-(isnull(aptotal,0)-isnull(PreAPTotal,0)))  as narapbalance";
            // Grouping by bid returns no row at all when the unit has no totals, rather than a row
            // of NULL sums, so that case reaches the zero-filled branch.
            sql += @" from MAIN_btype_araptotal where bid=@bid and sid=@sid group by bid";
            YSYFTotalDto YSYFTotalDto = null;
            using (var conn = _dbConnectionFacotry.Create())
            {
                YSYFTotalDto = conn.Query<YSYFTotalDto>(sql, new { cid = cid, bid = bid, sid = sid }).FirstOrDefault();
            }
            if (YSYFTotalDto != null)
            {
                YSYFTotalDto.IsArapOverCredit = this.JudgeCredit(bid, sid);
                
            }
            else
            {
                YSYFTotalDto = new YSYFTotalDto();
                YSYFTotalDto.ARTotal = 0M;
                YSYFTotalDto.APTotal = 0M;
                YSYFTotalDto.PreARTotal = 0M;
                YSYFTotalDto.PreAPTotal = 0M;
                YSYFTotalDto.ArapBalance = 0M;
                YSYFTotalDto.AparBalance = 0M;
                YSYFTotalDto.NARTotal = 0M;
                YSYFTotalDto.NAPTotal = 0M;
                YSYFTotalDto.NPreARTotal = 0M;
                YSYFTotalDto.NPreAPTotal = 0M;
                YSYFTotalDto.NArapBalance = 0M;
                YSYFTotalDto.NAparBalance = 0M;
                YSYFTotalDto.IsArapOverCredit = false;
                
            }

            return YSYFTotalDto;
        }
        #endregion

        public string GetBillCode(BillCodeDto bill)
        {
            // A non-empty TriggerKey lets IfReGetBillCode decide whether to keep the code the bill
            // already carries; if it says no, no new code is generated.
            if (bill.TriggerKey.IsNotNullOrEmpty())
            {
                if (!IfReGetBillCode((int)bill.BillType, bill.TriggerKey))
                {
                    return bill.BillCode;
                }
            }

            string BillCode = string.Empty;

            // With bill coding switched off, the caller's own code is kept, and null becomes "".
            if (!UserConfigSetting.IfBillCode)
            {
                return bill.BillCode ?? "";
            }
            else
            {
                // Automatic coding passes the employee, stock, department, maker and deal-unit
                // names so they can take part in the code; the caller's NeedUpdateCodeSeed flag is
                // passed through.
                if (IfAutoBillCode((int)bill.BillType))
                {
                    BillCode = GetBillCode((int)bill.BillType, bill.EFullName, bill.KFullName, bill.BillDate, CheckBillInfo(bill.BillType, 2, 1), bill.SID, bill.BillnumberId, bill.DFullName, bill.MakerName, bill.DealBFullName, bill.NeedUpdateCodeSeed);
                }
                else
                {
                    // In the other mode, today's month and day go into the employee and stock
                    // slots as plain numbers (for 5 March: "3" and "5"), and the remaining name
                    // slots are empty.
                    BillCode = GetBillCode((int)bill.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.BillDate, CheckBillInfo(bill.BillType, 2, 1), bill.SID, bill.BillnumberId, string.Empty, string.Empty, string.Empty, bill.NeedUpdateCodeSeed);
                }
            }
            return BillCode;
        }

        /// <summary>
        /// Differs from the public overload: it returns "" instead of an existing code when coding
        /// is off, chooses the stock name by bill direction, and always passes false for the
        /// seed-update flag.
        /// </summary>
        private string GetBillCode(BillHeaderDto bill)
        {
            string BillCode = string.Empty;

            if (!UserConfigSetting.IfBillCode)
            {
                return "";
            }
            else
            {
                if (IfAutoBillCode((int)bill.BillType))
                {
                    var kfullname =  bill.KFullName;
                    // Outgoing bill types (sales, purchase returns, transfers, the StockProfitSoon
                    // and StockProfitOut types, other outbound) take the out-stock name; a
                    // transfer therefore uses its source stock.
                    if ((bill.BillType==BillType.SellBill)|| (bill.BillType == BillType.BuyReturnBill) || (bill.BillType == BillType.TransferBill) || (bill.BillType == BillType.StockProfitSoon) || (bill.BillType == BillType.StockProfitOut) || (bill.BillType == BillType.OtherOutBill))
                    {
                        kfullname = bill.KOutFullName;
                    }
                    // Incoming bill types take the in-stock name; any other type keeps KFullName.
                    if ((bill.BillType == BillType.BuyBill) || (bill.BillType == BillType.SellReturnBill) || (bill.BillType == BillType.OtherInBill) || (bill.BillType == BillType.StockProfitIn))
                    {
                        kfullname = bill.KInFullName;
                    }
                    //只有一个仓库时，如果表头的仓库字段为空，则直接用这个仓库
                    if (string.IsNullOrEmpty(kfullname))
                    {
                        // Stocks are listed for the current operator, so the single-stock fallback
                        // only applies when that operator can see exactly one stock.
                        var stocklist = QueryStock();
                        if (stocklist != null && stocklist.Count == 1)
                        {
                            kfullname = stocklist[0].Kfullname;
                        }
                    }
                    BillCode = GetBillCode((int)bill.BillType, bill.EFullName, kfullname, bill.BillDate, CheckBillInfo(bill.BillType, 2, 1), bill.SID, bill.BillNumberId, bill.DFullName, bill.MakerName, bill.DealBName, false);
                }
                else
                {
                    BillCode = GetBillCode((int)bill.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.BillDate, CheckBillInfo(bill.BillType, 2, 1), bill.SID, bill.BillNumberId, string.Empty, "", "", false);
                }


            }
            return BillCode;
        }

        public List<StockDto> QueryStock()
        {
            var param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            using (var cnn = _dbConnectionFacotry.Create())
            {
                // Limits stocks to those F_GetManDetailKType returns for the operator, and drops
                // deleted rows and rows whose typeid is '00000'.
                return cnn.Query<StockDto>("select k.kid,k.fullname as Kfullname from dbo.F_GetManDetailKType(@OperatorId) f inner join bas_stock k on f.kid=k.kid where k.typeid != '00000' and k.deleted=0", param).ToList();
            }
        }

        #region 获取往来单位的业务员信息
        public EmployeeDto GetBtypeEmployeeInfo(int bid,int eid)
        {
            // Left join: a unit with no linked employee still yields a row, with deleted as the
            // isnull default.
            var strsql = @"SELECT isnull(bas_employee.deleted,'') as deleted FROM bas_BTYPE left join bas_employee on bas_BTYPE.eid = bas_employee.eid where bas_BTYPE.bid = @bid";
            EmployeeDto EmployeeDto = null;
            using (var conn = _dbConnectionFacotry.Create())
            {
                dynamic aa = conn.Query(strsql, new { bid = bid }).FirstOrDefault();
                // A linked employee flagged as deleted makes the method return null before the
                // stored procedure runs.
                if (Convert.ToBoolean(aa.deleted))
                {
                    return null;
                }

                // Runs on the same connection as the deletion check, passing both the unit and the
                // given employee id to GP_QueryBtypeEmployeeInfo.
                EmployeeDto = conn.Query<EmployeeDto>("GP_QueryBtypeEmployeeInfo", new { bid = bid, eid = eid }, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }

            if (EmployeeDto != null)
            {
                int Did = EmployeeDto.DID;
                // The employee is kept, but the department is cleared (DID 0, empty name) when
                // IsEmployeeOper rejects the pair or IsDepartmentDisable reports the department as
                // disabled.
                if (!IsEmployeeOper(Did, eid) || IsDepartmentDisable(Did))
                {
                    EmployeeDto.DID = 0;
                    EmployeeDto.DFullName = string.Empty;
                }
            }
            return EmployeeDto;
        }


        #endregion

        /// <summary>
        /// 获取往来单位的信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        public BtypeDto GetBtypeInfo(int bid)
        {
            // Each contact column joins the unit's contact rows in ShowOrder with a two-backslash
            // separator, and STUFF(...,1,2,'') strips the leading one: contacts A and B give
            // "\\A\\B", which becomes "A\\B". The inner join on Bas_Employee means a unit whose
            // EID has no employee row returns null.
            var strsql = @"SELECT B.FullName,
                                    (SELECT TelAndAddress FROM Bas_BType_Assist WHERE BID=B.BID) as TelAndAddress,
                                    (SELECT STUFF((SELECT '\\' + LinkMan FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkMan IS NOT null AND LinkMan <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS LinkMan,
                                    (SELECT STUFF((SELECT '\\' + LinkTel FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkTel IS NOT NULL AND LinkTel <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS TEL,
                                    (SELECT STUFF((SELECT '\\' + LinkAddress FROM Bas_BType_LinkMan WHERE BID=B.BID AND LinkMan IS NOT null AND LinkMan <> '' ORDER BY ShowOrder FOR xml path('')),1,2,'')) AS LinkAddress  ,e.eid, e.FullName AS EFullName    FROM dbo.bas_btype B INNER JOIN dbo.Bas_Employee e ON e.EID = B.EID WHERE B.bid=@bid";
            using (var conn = _dbConnectionFacotry.Create())
            {
                BtypeDto BtypeDto=null;
                BtypeDto = conn.Query<BtypeDto>(strsql, new { bid = (int)bid }).FirstOrDefault();
                return BtypeDto;
            }
        }
        /// <summary>
        /// 获取往来单位销售、采购价格类型
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        public BtypePriceDto GetBtypePrePriceNum(int bid)
        {
            // Returns the unit's sale and purchase price types, or null when bid matches no unit.
            var strsql = @"SELECT salepricetype,buypricetype FROM dbo.bas_btype B WHERE B.bid=@bid";
            using (var conn = _dbConnectionFacotry.Create())
            {
                BtypePriceDto BtypePriceDto = null;
                BtypePriceDto = conn.Query<BtypePriceDto>(strsql, new { bid = (int)bid }).FirstOrDefault();
                return BtypePriceDto;
            }
        }
        /// <summary>
        /// 获取商品指定仓库
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        public StockDto GetAssignKtype(int kid)
        {
            // Joins the default-stock table to Bas_Stock on KID and filters on the given KID; the
            // first match, or null, is returned.
            var strsql = @"SELECT  DS.KID ,
                                    S.FullName AS Kfullname
                            FROM    dbo.Bas_PType_DefaultStock DS
                                    INNER JOIN dbo.Bas_Stock S ON S.KID = DS.KID
                            WHERE DS.KID = @KID; ";
            using (var conn = _dbConnectionFacotry.Create())
            {
                StockDto StockDto = null;
                StockDto = conn.Query<StockDto>(strsql, new { kid = (int)kid }).FirstOrDefault();
                return StockDto;
            }
        }
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.None)
        {
            // With cargo-space management off, no stock rows are read and the stock's default
            // cargo is used.
            if (!UserConfigSetting.mngcargospace)
            {
                return GetDefaultCargo(kid);
            }
            else
            {
                // Lists the distinct cargo locations that hold a non-zero quantity of the product
                // in this stock.
                var sql = @"SELECT a.cargoid,b.fullname as cargofullname FROM Main_goodsstocks_qty a inner join Bas_cargotype b on a.cargoid=b.cargoid WHERE a.Qty <>0 AND a.PID = @pid AND a.KID = @kid";
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@pid", pid);
                param.Add("@kid", kid);
                // An itemid of 0 or less means no item filter, so every item of the product
                // counts.
                if (itemid > 0)
                {
                    param.Add("@itemid", itemid);
                    sql += " AND a.ItemID = @itemid GROUP BY a.CargoID,b.fullname";
                }
                else
                {
                    sql += " GROUP BY a.CargoID,b.fullname";
                }
                List<CargoStockDto> items = null;
                using (var conn = _dbConnectionFacotry.Create())
                {
                    items = conn.Query<CargoStockDto>(sql, param).ToList();
                    // A unique location is returned directly; zero or several locations (for
                    // example, stock split across two slots) fall back to the product's default
                    // cargo for this bill type, then to the stock's default cargo.
                    if (items == null || items.Count() != 1)
                    {
                        var cargo = GetPtypeDefaultCargo(pid, billtype, conn, kid);
                        if (cargo == null) cargo = GetDefaultCargo(kid, conn);
                        return cargo;
                    }

                }
                return items.FirstOrDefault();
            }
        }

        /// <summary>
        /// 批量获取货位
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        public List<OutBatchGetGoodsOnlyCargoDto> BatchGetGoodsOnlyCargo(List<BatchGetGoodsOnlyCargoDto> dtos)
        {
            // One connection serves the whole batch. The output is built in request order, but a
            // request is skipped when an earlier output entry has the same stock, item, bill type
            // and product, so the list can be shorter than dtos.
            List<OutBatchGetGoodsOnlyCargoDto> list = new List<OutBatchGetGoodsOnlyCargoDto>();
            using (var conn = _dbConnectionFacotry.Create())
            {
                foreach(var item in dtos)
                {
                    if (list.Any(a => a.Kid == item.KID && a.ItemId == item.ItemId && a.BillType == item.BillType && a.PID == item.PID))
                        continue;
                    // This placeholder is replaced in every branch below.
                    var cargo = new CargoStockDto();
                    if (!UserConfigSetting.mngcargospace)
                    {
                        cargo = GetDefaultCargo(item.KID, conn);
                    }
                    else
                    {
                        var sql = @"SELECT a.cargoid,b.fullname as cargofullname FROM Main_goodsstocks_qty a inner join Bas_cargotype b on a.cargoid=b.cargoid WHERE a.Qty <>0 AND a.PID = @pid AND a.KID = @kid";
                        SqlDbParameters param = new SqlDbParameters();
                        param.Add("@pid", item.PID);
                        param.Add("@kid", item.KID);
                        if (item.ItemId > 0)
                        {
                            param.Add("@itemid", item.ItemId);
                            sql += " AND a.ItemID = @itemid GROUP BY a.CargoID,b.fullname";
                        }
                        else
                        {
                            sql += " GROUP BY a.CargoID,b.fullname";
                        }
                        List<CargoStockDto> items = null;
                        items = conn.Query<CargoStockDto>(sql, param).ToList();
                        // Same rule as GetGoodsOnlyCargo: only a single matching location is used
                        // as is; otherwise the product default, or failing that the stock default,
                        // is taken.
                        if (items == null || items.Count() != 1)
                        {
                            var temp = GetPtypeDefaultCargo(item.PID, item.BillType, conn, item.KID);
                            cargo = temp ?? GetDefaultCargo(item.KID, conn);
                        }
                        else
                        {
                            cargo = items.FirstOrDefault();
                        }
                    }
                    // PID, item and bill type echo the request, while the stock and cargo fields
                    // come from the resolved cargo; the duplicate check above compares against
                    // this Kid.
                    var newModel = new OutBatchGetGoodsOnlyCargoDto()
                    {
                        PID = item.PID,
                        ItemId = item.ItemId,
                        BillType = item.BillType,
                        Kid = cargo.Kid,
                        Kfullname = cargo.Kfullname,
                        CargoID = cargo.CargoID,
                        CargoFullName = cargo.CargoFullName,
                    };
                    list.Add(newModel);
                }
            }
            return list;
        }

        public decimal? GetGoodsStocksQTY(long pid)
        {
            decimal? Qty = null;
            // Sums the quantity over every stock, cargo and item row of the product, not over one
            // stock.
            var strsql = @"SELECT SUM(QTY) AS QTY FROM Main_goodsstocks_qty a where a.PID = @pid ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@pid", pid);
            using (var conn = _dbConnectionFacotry.Create())
            {
                var row = conn.SelectFirstRow(strsql, param);
                Qty = row.GetValue<decimal>("qty");
            }
            return Qty;
        }
        public decimal? GetGoodsStocksVirtualQTY(long pid)
        {
            decimal? Qty = null;
            // Same scope as GetGoodsStocksQTY, but sums FLOATQTY.
            var strsql = @"SELECT SUM(FLOATQTY) AS QTY FROM Main_goodsstocks_qty a where a.PID = @pid ";
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@pid", pid);
            using (var conn = _dbConnectionFacotry.Create())
            {
                var row = conn.SelectFirstRow(strsql, param);
                Qty = row.GetValue<decimal>("qty");
            }
            return Qty;
        }

        /// <summary>
        /// 批量赋值库存信息
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQtyAll(List<PtypeStockDto> ptypeList)
        {
            // A null list is treated as empty, and that new empty list is what gets returned.
            var items = ptypeList ?? new List<PtypeStockDto>();
            if(items.Count <= 0)
            {
                return items;
            }

            using (var conn = _dbConnectionFacotry.Create())
            {
                // Each helper opens its own connection, so every product costs two separate
                // queries.
                foreach (var item in ptypeList)
                {
                    // Items are updated in place, so the returned list is the same instance the
                    // caller passed in.
                    item.AccountQTY = GetGoodsStocksQTY(item.PID);
                    item.VirtualStockQTY = GetGoodsStocksVirtualQTY(item.PID);
                }

            }
            return ptypeList;
        }
    }
}
