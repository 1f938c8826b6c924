/*
 * Backs an edit page for one product's opening subcontract stock at one BID. Initialize reads pid
 * and bid, loads the current row and usable units, and sets the read-only state, decimal places
 * and price mask for the view. SaveData is the write path. It checks the cost-price limit and the
 * unit, then runs the Web_CheckInfo procedure and rescales the quantity by rate. Next it rewrites
 * the main opening row through IniModifyDbf and then rebuilds or clears the matching quantity row.
 * Each query opens its own database context from the factory.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Web;
using TelriDor.Web.Config;

using Galbenia.Web.Ajax;
using System.Data.SqlClient;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class SubcontractMaterialStartEdit : Galbenia.Web.Script.Page
    {
        public int SID = UserInfoSetting.SID;
        public int BID;
        public int PID;

        public override void Initialize()
        {
            base.Initialize();
            // int.Parse fails if pid or bid is missing or not an integer, so both page parameters
            // are required before anything loads.
            PID = int.Parse(pageParams["pid"].ToString());
            BID = int.Parse(pageParams["bid"].ToString());
            // GetData reads PID and BID, so both parses must come before this call.
            Context["Data"] = GetData();

            //要理货，且当前账套无期初，不能修改
            bool iBan = ServiceUtils.GetIniSflag(UserInfoSetting.SID);
            // IsReadOnly and IsEnabled are exact opposites: the form is editable only when the
            // opening flag is off and the cost-price limit is granted.
            Context["IsReadOnly"] = iBan || !LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = !iBan && LimitSetting.LIMIT_CHECKCOSTPRICE;

            Context["floatnum"] = ServiceUtils.FloatNum(PID);

            Context["ptypeunitslist"] = GetPtypeUnitsList();

            // Users without the cost-price limit get a mask string for prices; users with it get
            // an empty string.
            Context["replace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }


        private DataTable GetData()
        {
            DataTable dt = new DataTable();
            // Joining bas_btype on 1=1 and then filtering by @BID gives the product row even when
            // no opening record exists; the qty, price, total and floatqty columns are then null.
            // The subquery only returns rows present in both subcontract tables for this SID.
            var sql = @"SELECT p.pid,p.usercode,p.fullname,PA.ProducingArea,w.fullname as unitename,v.BID,dbo.F_RoundQty(v.qty) as qty,dbo.F_RoundPrice(v.costprice) as price,dbo.F_RoundTotal( v.costtotal) as total,dbo.F_RoundQty(v.floatqty) as floatqty 
FROM bas_ptype p 
LEFT JOIN bas_btype b ON 1=1 
LEFT JOIN 
(   SELECT a.pid,a.DealBID BID,a.qty,a.costprice,a.costtotal,b.floatqty 
    FROM Ini_Main_GoodsStocks_Subcontract a 
    JOIN Ini_Main_GoodsStocks_Qty_Subcontract b on a.pid=b.pid AND a.DealBID=b.DealBID AND a.SID=b.SID 
    WHERE  a.SID=@SID 
 ) v ON p.pid=v.pid AND b.BID=v.BID 
LEFT JOIN Bas_Ptype_Unit w ON p.baseunitid=w.UId
LEFT JOIN Bas_PType_Assist PA on p.pid=pa.pid 
WHERE p.pid=@pid AND b.BID=@BID";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dadicPmPara = new SqlDbParameters();
                dadicPmPara.Add("@sid", SID); 
                dadicPmPara.Add("@pid", PID); 
                dadicPmPara.Add("@bid", BID); 

                dt = db.QueryDataTable(sql, dadicPmPara);
            }
            return dt;
        }

        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList list = new HashObjectList();
            // Lists the product's enabled units with RateType 0, base unit first because
            // IsBaseUnit sorts descending.
            var sql = $@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dadicPmPara = new SqlDbParameters();
                dadicPmPara.Add("@pid", PID);
                list = db.Select(sql, dadicPmPara);
            }
            return list;
        }
        /// <summary>
        /// Returns true when any enabled unit row exists for this product and unit id; the value of
        /// the row is ignored.
        /// </summary>
        protected bool CheckMUnitIsHave(int munitid,int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = $@"SELECT 1 FROM dbo.Bas_PType_Unit_Assist WHERE PID = @PID AND UID = @munitid AND IsUse =  1";
                var dadicPmPara = new SqlDbParameters();
                dadicPmPara.Add("@PID", pid);
                dadicPmPara.Add("@munitid", munitid);
                var qty = db.QueryFirstOrDefault(sql, dadicPmPara);

                return qty != null;
            }
        }



        [WebMethod]
        public bool CanModifyIni()
        {
            bool isOk = false;

            // The query yields 1 when config 1's value for the current SID is null or '0', and 0
            // otherwise.
            var sql = $@"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen 
FROM Sys_SType_Config a 
INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo 
WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dadicPmPara = new SqlDbParameters();
                dadicPmPara.Add("@SID", UserInfoSetting.SID);
                isOk = db.QueryFirstOrDefault<bool>(sql, dadicPmPara);
            }

            return isOk;
        }

        /// <summary>
        /// Returns the reciprocal of the product's RateType 1 UnitRate, so a UnitRate of 4 gives
        /// 0.25.
        /// </summary>
        [WebMethod]
        public decimal GetNqtyRate(int PID)
        {
            decimal dicNqtyRate = 0;

            var sql = $@"SELECT UnitRate FROM Bas_PType_Unit_Assist WHERE PID=@PID AND RateType=1";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dadicPmPara = new SqlDbParameters();
                dadicPmPara.Add("@PID", PID);
                var row = db.QueryFirstOrDefault(sql, dadicPmPara);
                if (row != null)
                    dicNqtyRate = Convert.ToDecimal(row.UnitRate);
            }

            // If no row was found or the rate is zero, the division is skipped and 0 is returned.
            if (dicNqtyRate != 0)
                return 1.0M / dicNqtyRate;
            return dicNqtyRate;
        }

        /// <summary>
        /// Returns false without writing when the cost-price limit is missing or the unit is not
        /// enabled for the product. A nonzero code from Web_CheckInfo raises an exception that
        /// carries the procedure's message.
        /// </summary>
        [WebMethod]
        public bool SaveData(HashObject obj, decimal rate)
        {
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                return false;
            }

            if (!CheckMUnitIsHave(obj.GetValue<int>("unitsid", 1), obj.GetValue<int>("pid", 1)))
            {
                return false;
            }
            var dQty = obj.GetValue<decimal>("qty", 0);
            var price = obj.GetValue<decimal>("price", 0);
            var dTotal = obj.GetValue<decimal>("total", 0);
            var floatqty = obj.GetValue<decimal>("floatqty", 0);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var intReturn = 0;
                var strMsg = "";
                try
                {
                    var sqlPmPara = new SqlDbParameters();
                    sqlPmPara.Add("@intPID", obj.GetValue<int>("pid", 0));
                    sqlPmPara.Add("@intKID", obj.GetValue<int>("kid", 0));
                    sqlPmPara.Add("@intWID", obj.GetValue<int>("wid", 0));
                    sqlPmPara.Add("@intDealBID", obj.GetValue<int>("bid", 0));
                    // These output parameters carry the procedure's result code and message, which
                    // are read back after the call.
                    sqlPmPara.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    sqlPmPara.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    db.ExecuteNonQueryProcedure("Web_CheckInfo", sqlPmPara);
                    intReturn = sqlPmPara.Get<int>("@intReturn");
                    strMsg = sqlPmPara.Get<string>("@strMsg");
                    if (0 != intReturn)
                    {
                        throw new Exception(strMsg);
                    }
                }
                catch (TelriDor.MessageException ex)
                {
                    throw new Exception(ex.ToString());
                }

                if (0 != intReturn)
                {
                    return false;
                }
            }
            // Rate converts the entered quantity, so rate 2 and qty 5 give 10. If 10 times the
            // entered price no longer equals the total, price becomes total / 10, rounded by
            // ToPrice, and the entered total is kept.
            if (rate != 1)
            {
                dQty = (rate * dQty).ToQty();
                if (dQty * price != dTotal)
                {
                    price = (dTotal / dQty).ToPrice();
                }
            }
            // The main row is written first; the quantity table is then updated in a single batch.
            if (IniModifyDbf(obj, dQty, price, dTotal, floatqty))
            {
                var sql = @"DELETE FROM Ini_Main_GoodsStocks_Qty_Subcontract WHERE PID=@PID AND DealBID=@BID AND SID=@SID ;";
                // This test uses the raw qty and floatqty from obj, not the scaled dQty. When both
                // are zero, the main row just written is deleted again and no quantity row is
                // inserted.
                if (Convert.ToDecimal(obj["qty"]) != 0 || Convert.ToDecimal(obj["floatqty"]) != 0)
                {
                    sql += " INSERT INTO Ini_Main_GoodsStocks_Qty_Subcontract (SID,PID,DealBID,GoodsNumber,Qty,FLOATQTY) VALUES(@SID,@PID,@BID,'',@qty,@FLOATQTY)";
                }
                else
                {
                    sql += @" DELETE FROM Ini_Main_GoodsStocks_Subcontract WHERE PID=@PID AND DealBID=@BID AND SID=@SID ;";
                }
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var paraList = new SqlDbParameters();
                    paraList.Add("@SID", SID);
                    paraList.Add("@PID", obj.GetValue<int>("pid", 1));
                    paraList.Add("@BID", obj.GetValue<int>("bid", 1));
                    paraList.Add("@qty", dQty);
                    paraList.Add("@FLOATQTY", floatqty);
                    db.Execute(sql, paraList);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the main opening row for SID, pid and bid by deleting it and inserting the
        /// given values; pid and bid default to 1 if absent.
        /// </summary>
        public bool IniModifyDbf(HashObject obj, decimal dQty, decimal price, decimal dTotal, decimal floatqty)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlPmPara = new SqlDbParameters();
                sqlPmPara.Add("@SID", SID);
                sqlPmPara.Add("@PID", obj.GetValue<int>("pid", 1));
                sqlPmPara.Add("@BID", obj.GetValue<int>("bid", 1));
                sqlPmPara.Add("@dQty", dQty);
                sqlPmPara.Add("@price", price);
                sqlPmPara.Add("@dTotal", dTotal);
                sqlPmPara.Add("@floatqty", floatqty);

                db.Execute("delete from Ini_Main_GoodsStocks_Subcontract where PID=@PID and DealBID=@BID AND SID=@SID ", sqlPmPara);
                db.Execute("Insert into Ini_Main_GoodsStocks_Subcontract(SID,PID,DealBID,Qty,COSTPrice,COSTTotal,FloatQty) values(@SID,@PID,@BID,@dQty,@price,@dTotal,@floatqty)", sqlPmPara);
                return true;
            }
        }

        #region 导入
        #region 判断此产品是否记账,件考
        /// <summary>
        /// Returns true only when the user goods-number setting is on and the product's
        /// ifusegoodsnum is not null, empty or '0'. The query runs only when the setting is on,
        /// because &amp;&amp; short-circuits.
        /// </summary>
        [WebMethod]
        public bool GoodsNumProduct(int PID)
        {
            bool Flag;
            var sql = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pms = new SqlDbParameters();
                pms.Add("@PID", PID);
                Flag = UserConfigSetting.IifUseGoodsNumber && db.QueryFirstOrDefault(sql, pms) != null;
            }
            return Flag;
        }
        #endregion
        #endregion
    }
}
