/*
 * Static helpers for the web modules: password hashing, display-name lookups for master-data
 * records, number and date formatting, bill-type lookups from fixed tables, and mapping price
 * options to column names. The data helpers resolve IDbContextFactory through IocInstance and open
 * a context in a using block on every call. Caller values go in as SqlDbParameters, while table
 * and column names, which cannot be parameters, are bracket-quoted by QuoteName. CheckBillInfo and
 * both GetBaseTypeInfo overloads scan a hard-coded array of comma-separated records and pick
 * fields by index. No state is kept between calls.
 */
using Galbenia.Web.Script;
using JalviTec.Standard.Encrypt.md5;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;
using System.Data;
using System.Configuration;


namespace TelriDor.Web.BaseModules.Utils
{
    public static class ApplicationUtil
    {
        /// <summary>
        /// Returns an MD5 hex string by trying three sources in order and stopping at the first
        /// non-empty result: MD5Utils.TryGet, then MD5Utils.GetCustomMD5, then a database
        /// computation. Null, empty or whitespace input returns an empty string without hashing.
        /// </summary>
        public static string GetMd5(this string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                return string.Empty;
            }
            // C# requires a ref argument to be definitely assigned before the call, so res starts
            // as an empty string.
            string res = string.Empty;
            if (MD5Utils.TryGet(password, ref res))
            {
                return res;
            }

            res = MD5Utils.GetCustomMD5(password);
            if (!string.IsNullOrWhiteSpace(res))
            {
                return res;
            }
            // The database is reached only when both in-process routes produced nothing.
            return GetDBMD5(password);
        }

        /// <summary>
        /// Has SQL Server compute the hash and returns an empty string if anything fails, so GetMd5
        /// can still end with an empty result.
        /// </summary>
        private static string GetDBMD5(string password)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().CreateMaster())
                {
                    var dbParas = new SqlDbParameters();
                    dbParas.Add("@password", password);
                    // HashBytes yields varbinary, fn_sqlvarbasetostr renders it as a hex string
                    // prefixed with 0x, and substring from position 3 for 32 characters drops that
                    // prefix, leaving the 32 hex digits of the digest. The password is converted
                    // to varchar(8000) first, so the bytes hashed are its non-Unicode form.
                    string sql = "select substring(sys.fn_sqlvarbasetostr(HashBytes('MD5',convert(varchar(8000),@password))),3,32) as password";
                    var ret = db.SelectFirstRow(sql, dbParas, null, null, CommandType.Text, true);
                    return ret.GetValue<string>("password", string.Empty);
                }
            }
            catch
            {
                // Any exception, whether from resolving the factory, connecting or querying, is
                // swallowed and reported as an empty string.
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns at most the first len characters: "abcdef".Left(3) gives "abc", and "ab".Left(3)
        /// gives "ab" unchanged. A null str throws on the Length access, and a negative len on a
        /// non-empty string makes Substring throw.
        /// </summary>
        public static string Left(this string str, int len)
        {
            if (str.Length == 0) { return ""; }
            if (str.Length <= len)
                return str;
            else
                return str.Substring(0, len);
        }
        /// <summary>
        /// Throws a plain Exception whose text is msg formatted with args when cond is true, and
        /// does nothing otherwise, so callers use it as a one-line guard.
        /// </summary>
        public static void CheckError(bool cond, string msg, params object[] args)
        {
            if (cond)
                throw new Exception(string.Format(msg, args));
        }

        /// <summary> 返回项目数据名称字段 </summary>
        public static string GetBaseFullName(string dbName, string filedNmae, string TypeId)
        {
            // Three aliases share the bas_btype table and are folded into it before any later
            // check compares dbName. All comparisons in this overload are exact and
            // case-sensitive.
            if (dbName == "kbtype" || dbName == "gbtype" || dbName == "jsbtype") dbName = "bas_btype";
            // The context is opened before the fixed-label shortcuts, so even those early returns
            // go through the factory.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Two fixed TypeId values return fixed labels without a query; in this overload
                // the department shortcut needs dbName to be exactly "department".
                if (dbName == "bas_stock" && TypeId == "10000")
                { return "代销仓库"; }
                if (dbName == "department" && TypeId == "99999")
                { return "其他部门"; }
                // Account names are read from ac_items through GetItemsFullanme rather than from a
                // table called atype.
                if (dbName == "atype")
                {
                    return GetItemsFullanme(TypeId);
                }
                var dbParas = new SqlDbParameters();
                dbParas.Add("@typeid", TypeId ?? "");
                // dbName and filedNmae become SQL identifiers, so both go through QuoteName; only
                // TypeId is a parameter, and null is sent as an empty string. Only the first
                // returned row is used.
                DataRow dr = db.ExecuteFirstRowSQL("select usercode,fullname from " + QuoteName(dbName) + " where " + QuoteName(filedNmae) + "=@typeid", dbParas);
                if (dr != null)
                {
                    // A found row can still get a fixed label instead of its stored name: the
                    // bas_employee row whose usercode is admin, and a bas_stype row with one
                    // particular fullname.
                    if (dbName.ToLowerEquals("bas_employee") && dr["usercode"].ToString() == "admin")
                    { return "全部经手人"; }
                    if (dr["fullname"].ToString() == "总部" && dbName.ToLower() == "bas_stype")
                    {
                        return "所辖分支机构";
                    }
                    return dr["fullname"].ToString();
                }
                else { return ""; }
            }
        }

        /// <summary>
        /// 格式化 0.00000  
        /// 1,如果为0则返回0
        /// 2,传进来是decimal类型
        /// </summary>
        public static string FormatNumberZero(this object number, int zero)
        {
            // Only 2 or 4 decimal places are allowed; any other value, including 0, is treated as
            // 4.
            switch (zero)
            {
                case 4:
                case 2:
                    break;
                default:
                    zero = 4;
                    break;
            }
            // DBNull is answered with "0" before Convert.ToDecimal would receive it.
            if (number == DBNull.Value)
            {
                return "0";
            }
            // A value that rounds to zero at the chosen precision returns "0" rather than "0.00"
            // or "0.0000"; for example 0.004 with zero=2 formats as "0.00" and so returns "0".
            if ((zero == 2 && Convert.ToDecimal(number).ToString("N") == "0.00")
                || (zero == 4 && Convert.ToDecimal(number).ToString("N4") == "0.0000")
                )
            {
                return "0";
            }
            if (zero == 2)
            {
                // The "N" and "N4" formats add group separators, so 1234.5 with zero=2 gives text
                // such as "1,234.50" under a culture that groups with commas.
                return Convert.ToDecimal(number).ToString("N");
            }
            else
            {
                return Convert.ToDecimal(number).ToString("N4");
            }
        }

        /// <summary>
        /// 格式化 数量类型的格式
        /// </summary>
        public static string FormatNumberZeroQty(this object number, int zero)
        {
            // Same 2-or-4 normalisation as FormatNumberZero.
            switch (zero)
            {
                case 4:
                case 2:
                    break;
                default:
                    zero = 4;
                    break;
            }
            // The custom format keeps at least one integer digit, rounds to the allowed places,
            // drops trailing zeros and adds no group separator: 12.50 gives "12.5", 3 gives "3",
            // and 1.23456 with four places gives "1.2346".
            if (zero == 2)
            {
                return Convert.ToDecimal(number).ToString("##############0.##");
            }
            else
            {
                return Convert.ToDecimal(number).ToString("##############0.####");
            }
        }

        /// <summary> 返回项目数据名称字段 </summary>
        public static string GetBaseFullName(string dbName, string TypeId, bool ifUsercode = false)
        {
            // Same alias folding as the other overload, plus ptype mapped to bas_ptype.
            if (dbName == "kbtype" || dbName == "gbtype" || dbName == "jsbtype") dbName = "bas_btype";
            else if (dbName == "ptype") dbName = "bas_ptype";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                if (dbName == "bas_stock" && TypeId == "10000")
                { return "代销仓库"; }
                // Here the department shortcut needs dbName to be exactly "Bas_department", so
                // other spellings fall through to a query.
                if (dbName == "Bas_department" && TypeId == "99999")
                { return "其他部门"; }
                if (dbName == "atype")
                {
                    return GetItemsFullanme(TypeId);
                }
                // This check ignores case, and common-text entries are read by GetTextFullanme.
                if (dbName.ToLower() == "bas_oftentextcustom")
                {
                    return GetTextFullanme(TypeId);
                }
                var dbParas = new SqlDbParameters();
                dbParas.Add("@typeid", TypeId ?? "");
                // This overload always filters on the typeid column. A call with three string
                // arguments binds to the other overload because its third parameter is a string,
                // so two-string calls land here with ifUsercode false.
                DataRow dr = db.ExecuteFirstRowSQL("select usercode,fullname from " + QuoteName(dbName) + " where typeid=@typeid", dbParas);
                if (dr != null)
                {
                    if (dbName.ToLowerEquals("bas_employee") && dr["usercode"].ToString() == "admin")
                    { return "全部经手人"; }
                    if (dr["fullname"].ToString() == "总部" && dbName.ToLower() == "bas_stype")
                    {
                        return "所辖分支机构";
                    }
                    // Only for bas_btype with ifUsercode set is the code put in front of the name:
                    // usercode 001 and fullname Name give "(001)Name".
                    if (dbName == "bas_btype" && ifUsercode)
                    {
                        return "(" + dr["usercode"].ToString() + ")" + dr["fullname"].ToString();
                    }
                    return dr["fullname"].ToString();
                }
                else
                { return ""; }
            }
        }

        /// <summary>
        /// Bracket-quotes a possibly schema-qualified identifier so it can be joined into SQL text.
        /// Each dot-separated part is wrapped in [ ] and any ] inside it is doubled:
        /// "dbo.Bas_PType" becomes "[dbo].[Bas_PType]", "a]b" becomes "[a]]b]", and null becomes
        /// "[]". A dot is always treated as a separator.
        /// </summary>
        private static string QuoteName(string name)
        {
            return string.Join(".", (name ?? "").Split('.').Select(p => "[" + p.Replace("]", "]]") + "]"));
        }

        /// <summary>
        /// Reads the content column, under the alias fullname, of the first Bas_OftenTextCustom row
        /// with this typeid; no row gives an empty string.
        /// </summary>
        private static string GetTextFullanme(string TypeId)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParas = new SqlDbParameters();
                dbParas.Add("@typeid", TypeId ?? "");
                DataRow dr = null; dr = db.ExecuteFirstRowSQL("select Top 1 usercode,content as fullname  from Bas_OftenTextCustom where  typeid=@typeid", dbParas);
                if (dr == null)
                {
                    return "";
                }
                return dr["fullname"].ToString();
            }
        }

        /// <summary>
        /// Reads an account name from ac_items and picks the key column by TypeId length. A TypeId
        /// longer than four characters matches ntypeid, otherwise nid: "00001" searches ntypeid and
        /// "12" searches nid. TypeId is not defaulted for null here, so null reaches the Length
        /// check and throws.
        /// </summary>
        private static string GetItemsFullanme(string TypeId)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataRow dr = null;
                var dbParas = new SqlDbParameters();
                dbParas.Add("@typeid", TypeId);
                if (TypeId.Length > 4)
                {
                    dr = db.ExecuteFirstRowSQL("select Top 1 fullname  from ac_items where  ntypeid=@typeid", dbParas);
                }
                else
                {
                    dr = db.ExecuteFirstRowSQL("select Top 1 fullname  from ac_items where nid=@typeid", dbParas);
                }
                if (dr == null)
                {
                    return "";
                }
                return dr["fullname"].ToString();
            }
        }

        /// <summary> 默认日期 </summary>
        public static string GetIniBillDate()
        {
            // Returns the day before the start of the period given by
            // StypeMonthProcSetting.DefaultStypeCurrentPeriod, using DateTime.ToString in the
            // current culture, so the text includes a time part.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParas = new SqlDbParameters();
                dbParas.Add("@period", StypeMonthProcSetting.DefaultStypeCurrentPeriod);
                string strSql = string.Format(" SELECT FBegin FROM Ac_Period WHERE id = @period");
                var dr = db.SelectFirstRow(strSql, dbParas, null, null, CommandType.Text, true);
                DateTime dateBegin = dr.GetValue<DateTime>("fbegin");
                // A period that starts on the first of a month yields the last day of the previous
                // month.
                DateTime dt = dateBegin.AddDays(-1);
                return dt.ToString();
            }
        }
        /// <summary> 当前日期 </summary>
        public static string GetCruDate()
        {
            // Today's local date, formatted with the invariant culture so the text is always
            // yyyy-MM-dd whatever the server culture.
            return DateTime.Today
                .ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary> 获取系统所有单据类型表 </summary>
        public static IHashObjectList GetBillTypeList()
        {
            // When UserConfigSetting.Assets is 1, every column is returned as stored. Otherwise
            // the CASE replaces the names of three bill types, and Billtype and BillName appear
            // twice in the select list.
            string strsql = UserConfigSetting.Assets == 1 ? "select * from sys_billname " : "select Billtype, case billtype when 84 then '固定资产购买单'  when 85 then '固定资产变卖单' when 78 then '固定资产折旧单' else billname end as BillName,Billtype,BillName,SortId,detailTable from sys_BillName";
            // The version checks add a WHERE clause that lists bill types to hide.
            if (VersionInfo.IsS9Version() || VersionInfo.IsS6Version()) { strsql = strsql + " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)"; }
            if (VersionInfo.IsS1OrS3Version()) { strsql = strsql + " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)"; }
            // When no version filter was added, "where 1=1" is appended so every later filter can
            // begin with "and". The test looks for " where " with spaces on both sides, matching
            // the text the version checks add.
            if (!strsql.Contains(" where ")) { strsql = strsql + " where 1=1"; }

            // Each setting-driven filter hides more bill types, and 421 and 422 are always hidden.
            // The SQL is built only from fixed text chosen by settings, never from caller input.
            if (!UserConfigSetting.IfSType) { strsql = strsql + " and billtype not in (187,188)"; }
            if (UserConfigSetting.Costing != 0) { strsql = strsql + " and billtype not in (205)"; }
            if (!ApplicationSetting.CheckCanSerial()) { strsql = strsql + " and billtype not in (203)"; }
            if (!UserConfigSetting.IsInvoice) { strsql = strsql + " and billtype not in (400,401,402,403,404,405)"; }
            strsql = strsql + " and billtype not in(421,422) ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.Select(strsql);
            }
        }

        /// <summary> 基本信息删除 检测1,删除时的检查 2,启用的检查 </summary>
        public static bool GetBaseInfo(string dbName, string TypeId, int flag)
        {
            // Checks a master-data record before deletion (flag 1 or 3) or enabling (flag 2); any
            // other flag only checks that the record exists. Failures go through CheckError with
            // true, which throws, so callers receive an exception whose message begins with a
            // label for the table.
            string strTypeName = string.Empty;
            // The label is chosen without regard to case. An unknown dbName leaves it empty, and a
            // null dbName throws here.
            switch (dbName.ToUpper())
            {
                case "PTYPE": strTypeName = "商品"; break;
                case "BAS_BTYPE": strTypeName = "往来单位"; break;
                case "BAS_EMPLOYEE": strTypeName = "职员"; break;
                case "STOCK": strTypeName = "仓库"; break;
                case "BAS_DEPARTMENT": strTypeName = "部门"; break;
                case "BAS_AREATYPE": strTypeName = "地区"; break;
                case "ATYPE": strTypeName = "科目"; break;
                case "BAS_STYPE": strTypeName = "分支机构"; break;
                case "QP_REPAIRITEMS": strTypeName = "维修项目"; break;
                case "AC_CASHMONEYITEMS": strTypeName = "现金流量项目"; break;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParas = new SqlDbParameters();
                dbParas.Add("@typeid", TypeId ?? "");
                // These two tables are queried without the deleted column.
                string strSql = dbName.ToUpper().Equals("QP_REPAIRITEMS") || dbName.ToUpper().Equals("AC_CASHMONEYITEMS")
                    ? "select fullname,sonnum from " + QuoteName(dbName) + " where typeid=@typeid"
                    : "select fullname,sonnum,deleted from " + QuoteName(dbName) + " where typeid=@typeid";
                DataRow dr = db.ExecuteFirstRowSQL(strSql, dbParas);
                if (dr != null)
                {
                    //删除的时候
                    if (flag == 1 || flag == 3)
                    {
                        // A nonzero sonnum means the record still has child nodes, which blocks
                        // deletion.
                        if (Convert.ToInt16(dr["sonnum"]) != 0)
                        {
                            CheckError(true, strTypeName + "基本信息有子节点,请检查后重试！");
                            return false;
                        }
                    }
                    //启用
                    if (flag == 2)
                    {
                        // deleted is compared as text, so a value rendering as "True" counts as
                        // disabled, while DBNull renders as empty and passes.
                        if (dr["deleted"].ToString().ToLower().Equals("true"))
                        {
                            CheckError(true, strTypeName + "基本信息已经停用！");
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    // A missing row is an error for every flag.
                    CheckError(true, strTypeName + "基本信息有误,请检查后重试！");
                    return false;
                }
            }
        }

        /// <summary> 把默认值赋值为DBNull 如果数据为空或者默认值，则赋DbNull.Value </summary>
        public static void SetDBNull(IHashObject obj, string fieldName, decimal value)
        {
            // Clears a field to DBNull when its text form is empty or its decimal value equals
            // value. With value 0, a field holding "" or 0 becomes DBNull while 5 is kept. A field
            // already holding DBNull renders as empty and stays DBNull.
            if (string.IsNullOrEmpty(obj[fieldName].ToString()))
            {
                obj[fieldName] = DBNull.Value;
                return;
            }
            // GetValue<decimal> is reached only when the text is non-empty.
            if (obj.GetValue<decimal>(fieldName) == value)
            { obj[fieldName] = DBNull.Value; }
        }

        /// <summary> 从系统配置中获取自定义父节点 </summary>
        public static string GetWebConfigKeyValue(string key)
        {
            // Reads an appSettings entry. A missing or empty value throws MessageException naming
            // the key, so callers never receive null or an empty string.
            var rootNodeCode = ConfigurationManager.AppSettings[key];
            if (!string.IsNullOrEmpty(rootNodeCode))
            {
                return Convert.ToString(rootNodeCode);
            }
            throw new TelriDor.MessageException(string.Format("系统配置里没有找到{0}的配置！", key));
        }

        /// <summary>
        /// 单据入出库，出入库标志说明
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="InputOption">现有参数字段下标</param>
        /// <param name="OutputOption">输出参数字段下标</param>
        public static string CheckBillInfo(int billType, int InputOption, int OutputOption)
        {
            // Each entry is a comma-separated record: a bill name, a short code, then numeric
            // fields and a letter string. InputOption and OutputOption are indexes into these
            // fields. The production entries and three of the quality-check entries carry only
            // three fields.
            string[] arrbillInfo = new string[] {
                                    "仓库入库单据,RK,418,4829,AB1B2EKP",
                                    "仓库出库单据,CK,419,4837,AB1B2EKP",
                                    "仓库调拨单据,CD,420,4845,AB1B2EKP",
                                    "期初未实物入库单据,WR,422,0000,AB1B2EKP",
                                    "期初未实物出库单据,VC,421,0000,AB1B2EKP",
                                    "固定资产增加单,ZJ,212,2530,AB1B2E",
                                    "固定资产减少单,GJ,213,2535,AB1B2E",
                                    "固定资产折旧单,GZZJ,214,2540,E",
                                    "卡片原值变更,GB,410,4701,E",
                                //销售单据
                                    "零售单,LS,305,151,AB1EKP",

                                    "销售订单,XD,300,132,B1EKP",
                                    "组合品销售订单,ZXD,313,133,B1EKP",
                                    "销售出库单,XK,11,51,AB1EKP",
                                    "组合品销售出库单,ZXK,12,54,AB1EKP",
                                    "销售退货单,XT,45,52,AB1EKP",
                                    "组合品销售退货单,ZXT,46,55,AB1EKP",
                                    "收款单,XS,4,53,B1B2E",
                                //采购单据
                                    "受托代销收货单,SS,144,214,B2EKP",
                                    "受托代销结算单,SJ,145,215,AB2EP",
                                    "受托代销退货单,ST,146,216,B2EKP",
                                    "受托代销调价单,SI,147,217,B2EP",

                                    "委托代销发货单,WF,140,210,B1EKP",
                                    "委托代销结算单,WJ,141,211,AB1EP",
                                    "委托代销退货单,WT,142,212,B1EKP",
                                    "委托代销调价单,WI,143,213,B1EP",

                                    "采购订单,JD,301,133,B2EKP",
                                    "采购入库单,JK,34,62,AB2EKP",
                                    "采购退货单,JT,6,63,AB2EKP",
                                    "付款单,JF,66,64,B1B2E",
                                //库存单据
                                    "同价调拨,TD,17,69,EKKP",
                                    "变价调拨,BD,21,70,EKKP",
                                    "调拨申请单,DHSQ,22,71,EKKP",
                                    "调拨退回单,DBTHD,23,3680,EKKP",
                                    "报损单,BS,9,71,EKP",
                                    "报溢单,BY,14,72,EKP",
                                    "赠送单,ZS,139,171,B1B2EKP",
                                    "获赠单,HZ,126,172,B1B2EKP",
                                    "成本调价单,TJ,57,73,EKP",
                                    "组装拆卸单,ZZCX,16,122,EKKP",
                                    "借出开单,CK,87,140,B1B2EKP",
                                    "借进开单,JJ,71,139,B1B2EKP",
                                    "借出还回,CH,88,142,B1B2EKP",
                                    "借进还出,JC,72,141,B1B2EKP",

                                //初始化单据
                                    "应收款增加,YZ,116,78,E",
                                    "应收款减少,YJ,115,79,E",
                                    "应付款增加,FZ,128,80,E",
                                    "应付款减少,FJ,129,81,E",
                                    "期初应付加工费增加,PZ,130,82,E",
                                    "期初应付加工费减少,PJ,131,83,E",

                                    "费用单,FY,36,123,AB1B2E",
                                    "其他收入单,QS,93,124,AB1B2E",

                                    "转款单,ZK,77,125,AE",
                                    "固定资产购买,GG,84,194,AB1B2E",
                                    "固定资产变卖,GB,85,195,AB1B2E",
                                    "固定资产折旧,GZ,78,196,E",

                                    "待摊费用发生,FF,5,192,AE",
                                    "待摊费用摊销,FT,10,193,AE",
                                    "返利核算执行单,FQ,148,245,AB1EP",
                                    "价保执行单,JB,149,247,AB1EP",

                                    "获利核算执行单,HQ,150,276,AB2EP",
                                    "获得价保执行单,JG,151,403,AB2EP",

                                    "入库货位单,RF,152,407,EKPL",
                                    "出库货位单,CF,153,408,EKPL",
                                    "货位调拨单,DF,154,409,EKPLL",

                                    "换货单,HH,155,428,AB1EKKP",
                                    "商品维修受理单,WS,157,432,AB1B2EKKP",

                                    "现金费用单,XF,158,499,AE",
                                    "业务凭证,KP,159,515,AE",
                                    "销售换货单,XH,160,580,AB1EKKP",
                                    "采购换货单,CH,161,581,AB2EKKP",

                                    "销售发票,XFP,162,621,B1EP",
                                    "采购发票,CFP,163,625,B2EP",

                                    "库存盘点,PM,306,152,EKP",
                                    "业务员提成规则设置,TC,164,619,P",

                                    "维修接件单,WJJ,165,647,B1EKP",
                                    "维修单,WWX,166,648,B1EKP",
                                    "维修取件单,WQJ,167,649,AB1EKP",
                                    "整机更换单,WGH,168,650,AB1EKP",
                                    "送修单,WSX,169,651,B2EKP",
                                    "送修返回单,WSF,170,652,B2EKP",
                                    "报修单,WBX,171,653,B1EP",
                                    "上门维修单,WSW,172,654,B1EKP",
                                    "维修品调入单,WDR,173,655,EKKP",
                                    "维修品调出单,WDC,174,656,EKKP",
                                    "维修品调拨单,WDB,175,657,EKKP",
                                    "维修估价单,WGJ,177,659,B1EKP",
                                    "快修单,KXD,178,660,B1EKP",
                                    "旧件回收单,HS,180,661,E",
                                    "洗车结算单,XC,179,662,E",
                                    "洗车次数充值单,CCD,182,663,E",
                                    "会员储值充值单,CZD,181,664,E",
                                    "积分兑换单,JFD,183,665,B1EKP",
                                    "报价单,BJD,184,666,B1EP",
                                    "询价单,XJD,185,667,B2EP",
                                    "保险理赔单,LP,186,1369,B1EP",
                                    "分支机构调拨出库单,SCD,187,716,EKKP",
                                    "分支机构调拨入库单,SRD,188,719,EKKP",
                                    "预收款单,YSK,189,725,B1EP",
                                    "预付款单,YFK,190,728,B2EP",

                                    "领料出库单,LLD,191,729,B1B2EKP",
                                    "返修单,FXD,192,730,ESDB1",
                                    "工具入库台账单,GJR,193,731,EP",
                                    "工具出库台账单,GJC,194,732,EP",
                                    "救援单,JYD,196,733,EKPB1",
                                    "领料退回单,LLT,197,734,EKB1B2P",
                                    "维修回访单,WXHF,198,735,B1B2EP",
                                    "维修结算单,JDDJ,195,1463,B1EP",
                                    "三包索赔单,SPD,200,1464,B1B2EP",
                                    "其他入库单,QTRK,201,736,B2EKP",
                                    "其他出库单,QTCK,202,737,B1EKP",
                                    "请购单,QG,204,738,EP",
                                    "序列号调整单,XLHTZ,203,739,EP",
                                    "采购费用分摊,JKFY,205,740,E",
                                    "销售费用分摊,XDFY,206,741,E",
                                    "维修销售发票,WXFP,207,742,BE",
                                    "车辆使用登记单,CLSY,208,743,E",
                                    "车辆费用单,CLFY,209,744,E",
                                    "零售退货单,RB,215,745,AB1EKP",
                                    "固定资产盘点单,GDZCPD,307,2539,E",
                                    "资金调拨单,ZJDBD,310,4318,S",
                                    "提成单,TCD,311,619,S",
                                    "参照计划提成设置,TCSZ,309,4373,P",
                                    "会员批量储值充值单,PLCZD,312,664,E",
                                    "发出商品退货单,FCT,403,4604,B1EKP",
                                    "发出商品出库单,FC,402,4595,B1EKP",
                                    "暂估入库单,GR,400,4574,B2EKP",
                                    "暂估退货单,GT,401,4583,B2EKP",
                                    "采购暂估开票,CZG,404,4616,B2EP",
                                    "销售发货开票,XFH,405,4624,B1EP",
                                    "往来核销单,WLHX,450,4624,B1B2EP",
                        //物流单据
                                "上架单,SJIA,412,4804,B1ESKD",
                                "拣货单,JH,413,4796,B1ESKD",
                                "运输配送单,YP,414,4818,B2ESKD",
                                "运输分摊单,YSFY,415,4927,B1ESKD",
                    //生产业务
                                "生产计划,SCJH,700",
                                "MRP运算,MRP,702",
                                "生产任务,SCRW,701",
                                "领料单,SCLL,703",
                                "退料单,SCTL,704",
                                "派工单,PG,707",
                                "工票,GP,709",
                                "车间库存盘点,CJPD,710",
                                "委外库存盘点,WWPD,808",
                                "工序交接单,GXJJ,708",
                                "完工验收单,SCYS,705",
                                "生产费用分摊单,SCFT,706",
                                "生产报损单,CJBS,711",
                                "生产报溢单,CJBY,712",
                                "委外加工计划,WWJH,800",
                                "委外加工任务,WWRE,801",
                                "委外加工发料单,WWFL,802",
                                "委外加工退料单,WWTL,803",
                                "委外完工验收单,WWYS,804",
                                "委外加工退货单,WWTH,805",
                                "委外加工费用单,WWFY,806",
                                "委外费用分摊单,WWFT,807",
                                "委外库存盘点,WWP,808",
                                "委外加工报损单,WWBS,809",
                                "委外加工报溢单,WWBY,810",
                    //质检管理单据
                                "采购质检单,CGZJ,108,62,AB2EKP",
                                "采购送检单,CGSJ,107,62,AB2EKP",
                                "采购拒收单,CGJS,109",
                                "生产送检单,SCSJ,727,62,AB2EKP",
                                "生产质检单,SCZJ,728,62,AB2EKP",
                                "生产拒收单,SCJS,729",
                                "委外送检单,WWSJ,827,62,AB2EKP",
                                "委外质检检单,WWZJ,828,62,AB2EKP",
                                "委外拒收单,WWJS,829"
                                };
            // Scans in order and returns the OutputOption field of the first record whose
            // InputOption field equals billType as text. A record too short for either index is
            // skipped, so asking for index 3 or 4 never matches a three-field record. For example,
            // CheckBillInfo(11, 2, 1) matches the record holding XK and 11 and returns "XK". No
            // match returns null. Because the first match wins, a value found in several records,
            // such as 808, resolves to the earliest one.
            foreach (var elements in arrbillInfo)
            {
                string[] arrInfo = elements.Split(Convert.ToChar(","));
                if (arrInfo.Length > Math.Max(InputOption, OutputOption) && arrInfo[InputOption] == Convert.ToString(billType))
                { return arrInfo[OutputOption]; }
            }
            return null;
        }
        /// <summary> 检查是否单据权限按钮 </summary>
        public static bool CheckExists(string chkStr, string arrStr)
        {
            // Splits arrStr on commas and reports whether any piece equals chkStr exactly.
            // Matching is case-sensitive and pieces are not trimmed, so "a, b" does not contain
            // "b". An empty chkStr matches an empty piece, as in "a,,b", and a null arrStr throws.
            foreach (string i in arrStr.Split(','))
            {
                if (i == chkStr) { return true; }
            }
            return false;
        }
        /// <summary> 基本信息编码调整模块 </summary>
        public static IHashObject GetBaseTypeInfo(string flag)
        {
            // Maps a base-data flag to four labels, strBaseId, strUserCode, strFullName and
            // strReportName, taken from fields 3, 1, 2 and 4 of the matching row. Matching ignores
            // case, no match returns an empty HashObject, and a null flag throws. A one-argument
            // call binds to this overload, because C# prefers the candidate that needs no default
            // parameter value.
            IHashObject obj = new HashObject();
            foreach (var elements in new string[] {
                                    "J,客户编号,客户名称,00001,客户信息选择",
                                    "G,供货商编号,供货商名称,00002,供货商信息选择",
                                    "D,部门编号,部门名称,00000,部门信息选择",
                                    "K,仓库编号,仓库名称,00000,仓库信息选择",
                                    "E,职员编号,职员名称,00001,职员信息选择",
                                    "P,商品编号,商品名称,00000,商品信息选择",
                                    "FY,费用编号,费用名称,0000,费用信息选择",
                                    "A,账户编号,账户名称,0000,账户信息选择",
                                    "GDZC,固定资产编号,固定资产名称,0000,固定资产信息选择",
                                    "SR,收入编号,收入名称,0000,收入信息选择",
                                    "S,分支机构编号,分支机构名称,00000,分支机构信息选择",
                                    "GXFZ,管辖负债编号,管辖负债名称,00002,管辖负债信息选择",
                                    "GXSR,管辖收入编号,管辖收入名称,00003,管辖收入信息选择",
                                    "GXZC,管辖资产编号,管辖负债名称,00004,管辖支出信息选择",
                                    "GXQTZC,管辖其他资产编号,管辖其他资产名称,00001,管辖其他资产信息选择",
                                    "SYZQY,所有者权益编号,所有者权益名称,00005,所有者权益信息选择",
                                    "BANK,出纳银行编号,出纳银行名称,00000,出纳银行信息选择",
                                    "W,车间编号,车间名称,00000,车间信息选择",
                                    "GXCB,成本编号,成本名称,00006,成本信息选择"
                                    })
            {
                // Every row is checked, so if two rows shared a flag the later one would overwrite
                // the earlier.
                string[] column = elements.ToString().Split(',');
                if (flag.ToLower() == column[0].ToString().ToLower())
                {
                    obj["strBaseId"] = column[3];
                    obj["strUserCode"] = column[1];
                    obj["strFullName"] = column[2];
                    obj["strReportName"] = column[4];
                }
            }
            return obj;
        }

        /// <summary> 基本信息编码调整模块 </summary>
        public static IHashObject GetBaseTypeInfo(string flag, string btypelx = "3")
        {
            // Same lookup with an extra leading selector: a row matches only when btypelx and flag
            // equal its first two fields, ignoring case, so every index is one higher than in the
            // other overload. Only flag B changes with btypelx, giving different labels and base
            // ids for "1", "2" and "3"; every other flag exists only under "3". For example, ("B",
            // "2") gives strBaseId "00002", while ("J", "1") gives an empty object.
            IHashObject obj = new HashObject();
            foreach (var elements in new string[] {
                                    "3,B,往来单位编号,往来单位名称,00000,往来单位信息选择",
                                    "1,B,客户编号,客户名称,00001,客户信息选择",
                                    "2,B,供货商编号,供货商名称,00002,供货商信息选择",
                                    "3,J,客户编号,客户名称,00001,客户信息选择",
                                    "3,G,供货商编号,供货商名称,00002,供货商信息选择",
                                    "3,D,部门编号,部门名称,00000,部门信息选择",
                                    "3,K,仓库编号,仓库名称,00000,仓库信息选择",
                                    "3,E,职员编号,职员名称,00001,职员信息选择",
                                    "3,P,商品编号,商品名称,00000,商品信息选择",
                                    "3,W,车间编号,车间名称,00000,车间信息选择",
                                    "3,FY,费用编号,费用名称,0000,费用信息选择",
                                    "3,FYB,费用编号,费用名称,0000,费用信息选择",
                                    "3,A,账户编号,账户名称,0000,账户信息选择",
                                    "3,GDZC,固定资产编号,固定资产名称,0000,固定资产信息选择",
                                    "3,SR,收入编号,收入名称,0000,收入信息选择",
                                    "3,SRB,收入编号,收入名称,0000,收入信息选择",
                                    "3,AREA,地区编号,地区名称,00000,地区信息选择",
                                    "3,S,分支机构编号,分支机构名称,00000,分支机构信息选择",
                                    "3,WC,维修车型编号,维修车型名称,00000,维修车型信息选择",
                                    "3,WCI,维修车辆信息档案编号,维修车辆信息档案名称,00000,维修车辆信息档案信息选择",
                                    "3,WI,维修项目资料编号,维修项目资料名称,00000,维修项目资料信息选择",
                                    "3,KS,仓库编号,仓库名称,00000,仓库信息选择",
                                    "3,ZC,支出编号,支出名称,00000,支出信息选择",
                                    "3,CARGO,货位编号,货位名称,00000,货位信息选择",
                                    "3,ASSETS,其他资产编号,其他资产名称,00001,其他资产信息选择",
                                    "3,INDEBT,负债编号,负债名称,00002,负债信息选择",
                                    "3,INCOME,收入编号,收入名称,00003,收入信息选择",
                                    "3,GXCB,成本编号,成本名称,00006,成本信息选择",
                                    "3,EXPENS,支出编号,支出名称,00004,支出信息选择",
                                    "3,GXFZ,管辖负债编号,管辖负债名称,00002,管辖负债信息选择",
                                    "3,GXSR,管辖收入编号,管辖收入名称,00003,管辖收入信息选择",
                                    "3,GXZC,管辖资产编号,管辖负债名称,00004,管辖支出信息选择",
                                    "3,GXQTZC,管辖其他资产编号,管辖其他资产名称,00001,管辖其他资产信息选择",
                                    "3,SK,仓库编号,仓库名称,00000,仓库信息选择",
                                    "3,SYZQY,所有者权益编号,所有者权益名称,00005,所有者权益信息选择",
                                    "3,BANK,出纳银行编号,出纳银行名称,00000,出纳银行信息选择",
                                    "3,A_Bank,账户编号,账户名称,0000,账户信息选择"
                                    })
            {
                string[] column = elements.ToString().Split(',');
                if (flag.ToLower() == column[1].ToString().ToLower()
                    && btypelx.ToLower() == column[0].ToString().ToLower())
                {
                    obj["strBaseId"] = column[4];
                    obj["strUserCode"] = column[2];
                    obj["strFullName"] = column[3];

                    obj["strReportName"] = column[5];
                }
            }
            return obj;
        }

        /// <summary> 根据Datatable返回前TopItem条记录 </summary>
        public static DataTable DtSelectTop(int TopItem, DataTable oDT, string strSort, string querystring = "1=1")
        {
            // An empty source table is returned itself, not a copy.
            if (oDT.Rows.Count == 0)
            {
                return oDT;
            }
            // Clone copies the schema only; rows are imported below.
            DataTable ret = oDT.Clone();

            // querystring filters using DataTable expression syntax, and the rows are sorted
            // descending on strSort. If strSort names several columns, such as "a,b", desc applies
            // only to the last one.
            DataRow[] dr = oDT.Select(querystring, strSort + " desc");

            // TopItem is limited to the number of matched rows, so asking for more returns what
            // exists. With 10 rows, 3 matches and TopItem 5, the result has 3 rows, and a zero or
            // negative TopItem gives an empty table.
            if (oDT.Rows.Count < TopItem) { TopItem = oDT.Rows.Count; }
            if (dr.Count() < TopItem) { TopItem = dr.Count(); }
            for (int i = 0; i < TopItem; i++)
            {
                // ImportRow copies the row's values and state into ret and leaves oDT unchanged.
                ret.ImportRow(dr[i]);
            }
            return ret;
        }

        /// <summary>
        /// Groups the mappings from numeric price options to price column names.
        /// </summary>
        public static class PriceType
        {
            /// <summary>
            /// Maps a sale price option to a column name: 1 to 10 give presaleprice1 to
            /// presaleprice10, 11 gives retailprice, 12 topsaleprice and 13 lowsaleprice, and any
            /// other value gives an empty string. d goes through Convert.ToInt32, so null becomes 0
            /// and returns empty, while non-numeric text throws.
            /// </summary>
            public static string GetSalePricetype(object d)
            {
                string ret = "";
                int optionValue = Convert.ToInt32(d);
                if (optionValue >= 1 && optionValue <= 10)
                {
                    ret = "presaleprice" + optionValue;
                }
                else
                {
                    switch (optionValue)
                    {
                        case 10 + 1:
                            ret = "retailprice";
                            ;
                            break;
                        case 10 + 2:
                            {
                                ret = "topsaleprice";
                                break;
                            };
                        case 10 + 3:
                            {
                                ret = "lowsaleprice";
                                break;
                            }
                    }
                }

                return ret;
            }


            /// <summary>
            /// Purchase counterpart of GetSalePricetype: 1 to 5 give prebuyprice1 to prebuyprice5,
            /// 6 gives topbuyprice, 7 gives retailprice, and anything else gives an empty string.
            /// </summary>
            public static string GetBuyPricetype(object d)
            {
                string ret = "";
                int optionValue = Convert.ToInt32(d);
                if (optionValue >= 1 && optionValue <= 5)
                {
                    ret = "prebuyprice" + optionValue;
                }
                else
                {
                    switch (optionValue)
                    {
                        case 5 + 1:
                            {
                                ret = "topbuyprice";
                                break;
                            };
                        case 5 + 2:
                            {
                                ret = "retailprice";
                                break;
                            };

                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Returns the CostingMethod of the Bas_PType row with this pid, or -1 when no row is
        /// found. The row is read through dynamic, so the column is bound by name at run time.
        /// </summary>
        public static int GetCostingByPID(int pid)
        {
            int ret = -1;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParas = new SqlDbParameters();
                dbParas.Add("@pid", pid);
                dynamic obj = db.QueryFirstOrDefault("SELECT CostingMethod FROM dbo.Bas_PType WHERE pid=@pid",dbParas);
                if (obj != null)
                {
                    ret = obj.CostingMethod;
                }
            }

            return ret;
        }
    }
}
