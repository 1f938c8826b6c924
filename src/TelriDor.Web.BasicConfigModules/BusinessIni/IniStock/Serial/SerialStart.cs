/*
 * Backs the page for entering initial-stock serial numbers for one product in one warehouse,
 * reading product, warehouse, status and branch ids from pageParams. Initialize reads the product
 * record, the initial stock quantity, the current serial count and the branch's opened-books flag,
 * and puts labels, visibility switches, a needClose code and a SerialDataProvider for the list
 * into Context. The web methods GetSerialCount, DelSerial and AddMuiSerial serve the page's later
 * calls. DelSerial and AddMuiSerial first reset pageParams.SID from the logged-in user and refuse
 * to change anything once GetIniSflag reports the books opened. Each method opens and disposes its
 * own database context, and only AddMuiSerial writes inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia;
using TelriDor;
using  TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.OpManage.Core;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Serial
{
    /// <summary>
    /// Initialize and the web methods share their inputs through pageParams: GetIniQty, getBase,
    /// GetSerialCount and GetIniSflag read PID, KID or SID from it rather than taking arguments.
    /// </summary>
    public class SerialStart : ParamsPagerController<SerialPageParam>
    {
        string SID = string.Empty;

        public override void Initialize( )
        {
            base.Initialize();
            // getstate throws FormatException when State holds neither a comma nor an integer,
            // because it calls int.Parse.
            Context[ "iniSerialState" ] = getstate(pageParams.State);
            // SID has to be set here, before GetStatus and the "enabled" entry below call
            // GetIniSflag, because that method reads pageParams.SID.
            pageParams.SID = ( UserInfoSetting.SID ).ToString();
            int ifToKTypeId = Convert.ToInt32(pageParams.toKtypeid);
            string state = pageParams.State;                                                  //状态

            string statusLabel = string.Empty;
            string ktypeName = string.Empty;
            string ptypeName = string.Empty;

            // needClose codes: -1 means no reason was found, 0 means the product is not forced to
            // serial while mngSerial is on, 2 means no product name, and 3 means the stock query
            // gave no table. Later checks overwrite earlier ones, so an unknown product (2) whose
            // stock query also returned null ends as 3.
            int needClose = -1;
            bool btypeNameVisible = false;
            bool ktypeNameVisible = false;
            string serialMsg = "【未强制序列号】";

            //期初库存 
            Context[ "chooseVisible" ] = false;

            #region 商品
            DataTable dtptypeinfo = getBase();
            if( dtptypeinfo != null && dtptypeinfo.Rows.Count > 0 )
            {
                if( Convert.ToBoolean(dtptypeinfo.Rows[ 0 ][ "ifserial" ].ToString()) )
                {
                    serialMsg = "【强制序列号】";
                }
                else
                {
                    // The product is not forced to serial numbers here, so 0 is set only when the
                    // user setting mngSerial is on.
                    if( UserConfigSetting.mngSerial )
                    {
                        needClose = 0;
                    }
                }
                ptypeName = dtptypeinfo.Rows[ 0 ][ "fullname" ].ToString();
            }
            // Catches both a missing product row and a row whose fullname is empty.
            if( string.IsNullOrEmpty(ptypeName) )
            {
                needClose = 2;
            }
            #endregion

            //期初库存数量
            HashObject hash = GetIniQty();
            // GetIniQty sets "error" to true whenever its query returned a table, so this branch,
            // and code 3, is reached only when the table was null.
            if( !Convert.ToBoolean(hash[ "error" ]) )
            {
                needClose = 3;
            }

            HashObject returnhash = GetIniSerialQty(pageParams.KID, pageParams.PID);

            statusLabel = GetStatus();
            // The forced or not-forced label chosen above is appended to the product name shown on
            // the page.
            ptypeName = ptypeName + serialMsg;
            // Rounded to two decimals for display: a stored 3.456 shows as 3.46.
            Context[ "iniQty" ] = Math.Round(Convert.ToDecimal(hash[ "qty" ]),2);
            Context[ "statusLabel" ] = statusLabel;
            Context[ "ktypeName" ] = ktypeName;
            Context[ "ptypeName" ] = ptypeName;
            Context[ "iniSerialQty" ] = Convert.ToDecimal(returnhash[ "qty" ]);
            Context[ "btypeNameVisible" ] = btypeNameVisible;       //供应商
            Context[ "ktypeNameVisible" ] = ktypeNameVisible;       //仓库
            Context[ "qtyVisible" ] = false;
            Context[ "noteVisible" ] = true;

            //期初库 存状态
            Context[ "enabled" ] = !this.GetIniSflag();             //如果是true表示是已经开账，已经开账，不允许修改期初。如果是false表示是还没有开账，还可以修改期初余额


            Context[ "needClose" ] = needClose;

            //序列号
            Context[ "serialCount" ] = GetSerialCount();

            // 列表数据
            Context[ "DataList" ] = new SerialDataProvider(this.pageParams);
        }

        /// <summary>
        /// Maps a state code to its display label. A comma-separated list such as "1,2" is treated
        /// as state 1, and a single value is parsed as an integer.
        /// </summary>
        private string getstate(string str)
        {
            int temp = 0;
            if (str.Contains(","))
                temp = 1;
            else
                temp = int.Parse(str);

            string result = "";
            Dictionary<int, string> dictionary = new Dictionary<int, string>()
            {
                { 1,"■库存中"},
                { 2,"★已销售"},
                { 3,"◎ 已退货"},
                { 4,"● 已报损"},
                { 5,"○ 已赠送"},
                { 6,"已返修"},
                { 7,"受托代销库存中"},
                { 8,"受托代销已退货"},
                { 9,"受托代销已销售"},
                { 10,"受托代销已报损"},
                { 11,"受托代销已赠送"},
                { 13,"库存委托已发货"},
                { 14,"受托委托已结算"},
                { 15,"已拆装出库"},
                { 16,"受托代销已拆装出库"},
                { 21,"已换货出库"},
                { 22,"受托代销已换货出库"},
                 { 25,"维修库存中"},
                { 26,"维修出库"},
                { 27,"已取件"},
                {28,"换机出库"},
                {29,"送修出库"},
                { 30, "分支机构调拨出库"},
                  { 31, "已其他出库"},
                {32,"受托委托已发货"},
            };

            // TryGetValue leaves result null when the code has no entry: "12" parses to 12, which
            // is absent, so the method returns null.
            dictionary.TryGetValue(temp, out result);
            return result;
        }

        /// <summary>
        /// 序列号设置长度
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int GetSerialCount( )
        {
            HashObject hash = new HashObject();
            Int32 iSerialCount = 0;
            using( var db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@PID", pageParams.PID);

                var dt = db.QueryDataTable("Select SerialCount From Bas_PType WHERE  pid=@PID", sqlParameters);

                // Returns 0 when the product has no row. A DBNull SerialCount would make
                // Convert.ToInt32 throw.
                iSerialCount = ( dt != null && dt.Rows.Count > 0 ) ? Convert.ToInt32(dt.Rows[ 0 ][ "SerialCount" ]) : 0;
            }
            return iSerialCount;
        }

        /// <summary>
        /// 获取期初库存数量
        /// </summary>
        /// <returns></returns>
        HashObject GetIniQty( )
        {
            IHashObject hash = new HashObject();
            decimal qty = 0;
            string temp = string.Empty;
            DataTable dt = null;

            using( var db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@PID", pageParams.PID);
                sqlParameters.Add("@KID", pageParams.KID);

                // isnull(Sum(qty),0) keeps the result at 0 rather than DBNull when the product has
                // no initial stock rows in this warehouse.
                dt = db.QueryDataTable("Select isnull(Sum(qty),0) AS qty From [Ini_Main_GoodsStocks] WHERE kid=@kid And pid=@pid", sqlParameters);
                qty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[ 0 ][ "qty" ]) : 0;
            }


            hash[ "qty" ] = qty;
            // The "error" key is true whenever a table came back; Initialize reads it only to
            // choose needClose 3.
            hash[ "error" ] = dt == null ? false : true;

            return (HashObject) hash;
        }

        /// <summary>
        /// Returns every column of the product row, or null. Initialize reads only ifserial and
        /// fullname from the first row.
        /// </summary>
        DataTable getBase()
        {
            DataTable dt = null;

            using( var db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@PID", pageParams.PID);

                dt = db.QueryDataTable("select * from bas_ptype where pid=@PID", sqlParameters);
            }

            return dt;
        }

        /// <summary>
        /// Counts initial serial rows in state 1 for the warehouse and product. Both DelSerial and
        /// AddMuiSerial return this count so the page can refresh its total.
        /// </summary>
        HashObject GetIniSerialQty(int kid, int pid)
        {
            IHashObject hash = new HashObject();
            decimal qty = 0;
            DataTable dt;
            using( var db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                var sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@pid", pid);
                sqlParameters.Add("@kid", kid);

                try
                {
                    dt = db.QueryDataTable("Select isnull(count(*),0) AS qty From [main_initPTypeSerial] WHERE KID=@kid And PID=@pid and state =1", sqlParameters);
                    qty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[ 0 ][ "qty" ]) : 0;
                }
                catch( Exception )
                {
                    // A failed query is swallowed, so the count stays 0 instead of raising an
                    // error to the caller.
                    dt = null;
                }
            }
            hash[ "qty" ] = qty;
            return (HashObject) hash;
        }

        /// <summary>
        /// 获取状态栏信息
        /// </summary>
        /// <returns></returns>
        string GetStatus( )
        {
            string status = string.Empty;
            // The locked text appears only when the books are opened and the user setting IfSType
            // is also on; otherwise the normal initial-state label is shown.
            if (this.GetIniSflag() && UserConfigSetting.IfSType)
            {
                //如果是true表示是已经开帐，已经开帐，不允许修改期初。如果是false表示是还没有开帐，还可以修改期初余额
                status = "已经开账，不允许修改";
            }
            else
            {
                status = "普通期初状态";
            }
            return status;
        }

        /// <summary>
        /// Returns true when any of the user's branch ids has the stypeinicanmodify setting stored
        /// as "1". It returns false when no id is valid or no such row exists.
        /// </summary>
        public bool GetIniSflag()
        {
            bool re = false;

            // Keeps only the comma-separated parts that parse as integers and rewrites them from
            // the parsed value, e.g. " 3, x,5" becomes "3,5". Only digits and commas therefore
            // reach the IN clause built below.
            string sidList = string.Join(",", ( this.pageParams.SID ?? string.Empty ).Split(',')
                .Select(s => { int v; return int.TryParse(s.Trim(), out v) ? v.ToString() : null; })
                .Where(s => s != null));
            // With no usable id the database is not queried at all and the books count as not
            // opened.
            if( sidList.Length == 0 )
            {
                return re;
            }

            using( IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                DataTable table = db.QueryDataTable("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.SID IN (" + sidList + ")");

                if( table != null && table.Rows.Count > 0 )
                {
                    // A row whose value is "0" gives false and any other value gives true.
                    if( table.Rows[ 0 ][ "value" ].ToString() == "0" )
                    {
                        //不允许修改
                        re = false;
                    }
                    else
                    {
                        re = true;
                    }
                }
            }

            return re;
        }

        [WebMethod]
        //删除
        public HashObject DelSerial(HashObject[] listObj, HashObject obj)
        {
            bool flag = true;
            int pid = obj.GetValue<int>("pid");
            int kid = obj.GetValue<int>("kid");
            HashObject hash;

            pageParams.SID = ( UserInfoSetting.SID ).ToString();
            // When the books are opened nothing is deleted, and the current count is returned with
            // delFlag false.
            if( this.GetIniSflag() )
            {
                return new HashObject()
                {
                    { "delFlag", false },
                    { "serialQty", Convert.ToDecimal(this.GetIniSerialQty(kid, pid)[ "qty" ]) }
                };
            }

            using( IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                // Each serial is deleted in its own statement, with no transaction. A serial that
                // matches no row clears flag but does not stop the remaining deletes.
                for( int i = 0; i < listObj.GetLength(0); i++ )
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@Serial", listObj[ i ][ "serial" ].ToString());
                    sqlParameters.Add("@pid", pid);
                    sqlParameters.Add("@kid", kid);

                    if( db.Execute("Delete From main_InitPTypeSerial Where Serial=@Serial and pid=@pid and kid=@kid", sqlParameters) <= 0 )
                    {
                        flag = false;
                    }
                }
                /////读取成功
                hash = this.GetIniSerialQty(kid, pid);
            }
            return new HashObject()
            {
                { "delFlag", flag },
                { "serialQty", Convert.ToDecimal(hash["qty"]) }
            };
        }

        /// <summary>
        /// Checks that a base record exists and may be used. It returns true on success and
        /// otherwise throws an Exception whose message starts with the record kind's label.
        /// </summary>
        public static bool GetBaseInfo(string dbName, int TypeId,int flag)
        {
            string fullname = string.Empty;
            string fildName = string.Empty;

            // Maps the table name to a label. Only BAS_PTYPE and BAS_STOCK also set the key column
            // used in the WHERE clause, and those are the only tables this file passes in.
            switch( dbName.ToUpper() )
            {
                case "BAS_PTYPE":
                    fullname = "商品";
                    fildName = "PID";
                    break;
                case "BAS_BTYPE":
                    fullname = "往来单位";
                    break;
                case "BAS_EMPLOYEE":
                    fullname = "职员";
                    break;
                case "BAS_STOCK":
                    fullname = "仓库";
                    fildName = "KID";
                    break;
                case "BAS_DEPARTMENT":
                    fullname = "部门";
                    break;
                case "BAS_AREATYPE":
                    fullname = "地区";
                    break;
                case "ATYPE":
                    fullname = "科目";
                    break;
                case "BAS_STYPE":
                    fullname = "分支机构";
                    break;
                case "QP_REPAIRITEMS":
                    fullname = "维修项目";
                    break;
                case "AC_CASHMONEYITEMS":
                    fullname = "现金流量项目";
                    break;
            }

            using( var db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                // The first form also selects deleted, which the flag 2 check reads. The table
                // name and id are concatenated into the SQL text.
                string sql = !dbName.ToUpper().Equals("QP_REPAIRITEMS") && !dbName.ToUpper().Equals("AC_CASHMONEYITEMS") ? "select fullname,sonnum,deleted from " + dbName + " where " + fildName + "=" + TypeId + "" : "select fullname,sonnum from " + dbName + " where '+fildName+'=" + TypeId + "'";
                DataRow row = db.ExecuteFirstRowSQL(sql);
                if (row != null)
                {
                    // Flags 1 and 3 reject a record that has child nodes (sonnum not 0).
                    if (flag == 1 ||  flag == 3)
                    {
                        if (Convert.ToInt16(row["sonnum"]) != 0)
                        {
                            throw new Exception(fullname + "基本信息有子节点,请检查后重试！");
                        }
                    }
                    // Flag 2 rejects a record whose deleted column reads true.
                    if(flag == 2)
                    {
                        if (row["deleted"].ToString().ToLower().Equals(("true")))
                        {
                            throw new Exception(fullname + "基本信息已经停用！");
                        }
                    }

                    return true;
                }
                else
                {
                    throw new Exception(fullname + "基本信息有误,请检查后重试！");
                }
            }
        }

        /// <summary>
        /// Adds a batch of initial serials with their two remark lists. It returns re 0 on success,
        /// -2 for a wrong length, -3 for a serial that already exists, and -4 when the books are
        /// opened or inserting fails, along with msg and the new serialQty.
        /// </summary>
        [WebMethod]
        public HashObject AddMuiSerial( HashObject obj)
        {
            int rect = 0;
            DataTable dt;
            HashObject result = new HashObject();
            HashObject hash = new HashObject();
            int pid = obj.GetValue<int>("pid");
            int kid = obj.GetValue<int>("kid");

            string sombox = obj[ "serial" ].ToString();

            string szRemarks1 = obj[ "remarks1" ].ToString();
            string szRemarks2 = obj[ "remarks2" ].ToString();
            // state defaults to "0" when the caller omits it. It is parsed to int for the
            // duplicate check but passed as a string to the insert.
            string szstate = obj.GetValue<string>("state", "0");

            // Serials and both remark lists arrive as single strings split on the same separator
            // character, so the i-th remark belongs to the i-th serial. Each remark list needs at
            // least as many parts as there are serials.
            string[] serialArr = sombox.Split(Convert.ToChar("я"));
            string[] remarks1 = szRemarks1.Split(Convert.ToChar("я"));
            string[] remarks2 = szRemarks2.Split(Convert.ToChar("я"));

            result[ "re" ] = 0;
            result[ "msg" ] = "批量添加序列号成功";
            result[ "serialQty" ] = 0;

            string pidname = string.Empty;
            int serialcount = 0;

            pageParams.SID = ( UserInfoSetting.SID ).ToString();
            if( this.GetIniSflag() )
            {
                result[ "re" ] = -4;
                result[ "msg" ] = "已经开账，不允许修改";
                return result;
            }

            using( IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create() )
            {
                if( UserConfigSetting.mngSerial )
                {
                    //商品设置了强制序列号 且序列号长度不为0时需要检查格式是否正确
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@pid", pid);

                    dt = db.QueryDataTable("select fullname,ifserial,serialcount from bas_ptype where pid=@pid", sqlParameters);
                    if( dt != null && dt.Rows.Count > 0 )
                    {
                        pidname = dt.Rows[ 0 ][ "fullname" ].ToString();
                        bool ifserial = Convert.ToBoolean(dt.Rows[ 0 ][ "ifserial" ].ToString());
                        serialcount = Convert.ToInt32(dt.Rows[ 0 ][ "serialcount" ]);

                        // The length rule applies only when the product is forced to serial and
                        // has a length above 0. With serialcount 12, the serial "ABC" (length 3)
                        // or a blank entry returns -2 before anything is written.
                        if( ifserial && serialcount > 0 && serialArr.Length > 0 )
                        {
                            foreach( string serial in serialArr )
                            {
                                if( string.IsNullOrWhiteSpace(serial) || serial.Length != serialcount )
                                {
                                    result[ "re" ] = -2;
                                    result[ "msg" ] = "\n\n该序列号长度与商品[" + pidname + "]的设置长度" + serialcount + "不符，请确认后重试！";
                                    return result;
                                }
                            }
                        }
                    }
                }

                // Every serial is checked for duplicates before the transaction starts, so one
                // conflict rejects the whole batch with no rows written. The first positive result
                // from Gp_FindSerial ends the check.
                for (int i = 0; i <= serialArr.Length - 1; i++)
                {
                    var sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("@kid", kid);
                    sqlParameters.Add("@szSerial", serialArr[ i ].ToString());
                    sqlParameters.Add("@Pre", 1);
                    sqlParameters.Add("@pid", pid);
                    sqlParameters.Add("@State", int.Parse(szstate));

                    rect = db.QueryFirstOrDefault<int>("dbo.Gp_FindSerial", sqlParameters, db.Transaction, null, CommandType.StoredProcedure);

                    if( rect > 0 )
                    {
                        result[ "re" ] = -3;
                        // A result of 33 picks the in-transit warehouse message, and any other
                        // positive result picks the general duplicate message.
                        if( rect == 33 )
                        {
                            result[ "msg" ] = "调拨在途仓库中存在【" + serialArr[ i ] + "】同样的序列号！";
                        }
                        else
                        {
                            result[ "msg" ] = "期初仓库或委外加工物料或车间中存在【" + serialArr[ i ] + "】同样的序列号！";
                        }
                        return result;
                    }
                }

                // GetBaseInfo is called before the try block, so an exception about a bad product
                // or warehouse leaves this method uncaught.
                GetBaseInfo("bas_ptype", pid, 3);

                // The warehouse is validated only when kid is not -1.
                if ( !string.IsNullOrEmpty(kid.ToString()) && kid != -1)
                {
                    GetBaseInfo("bas_stock", kid, 3);
                }

                //开始添加数据
                //开启事务
                db.BeginTransaction();
   
                try
                {
                    for (int i = 0; i <= serialArr.Length - 1; i++)
                    {
                        var sqlParameters = new SqlDbParameters();
                        sqlParameters.Add("@KID", kid);
                        sqlParameters.Add("@PID", pid);
                        sqlParameters.Add("@Serial", serialArr[ i ].ToString());
                        sqlParameters.Add("@Pre", 1);
                        sqlParameters.Add("@state", szstate);
                        sqlParameters.Add("@Remarks1", remarks1[ i ].ToString());
                        sqlParameters.Add("@Remarks2", remarks2[ i ].ToString());

                        // A positive return from Gp_AddSerial rolls back every row inserted so far
                        // in this batch and reports -4.
                        rect = db.ExecuteNonQueryProcedure("Gp_AddSerial", sqlParameters, db.Transaction);


                        if (rect > 0)
                        {
                            db.Rollback();
                            result[ "re" ] = -4;
                            result[ "msg" ] = "批量增加序列号失败！";
                            return result;
                        }
                    }

 
                    // The loop returns on any positive result, so reaching this point means every
                    // insert succeeded. The count is then read again after the commit.
                    if (rect <= 0)
                    {
                        db.Commit();
                        hash = GetIniSerialQty(kid, pid);
                        result[ "serialQty" ] = Convert.ToInt32(hash[ "qty" ]);
                    }
                }
                catch (Exception ex)
                {
                    // An exception also rolls back the batch and reports the same failure code.
                    Log.Log(LogLevel.Error,ex.Message, ex);
                    result[ "re" ] = -4;
                    result[ "msg" ] = "批量增加序列号失败！";
                    db.Rollback();
                }
            }
            return result;
        }
    }
}
