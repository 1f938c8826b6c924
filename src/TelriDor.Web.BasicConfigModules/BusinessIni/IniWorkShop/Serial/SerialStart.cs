/*
 * Drives the page for entering opening serial numbers for one product in one workshop, keyed by
 * the product and workshop ids in the page parameters. Initialize reads the product row, the
 * workshop opening quantity, the count of serials already entered and the lock setting. It puts
 * them into the page context along with a needClose code and a data provider for the list.
 * AddMuiSerial and DelSerial are Ajax entry points that first copy the user's SID into pageParams
 * and ask GetIniSflag whether the opening is locked, refusing changes if so. Each returns the
 * refreshed serial count so the page can compare it with the opening quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniWorkShop.Serial
{
    public class SerialStart : ParamsPagerController<SerialPageParam>
    {
        private string SID = string.Empty;

        #region 页面初始化
        public override void Initialize()
        {
            base.Initialize();
            // getstate receives the raw State parameter; any comma-separated list is shown as
            // state 1, whatever its entries.
            base.Context["iniSerialState"] = getstate(pageParams.State);
            // This must run before GetStatus and GetIniSflag below, because GetIniSflag builds its
            // SID filter from pageParams.SID.
            pageParams.SID = UserInfoSetting.SID.ToString();
            SID = UserInfoSetting.SID.ToString();
            string status = string.Empty;
            string pName = pageParams.WFullName;
            string wName = string.Empty;
            // needClose starts at -1 and later checks overwrite it in order, so the last matching
            // case wins: 0 when the product does not force serials and serial management is on, 2
            // when no product name was found, and 3 when the opening quantity query returned no
            // table. For example, a product row with ifserial false under mngSerial gives 0, and a
            // null quantity table afterwards turns it into 3.
            int needClose = -1;
            string tip = "【未强制序列号】";
            base.Context["chooseVisible"] = false;            
            DataTable dt = getBase();            
            if (dt != null && dt.Rows.Count > 0)
            {
                // ifserial is converted from its string form, so the column text must read as a
                // boolean or Convert.ToBoolean throws.
                if (Convert.ToBoolean(dt.Rows[0]["ifserial"].ToString()))
                {
                    tip = "【强制序列号】";
                }
                else if (UserConfigSetting.mngSerial) needClose = 0;
                wName = dt.Rows[0]["fullname"].ToString();
            }
            // An empty fullname, including the case where no product row came back, sets code 2.
            if (string.IsNullOrEmpty(wName)) needClose = 2;  
            HashObject obj = GetIniQty();           
            // obj["error"] is true when GetIniQty got a table back, so code 3 is set only when
            // that query yielded no table.
            if (!Convert.ToBoolean(obj["error"])) needClose = 3;  
            HashObject serialQty = GetIniSerialQty(pageParams.WID, pageParams.PID);
            status = GetStatus(); 
            // The tip is appended after the empty-name test, so the suffix does not hide a missing
            // name.
            wName = wName + tip;
            base.Context["iniQty"] = Math.Round(Convert.ToDecimal(obj["qty"]), 2);
            base.Context["statusLabel"] = status;
            base.Context["WtypeName"] = pName;
            base.Context["ptypeName"] = wName;
            base.Context["iniSerialQty"] = Convert.ToDecimal(serialQty["qty"]);
            base.Context["qtyVisible"] = false;
            base.Context["noteVisible"] = true;
            // Inputs stay enabled only while GetIniSflag reports no lock.
            base.Context["enabled"] = !GetIniSflag();
            base.Context["needClose"] = needClose;
            base.Context["serialCount"] = GetSerialCount();
            base.Context["DataList"] = new SerialDataProvider(pageParams);
        }
        /// <summary>
        /// Maps a state code to its display label. A value containing a comma becomes code 1;
        /// otherwise the text must parse as an integer or int.Parse throws. Codes missing from the
        /// map, such as 12, return null because TryGetValue writes the default on a miss. For
        /// example, "50" gives the workshop-stock label and "2,3" gives the label of code 1.
        /// </summary>
        private String getstate(String str)
        {
            int inistate = 0;
            if (str.Contains(","))
            {
                inistate = 1;
            }
            else
            {
                inistate = int.Parse(str);
            }
            string stateName = "";

            var sateMap = new Dictionary<int, string>() {
                {1,"■库存中"         },{2,"★已销售"},{3,"◎ 已退货"},{4,"● 已报损"},{5,"○ 已赠送"},{6,"已返修"},
                {7,"受托代销库存中" },{8,"受托代销已退货"},{9,"受托代销已销售"},{10,"受托代销已报损"},{11,"受托代销已赠送"},{13,"库存委托已发货"},{14,"受托委托已结算"},{15,"已拆装出库"},{16,"受托代销已拆装出库"},
                {21,"已换货出库" },{22,"受托代销已换货出库"},{25,"维修库存中"},{26,"维修出库"},{27,"已取件"},{28,"换机出库"},{29,"送修出库"},{30,"分支机构调拨出库"},{31,"已其他出库"},{32,"受托委托已发货"},
                {33,"调拨在途"    },
                
                {40,"委外库存中"},{50,"车间库存中"}
            };

            sateMap.TryGetValue(inistate, out stateName);
            return  stateName;
            
        }

        #endregion
        
        #region 获取商品费列表
              
        /// <summary>
        /// Reads the serial length configured on the page's product and returns 0 when no product
        /// row exists. Initialize also calls it to fill serialCount.
        /// </summary>
        [WebMethod]
        public int  GetSerialCount()
        {           
            int   serialCount = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID",pageParams.PID);
                var dt = db.QueryDataTable("Select SerialCount From Bas_PType WHERE  pid=@PID", param);
                serialCount = dt != null && dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["SerialCount"]) : 0;
            }
            return serialCount;
        }

        #endregion

        #region 获取期初数量
        /// <summary>
        /// 根据pid和wid获取期初数量
        /// </summary>
        /// <returns></returns>
        private HashObject GetIniQty()
        {
            // Sums qty over the workshop opening stock rows for the product and workshop, with
            // isnull turning an empty set into 0. The "error" key is true when the query returned
            // a table and false otherwise; in the false case qty stays 0.
            IHashObject obj = new HashObject();
            decimal returnQty = default(decimal);
            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", pageParams.PID);//按商品和仓库确定其车间期初剩余库存 
                param.Add("@WID", pageParams.WID);
                dt = db.QueryDataTable("Select isnull(Sum(qty),0) AS qty From [Ini_Main_GoodsStocks_WorkShop] WHERE WID=@WID And pid=@pid", param);
                returnQty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[0]["qty"]) : decimal.Zero;
            }
            obj["qty"] = returnQty;
            obj["error"] = dt != null;
            return obj as HashObject;
        }

        /// <summary>
        /// Returns the full bas_ptype row set for the page's product. Callers handle both a null
        /// table and zero rows.
        /// </summary>
        private DataTable getBase()
        {
            DataTable dt = null;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", pageParams.PID);
                dt = db.QueryDataTable("select * from bas_ptype where pid=@PID", param);
            }
            return dt;
        }

        /// <summary>
        /// 根据pid和wid获取期初序列号数量
        /// </summary>
        /// <param name="wid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        private HashObject GetIniSerialQty(int wid, int pid)
        {
            // Counts serial rows for this product and workshop with state 50, which the state map
            // labels as workshop stock. Any exception from the query is caught and the count stays
            // 0, the same reply as for no rows.
            IHashObject obj = new HashObject();
            decimal returnQty = default(decimal);
            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@pid", pid);
                param.Add("@wid", wid);
                try
                {
                    dt = db.QueryDataTable("Select isnull(count(*),0) AS qty From [main_initPTypeSerial] WHERE WID=@wid And PID=@pid and state =50 ", param);
                    returnQty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[0]["qty"]) : decimal.Zero;
                }
                catch (Exception)
                {
                    dt = null;
                }
            }
            obj["qty"] = returnQty;
            return obj as HashObject;
        }

        /// <summary>
        /// The locked text appears only when GetIniSflag is true and the IfSType setting is on. If
        /// locked with IfSType off, the plain workshop-opening label is shown.
        /// </summary>
        private string GetStatus()
        {
            string status = string.Empty;
            //增加配置判断，看是否能修改
            if (GetIniSflag() && UserConfigSetting.IfSType)
            {
                status = "已经开账，不允许修改";
            }
            else
            {
                status = "车间期初";
            }
            return status;
        }

        public bool GetIniSflag()
        {
            bool bRet = false;

            using (var operatorCotext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                var sidNames = new List<string>();
                var sids = (pageParams.SID ?? string.Empty).Split(',');
                for (int i = 0; i < sids.Length; i++)
                {
                    sidNames.Add("@SID" + i);
                    param.Add("@SID" + i, sids[i].Trim());
                }
                var setData = operatorCotext.QueryDataTable("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.SID IN (" + string.Join(",", sidNames) + ")", param);//修改权限
                if (setData != null && setData.Rows.Count > 0)
                {
                    if (setData.Rows[0]["value"].ToString() == "0")
                    {
                        bRet = false;
                    }
                    else
                    {
                        bRet = true;
                    }

                }
            }
            return bRet;
        }
        #endregion

        /// <summary>
        /// 删除序列号
        /// </summary>
        /// <param name="listObj">选中的行的数据</param>
        /// <param name="obj">wid，序列号（核对数据）</param>
        /// <returns>返回数据</returns>
        [WebMethod]
        public HashObject DelSerial(HashObject[] listObj, HashObject obj)
        {
            HashObject deleteBack;
            //ui界面的删除返回信息
            bool delFlag = true;
            // pid and wid come from the request object, not from pageParams, and the reply count
            // is computed for them.
            int pid = obj.GetValue<int>("pid");
            int wid = obj.GetValue<int>("wid");
            // The SID is refreshed from the logged-in user so the lock check below applies to the
            // caller.
            pageParams.SID = UserInfoSetting.SID.ToString();
            // When locked, nothing is deleted and the reply carries delFlag false with the current
            // count.
            if (GetIniSflag())
            {
                return new HashObject()
                {
                    ["delFlag"] = false,
                    ["serialQty"] = Convert.ToDecimal(GetIniSerialQty(wid, pid)["qty"])
                };
            }
            //连接服务器进行删除操作
            using (var operatorCotext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each selected serial is removed by its own statement with no transaction started
                // here, so earlier deletes remain even if a later one matches no row. delFlag
                // turns false when any delete affects zero rows.
                for (int i = 0; i < listObj.GetLength(0); i++)
                {
                    var param = new SqlDbParameters();
                    param.Add("@Serial", listObj[i]["serial"].ToString());
                    param.Add("@pid", pid);
                    param.Add("@WID", wid);
                    if (operatorCotext.Execute("Delete From main_InitPTypeSerial Where Serial=@Serial and pid=@pid and WID=@WID", param) <= 0)
                    {
                        delFlag = false;
                    }
                }
                // The count is re-read after all deletes so the page shows what remains in
                // workshop stock.
                deleteBack = GetIniSerialQty(wid, pid); 
            }
            return new HashObject()
            {
                ["delFlag"] = delFlag,
                ["serialQty"] = Convert.ToDecimal(deleteBack["qty"])
            };
        }

        /// <summary>
        /// 获取基本信息
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="TypeId"></param>
        /// <param name="flag">验证类型1只能末级选择 2不取已经停用的 3只能末级选择而且不取已停用的</param>
        /// <returns></returns>
        public static bool GetBaseInfo(string dbName, int TypeId, int flag)
        {
            // Maps the upper-cased table name to a display name used in the error texts. Only
            // products, stocks and workshops also get a key column, PID or WID; other names leave
            // it empty.
            string TypeName = string.Empty;
            string fildName = string.Empty;
            switch (dbName.ToUpper())
            {
                case "BAS_PTYPE":
                    TypeName = "商品";
                    fildName = "PID";
                    break;
                case "BAS_BTYPE":
                    TypeName = "往来单位";
                    break;
                case "BAS_EMPLOYEE":
                    TypeName = "职员";
                    break;
                case "BAS_STOCK":
                    TypeName = "仓库";
                    fildName = "WID";
                    break;
                case "BAS_DEPARTMENT":
                    TypeName = "部门";
                    break;
                case "BAS_AREATYPE":
                    TypeName = "地区";
                    break;
                case "ATYPE":
                    TypeName = "科目";
                    break;
                case "BAS_STYPE":
                    TypeName = "分支机构";
                    break;
                case "QP_REPAIRITEMS":
                    TypeName = "维修项目";
                    break;
                case "AC_CASHMONEYITEMS":
                    TypeName = "现金流量项目";
                    break;
                case "BAS_WORKSHOP":
                    TypeName = "车间";
                    fildName = "WID";
                    break;
            }
            using (var operatorCotext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql;
                if (!dbName.ToUpper().Equals("QP_REPAIRITEMS") && !dbName.ToUpper().Equals("AC_CASHMONEYITEMS"))
                {
                    strSql = "select fullname,sonnum,deleted from " + dbName + " where " + fildName + "=" + TypeId;
                }
                else
                {
                    strSql = "select fullname,sonnum from " + dbName + " where '+fildName+'=" + TypeId + "'";
                }
                // ExecuteFirstRowSQL yields the first row or null, and null leads to the exception
                // at the end.
                var baseTable = operatorCotext.ExecuteFirstRowSQL(strSql);

                if (baseTable != null)
                {

                    // Flags 1 and 3 reject a record whose sonnum is not zero, meaning it has child
                    // nodes; only flag 2 tests deleted. For example, flag 3 on a product with
                    // sonnum 2 throws.
                    if (flag == 1 || flag == 3)
                    {
                        if (Convert.ToInt16(baseTable["sonnum"]) != 0)
                        {
                            throw new Exception(TypeName + "基本信息有子节点,请检查后重试！");
                        }
                    }
                    if (flag == 2)
                    {
                        if (baseTable["deleted"].ToString().ToLower().Equals("true"))
                        {
                            throw new Exception(TypeName + "基本信息已经停用！");
                        }
                    }
                    // Passing every check returns true; every failure is reported by an exception
                    // rather than by false.
                    return true;
                }
                else
                {
                    throw new Exception(TypeName + "基本信息有误,请检查后重试！");
                }
            }
        }


        #region 增加序列号
        /// <summary>
        /// 批量添加序列号
        /// </summary>
        /// <param name="obj">序列号、备注等</param>
        /// <returns>批量添加序列号成功</returns>               
        [Galbenia.Web.Ajax.WebMethod]
        public HashObject AddMuiSerial(HashObject obj)
        {

            //根据sql语句返回序列号id
            int serialFalg = 0;
            var dt = new DataTable();
            HashObject returnObj = new HashObject();
            HashObject returnObj1 = new HashObject();
            int pid = obj.GetValue<int>("pid");
            int wid = obj.GetValue<int>("wid");            
            // SID comes from the logged-in user so GetIniSflag checks the caller's lock; when
            // locked the reply is -4 before any parsing.
            pageParams.SID = UserInfoSetting.SID.ToString();
            if (GetIniSflag())
            {
                returnObj["re"] = -4;
                returnObj["msg"] = "已经开账，不允许修改";
                return returnObj;
            }
            //序列号
            string serialText = obj["serial"].ToString();
            //备注1
            string remarks1 = obj["remarks1"].ToString();
            //备注2
            string remarks2 = obj["remarks2"].ToString();
            //拆装标示
            string state = obj.GetValue<string>("state", "0");
            //序列号对象，用来检测重复
            string[] seria = serialText.Split(Convert.ToChar("я"));
            //备注对象，用来插入
            string[] r1 = remarks1.Split(Convert.ToChar("я"));
            //备注对象，用来插入
            string[] r2 = remarks2.Split(Convert.ToChar("я"));
            // Serials and both remark texts are split on the same separator character into arrays
            // matched by index. The insert reads r1[i] and r2[i], so each remark text needs at
            // least as many segments as there are serials. Reply codes are 0 for success, -2 for a
            // length mismatch, -3 for a serial that already exists, and -4 for a lock or failed
            // insert. serialQty stays 0 unless the insert commits.
            returnObj["re"] = 0;
            returnObj["msg"] = "批量添加序列号成功";
            returnObj["serialQty"] = 0;
            var pname = string.Empty;
            var serias = 0;
            using (var operatorCotext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The length check runs only when serial management is on, the product forces
                // serials and serialcount is positive. Each segment must be non-blank and exactly
                // that long: with serialcount 8, "AB12CD34" passes but "AB12" returns -2 before
                // anything is written.
                if (UserConfigSetting.mngSerial)
                {
                    var param = new SqlDbParameters();
                    param.Add("@pid", pid);
                    dt = operatorCotext.QueryDataTable("select fullname,ifserial,serialcount from bas_ptype where pid=@pid", param);//查询商品信息
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        pname = dt.Rows[0]["fullname"].ToString();
                        var qp = Convert.ToBoolean(dt.Rows[0]["ifserial"].ToString());
                        serias = Convert.ToInt32(dt.Rows[0]["serialcount"]);
                        if (qp && serias > 0 && seria.Length > 0)
                        {
                            foreach (var i in seria)
                            {
                                if (string.IsNullOrWhiteSpace(i) || i.Length != serias)//校验序列号长度
                                {
                                    returnObj["re"] = -2;
                                    returnObj["msg"] = "\n\n该序列号长度与商品[" + pname + "]的设置长度" + serias + "不符，请确认后重试！";
                                    return returnObj;
                                }
                            }
                        }
                    }
                }
                #region 检测是否重复
                // Every serial is looked up with GP_FindSerial_WorkShop before any insert, and the
                // first positive result stops the whole batch with -3. A result of 33, the
                // in-transit code in the state map, picks the transfer message; any other positive
                // value picks the generic one.
                for (int i = 0; i <= seria.Length - 1; i++)
                {
                    var param = new SqlDbParameters();
                    param.Add("@WID", wid);
                    param.Add("@szSerial", seria[i]);
                    param.Add("@Pre", 1);
                    param.Add("@pid", pid);
                    // state defaults to "0" and must parse as an integer, or Int32.Parse throws.
                    param.Add("@State", Int32.Parse(state));
                    serialFalg = operatorCotext.QueryFirstOrDefault<Int32>("dbo.GP_FindSerial_WorkShop", param: param, transaction: operatorCotext.Transaction, commandType: CommandType.StoredProcedure);
                    if (serialFalg > 0)
                    {
                        returnObj["re"] = -3;
                        if (serialFalg == 33)
                        {
                            returnObj["msg"] = "调拨在途仓库中存在【" + seria[i] + "】同样的序列号！";
                        }
                        else
                        {
                            returnObj["msg"] = "期初仓库或委外加工物料或车间中存在【" + seria[i] + "】同样的序列号！";
                        }
                        return returnObj;
                    }
                }
                #endregion
                #region 检测商品信息,车间
                // Flag 3 rejects a product or workshop that has child nodes. These calls sit
                // outside the try below, so their exceptions reach the caller instead of becoming
                // -4. Only wid -1 skips the workshop check.
                GetBaseInfo("bas_ptype", pid, 3);
                if (!string.IsNullOrEmpty(wid.ToString()) && wid != -1)
                {
                    GetBaseInfo("bas_workshop", wid, 3);
                }
                #endregion
                #region 更新到数据库
                // All inserts share one transaction. A positive return from Gp_AddSerial_WorkShop
                // rolls back every serial in the batch and returns -4, so a batch is stored whole
                // or not at all.
                operatorCotext.BeginTransaction();
                try
                {
                    for (int i = 0; i <= seria.Length - 1; i++)
                    {
                        var param = new SqlDbParameters();
                        param.Add("@SID", UserInfoSetting.SID);
                        param.Add("@WID", wid);
                        param.Add("@PID", pid);
                        param.Add("@Serial", seria[i]);
                        param.Add("@Pre", 1);
                        param.Add("@state", state);
                        param.Add("@Remarks1", r1[i]);
                        param.Add("@Remarks2", r2[i]);
                        serialFalg = operatorCotext.ExecuteNonQueryProcedure("Gp_AddSerial_WorkShop", param: param, transaction: operatorCotext.Transaction);
                        if (serialFalg > 0)
                        {
                            operatorCotext.Rollback();
                            returnObj["re"] = -4;
                            returnObj["msg"] = "批量增加序列号失败！";
                            return returnObj;
                        }

                    }
                    // After the loop, serialFalg holds the last procedure result, which is zero or
                    // less here, so the batch commits and the workshop serial count is re-read.
                    if (serialFalg <= 0)
                    {
                        operatorCotext.Commit();
                        returnObj1 = GetIniSerialQty(wid, pid);
                        returnObj["serialQty"] = Convert.ToInt32(returnObj1["qty"]);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the inserts, the commit or the recount is logged, the
                    // transaction is rolled back and the reply becomes -4.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    returnObj["re"] = -4;
                    returnObj["msg"] = "批量增加序列号失败！";
                    operatorCotext.Rollback();
                }
                #endregion
            }
            return returnObj;
        }
        #endregion
    }
}
