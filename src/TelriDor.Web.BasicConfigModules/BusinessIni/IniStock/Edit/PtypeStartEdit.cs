/*
 * Backs a page for editing one product's opening stock in one warehouse, identified by pid and
 * kid. Initialize loads the display row, unit list, decimal settings and edit flags into Context.
 * Web methods then let the client check permissions, unit rates and negative-stock rules, and
 * save. SaveDate validates the unit, runs the Web_CheckInfo procedure, rescales quantity and price
 * by the rate, rewrites the Ini_Main_GoodsStocks row through IniModifyDbf, and then rebuilds or
 * removes the matching Ini_Main_GoodsStocks_Qty row.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Web;
using JalviTec.ORM;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class PtypeStartEdit : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Set from page parameters in Initialize; GetData and GetPtypeUnitsList read these fields,
        /// while the web methods take ids as arguments.
        /// </summary>
        public Int32 KID;
        public Int32 PID;
        public override void Initialize()
        {
            base.Initialize();
            // Both parameters must be present and numeric, or int.Parse throws and the page fails
            // to load.
            PID = int.Parse(pageParams["pid"].ToString());
            KID = int.Parse(pageParams["kid"].ToString());
            Context["Data"] = GetData();
            // When this flag is set for the stock, editing is blocked regardless of cost-price
            // permission.
            bool tmpflag = ServiceUtils.GetIniKflag(KID);
            // IsEnabled below is the exact negation of IsReadOnly: editable only when the flag is
            // clear and the user may see cost prices.
            Context["IsReadOnly"] = tmpflag || !LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = !tmpflag && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["floatnum"] = ServiceUtils.FloatNum(PID);
            Context["ptypeunitslist"] = GetPtypeUnitsList();
            // Users without cost-price permission see "****" in place of price values.
            Context["replace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        /// <summary>
        /// 商品档案与商品期初管理数据获取
        /// </summary>
        private DataTable GetData()
        {
            DataTable tmpData = new DataTable();
            // bas_stock is joined on 1=1 and then filtered by kid, so the product row comes back
            // even when it has no opening stock yet; quantity, price and total are then NULL.
            string strSql = @"SELECT p.pid,p.usercode,p.fullname,PA.ProducingArea,w.fullname as unitename,v.kid,dbo.F_RoundQty(v.qty) as qty,dbo.F_RoundPrice(v.costprice) as price,dbo.F_RoundTotal( v.costtotal) as total,dbo.F_RoundQty(v.floatqty) as floatqty FROM bas_ptype p LEFT JOIN bas_stock k ON 1=1 LEFT JOIN ( SELECT a.pid,a.kid,a.qty,a.costprice,a.costtotal,b.floatqty FROM Ini_Main_GoodsStocks a JOIN Ini_Main_GoodsStocks_Qty b on a.pid=b.pid AND a.kid=b.kid ) v ON p.pid=v.pid AND k.kid=v.kid LEFT JOIN Bas_Ptype_Unit w ON p.baseunitid=w.UId LEFT JOIN Bas_PType_Assist PA on p.pid=pa.pid WHERE p.pid=@pid AND k.kid=@kid";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                parameters.Add("@kid", KID);
                tmpData = dbContext.QueryDataTable(strSql, parameters);
            }
            return tmpData;
        }

        /// <summary>
        /// 获取商品的单位列表
        /// </summary>
        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList pageDatas = new HashObjectList();
            // Only in-use units with RateType 0 are listed, with the base unit first.
            string strSql = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", PID);
                pageDatas = dbContext.Select(strSql, parameters);
            }
            return pageDatas;
        }

        protected bool CheckMUnitIsHave(int munitid, int pid)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // True only for an in-use unit assigned to the product.
                string sql = "SELECT 1 FROM dbo.Bas_PType_Unit_Assist WHERE PID = @PID AND UID = @munitid AND IsUse =  1";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", pid);
                parameters.Add("@munitid", munitid);
                dynamic dr = dbContext.QueryFirstOrDefault(sql, parameters);
                return dr != null;
            }
        }

        /// <summary>
        /// 是否可以修改期初信息
        /// </summary>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool isOpen = false;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The user's config number 1 counts as open when its value is NULL or '0'.
                string sql = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@SID", UserInfoSetting.SID);
                isOpen = dbContext.QueryFirstOrDefault<bool>(sql, parameters);
            }
            return isOpen;
        }

        /// <summary>
        /// 获取浮动数量的换算转化
        /// </summary>
        [WebMethod]
        public decimal GetNqtyRate(int PID)
        {
            decimal rate = 0;
            // Reads the RateType 1 unit row, the float-quantity unit.
            string sql = @"SELECT UnitRate FROM Bas_PType_Unit_Assist WHERE PID=@PID AND RateType=1";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);
                dynamic row = dbContext.QueryFirstOrDefault(sql, parameters);
                if (row != null)
                    rate = Convert.ToDecimal(row.UnitRate);
            }
            // Returns the reciprocal: UnitRate 4 gives 0.25. No row or a zero rate returns 0.
            if (rate != 0)
                return 1.0M / rate;
            return rate;
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public bool SaveDate(HashObject obj, decimal rate)
        {
            // Users without cost-price permission cannot save.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                return false;
            }
            // A missing unitsid or pid defaults to 1 for this check.
            if (!CheckMUnitIsHave(obj.GetValue<int>("unitsid", 1), obj.GetValue<int>("pid", 1)))
            {
                return false;
            }

            decimal qty = obj.GetValue<decimal>("qty");
            decimal price = obj.GetValue<decimal>("price");
            decimal total = obj.GetValue<decimal>("total");
            decimal floatqty = obj.GetValue<decimal>("floatqty");

            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                int intReturn = 0;
                string strMsg = "";
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@intPID", obj.GetValue<int>("pid", 0));
                    parameters.Add("@intKID", obj.GetValue<int>("kid", 0));
                    parameters.Add("@intWID", obj.GetValue<int>("wid", 0));
                    parameters.Add("@intDealBID", obj.GetValue<int>("bid", 0));
                    // The procedure reports a nonzero code and a message through these output
                    // parameters; a nonzero code is raised as an exception carrying the message.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    dbContext.ExecuteNonQueryProcedure("Web_CheckInfo", parameters);
                    intReturn = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");
                    if (intReturn != 0)
                    {
                        throw new Exception(strMsg);
                    }
                }
                catch (MessageException ex)
                {
                    throw new Exception(ex.ToString());
                }
                if (intReturn != 0)
                {
                    return false;
                }
            }

            // Quantity is converted by the rate and rounded. If price no longer multiplies to the
            // entered total, price is recomputed from the total. Example: rate 0.5, qty 10, price
            // 4, total 40 gives qty 5; 5×4=20≠40, so price becomes 8. The total is kept unchanged.
            if (rate != 1)
            {

                qty = TelriDor.Web.Config.DigitConfigExtension.ToQty(rate * qty);

                if (qty * price != total)
                {
                    price = TelriDor.Web.Config.DigitConfigExtension.ToPrice(total / qty);
                }
            }
            // IniModifyDbf always returns true once its statements run, so this branch is the
            // normal path.
            if (IniModifyDbf(obj, qty, price, total, floatqty))
            {
                string strSql = "DELETE FROM Ini_Main_GoodsStocks_Qty WHERE PID=@PID AND KID=@KID;";
                // The decision uses the raw client values, not the converted qty; when both are
                // zero the opening record is removed entirely.
                if (Convert.ToDecimal(obj["qty"]) != 0 || Convert.ToDecimal(obj["floatqty"]) != 0)
                {
                    // The row goes to the stock's default cargo type, or cargo 0 when none is
                    // marked default, with an empty goods number.
                    strSql += " DECLARE @c INT=0;SELECT @c=cargoId FROM BAS_cargotype WHERE isDefault=1 AND KID=@KID;INSERT INTO Ini_Main_GoodsStocks_Qty (PID,KID,CargoId,GoodsNumber,Qty,FLOATQTY) VALUES(@PID,@KID,ISNULL(@c,0),'',@qty,@FLOATQTY)";
                }
                else
                {
                    // Removes the row IniModifyDbf has just inserted, so a zero entry leaves no
                    // opening record.
                    strSql += " DELETE FROM Ini_Main_GoodsStocks WHERE PID=@PID AND KID=@KID;";

                }
                using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@PID", obj.GetValue<int>("pid", 1));
                    parameters.Add("@KID", obj.GetValue<int>("kid", 1));
                    parameters.Add("@qty", qty);
                    parameters.Add("@FLOATQTY", floatqty);
                    dbContext.Execute(strSql, parameters);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 期初余额保存和删除
        /// </summary>
        public bool IniModifyDbf(HashObject obj, decimal dQty, decimal price, decimal dTotal, decimal floatqty)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PID", obj.GetValue<int>("pid", 1));
                parameters.Add("@KID", obj.GetValue<int>("kid", 1));
                parameters.Add("@dQty", dQty);
                parameters.Add("@price", price);
                parameters.Add("@dTotal", dTotal);
                parameters.Add("@floatqty", floatqty);
                // Delete followed by insert replaces any existing row for this product and stock;
                // both statements share one parameter set.
                dbContext.Execute("delete from Ini_Main_GoodsStocks where PID=@PID and KID=@KID", parameters);
                dbContext.Execute("Insert into Ini_Main_GoodsStocks(PID,KID,Qty,COSTPrice,COSTTotal,FloatQty) values(@PID,@KID,@dQty,@price,@dTotal,@floatqty)", parameters);
                return true;
            }
        }

        /// <summary>
        /// 判断对应的库存是否允许负结存
        /// </summary>
        [WebMethod]
        public bool AllowNegativeStock(int KID)
        {
            bool IsAllow = true;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@kid", KID);

                string sql_flag = "SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid";
   
                DataTable flag = dbContext.QueryDataTable(sql_flag, parameters);

                // Negative stock is disallowed only when the stock row exists and its flag is
                // false; an unknown kid counts as allowed.
                if (flag != null && flag.Rows.Count > 0 && (!Convert.ToBoolean(flag.Rows[0]["AllowNegativeStock"])))
                {
                    IsAllow = false;
                }
            }
            return IsAllow;
        }

        [WebMethod]
        public bool GoodsNumProduct(int PID)
        {
            // A product uses goods numbers when ifusegoodsnum is neither NULL, '' nor '0'.
            string sql_flag = @"SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", PID);
                // The global goods-number setting must also be on; when it is off, the query is
                // skipped because && short-circuits.
                return UserConfigSetting.IifUseGoodsNumber && dbContext.QueryFirstOrDefault(sql_flag, parameters) != null;
            }
        }
    }
}
