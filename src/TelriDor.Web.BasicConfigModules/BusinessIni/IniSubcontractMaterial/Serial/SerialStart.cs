/*
 * Serves a page for entering opening-balance serial numbers of goods sent out to a business unit
 * for subcontract processing. Initialize reads the product row, the opening quantity, the existing
 * serial count and the lock flag from the database into Context for the view, and hands pageParams
 * to SerialDataProvider for the list. AddMuiSerial and DelSerial change main_InitPTypeSerial rows
 * for one product and unit. Each first sets pageParams.SID from the current user and returns early
 * when GetIniSflag reports true. After a change they recount the state-40 serial rows with
 * GetIniSerialQty, so the client can refresh its quantity. The static GetBaseInfo throws with a
 * readable message when a base record is missing, has children, or is disabled.
 */
namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniSubcontractMaterial.Serial
{
    using Galbenia.Web;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// 委外加工送料单序列号
    /// </summary>
    public class SerialStart : ParamsPagerController<SerialPageParam>
    {

        #region 属性

        string SID = string.Empty;

        #endregion



        /// <summary>
        /// Pages the initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // getstate turns the State parameter into a display label. For example, "40" gives the
            // subcontract-stock label, a comma list such as "1,40" falls back to key 1, and a
            // number with no entry gives null.
            Context["iniSerialState"] = getstate(pageParams.State);

            // SID must be set before GetStatus and GetIniSflag run further down, because
            // GetIniSflag builds its query from pageParams.SID.
            pageParams.SID = UserInfoSetting.SID.ToString();

            var toBtypeid = pageParams.toBtypeid;

            var state = pageParams.State;

            string StatusLabel = string.Empty;

            string BTypeName = pageParams.BFullName;

            string ptypeName = string.Empty;

            // needClose tells the view whether to close. It stays -1 by default, becomes 0 for an
            // unforced product under serial management, 2 when no product name was found, and 3
            // from the opening-quantity check. The later checks overwrite earlier ones, so 3 wins
            // over 2, and 2 wins over 0.
            int needClose = -1;

            bool btypeNameVisible = false;

            string serialStr = "【未强制序列号】";

            Context["chooseVisible"] = false;

            var row = getBase();
            if (row != null && row.Rows.Count > 0)
            {

                // The product's ifserial column is read as text and converted. A true value only
                // changes the label appended to the product name.
                if (Convert.ToBoolean(row.Rows[0]["ifserial"].ToString()))
                {
                    serialStr = "【强制序列号】";
                }else if (UserConfigSetting.mngSerial)
                {
                    needClose = 0;
                }
                ptypeName = row.Rows[0]["fullname"].ToString();
            }
            // The name is empty when the product row is missing or its fullname is blank. The
            // check runs before the serial label is appended at the next step, so the label cannot
            // hide a missing product.
            if (string.IsNullOrEmpty(ptypeName))
            {
                needClose = 2;
            }

            HashObject serialqtyObj = GetIniQty();

            // GetIniQty sets "error" to true whenever its query returned a table, so this branch
            // is taken only when the table came back null.
            if (!Convert.ToBoolean(serialqtyObj["error"]))
            {
                needClose = 3;
            }

            // The count comes from a separate query that counts only state-40 rows for this unit
            // and product.
            var serQtyObj = GetIniSerialQty(pageParams.BID, pageParams.PID);

            StatusLabel = GetStatus();
            ptypeName += serialStr;
            // The value is rounded to two decimals with the default midpoint-to-even rule. For
            // example, 12.345 shows as 12.34.
            Context["iniQty"] = Math.Round(Convert.ToDecimal(serialqtyObj["qty"]), 2);
            Context["statusLabel"] = StatusLabel;
            Context["btypeName"] = BTypeName;
            Context["ptypeName"] = ptypeName;
            Context["iniSerialQty"] = Convert.ToDecimal(serQtyObj["qty"]);
            Context["btypeNameVisible"] = btypeNameVisible;
            Context["btypeNameVisible"] = btypeNameVisible;
            Context["qtyVisible"] = false;
            Context["noteVisible"] = true;
            // Entry controls are enabled only while GetIniSflag returns false.
            Context["enabled"] = !GetIniSflag();
            Context["needClose"] = needClose;
            Context["serialCount"] = GetSerialCount();
            // The list provider receives the same pageParams, including the SID set above.
            Context["DataList"] = new SerialDataProvider(pageParams);
        }

        private string getstate(string str)
        {
            int s = 0;
            if (str.Contains(","))
            {
                s = 1;
            }
            else
            {
                // int.Parse throws for empty or non-numeric text, and a null State already throws
                // at the Contains call.
                s = int.Parse(str);
            }
            Dictionary<int, string> statusNames = new Dictionary<int, string>();
            statusNames.Add(1, "■库存中");
            statusNames.Add(2, "★已销售");
            statusNames.Add(3, "◎ 已退货");
            statusNames.Add(4, "● 已报损");
            statusNames.Add(5, "○ 已赠送");
            statusNames.Add(6, "已返修");
            statusNames.Add(7, "受托代销库存中");
            statusNames.Add(8, "受托代销已退货");
            statusNames.Add(9, "受托代销已销售");
            statusNames.Add(10, "受托代销已报损");
            statusNames.Add(11, "受托代销已赠送");
            statusNames.Add(13, "库存委托已发货");
            statusNames.Add(14, "受托委托已结算");
            statusNames.Add(15, "已拆装出库");
            statusNames.Add(16, "受托代销已拆装出库");
            statusNames.Add(21, "已换货出库");
            statusNames.Add(22, "受托代销已换货出库");
            statusNames.Add(25, "维修库存中");
            statusNames.Add(26, "维修出库");
            statusNames.Add(27, "已取件");
            statusNames.Add(28, "换机出库");
            statusNames.Add(29, "送修出库");
            statusNames.Add(30, "分支机构调拨出库");
            statusNames.Add(31, "已其他出库");
            statusNames.Add(32, "受托委托已发货");
            statusNames.Add(33, "调拨在途");
            statusNames.Add(40, "委外库存中");
            statusNames.Add(50, "车间库存中");
            // TryGetValue leaves outStr null for keys that are absent from the table, such as 0 or
            // 12, so the caller gets null.
            statusNames.TryGetValue(s, out string outStr);
            return outStr;
        }

        #region  AJAX

        /// <summary>
        /// 获取序列号数量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int GetSerialCount()
        {
            IHashObject obj = new HashObject();
            int serialCount = 0;
            DataTable dtPType=null;
            // SerialCount is the serial length configured for the product. The method returns 0
            // when the product has no row.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", pageParams.PID);
                dtPType = db.QueryDataTable("Select SerialCount From Bas_PType WHERE  pid=@PID", parameters, null, null, CommandType.Text, true);
                serialCount = dtPType != null && dtPType.Rows.Count > 0 ? Convert.ToInt32(dtPType.Rows[0]["SerialCount"]) : 0;
            }
            return serialCount;
        }

        /// <summary>
        /// 获取期初数量
        /// </summary>
        /// <returns></returns>
        /// 
        private HashObject GetIniQty()
        {
            IHashObject retObj = new HashObject();
            decimal qty = 0;
            var status = string.Empty;
            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", pageParams.PID);
                parameters.Add("@BID", pageParams.BID);
                // isnull turns an empty sum into 0, so a unit and product pair with no stock rows
                // still returns one row with qty 0.
                dt = db.QueryDataTable("Select isnull(Sum(qty),0) AS qty From [Ini_Main_GoodsStocks_Subcontract] WHERE DealBID=@BID And pid=@pid", parameters);
                qty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[0]["qty"]) : 0;
            }
            retObj["qty"] = qty;
            // "error" here means that a table came back, not that a failure happened. Initialize
            // relies on this reading.
            retObj["error"] = dt == null ? false : true;
            return (HashObject)retObj;
        }
        private DataTable getBase()
        {
            DataTable dt = null;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@PID", pageParams.PID);
                // All columns are read because Initialize uses both ifserial and fullname from the
                // first row.
                dt = db.QueryDataTable("select * from bas_ptype where pid=@PID", parameters);
            }
            return dt;
        }


        /// <summary>
        /// 获取期初序列号数量
        /// </summary>
        /// <param name="bid"> 往来单位</param>
        /// <param name="pid">商品</param>
        /// <returns></returns>
        private HashObject GetIniSerialQty(int bid, int pid)
        {
            IHashObject retObj = new HashObject();
            decimal qty = 0;            
            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@pid", pid);
                parameters.Add("@bid", bid);
                try
                {
                    // count(*) never yields null, so the isnull only guards the shape. Only rows
                    // in state 40 are counted, and those are the rows AddMuiSerial and DelSerial
                    // deal with.
                    dt = db.QueryDataTable("Select isnull(count(*),0) AS qty From [main_initPTypeSerial] WHERE SubContractBID=@bid And PID=@pid and state =40", parameters);
                    qty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[0]["qty"]) : 0;
                }
                catch (Exception ex)
                {
                    // A failed query is swallowed here, and the method still returns qty 0.
                    dt = null;
                }
            }
            retObj["qty"] = qty;
            return (HashObject)retObj;
        }
        private string GetStatus()
        {
            string strReGet = string.Empty;
            // The locked message appears only when the lock flag and the IfSType user setting are
            // both true. Otherwise the page shows the normal subcontract-material title.
            if (GetIniSflag() && UserConfigSetting.IfSType)
            {
                strReGet = "已经开账，不允许修改";
            }
            else
            {
                strReGet = "委外加工物料期初";
            }
            return strReGet;
        }

        /// <summary>
        /// 获取期初库存是否开账
        /// </summary>
        /// <returns></returns>
        public bool GetIniSflag()
        {
            bool iniSFlag = false;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                var sidNames = new List<string>();
                // Each comma-separated SID is trimmed and bound as its own parameter. For example,
                // "3, 7" becomes @SID0='3' and @SID1='7', which feed IN (@SID0,@SID1). A null SID
                // becomes one empty value.
                var sids = (pageParams.SID ?? string.Empty).Split(',');
                for (int i = 0; i < sids.Length; i++)
                {
                    parameters.Add("@SID" + i, sids[i].Trim());
                    sidNames.Add("@SID" + i);
                }
                var table = db.QueryDataTable("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.SID IN (" + string.Join(",", sidNames) + ")", parameters);
                // The flag is true when a matching row exists and its value is not "0". With no
                // row, it stays false.
                if (table != null && table.Rows.Count > 0)
                {
                    if (table.Rows[0]["value"].ToString() == "0")
                    {
                        iniSFlag = false;
                    }
                    else
                    {
                        iniSFlag = true;
                    }
                }
            }
            return iniSFlag;
        }

        /// <summary>
        /// 删除序列号
        /// </summary>
        /// <param name="listObj"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        /// 
        [WebMethod]
        public HashObject DelSerial(HashObject[] listObj, HashObject obj)
        {
            bool delFlag = true;
            // pid and bid come from the request object, not from pageParams, so the deletions
            // follow what the client sends.
            int pid = obj.GetValue<int>("pid");
            int bid = obj.GetValue<int>("bid");
            pageParams.SID = UserInfoSetting.SID.ToString();
            // When locked, nothing is deleted, and the client receives delFlag false together with
            // the current count.
            if (GetIniSflag())
            {
                return new HashObject()
                {
                    ["delFlag"] = false,
                    ["serialQty"] = Convert.ToDecimal(GetIniSerialQty(bid, pid)["qty"])
                };
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each serial is deleted by its own statement with no transaction. A serial that
                // matches no row sets delFlag to false, but the loop continues, and rows already
                // removed stay removed.
                for (int i = 0; i < listObj.GetLength(0); i++)
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@Serial", listObj[i]["serial"].ToString());
                    parameters.Add("@PID", pid);
                    parameters.Add("@BID", bid);
                    int ret = db.Execute("Delete From main_InitPTypeSerial Where Serial=@Serial and pid=@PID and SubcontractBID=@BID", parameters);
                    if (ret <= 0)
                    {
                        delFlag = false;
                    }
                }
                // The recount runs after all deletes, so serialQty reflects the final state even
                // when some deletes missed.
                var serialQty = GetIniSerialQty(bid, pid);
                return new HashObject()
                {
                    ["delFlag"] = delFlag,
                    ["serialQty"] = Convert.ToDecimal(serialQty["qty"])
                };
            }
        }

        /// <summary>
        /// 检查是否存在该部门/往来单位/职员/商品
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="TypeId"></param>
        /// <param name="flag">1:不允许有子节点;2:不允许停用</param>
        /// <returns></returns>
        public static bool GetBaseInfo(string dbName, int TypeId, int flag)
        {
            string strType = string.Empty;
            string TypeIdStr = string.Empty;
            // The table name is matched without regard to case. It picks the label used in error
            // messages and the key column for the lookup. Names that are not listed leave both
            // empty.
            switch (dbName.ToUpper())
            {
                case "BAS_PTYPE":
                    strType = "商品";
                    TypeIdStr = "PID";
                    break;
                case "BAS_BTYPE":
                    strType = "往来单位";
                    TypeIdStr = "BID";
                    break;
                case "BAS_EMPLOYEE":
                    strType = "职员";
                    TypeIdStr = "";
                    break;
                case "BAS_STOCK":
                    strType = "仓库";
                    TypeIdStr = "KID";
                    break;
                case "BAS_DEPARTMENT":
                    strType = "部门";
                    break;
                case "BAS_AREATYPE":
                    strType = "地区";
                    break;
                case "ATYPE":
                    strType = "科目";
                    break;
                case "BAS_STYPE":
                    strType = "分支机构";
                    break;
                case "QP_REPAIRITEMS":
                    strType = "维修项目";
                    break;
                case "AC_CASHMONEYITEMS":
                    strType = "现金流量项目";
                    break;
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var strSQL = string.Empty;
                if (dbName.ToUpper().Equals("QP_REPAIRITEMS") || dbName.ToUpper().Equals("AC_CASHMONEYITEMS"))
                {
                    strSQL = "select fullname,sonnum from " + dbName + " where '+fildName+'=" + TypeId + "'";
                }
                else
                {
                    strSQL = "select fullname,sonnum,deleted from " + dbName + " where " + TypeIdStr + "=" + TypeId;
                }
                DataRow row = db.ExecuteFirstRowSQL(strSQL);
                if (row != null)
                {
                    // Flags 1 and 3 reject a record that has child nodes, and only flag 2 rejects
                    // a disabled record. AddMuiSerial passes 3, so a disabled product or unit is
                    // not rejected there.
                    if (flag == 1 || flag == 3)
                    {
                        if (Convert.ToInt16(row["sonnum"]) != 0)
                        {
                            throw (new Exception(strType + "基本信息有子节点,请检查后重试！"));
                        }
                    }

                    if (flag == 2)
                    {
                        if (row["deleted"].ToString().ToLower().Equals("true"))
                        {
                            throw (new Exception(strType + "基本信息已经停用！"));
                        }
                    }
                    return true;
                }
                else
                {
                    // A missing record always throws instead of returning false, so callers get
                    // either true or an exception.
                    throw (new Exception(strType + "基本信息有误,请检查后重试！"));
                }
            }
        }

        /// <summary>
        /// 批量增加序列号
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        /// 
        [WebMethod]
        public HashObject AddMuiSerial(HashObject obj)
        {
            int result = 0;            
            DataTable dtPtype;
            HashObject retObj = new HashObject();
            HashObject serQtyObj = new HashObject();
            int pid = obj.GetValue<int>("pid");
            int bid = obj.GetValue<int>("bid");
            string serial = obj["serial"].ToString();
            string remarks1 = obj["remarks1"].ToString();
            string remarks2 = obj["remarks2"].ToString();
            // state defaults to "0" and is later passed through int.Parse, so it must be numeric
            // text.
            string state=obj.GetValue<string>("state","0");
            // Serials and both remark lists are split on the same separator and matched by index.
            // For example, with three serials, each remarks string needs at least three pieces, or
            // the insert loop fails on the index.
            String[] serialArry = serial.Split(Convert.ToChar("я"));
            String[] remarks1Arry = remarks1.Split(Convert.ToChar("я"));
            String[] remarks2Arry = remarks2.Split(Convert.ToChar("я"));

            // The starting values describe success. re becomes -2 for a bad length, -3 for a
            // duplicate, and -4 when the period is locked or an insert fails.
            retObj["re"] = 0;
            retObj["msg"] = "批量添加序列号成功";
            retObj["serialQty"] = 0;
            pageParams.SID = UserInfoSetting.SID.ToString();
            if (GetIniSflag())
            {
                retObj["re"] = -4;
                retObj["msg"] = "已经开账，不允许修改";
                return retObj;
            }

            string typeName = string.Empty;
            int serialCount = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Lengths are checked only when serial management is on, the product forces
                // serials, and serialcount is positive. For example, with serialcount 10, "ABC123"
                // has length 6 and returns -2 before anything is written. A blank entry also
                // returns -2.
                if (UserConfigSetting.mngSerial)
                {
                    #region 验证序列号长度正确性
                    var parameters = new SqlDbParameters();
                    parameters.Add("@pid", pid);
                    dtPtype = db.QueryDataTable("select fullname,ifserial,serialcount from bas_ptype where pid=@pid", parameters);
                    if (dtPtype != null && dtPtype.Rows.Count > 0)
                    {
                        typeName = dtPtype.Rows[0]["fullname"].ToString();
                        var ifserial = Convert.ToBoolean(dtPtype.Rows[0]["ifserial"].ToString());
                        serialCount = Convert.ToInt32(dtPtype.Rows[0]["serialcount"]);
                        if (ifserial)
                        {
                            if (serialCount > 0)
                            {//正确性验证
                                if (serialArry.Length > 0)
                                {
                                    foreach (var item in serialArry)
                                    {
                                        if (string.IsNullOrWhiteSpace(item) || item.Length != serialCount)
                                        {
                                            retObj["re"] = -2;
                                            retObj["msg"] = "\n\n该序列号长度与商品[" + typeName + "]的设置长度" + serialCount + "不符，请确认后重试！";
                                            return retObj;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }               
                // Every serial is checked with GP_FindSerial_SubContract before any insert. The
                // first positive result stops with -3, and because nothing has been written yet,
                // no rollback is needed.
                for (int i = 0; i <= serialArry.Length - 1; i++)
                {                  
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BID", bid);
                    parameters.Add("@szSerial", serialArry[i]);
                    parameters.Add("@Pre", 1);
                    parameters.Add("@pid", pid);
                    parameters.Add("@State", int.Parse(state));
                    result = db.QueryFirstOrDefault<int>("dbo.GP_FindSerial_SubContract", parameters, db.Transaction, null, CommandType.StoredProcedure);
                    if (result > 0)
                    {
                        retObj["re"] = -3;
                        // Result 33 selects the in-transit message, and any other positive code
                        // uses the general duplicate message.
                        if (result == 33)
                        {
                            retObj["msg"] = "调拨在途仓库中存在【" + serialArry[i] + "】同样的序列号！";
                        }
                        else
                        {
                            retObj["msg"]= "期初仓库或委外加工物料或车间中存在【" + serialArry[i] + "】同样的序列号！";
                        }
                        return retObj;
                    }
                }

                //验证商品是否有效
                GetBaseInfo("bas_ptype", pid, 3);
                //验证往来单位是否有效
                if (!string.IsNullOrEmpty(bid.ToString()) && bid != -1)
                {
                    GetBaseInfo("bas_btype", bid, 3);
                }

                // All inserts share one transaction, so one failing serial rolls back the serials
                // inserted before it in this call.
                db.BeginTransaction();
                try
                {
                    for (int i = 0; i <= serialArry.Length - 1; i++)
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@SID", UserInfoSetting.SID);
                        parameters.Add("@BID", bid);
                        parameters.Add("@PID", pid);
                        parameters.Add("@Serial", serialArry[i]);
                        parameters.Add("@Pre", 1);
                        parameters.Add("@state", state);
                        parameters.Add("@Remarks1", remarks1Arry[i]);
                        parameters.Add("@Remarks2", remarks2Arry[i]);
                        // A positive return from the procedure counts as a failure.
                        result = db.ExecuteNonQueryProcedure("Gp_AddSerial_SubContract", parameters, db.Transaction);

                        if (result > 0)
                        {
                            db.Rollback();
                            retObj["re"] = -4;
                            retObj["msg"]= "批量增加序列号失败！";
                            return retObj;
                        }
                    }

                    // result holds the last insert's return value, which is not positive whenever
                    // the loop finishes. The count is refreshed after the commit, through a
                    // separate context, so it includes the new rows.
                    if (result <= 0)
                    {
                        db.Commit();
                        serQtyObj = GetIniSerialQty(bid, pid);
                        retObj["serialQty"] = Convert.ToInt32(serQtyObj["qty"]);
                    }
                }
                catch (Exception ex)
                {
                    // After an exception the failure code and message are reported, and
                    // serialQty stays 0.
                    Log.Log(LogLevel.Error,ex.Message,ex);
                    retObj["re"] = -4;
                    retObj["msg"] = "批量增加序列号失败！";
                    db.Rollback();
                }
            }
            // The caller inspects re: 0 means success, with serialQty holding the refreshed count.
            return retObj;
        }
        #endregion
    }
}
