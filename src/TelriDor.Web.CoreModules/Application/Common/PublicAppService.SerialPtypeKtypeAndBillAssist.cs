/*
 * Works out bill-detail values for a partial service class: which warehouse and cargo location a
 * bill row ends up using, the print count for a bill, source-bill references from a stored
 * procedure, price-source labels, a credit-limit check and the department of a bill's employee.
 * Each database method opens its own connection from _dbConnectionFacotry and disposes it before
 * returning. The warehouse helper fixes the KID first and only then looks up a cargo location for
 * it. GetBillAssist and getDInfoByEID fill fields on the object they receive and return that same
 * object.
 */
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Base;
using TelriDor.Web.Caches.Common;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获得销售开单明细行的最终仓库和货位
        /// </summary>
        public KtypeCargoDto GetSerialPtypeRowKtypeInfo(SerialPtypeDto ptypeRow, KtypeCargoDto headKtype, KtypeCargoDto bodyKtype, KtypeCargoDto focusedRowKtype, BillType BillType, TelriDor.DbConnection.DbContext db)
        {
            // Starts empty, so KID and CargoID stay 0 unless a source below has a positive value;
            // callers get a 0 KID when no source has one.
            var k = new KtypeCargoDto();
            // Single-warehouse mode prefers the head warehouse over the focused row, while mixed
            // mode prefers the focused row, then the row's assigned warehouse, then the body, then
            // the head.
            if (!MulStockSetting.GetIsMulStock(BillType))
            {
                if (headKtype.KID > 0)
                {
                    k.KID = headKtype.KID;
                    k.KFullName = headKtype.KFullName;
                }
                else if (focusedRowKtype.KID > 0)
                {
                    k.KID = focusedRowKtype.KID;
                    k.KFullName = focusedRowKtype.KFullName;
                }
                // The focused row's cargo is taken even when KID came from the head. For example,
                // head KID 5 and focused row KID 7 with cargo 3 gives KID 5 with cargo 3. The
                // early return skips the cargo lookup below.
                if (focusedRowKtype.CargoID > 0)
                {
                    k.CargoID = focusedRowKtype.CargoID;
                    k.CargoFullName = focusedRowKtype.CargoFullName;
                    return k;
                }
            }
            else//混合仓库模式
            {
                // A positive KID on the focused row wins here, whatever the row, body or head
                // hold.
                if (focusedRowKtype.KID > 0)
                {
                    k.KID = focusedRowKtype.KID;
                    k.KFullName = focusedRowKtype.KFullName;
                    // With no cargo on the focused row, control falls through to the lookup below
                    // for KID 7-style rows that still lack a location.
                    if (focusedRowKtype.CargoID > 0)
                    {
                        k.CargoID = focusedRowKtype.CargoID;
                        k.CargoFullName = focusedRowKtype.CargoFullName;
                        return k;
                    }
                }
                else if (ptypeRow.AssignKid > 0)
                {
                    k.KID = ptypeRow.AssignKid;
                    k.KFullName = ptypeRow.AssignKfullname;
                }
                else if (bodyKtype.KID > 0)
                {
                    k.KID = bodyKtype.KID;
                    k.KFullName = bodyKtype.KFullName;
                }
                else if (headKtype.KID > 0)
                {
                    k.KID = headKtype.KID;
                    k.KFullName = headKtype.KFullName;
                }

                
            }
            //此时只有KID了
            if (k.KID > 0 && k.CargoID == 0)
            {
                // The row's own cargo for this product, warehouse and item comes before the
                // warehouse default.
                var c = GetGoodsOnlyCargo(ptypeRow.PID, k.KID,ptypeRow.ItemID);
                if (c == null)
                {
                    // When neither lookup finds a cargo, the row keeps its warehouse and CargoID
                    // stays 0.
                    c = GetDefaultCargo(k.KID);
                    if (c == null)
                        return k;
                }
                k.CargoID = c.CargoID;
                k.CargoFullName = c.CargoFullName;
            }
            return k;
        }
       

        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Values below 1 mean no saved bill, so the input is returned without a query and
            // PrintCount is left unchanged.
            if (billAssist.BillType < 1 || billAssist.BillNumberID < 1)
            {
                return billAssist;
            }
            using (var db = _dbConnectionFacotry.Create())
            {
                var dp = new SqlDbParameters();
                dp.Add("@billtype", billAssist.BillType);
                dp.Add("@billnumberid", billAssist.BillNumberID);
                // Only print records with PrintType 0 are counted. SUM yields one row even when
                // nothing matches, with a null value.
                var res = db.Connection.Query("SELECT SUM(PrintCount) pintcount FROM dbo.Bill_PrintRecord WHERE BillType=@billtype AND BillNumberId=@billnumberid and PrintType = 0", dp).FirstOrDefault();
                // The null check keeps the existing PrintCount when the bill has no matching print
                // records.
                if (res != null && res.pintcount != null)
                {
                    billAssist.PrintCount = (int)res.pintcount;
                }
            }
            return billAssist ;
        }

    
        public System.Data.DataTable LoadBackBillRefer(int billtype, int dealbid, int  pid,   string serial)
        { 
            System.Data.DataTable dt = new System.Data.DataTable();
            using (var db = _dbConnectionFacotry.Create())
            {
                var dp = new SqlDbParameters();
                dp.Add("@billtype", billtype);
                dp.Add("@dealbid", dealbid);
                dp.Add("@pid", pid);
                dp.Add("@serial", serial);
                // Runs the stored procedure, passing the bill type, the bid of the deal, the
                // product and the serial. It returns whatever columns the procedure selects.
                dt = db.Connection.QueryDataTable("Gp_QueryBill_SaleSourceBillRefer", dp, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }
         

        /// <summary>
        /// Fills the code-to-label map only while it is empty, so repeated calls add nothing and do
        /// not throw on duplicate keys.
        /// </summary>
        private void InitPriceSourceDic()
        {
            //priceSource  1:来自订单调入；2:预设进价1；3:预设进价2；4:预设进价3；5:预设进价4；6:预设进价5；7:最高进价；8:预设售价1；9:预设售价2；10:预设售价3；11:预设售价4；12:预设售价5；13:预设售价6；14:预设售价7；15:预设售价8；16:预设售价9；17:预设售价10；18:零售价；19:最高售价；20:最低售价；21:手工录入；22:通过单据复制；23:excel数据导入；24:整单折让;25:促销;26:最近价跟踪
            if (PriceSourceDic.Count == 0)
            {
                PriceSourceDic.Add(1, "来自订单调入");
                PriceSourceDic.Add(2, "预设进价1");
                PriceSourceDic.Add(3, "预设进价2");
                PriceSourceDic.Add(4, "预设进价3");
                PriceSourceDic.Add(5, "预设进价4");
                PriceSourceDic.Add(6, "预设进价5");
                PriceSourceDic.Add(7, "最高进价");
                PriceSourceDic.Add(8, "预设售价1");
                PriceSourceDic.Add(9, "预设售价2");
                PriceSourceDic.Add(10, "预设售价3");
                PriceSourceDic.Add(11, "预设售价4");
                PriceSourceDic.Add(12, "预设售价5");
                PriceSourceDic.Add(13, "预设售价6");
                PriceSourceDic.Add(14, "预设售价7");
                PriceSourceDic.Add(15, "预设售价8");
                PriceSourceDic.Add(16, "预设售价9");
                PriceSourceDic.Add(17, "预设售价10");
                PriceSourceDic.Add(18, "零售价");
                PriceSourceDic.Add(19, "最高售价");
                PriceSourceDic.Add(20, "最低售价");
                PriceSourceDic.Add(21, "手工录入");
                PriceSourceDic.Add(22, "通过单据复制");
                PriceSourceDic.Add(23, "excel数据导入");
                PriceSourceDic.Add(24, "整单折让");
                PriceSourceDic.Add(25, "促销");
                PriceSourceDic.Add(26, "最近价跟踪");
            }
        }


        /// <summary>
        /// Returns true only when a credit row exists for this bid and sid with a positive limit
        /// and the summed balance is greater than that limit.
        /// </summary>
        private bool JudgeCredit(int bid, int sid)
        {
            var sql = @"SELECT
                         SUM(   isnull(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0) +
                            isnull(ARTotal00,0)  -isnull(PreARTotal00,0)-isnull(APTotal00,0)+isnull(PreAPTotal00,0)) as total
                            ,MAX(b.credit) AS  credit
                            from Main_BType_ARAPTotal  a
                            right join  Bas_Btype_Credit b on a.bid=b.bid and a.sid=b.sid where b.credit is not null and b.bid=@bid and b.sid=@sid
                            ";
            // With this setting equal to "1", only the base receivable and payable columns are
            // summed, and the columns ending in 00 are dropped.
            if (UserConfigSetting.IniCanModify == "1")
            {
                sql = @"SELECT  SUM(ISNULL(ARTotal,0)  -isnull(PreARTotal,0)-isnull(APTotal,0)+isnull(PreAPTotal,0))  AS total
                                           ,MAX(b.credit) AS  credit
                                FROM Main_BType_ARAPTotal  a
                                RIGHT JOIN   Bas_Btype_Credit b on a.bid=b.bid and a.[sid]=b.[sid]
                                WHERE b.credit is not null and b.bid=@bid and b.sid=@sid ";
            }
            using (var db= _dbConnectionFacotry.Create())
            {
                // When there is no row, a new CreditCheck with default values is used, so the
                // Credit check below returns false.
                var res = (db.Connection.Query<CreditCheck>(sql, new { bid, sid }).FirstOrDefault() ) ?? new CreditCheck(); ;
                // A limit of 0 or less is treated as no limit.
                if (res.Credit <= 0)
                {
                    return false;
                }
                // Equality does not count as over the limit. For example, a total of 1000 with a
                // credit of 1000 returns false, while 1001 returns true.
                if (res.Total > res.Credit)
                {
                    return true;
                }
            }
                return false;
        }

        private BillHeaderDto getDInfoByEID(BillHeaderDto dto)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                const string sql = "SELECT d.did,d.FullName FROM dbo.Bas_Employee e INNER JOIN dbo.Bas_Department d ON d.DID = e.DID where e.eid=@eid";
                var dp = new SqlDbParameters();
                dp.Add("@eid", dto.EID);
                var d = db.Connection.Query(sql,dp).FirstOrDefault();
                // An EID with no matching employee or department leaves DID and DFullName as they
                // were.
                if (d == null)
                {
                    return dto;
                }
                // Overwrites the department on the given dto, so the caller's object is changed as
                // well as returned.
                dto.DID = d.did;
                dto.DFullName = d.FullName;
            }

            return dto;
        }
    }
}
