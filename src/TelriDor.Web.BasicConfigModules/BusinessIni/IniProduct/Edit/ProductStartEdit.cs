/*
 * Loads and saves the opening stock of one product in one workshop for the current SID. Initialize
 * reads pid and wid from the page parameters and puts the stored stock row, the product's usable
 * units and the edit flags into Context. The client then calls the web methods. SaveData checks
 * the cost-price permission and the chosen unit, runs Web_CheckInfo, converts the quantity by the
 * given rate, and passes the result to IniModifyDbf, which replaces the stored row. GetData,
 * GetPtypeUnitsList and IniModifyDbf read the PID, WID and SID fields.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class ProductStartEdit : Page
    {
        /// <summary>
        /// SID is captured when the page object is created. GetData and IniModifyDbf use this
        /// field, while Initialize and CanModifyIni read UserInfoSetting.SID directly.
        /// </summary>
        public int SID = UserInfoSetting.SID;
        public int WID;
        public int PID;

        public override void Initialize()
        {
            base.Initialize();

            // PID and WID must be set before GetData and GetPtypeUnitsList run, because both
            // queries read these fields. int.Parse throws on a non-numeric value, so the page does
            // not load with a default id.
            PID = int.Parse(pageParams["pid"].ToString());
            WID = int.Parse(pageParams["wid"].ToString());

            Context["Data"] = GetData();
            bool iIsClose = ServiceUtils.GetIniSflag(UserInfoSetting.SID);
            // IsReadOnly and IsEnabled are always opposites. Editing is allowed only when the ini
            // flag is false and the cost-price permission is granted.
            Context["IsReadOnly"] = iIsClose || !LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["IsEnabled"] = !iIsClose && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["floatnum"] = ServiceUtils.FloatNum(PID);

            Context["ptypeunitslist"] = GetPtypeUnitsList();
            // Without the cost-price permission the view gets "****" as a mask value; with it, an
            // empty string.
            Context["replace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        DataTable GetData()
        {
            var dt = new DataTable();
            // The ON 1=1 join to Bas_WorkShop, filtered to @WID, yields a row for the product in
            // that workshop even when no stock is stored; the stock columns are then NULL.
            // floatqty is always 0 from the subquery.
            string strSQL = "SELECT p.pid,p.usercode,p.fullname,PA.ProducingArea,w.fullname as unitename,v.WID,dbo.F_RoundQty(v.qty) as qty,dbo.F_RoundPrice(v.costprice) as price,dbo.F_RoundTotal( v.costtotal) as total,dbo.F_RoundQty(v.floatqty) as floatqty FROM bas_ptype p LEFT JOIN Bas_WorkShop b ON 1=1 LEFT JOIN ( SELECT a.pid,a.WID,a.qty,a.costprice,a.costtotal,0 floatqty FROM Ini_Main_GoodsStocks_Product a  WHERE  a.SID=@SID  ) v ON p.pid=v.pid AND b.WID=v.WID LEFT JOIN Bas_Ptype_Unit w ON p.baseunitid=w.UId LEFT JOIN Bas_PType_Assist PA on p.pid=pa.pid WHERE p.pid=@pid AND b.WID=@WID";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@sid", SID);
                param.Add("@pid", PID);
                param.Add("@wid", WID);
                dt = db.QueryDataTable(strSQL, param);
            }
            return dt;
        }

        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList GetPtypeUnitsList = new HashObjectList();

            // Only in-use units with RateType 0 are returned, with the base unit first because of
            // the IsBaseUnit descending order. string.Format has no arguments here, so the text is
            // used unchanged.
            string getPtypeUnitsSQl = string.Format(@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc");
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@pid", PID);
                GetPtypeUnitsList = db.Select(getPtypeUnitsSQl, param);
            }
            return GetPtypeUnitsList;
        }

        /// <summary>
        /// Returns true only when the product has an in-use assist row for that unit id; SaveData
        /// refuses to save otherwise.
        /// </summary>
        protected bool CheckMUnitIsHave(int munitid, int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = "SELECT 1 FROM dbo.Bas_PType_Unit_Assist WHERE PID = @PID AND UID = @munitid AND IsUse =  1";
                var param = new SqlDbParameters();
                param.Add("@PID", pid);
                param.Add("@munitid", munitid);
                var result = db.QueryFirstOrDefault(sql, param);
                return result != null;
            }
        }

        [WebMethod]
        public decimal GetNqtyRate(int PID)
        {
            decimal dNqtyRate = 0;
            string strSQL = "SELECT UnitRate FROM Bas_PType_Unit_Assist WHERE PID=@PID AND RateType=1";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", PID);
                var row = db.QueryFirstOrDefault(strSQL, param);
                if (row != null)
                    dNqtyRate = Convert.ToDecimal(row.UnitRate);
            }
            // Returns the reciprocal of the RateType 1 unit rate, so a UnitRate of 12 gives about
            // 0.0833. A missing row or a zero rate returns 0 and skips the division.
            if (dNqtyRate != 0)
            {
                return 1 / dNqtyRate;
            }
            return dNqtyRate;
        }

        [WebMethod]
        public bool SaveData(HashObject obj, decimal rate)
        {
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
                return false;
            // unitsid and pid default to 1 when absent from obj. This default differs from the 0
            // used below for the procedure parameters.
            if (!CheckMUnitIsHave(obj.GetValue<int>("unitsid", 1), obj.GetValue<int>("pid", 1)))
                return false;

            decimal qty = obj.GetValue<decimal>("qty", 0);
            decimal price = obj.GetValue<decimal>("price", 0);
            decimal amount = obj.GetValue<decimal>("total", 0);
            decimal floatqty = obj.GetValue<decimal>("floatqty", 0);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int iResult = 0;
                string strResult = "";
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@intPID", obj.GetValue<int>("pid", 0));
                    param.Add("@intKID", obj.GetValue<int>("kid", 0));
                    param.Add("@intWID", obj.GetValue<int>("wid", 0));
                    param.Add("@intDealBID", obj.GetValue<int>("bid", 0));
                    // Web_CheckInfo reports its outcome through these two output parameters, which
                    // are read back after the call.
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    db.ExecuteNonQueryProcedure("Web_CheckInfo", param);
                    iResult = param.Get<int>("@intReturn");
                    strResult = param.Get<string>("@strMsg");
                    // A non-zero return is raised as an exception that carries the procedure's
                    // message, so the caller sees that message.
                    if (iResult != 0)
                        throw new Exception(strResult);
                }
                catch (MessageException ex)
                {
                    throw new Exception(ex.ToString());
                }

                if (iResult != 0)
                {
                    return false;
                }
            }

            // rate converts the entered quantity into the stored unit. For example, with rate 12
            // and qty 2, qty becomes 24. If 24 × price differs from total, price becomes total /
            // 24, so the entered total is kept. A rate of 1 leaves all values as entered.
            if (rate != 1)
            {
                qty = (rate * qty).ToQty();

                if (qty * price != amount)
                {
                    price = (amount / qty).ToPrice();
                }
            }

            if (IniModifyDbf(obj, qty, price, amount, floatqty))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Replaces the stock row keyed by SID, PID and WID, so at most one row per key remains.
        /// pid and wid default to 1 when absent from obj. The method returns true unless a
        /// statement throws.
        /// </summary>
        public bool IniModifyDbf(HashObject obj, decimal dQty, decimal price, decimal dTotal, decimal floatqty)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@SID", SID);
                param.Add("@PID", obj.GetValue<int>("pid", 1));
                param.Add("@WID", obj.GetValue<int>("wid", 1));
                param.Add("@dQty", dQty);
                param.Add("@price", price);
                param.Add("@dTotal", dTotal);
                param.Add("@floatqty", floatqty);

                //先删除后插入
                db.Execute(@"delete from Ini_Main_GoodsStocks_Product where PID=@PID and WID=@WID AND SID=@SID ",
                    param);
                db.Execute(
                    @"Insert into Ini_Main_GoodsStocks_Product(SID,PID,WID,Qty,COSTPrice,COSTTotal,FloatQty) values(@SID,@PID,@WID,@dQty,@price,@dTotal,@floatqty)",
                    param);
                return true;
            }
        }

        [WebMethod]
        public bool CanModifyIni()
        {
            bool check = false;
            // Yields 1 when config 1's value for this SID is NULL or '0'.
            // QueryFirstOrDefault<bool> gives false when no config row matches.
            string strSQL = @"SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@SID", UserInfoSetting.SID);
                check = db.QueryFirstOrDefault<bool>(strSQL, param);
            }

            return check;
        }


        [WebMethod]
        public bool GoodsNumProduct(int PID)
        {
            var strSQL = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", PID);

                // When the goods-number setting is off, the method returns false without querying.
                // Otherwise it returns true only when the product's ifusegoodsnum is neither NULL,
                // empty nor '0'.
                return UserConfigSetting.IifUseGoodsNumber
                    ? null != db.QueryFirstOrDefault(strSQL, param)
                    : UserConfigSetting.IifUseGoodsNumber;
            }
        }
    }
}
