/*
 * Static lookups of product, stock and store settings. Each one opens its own database context
 * from the IoC container, runs one parameterized query and reduces the result to a flag or a rate.
 * Missing rows give false or 0, except in AllowNegativeStock, where they give true. FloatNum skips
 * the database entirely when the DoubleUnit setting is off.
 */
using System.Data;
using System.Linq.Expressions;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Entity;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using System;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;

namespace TelriDor.Web.CommonModules.ServiceUtils
{
    public static class ServiceUtils
    {

        /// <summary>
        /// 是否使用赠品数量商品
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public static bool GoodsNumProduct(int PID)
        {
            // EXISTS returns a row only when the product's ifusegoodsnum is set and is neither ''
            // nor '0'; NULL, '' and '0' all mean off.
            string strSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@PID", PID);

                // Any first result means the EXISTS row came back.
                return db.QueryFirstOrDefault(strSql, param) != null ? true : false;
            }


        }


        /// <summary>
        /// 判断系统参数 商品信息全局修改 是否选中
        /// </summary>
        /// <param name="KID"></param>
        /// <returns></returns>
        public static bool GetIniKflag(int KID)
        {
            bool IfCanEdit = false;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@kid", KID);

                // Reaches the store through the stock's SID and reads that store's
                // stypeinicanmodify value.
                string Sql = @"SELECT U.Value as valueinfo
                               FROM Sys_SType_Config C,Sys_SType_UserConfig U,Bas_Stock K
                               WHERE C.ConfigNo = U.ConfigNo
                                     AND C.ConfigName = 'stypeinicanmodify'
                                     AND U.SID = K.SID
                                     AND K.KID = @kid";

                DataTable temp = db.QueryDataTable(Sql, param);

                if (temp != null && temp.Rows.Count > 0)
                {
                    // Only the text "0" means off. Any other value, including an empty or NULL
                    // value (whose ToString is ""), means on. If several rows match, only the
                    // first one counts.
                    if (temp.Rows[0]["valueinfo"].ToString() == "0")
                        IfCanEdit = false;
                    else
                        IfCanEdit = true;
                    return IfCanEdit;
                }
                else
                    IfCanEdit = false;
            }
            return IfCanEdit;
        }


        /// <summary>
        /// 判断系统参数 商品信息全局修改 是否选中
        /// </summary>
        /// <param name="SID"></param>
        /// <returns></returns>
        public static bool GetIniSflag(int SID)
        {

            bool IfCanEdit = false;

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@SID", SID);

                // Same check as GetIniKflag, but takes the store id directly instead of going
                // through Bas_Stock.
                string Sql = @"SELECT U.Value as valueinfo
                               FROM Sys_SType_Config C,Sys_SType_UserConfig U
                               WHERE C.ConfigNo = U.ConfigNo
                                     AND C.ConfigName = 'stypeinicanmodify' 
                                     AND U.SID = @SID";

                DataTable temp = db.QueryDataTable(Sql, param);

                if (temp != null && temp.Rows.Count > 0)
                {
                    if (temp.Rows[0]["valueinfo"].ToString() == "0")
                        IfCanEdit = false;
                    else
                        IfCanEdit = true;
                    return IfCanEdit;
                }
                else
                    IfCanEdit = false;
            }
            return IfCanEdit;
        }


        /// <summary>
        /// 判断商品是否采用商品分类
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public static bool ItemProduct(int PID)
        {
            // Same pattern as GoodsNumProduct, but '-1' also counts as unset.
            string strSql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ItemTypeid IS NOT NULL AND ItemTypeid NOT IN('','0','-1'))";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@PID", PID);

                return db.QueryFirstOrDefault(strSql, param) != null ? true : false;
            }
        }

        /// <summary>
        /// 是否使用浮动单位
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public static bool FloatNum(int PID)
        {
            string Sql;
            // With the DoubleUnit setting off, the answer is false without touching the database.
            if (UserConfigSetting.DoubleUnit)
            {
                //判断系统参数是否允许交易单位为浮动数量单位
                Sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM Bas_PType_Unit_Assist WHERE PID=@pid AND RateType=1)";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@pid", PID);
                    return db.QueryFirstOrDefault(Sql, param) != null ? true : false;
                }
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// 商品辅助单位换算率
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public static decimal GetNqtyRate(int PID)
        {
            DataTable dt;
            decimal UnitRate = 0;
            string Sql = "SELECT UnitRate FROM Bas_PType_Unit_Assist WHERE PID=@PID AND RateType=1";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", PID);
                dt = db.QueryDataTable(Sql, param);
            }

            if (dt != null && dt.Rows.Count > 0)
            {
                // Returns the reciprocal of the first RateType 1 rate, e.g. 4 gives 0.25. A stored
                // 0 is returned as 0, which avoids division by zero. A NULL rate becomes "" and
                // makes decimal.Parse throw FormatException.
                if (decimal.Parse(dt.Rows[0]["UnitRate"].ToString()) != 0)
                    UnitRate = 1.0m / Convert.ToDecimal(dt.Rows[0]["UnitRate"].ToString());
                else
                    UnitRate = Convert.ToDecimal(dt.Rows[0]["UnitRate"].ToString());
            }

            return UnitRate;
        }


        /// <summary>
        /// 仓库是否允许负库存
        /// </summary>
        /// <param name="KID"></param>
        /// <returns></returns>
        public static bool AllowNegativeStock(int KID)
        {
            // Defaults to allowing negative stock, so an unknown kid returns true.
            bool IsNegativeStock = true;

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@kid", KID);
                DataTable dta = db.QueryDataTable("SELECT AllowNegativeStock FROM bas_stock WHERE kid=@kid", param);
                // Only a row whose flag converts to false turns this off. A NULL flag makes
                // Convert.ToBoolean throw InvalidCastException.
                if (dta != null && dta.Rows.Count > 0 && !Convert.ToBoolean(dta.Rows[0]["AllowNegativeStock"]))
                {
                    IsNegativeStock = false;
                }
            }
            return IsNegativeStock;
        }

    }



}
