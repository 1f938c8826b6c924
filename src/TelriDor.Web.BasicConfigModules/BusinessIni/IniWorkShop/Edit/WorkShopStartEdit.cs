/*
 * Lets a user view and edit one product's opening stock in one workshop. Initialize reads the pid
 * and wid page parameters into fields, then fills the view context with the stock row, the
 * product's active units and permission-driven display flags. The web methods take the product and
 * workshop from their own arguments and share only SID with the page. SaveData checks the
 * cost-price right and the chosen unit, then runs the Web_CheckInfo procedure and converts the
 * quantity by a caller-supplied rate. It then rewrites the stock row through IniModifyDbf before
 * rewriting or clearing the matching quantity row.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.ServiceUtils;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Edit
{
    using ServiceUtils = TelriDor.Web.CommonModules.ServiceUtils.ServiceUtils;
    public class WorkShopStartEdit : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Taken from UserInfoSetting when the page instance is created; it scopes the stock reads
        /// and writes in GetData, SaveData and IniModifyDbf.
        /// </summary>
        public int SID = UserInfoSetting.SID;
        /// <summary>
        /// Set only by Initialize from the page parameters; GetData and GetPtypeUnitsList read
        /// them.
        /// </summary>
        public int WID, PID;

        #region 返回视图数据
        public override void Initialize()
        {
            base.Initialize();
            // Fails if pid or wid is absent or not an integer, so the page cannot initialize
            // without both.
            PID = int.Parse(this.pageParams["pid"].ToString());
            WID = int.Parse(this.pageParams["wid"].ToString());
            this.Context["Data"] = this.GetData();//视图数据
            var sflag = ServiceUtils.GetIniSflag(UserInfoSetting.SID);
            // IsReadOnly and IsEnabled are exact complements: the form is editable only when the
            // initialization flag is false and the user holds the cost-price right.
            this.Context["IsReadOnly"] = sflag || !LimitSetting.LIMIT_CHECKCOSTPRICE;
            this.Context["IsEnabled"] = !sflag && LimitSetting.LIMIT_CHECKCOSTPRICE;
            this.Context["floatnum"] = ServiceUtils.FloatNum(PID);
            this.Context["ptypeunitslist"] = this.GetPtypeUnitsList();
            // Mask shown in place of cost figures when the user lacks the cost-price right; empty
            // otherwise.
            this.Context["replace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        private DataTable GetData()
        {
            var result = new System.Data.DataTable();
            // Bas_WorkShop is joined on 1=1 and then narrowed by WID, which pairs the product with
            // that workshop even when no opening stock exists; in that case the stock columns come
            // back NULL from the left join on v. Quantities, price and total are rounded by the
            // database functions.
            string sql = @"SELECT p.pid,p.usercode,p.fullname,PA.ProducingArea,w.fullname as unitename,
                          v.WID,dbo.F_RoundQty(v.qty) as qty,dbo.F_RoundPrice(v.costprice) as price,
                         dbo.F_RoundTotal( v.costtotal) as total,dbo.F_RoundQty(v.floatqty) as floatqty                         
                        FROM bas_ptype p
                        LEFT JOIN Bas_WorkShop b ON 1=1
                        LEFT JOIN (SELECT a.pid,a.WID,a.qty,a.costprice,a.costtotal,b.floatqty
                                  FROM Ini_Main_GoodsStocks_WorkShop a 
                                  JOIN Ini_Main_GoodsStocks_Qty_WorkShop b on a.pid=b.pid AND a.WID=b.WID AND a.SID=b.SID
                                  WHERE  a.SID=@SID  ) v ON p.pid=v.pid AND b.WID=v.WID
                         LEFT JOIN Bas_Ptype_Unit w ON p.baseunitid=w.UId
                        LEFT JOIN Bas_PType_Assist PA on p.pid=pa.pid WHERE p.pid=@pid AND b.WID=@WID";

            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parms = new SqlDbParameters()
                {
                    { "@sid", SID},
                    { "@pid", PID},
                    { "@wid", WID}
                };
                result = db.QueryDataTable(sql, parms);
            }
            return result;
        }
        #endregion

        #region 获取单位
        /// <summary>
        /// 获取单位
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetPtypeUnitsList()
        {
            IHashObjectList result = new HashObjectList();
            // Keeps only in-use units with RateType 0; ordering by IsBaseUnit descending puts the
            // base unit first.
            var sql = $@"select u.FullName,t.RateType,t.UnitRate, t.IsBaseUnit , t.uid
                from Bas_PType_Unit as u
                inner join Bas_PType_Unit_Assist as t on u.uid=t.uid
                inner join bas_ptype p on p.pid = t.pid
                where p.pid = @pid and t.pid=@pid AND t.RateType = 0 AND t.IsUse = 1
                order by  t.IsBaseUnit desc";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parms = new SqlDbParameters()
                {
                    { "@pid", PID}//产品ID
                };
                result = db.Select(sql, parms);
            }
            return result;
        }
        #endregion
        #region 检查单位是否存在
        /// <summary>
        /// 检查单位类型是否调用
        /// </summary>
        /// <returns></returns>
        protected bool CheckMUnitIsHave(int munitid, int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Existence check only: a row counts only when the unit is marked IsUse = 1 for
                // that product.
                var sql = "SELECT 1 FROM dbo.Bas_PType_Unit_Assist WHERE PID = @PID AND UID = @munitid AND IsUse =  1";
                var parms = new SqlDbParameters()
                {
                    { "@PID", pid},//商品ID
                    { "@munitid", munitid}//主单位ID
                };
                dynamic isHave = db.QueryFirstOrDefault(sql, parms);
                return isHave != null;
            }
        }
        #endregion
        #region 获取副单位转换率
        /// <summary>
        /// 按产品ID获取比例
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public decimal GetNqtyRate(int PID)
        {
            decimal Return;
            {
                #region 获取比率
                Return = 0;
                // Reads the RateType 1 unit rate; if several rows match, whichever the query
                // returns first is used.
                var sql = "SELECT UnitRate FROM Bas_PType_Unit_Assist WHERE PID=@PID AND RateType=1";
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var parms = new SqlDbParameters()
                    {
                        { "@PID", PID}//固定值转换率计算
                    };
                    var row = db.QueryFirstOrDefault(sql, parms);
                    if (row != null)
                    {
                        Return = Convert.ToDecimal(row.UnitRate);
                    }
                }
                #endregion
            }
            // Returns the reciprocal of the stored rate, e.g. UnitRate 12 gives 1/12 ≈ 0.0833; a
            // missing row or a zero rate returns 0 instead of dividing by zero.
            return Return == 0 ? Return : 1 / Return;
        }
        #endregion

        #region 保存数据到数据库
        /// <summary>
        /// 保存数据到数据库
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [WebMethod]
        public bool SaveData(HashObject obj, decimal rate)
        {
            // Without the cost-price right nothing is saved and the caller gets false.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE) { return false; }
            // Unit and product default to 1 when absent from obj; a unit not in use for the
            // product rejects the save.
            var isHave = CheckMUnitIsHave(obj.GetValue<int>("unitsid", 1), obj.GetValue<int>("pid", 1));
            if (!isHave) { return false; }
            // Amounts missing from obj default to 0.
            var qty = obj.GetValue<decimal>("qty", 0);
            var price = obj.GetValue<decimal>("price", 0);
            var total = obj.GetValue<decimal>("total", 0);
            var floatqty = obj.GetValue<decimal>("floatqty", 0);
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                {
                    #region 检查是否冲突和能否修改期初
                    int ret = 0;
                    string retMsg = "";
                    try
                    {
                        {
                            #region 检查是否能修改
                            // pid, kid, wid and bid default to 0; the procedure reports through
                            // its two output parameters.
                            var paramsMain = new SqlDbParameters()
                                {
                                    { "@intPID", obj.GetValue<int>("pid", 0) },
                                    { "@intKID", obj.GetValue<int>("kid", 0) },
                                    { "@intWID", obj.GetValue<int>("wid", 0) },
                                    { "@intDealBID", obj.GetValue<int>("bid", 0) },
                                    { "@intReturn",0,DbType.Int32, ParameterDirection.Output},
                                    { "@strMsg", string.Empty, DbType.String,ParameterDirection.Output}
                                };
                            db.ExecuteNonQueryProcedure("Web_CheckInfo", paramsMain);

                            ret = paramsMain.Get<int>("@intReturn");
                            retMsg = paramsMain.Get<string>("@strMsg");
                            // A nonzero return code becomes an exception carrying the procedure's
                            // message, so the save stops before any stock row is touched.
                            if (ret != 0)
                            {
                                throw new Exception(retMsg);
                            }
                            #endregion
                        }


                    }
                    catch (MessageException ex)
                    {

                        // A MessageException is rethrown as a plain Exception whose message is the
                        // original's full ToString text, including type and stack trace.
                        throw new Exception(ex.ToString());
                    }
                    if (ret != 0)
                    {
                        return false;
                    }
                    #endregion
                }
            }
            // When rate is not 1 the quantity is converted and rounded with ToQty, and price is
            // recomputed from total so that the entered total is kept. Example: rate 12, qty 2,
            // price 5, total 100 gives qty 24; 24 × 5 = 120 ≠ 100, so price becomes 100 / 24
            // rounded by ToPrice.
            if (rate != 1) { qty = ((rate * qty).ToQty()); if (qty * price != total) { price = (total / qty).ToPrice(); } }
            // IniModifyDbf must run first, because the else branch below deletes the stock row it
            // has just written; it returns true whenever it completes.
            if (IniModifyDbf(obj, qty, price, total, floatqty))
            {
                #region 修改库存表-数量表
                string sql = "DELETE FROM Ini_Main_GoodsStocks_Qty_WorkShop WHERE PID=@PID AND WID=@WID AND SID=@SID ;";
                // The test uses the unconverted qty and floatqty from obj, while the insert stores
                // the converted qty; when both are zero, no quantity row remains and the stock row
                // is removed as well.
                if (Convert.ToDecimal(obj["qty"]) != 0 || Convert.ToDecimal(obj["floatqty"]) != 0)
                {
                    // GoodsNumber is stored as an empty string.
                    sql += " INSERT INTO Ini_Main_GoodsStocks_Qty_WorkShop (SID,PID,WID,GoodsNumber,Qty,FLOATQTY) VALUES(@SID,@PID,@WID,'',@qty,@FLOATQTY)";
                }
                else
                {
                    sql += " DELETE FROM Ini_Main_GoodsStocks_WorkShop WHERE PID=@PID AND WID=@WID AND SID=@SID ;";
                }
                // This write opens its own context, separate from the one IniModifyDbf used.
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    var parms = new SqlDbParameters()
                                {
                                    { "@SID", SID },
                                    { "@PID",  obj.GetValue<int>("pid",1)},
                                    { "@WID",  obj.GetValue<int>("wid",1)},
                                    { "@qty",  qty},
                                    { "@FLOATQTY",floatqty }
                                };
                    db.Execute(sql, parms);
                }
                #endregion

                return true;
            }
            return false;
        }
        /// <summary>
        /// 在数据库中修改
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IniModifyDbf(HashObject obj, decimal dQty, decimal price, decimal dTotal, decimal floatqty)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                {
                    var parms = new SqlDbParameters()
                    {
                        { "@SID", SID },
                        { "@PID", obj.GetValue<int>("pid", 1) },
                        { "@WID", obj.GetValue<int>("wid", 1) },
                        { "@dQty", dQty },
                        { "@price", price},
                        { "@dTotal", dTotal},
                        { "@floatqty",floatqty },
                    };
                    // Deletes any existing row for the account, product and workshop before
                    // inserting the new values, so repeated saves do not add rows for the same
                    // key.
                    string delSql = "delete from Ini_Main_GoodsStocks_WorkShop where PID=@PID and WID=@WID AND SID=@SID ";
                    string sqlI = "Insert into Ini_Main_GoodsStocks_WorkShop(SID,PID,WID,Qty,COSTPrice,COSTTotal,FloatQty) values(@SID,@PID,@WID,@dQty,@price,@dTotal,@floatqty)";
                    db.Execute(delSql, parms);
                    db.Execute(sqlI, parms);
                    return true;
                }

            }
        }
        #endregion

        #region  判断是否允许修改期初
        /// <summary>
        /// 判断是否允许修改期初
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool CanModifyIni()
        {
            bool flag = false;
            // Yields 1 only when the account's value for ConfigNo 1 is NULL or '0'; any other
            // value yields 0.
            string sql = "SELECT CASE WHEN ISNULL(Value,'0')='0' THEN 1 ELSE 0 END IsOpen FROM Sys_SType_Config a INNER JOIN Sys_SType_UserConfig b ON a.ConfigNo = b.ConfigNo WHERE b.SID = @SID   AND a.ConfigNo=1 ";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Reads UserInfoSetting.SID directly, not the SID field.
                var parms = new SqlDbParameters() { { "@SID", UserInfoSetting.SID } };
                flag = db.QueryFirstOrDefault<bool>(sql, parms);
            }
            return flag;
        }
        #endregion
        #region 启用了规格查看时判断产品是否启用了规格
        /// <summary>
        /// 启用了规格查看时判断产品是否启用了规格
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool GoodsNumProduct(int PID)
        {
            bool flag = false;
            // Matches a product whose ifusegoodsnum is neither NULL, '' nor '0'.
            string sql = "SELECT 1 WHERE EXISTS(SELECT 1 FROM bas_ptype WHERE pid=@PID AND ifusegoodsnum IS NOT NULL AND ifusegoodsnum NOT IN('','0'))";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parms = new SqlDbParameters() { { "@PID", PID } };
                // The && short-circuits, so the query is skipped when the IifUseGoodsNumber
                // setting is off; the result is true only when both the setting and the product
                // flag hold.
                flag = UserConfigSetting.IifUseGoodsNumber && db.QueryFirstOrDefault(sql, parms) != null;
            }
            return flag;
        }
        #endregion


    }
}
