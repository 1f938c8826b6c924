/*
 * Manages the opening serial numbers stored in main_InitPTypeSerial for one product (PID) at one
 * location (WID), listing, adding and deleting rows whose state is 50. SerialStart.Initialize
 * reads the product row, the opening stock total, the current serial count and the SID-level lock
 * flag, and puts them into Context along with a SerialDataProvider that lists the matching
 * serials. The web methods DelSerial and AddMuiSerial check GetIniSflag first and change nothing
 * while it is true. Both then return a fresh count from GetIniSerialQty. AddMuiSerial validates
 * every serial before any insert and writes them all inside one transaction.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using Galbenia;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.Serial
{
    /// <summary>
    /// Lists opening serials: rows of main_InitPTypeSerial with state 50 for the PID and WID in the
    /// page parameters, filtered by a substring match on QuerySerial and sorted by serial.
    /// </summary>
    [Serializable]
    public class SerialDataProvider : TelriDor.Web.Core.DataProviderQuery.MemoryDataProviderBase<SerialPageParam>
    {
        public SerialDataProvider(SerialPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            this.IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Query reads queryParams, not the page parameters, so a value not copied here never
        /// reaches the SQL.
        /// </summary>
        public override void SetQueryParams(SerialPageParam argument)
        {
            this.queryParams.PID = argument.PID;
            this.queryParams.WID = argument.WID;
            this.queryParams.SID = argument.SID; 
            this.queryParams.QuerySerial = argument.QuerySerial;
        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            // QuerySerial is wrapped in '%' on both sides, so "12" matches both "A123" and "X912";
            // an empty value matches every serial.
            var sql = "Select Serial,remarks1,remarks2 From main_InitPTypeSerial where PID=@PID and WID=@WID and state=50 and serial like '%' + @QuerySerial + '%' order by serial";
            param.Add("@PID", queryParams.PID);
            param.Add("@WID", queryParams.WID);
            // A null QuerySerial is bound as an empty string, which makes the filter match all
            // rows.
            param.Add("@QuerySerial", queryParams.QuerySerial.AsEmptyIfNull());

            DataTable dt = null;
            using (var context = this.DbContextFactory.Create())
            {
                dt = context.QueryDataTable(sql, param, null, null, CommandType.Text);
            }
            return dt;
        }
    }

    [Serializable]
    public class SerialPageParam : PageBaseParams
    {
        public int PID { get; set; }

        public int WID { get; set; }

        public string WFullName { get; set; }

        public string SID { get; set; }

        public string QuerySerial { get; set; }

        public string toBtypeid { get; set; }

        public string State { get; set; }
    }

    /// <summary>
    /// Controller of the opening-serial page: Initialize prepares the display values, and the two
    /// web methods change the stored serials.
    /// </summary>
    public class SerialStart : TelriDor.Web.Core.Pages.ParamsPagerController<SerialPageParam>
    {
        private string SID = string.Empty;
        public override void Initialize()
        {
            base.Initialize();

            // getstate parses State directly, so State must be a comma-separated list or a single
            // integer; a null State fails here.
            this.Context["iniSerialState"] = getstate(pageParams.State);
            pageParams.SID =UserInfoSetting.SID.ToString();
            SID = UserInfoSetting.SID.ToString();

            string statusLabel = string.Empty;
            var WtypeName = pageParams.WFullName;    //仓库名称
            var ptypeName = string.Empty;   //商品名称

            // needClose values: -1 by default, 0 when the product does not force serials but
            // serial management is on, 2 when no product name was found, and 3 when the stock
            // query returned no table. Later checks overwrite earlier ones, so 3 takes precedence
            // over 2, and 2 over 0.
            int needClose = -1;
            int serialCount=0;//序列号的长度
            string str="【未强制序列号】";

            Context["chooseVisible"] = false;
            // getBase returns the whole bas_ptype row, but only ifserial, fullname and serialCount
            // are read below; a missing row leaves the defaults in place.
            DataTable dt = getBase();
            if (dt != null && dt.Rows.Count > 0)
            {
                // ifserial is converted through its string form, so the column must render as
                // "True" or "False".
                if (Convert.ToBoolean(dt.Rows[0]["ifserial"].ToString()))
                {
                    str = "【强制序列号】";
                }
                else if (UserConfigSetting.mngSerial)
                {
                    needClose = 0; //不强制序列号,并启用序列号参数启用
                }
                ptypeName = dt.Rows[0]["fullname"].ToString();

                serialCount = Convert.ToInt32(dt.Rows[0]["serialCount"]);
            }

            // An empty name covers both a missing product row and a product whose fullname is
            // blank.
            if (string.IsNullOrEmpty(ptypeName)) //不存在商品
                needClose = 2;

            // "error" is true whenever the query returned a table, so its negation sets needClose
            // to 3 only when no table came back.
            HashObject hashObj = GetIniQty();
            if (!Convert.ToBoolean(hashObj["error"]))
                needClose = 3;

            HashObject hashObj2 = GetIniSerialQty(pageParams.WID,pageParams.PID);

            statusLabel = GetStatus();


            // The forced/unforced marker is appended even when ptypeName is empty, so this label
            // is never blank.
            ptypeName +=str;

            // The stock quantity is rounded to two decimals with Math.Round's default to-even
            // rule, so 12.345 becomes 12.34.
            this.Context["iniQty"] = Math.Round(Convert.ToDecimal(hashObj["qty"]), 2);
            this.Context["statusLabel"] = statusLabel;
            this.Context["WtypeName"] = WtypeName;
            this.Context["ptypeName"] = ptypeName;
            this.Context["iniSerialQty"] = Convert.ToDecimal(hashObj2["qty"]);
            this.Context["qtyVisible"] = false;
            this.Context["noteVisible"] = true;
            // Editing is enabled only while the SID lock flag is false; GetIniSflag runs its query
            // again here, after GetStatus has already run it.
            this.Context["enabled"] = !GetIniSflag();
            this.Context["needClose"] = needClose;
            this.Context["serialCount"] = serialCount;
            
            // The provider gets the same pageParams object, including the SID assigned above.
            this.Context["DataList"] = new SerialDataProvider(this.pageParams);
        }

        /// <summary>
        /// Maps a state code to its display label. A string containing a comma, such as "1,2", is
        /// treated as code 1; any other string must parse as an int, or int.Parse throws.
        /// </summary>
        private string getstate(string str)
        {
            int state = 0;
            if (str.Contains(","))
            {
                state = 1;
            }
            else
            {
                state = int.Parse(str);
            }
            string sName = "";

            Dictionary<int, string> dic = new Dictionary<int, string>() {
               {1,"■库存中"},
               {2,"★已销售"},
               {3,"◎ 已退货"},
               {4,"● 已报损"},
               {5,"○ 已赠送"},
               {6,"已返修"},
               {7,"受托代销库存中"},
               {8,"受托代销已退货"},
               {9,"受托代销已销售"},
               {10,"受托代销已报损"},
               {11,"受托代销已赠送"},
               {13,"库存委托已发货"},
               {14,"受托委托已结算"},
               {15,"已拆装出库"},
               {16,"受托代销已拆装出库"},
               {21,"已换货出库"},
               {22,"受托代销已换货出库"},
               {25,"维修库存中"},
               {26,"维修出库"},
               {27,"已取件"},
               {28,"换机出库"},
               {29,"送修出库"},
               {30,"分支机构调拨出库"},
               {31,"已其他出库"},
               {32,"受托委托已发货"},
               {33,"调拨在途"},
               {40,"委外库存中"},
               {41,"已委外耗用"},
               {42,"已委外退货"},
                {50,"车间库存中"},
               {51,"已生产耗用"}
           };
            // TryGetValue sets sName to null on a miss, so an unlisted code such as 12 returns
            // null rather than an empty string.
            dic.TryGetValue(state, out sName);
            return sName;
        }

        /// <summary>
        /// Sums qty from Ini_Main_GoodsStocks_WorkShop for the current PID and WID. isnull turns
        /// the sum into 0 when no rows match, so a returned table holds a number.
        /// </summary>
        private HashObject GetIniQty()
        {
            var hash = new HashObject();
            decimal qty = 0;
            DataTable dt;
            using (var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param1 = new SqlDbParameters();
                param1.Add("@PID", pageParams.PID);
                param1.Add("@WID", pageParams.WID);
                dt = context.QueryDataTable("Select isnull(Sum(qty),0) AS qty From [Ini_Main_GoodsStocks_WorkShop] WHERE WID=@WID And pid=@pid", param1, null, null, CommandType.Text);
                qty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[0]["qty"]) : 0;
            }
            hash["qty"] = qty;
            // "error" records only whether a table came back, not whether the sum is nonzero.
            hash["error"] = dt == null ? false : true;
            return hash;
        }

        /// <summary>
        /// Reads the full product row by PID; the caller checks for both a null table and an empty
        /// one.
        /// </summary>
        private DataTable getBase()
        {
            DataTable dt = null;
            using (var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@PID", pageParams.PID);
                dt = context.QueryDataTable("select * from bas_ptype where pid=@PID", param, null, null, CommandType.Text);
            }
            return dt;
        }

        /// <summary>
        /// Counts the state-50 serials for the given location and product, the same rows
        /// SerialDataProvider lists. An exception from the query is swallowed and leaves qty at 0,
        /// so a failed count looks the same as an empty one. The context is disposed in finally
        /// either way.
        /// </summary>
        private HashObject GetIniSerialQty(int wid,int pid)
        {
            var hash = new HashObject();
            decimal qty = 0;
            var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create();
            try
            {
                var param1 = new SqlDbParameters();
                param1.Add("@pid", pid);
                param1.Add("@wid", wid);
                DataTable dt;
                try
                {
                    // count(*) always yields a number, so the result is a single row holding the
                    // count.
                    dt = context.QueryDataTable("Select isnull(count(*),0) AS qty From [main_initPTypeSerial] WHERE WID=@wid And PID=@pid and state =50 ", param1, null, null, CommandType.Text);
                    qty = dt != null && dt.Rows.Count > 0 ? Convert.ToDecimal(dt.Rows[0]["qty"]) : 0;
                }
                catch (Exception)
                {
                    dt = null;
                }
            }
            finally
            {
                if (context != null)
                {
                    context.Dispose();
                }
            }
            hash["qty"] = qty;
            return hash;
        }

        /// <summary>
        /// Returns the locked label only when both the SID lock flag and UserConfigSetting.IfSType
        /// are true; otherwise it returns the workshop opening label.
        /// </summary>
        private string GetStatus()
        {
            string sStatusLabel = string.Empty;
            
                if (GetIniSflag()&& UserConfigSetting.IfSType)
                {
                    sStatusLabel = "已经开账，不允许修改";
                }
                else
                {
                    sStatusLabel = "车间期初";
                }

            return sStatusLabel;
        }

        /// <summary>
        /// Looks up the 'stypeinicanmodify' setting for the current SID. The query keeps only rows
        /// whose Value is '1', so any returned row yields true and no row yields false.
        /// </summary>
        public bool GetIniSflag()
        {
            bool Flag = false;
          
            using (var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@SID", UserInfoSetting.SID.ToString());
                DataTable dt = context.QueryDataTable("SELECT top 1 U.Value FROM Sys_SType_Config C,Sys_SType_UserConfig U WHERE C.ConfigNo = U.ConfigNo AND C.ConfigName = 'stypeinicanmodify' AND U.Value='1'  AND U.SID IN (@SID)", param, null, null, CommandType.Text);
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["value"].ToString() == "0")
                    {
                        Flag = false;
                    }
                    else
                    {
                        Flag = true;
                    }
                }
            }
            return Flag;
        }

        /// <summary>
        /// Deletes the listed serials for the pid and wid carried in obj, and reports delFlag
        /// together with the remaining count.
        /// </summary>
        [WebMethod]
        public HashObject DelSerial(HashObject[] listObj,HashObject obj)
        {
            bool delFlag = true;
            int pid = obj.GetValue<int>("pid");
            int wid = obj.GetValue<int>("wid");
            // While locked, nothing is deleted and delFlag is false, but the current count is
            // still returned.
            if (GetIniSflag())
                return new HashObject() { { "delFlag", false }, { "serialQty", Convert.ToDecimal(GetIniSerialQty(wid, pid)["qty"]) } };
            using (var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Each serial is deleted by its own statement with no transaction, so earlier
                // deletions stay even if a later one affects no row.
                for (int i = 0; i < listObj.GetLength(0); i++)
                {
                    var param = new SqlDbParameters();
                    param.Add("@Serial", listObj[i]["serial"].ToString());
                    param.Add("@pid", pid);
                    param.Add("@wid", wid);
                    // A delete that matches zero rows, for example for a serial already removed,
                    // clears delFlag, but the loop still goes on to the remaining serials.
                    if (context.Execute("Delete From main_InitPTypeSerial Where Serial=@Serial and pid=@pid and WID=@wid", param)<=0)
                    {
                        delFlag = false;
                    } 
                }

                // The count is read again after the deletes, so the caller receives the
                // post-delete total.
                HashObject hashObj = GetIniSerialQty(wid,pid);

                return new HashObject() { { "delFlag", delFlag }, { "serialQty", Convert.ToDecimal(hashObj["qty"]) } };
            }
        }

     

        /// <summary>
        /// Checks a base-data row by id and throws an Exception with a message naming the type when
        /// the row is missing or breaks the flag's rule. Otherwise it returns true, so callers
        /// depend on the exception, not on the result.
        /// </summary>
        public static bool GetBaseInfo(string dbName, int TypeId, int flag)
        {
            string TypeName = string.Empty;
            string fildName = string.Empty;
            // Only BAS_PTYPE, BAS_STOCK and BAS_WORKSHOP set a key column; the other names set
            // only the label used in the error messages.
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
            using (var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // QP_REPAIRITEMS and AC_CASHMONEYITEMS are read without the deleted column, so
                // flag 2 applies only to the other tables.
                string sql = dbName.ToUpper().Equals("QP_REPAIRITEMS") || dbName.ToUpper().Equals("AC_CASHMONEYITEMS") ? "select fullname,sonnum from " + dbName + " where '+fildName+'=" + TypeId + "'" : "select fullname,sonnum,deleted from " + dbName + " where " + fildName + "=" + TypeId ?? "";
                DataRow row = context.ExecuteFirstRowSQL(sql);
                if (row != null)
                {
                    // Flags 1 and 3 reject a row with child nodes (sonnum not 0), and flag 2
                    // rejects a row marked deleted; for example, flag 3 with sonnum 2 throws.
                    if (flag == 1 || flag == 3)//判断是否存在子节点
                    {
                        if (Convert.ToInt16(row["sonnum"]) != 0)
                            throw new Exception(TypeName + "基本信息有子节点,请检查后重试！");
                    }
                    if (flag == 2 && row["deleted"].ToString().ToLower().Equals("true"))//判断是否被停用
                        throw new Exception(TypeName + "基本信息已经停用！");

                    return true;
                }
                else
                {
                    // A missing row throws regardless of the flag.
                    throw new Exception(TypeName + "基本信息有误,请检查后重试！");
                }
            }
        }

        /// <summary>
        /// Adds several serials in one call. The "re" codes are 0 for success, -2 for a wrong
        /// length, -3 for a serial already present, and -4 when locked or an insert fails;
        /// "serialQty" is set only after a successful commit.
        /// </summary>
        [WebMethod]
        public HashObject AddMuiSerial(HashObject obj)
        {
            int i = 0;
            int index;
            DataTable dt;
            HashObject hashObj = new HashObject();
            HashObject hashObj1 = new HashObject();
            int pid = obj.GetValue<int>("pid");
            int wid = obj.GetValue<int>("wid");
            string kc = obj["serial"].ToString();
            string remarks1 = obj["remarks1"].ToString();
            string remarks2 = obj["remarks2"].ToString();
            // state defaults to "0" and is later passed to int.Parse, so a non-numeric value
            // throws before any insert.
            string state = obj.GetValue<string>("state","0");

            // The three strings are split on the same 'я' character and matched by index, so each
            // remarks string needs at least as many parts as serial has. Split always returns at
            // least one element, so an empty serial string becomes one empty entry.
            string[] strkc = kc.Split(Convert.ToChar("я"));
            string[] strremarks1 = remarks1.Split(Convert.ToChar("я"));
            string[] strremarks2 = remarks2.Split(Convert.ToChar("я"));

            hashObj["re"] = 0;
            hashObj["msg"] = "批量添加序列号成功";
            hashObj["serialQty"] = 0;
            if (GetIniSflag())
            {
                hashObj["re"] = -4;
                hashObj["msg"] = "已经开账，不允许修改";
                return hashObj;
            }

            string ptypename = string.Empty;
            int  serialcount = 0 ; //序列号的长度
            using (var context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The length check runs only when serial management is on and the product forces
                // serials with a positive serialcount; for example, with serialcount 10 the serial
                // "ABC12" returns -2 before anything is written.
                if (UserConfigSetting.mngSerial)
                {
                    //校验序列号长度，
                    var param = new SqlDbParameters();
                    param.Add("@pid", pid);

                    dt = context.QueryDataTable("select fullname,ifserial,serialcount from bas_ptype where pid=@pid", param, null, null, CommandType.Text);

                    if (dt != null && dt.Rows.Count>0)
                    {
                        ptypename = dt.Rows[0]["fullname"].ToString();
                        bool ifserial = Convert.ToBoolean(dt.Rows[0]["ifserial"].ToString());
                        serialcount = Convert.ToInt32(dt.Rows[0]["serialcount"]);

                        if (ifserial && serialcount>0 && strkc.Length>0)
                        {
                            foreach (var st in strkc)
                            {
                                if (string.IsNullOrWhiteSpace(st) || st.Length != serialcount)
                                {
                                    hashObj["re"] = -2;
                                    hashObj["msg"] = "\n\n该序列号长度与商品["+ptypename+"]的设置长度"+serialcount+"不符，请确认后重试！";
                                    return hashObj;
                                }
                            }
                        }
                    }
                }


                // Every serial is first checked against existing records by
                // GP_FindSerial_WorkShop. The first nonzero result stops the call with -3, and the
                // value 33 selects a different message from the other nonzero values.
                for (index = 0; index <= strkc.Length - 1; index++)
                {
                    var param = new SqlDbParameters();
                    param.Add("@WID", wid);
                    param.Add("@szSerial", strkc[index]);

                    param.Add("@Pre", 1);
                    param.Add("@pid", pid);
                    param.Add("@State", int.Parse(state));

                    i = context.QueryFirstOrDefault<int>("dbo.GP_FindSerial_WorkShop", param, context.Transaction, null, CommandType.StoredProcedure);
                    if (i >0)
                    {
                        hashObj["re"] = -3;
                        if (i == 33)
                        {
                            hashObj["msg"] = "调拨在途仓库中存在【"+ strkc[index]+"】同样的序列号！" ;
                        }
                        else
                        {
                            hashObj["msg"] = "期初仓库或委外加工物料或车间中存在【"+ strkc[index]+"】同样的序列号！";
                        }
                        return hashObj;
                    }

                }
                // Both checks use flag 3, so a product or workshop that has child nodes or no row
                // throws here. This is outside the try block, so the exception leaves the method
                // without setting the -4 code.
                GetBaseInfo("bas_ptype", pid, 3);
                // A wid of -1 skips the workshop check.
                if (!string.IsNullOrEmpty(wid.ToString()) && wid != -1)
                {
                    GetBaseInfo("bas_workshop", wid, 3);
                }

                // All inserts share one transaction, so a failure on any serial also undoes the
                // earlier inserts.
                context.BeginTransaction();
                try
                {
                    for (index = 0; index <= strkc.Length - 1; index++)
                    {
                        var param = new SqlDbParameters();
                        param.Add("@SID", UserInfoSetting.SID);
                        param.Add("@WID", wid);
                        param.Add("@PID", pid);
                        param.Add("@Serial", strkc[index]);

                        param.Add("@Pre", 1);
                        param.Add("@state", state);
                        param.Add("@Remarks1", strremarks1[index]);
                        param.Add("@Remarks2", strremarks2[index]);

                        // A positive result from Gp_AddSerial_WorkShop counts as failure: the
                        // transaction is rolled back and -4 is returned.
                        i = context.ExecuteNonQueryProcedure("Gp_AddSerial_WorkShop", param,context.Transaction );
                        if (i > 0)
                        {
                            context.Rollback();
                            hashObj["re"] = -4;
                            hashObj["msg"] = "批量增加序列号失败！";
                            return hashObj;
                        }

                    }

                    // i holds the result of the last insert; reaching this point means every
                    // result was 0 or less, so the commit covers all the serials.
                    if (i <= 0)
                    {
                        context.Commit();
                        hashObj1 = GetIniSerialQty(wid, pid);
                        hashObj["serialQty"] = Convert.ToInt32(hashObj1["qty"]);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and rolled back, and reports the failure code.
                    this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                    // This also covers a remarks string that split into fewer parts than serial,
                    // since indexing past its end throws inside the try.
                    hashObj["re"] = -4;
                    hashObj["msg"] = "批量增加序列号失败！";
                    context.Rollback();
                }

            }
            return hashObj;
        }
    }
}
