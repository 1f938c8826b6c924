/*
 * Backs the membership-card issue page. Initialize builds the form's starting record and view
 * flags for one of the add, copy, batch, modify or view modes, and the [WebMethod] members answer
 * later calls from that page. _InInOper must run first, because every later branch reads the mode
 * flags it sets. Initialize loads an existing card through GetVipCardSign when a key is given,
 * reshapes it for the mode, stores it as Context["bill"] and only then calls SetContext, which
 * reads that bill back. Each lookup opens its own database context from the factory and disposes
 * it before returning, while saving and card checks go to resolved application services.
 */
using Galbenia.Common;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.VipModules.Application.VipCardSign;
using TelriDor.Web.VipModules.Application.VipCardSign.Dtos;
using TelriDor.Web.VipModules.UI.VipCardSign.DataSource;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;

namespace TelriDor.Web.VipModules.UI.VipCardSign
{
    /// <summary>
    /// 会员卡签发本地化页面 的摘要说明
    /// </summary>
    public class VipCardSignEdit : ParamsPagerController<VipCardSignEditPageParams>
    {
        /// <summary>
        /// Container the service-backed web methods (save, card check, card read) use to resolve
        /// application services.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// Mode flags set once by _InInOper from the oper parameter. At most one is true, and an
        /// unrecognized oper leaves all of them false, so Initialize then applies neither the copy
        /// defaults nor the add defaults.
        /// </summary>
        private bool IsAdd = false;
        private bool IsModify = false;
        private bool IsCopy = false;
        private bool Isbatch = false;
        private bool IsView = false;

        public override void Initialize()
        {
            base.Initialize();

            // Must come before everything below, since VipCardTypeEnabled, the copy and add
            // branches and SetContext all read the flags set here.
            _InInOper(pageParams.Oper);

            // The card type can be chosen only while a new card is being made (add, copy or
            // batch). Modify and view keep it fixed.
            Context["VipCardTypeEnabled"] = IsAdd || IsCopy || Isbatch;
            Context["IsUseCardReaderEquipment"] = UserConfigSetting.UseCardReaderEquipment;
            AddClientContext("nowdate", DateTime.Now.FormatCN());

            IHashObject hashobj = new HashObject();
            string rowId = pageParams.KeyWord;
            // With a key, the stored card row becomes the starting record. GetVipCardSign throws
            // if the key matches nothing, so a bad key stops the page.
            if (rowId != null)
            {
                hashobj = GetVipCardSign(rowId);
            }
            // Copy keeps the source card's profile but gives it a new identity. keyword -1 marks
            // an unsaved record, the balance, recharge and wash-count fields are cleared, and the
            // card code is advanced by autoNumber.
            if (IsCopy)
            {
                hashobj["keyword"] = -1;
                hashobj["beginmoney"] = null;
                hashobj["begincent"] = null;
                hashobj["qcczmoney"] = null;
                hashobj["ljczmoney"] = null;
                hashobj["czyemoney"] = null;
                hashobj["usedmoney"] = null;

                hashobj["canwashtimes00"] = null;
                hashobj["canwashtimes"] = null;
                hashobj["washedtimes"] = null;
                hashobj["canwashtimestotal"] = null;
                hashobj["inichargemoney"] = null;
                hashobj["accumulatechargemoney"] = null;
                hashobj["expensechargemoney"] = null;
                hashobj["balancechargemoney"] = null;

                hashobj["deleted"] = 0;
                // begincent and beginmoney were nulled just above and are read again here from the
                // source card, so the copy starts with the same opening points and money.
                hashobj["begincent"] = GetBeginCent(rowId)["begincent"];
                hashobj["beginmoney"] = GetBeginMoney(rowId)["beginmoney"];
                // Example: a page code of VIP0099 becomes VIP0100, and a code that does not end in
                // digits is kept unchanged.
                hashobj["vipcardcode"] = autoNumber(pageParams.Vipcardcode);
                hashobj["vipcardtypeid"] = GetBeginCent(rowId)["vipcardtypeid"];
                // Type id 0 means no card type: blank name, ifjf false and no type discount. Any
                // other id is looked up, and its row supplies the name, the ifpoint flag ("1"
                // turns ifjf on) and cardtypediscount.
                hashobj["typename"] = GetBeginCent(rowId)["vipcardtypeid"].ToString() == "0" ? "" : GetBeginCentByType(GetBeginCent(rowId)["vipcardtypeid"].ToString())["typename"];
                hashobj["ifjf"] = GetBeginCent(rowId)["vipcardtypeid"].ToString() != "0" && GetBeginCentByType(GetBeginCent(rowId)["vipcardtypeid"].ToString())["ifpoint"].ToString() == "1" ? true : false;
                hashobj["eid"] = GetBeginCent(rowId)["eid"];
                hashobj["efullname"] = GetBeginCent(rowId)["efullname"];
                hashobj["cardtypediscount"] = GetBeginCent(rowId)["vipcardtypeid"].ToString() == "0" ? null : GetBeginCentByType(GetBeginCent(rowId)["vipcardtypeid"].ToString())["cardtypediscount"].ToString();
            }
            else if (IsAdd || Isbatch)
            {
                // New and batch cards start unsaved (keyword -1), with a birthday twenty years
                // back, today's create and end dates, and preset radio choices.
                hashobj["keyword"] = -1;
                hashobj["deleted"] = 0;
                hashobj["bbirthday"] = DateTime.Now.AddYears(-20);
                hashobj["createdate"] = DateTime.Now;
                hashobj["enddate"] = DateTime.Now;
                hashobj["bsex"] = 1;
                hashobj["caridchange"] = 0;
                hashobj["posrad1"] = 1;
                hashobj["styperad1"] = 1;
            }
            // IsqcCz is true only when IniCanModify is "0" and the loaded card has iscz "1". Any
            // other setting, or a new card, gives false.
            if (UserConfigSetting.IniCanModify == "0")//库内数据情况下可以修改期初余额、累计余额、费用余额
            {
                if (hashobj.GetValue<string>("iscz") == "1")
                {
                    Context["IsqcCz"] = true;
                }
                else
                {
                    Context["IsqcCz"] = false;
                }
            }
            else
            {
                Context["IsqcCz"] = false;
            }

            // Without a key, endcent is blank. With one, GetVipCardEndCent writes
            // Context["endcent"] and that value is then copied into the bill, so the call has to
            // come first.
            if (string.IsNullOrEmpty(rowId))
            {
                Context["endcent"] = "";
            }
            else
            {
                GetVipCardEndCent(rowId);
                hashobj["endcent"] = Context["endcent"];
            }

            // Only modify fills both password fields with the stored password, so they already
            // match. Every other mode, copy included, starts them empty.
            if (pageParams.Oper == "modify")
            {
                hashobj["srcpassword"] = getVipCardPassword(rowId);
                hashobj["conpassword"] = hashobj["srcpassword"];
            }
            else
            {
                hashobj["srcpassword"] = null;
                hashobj["conpassword"] = null;
            }
            // When employees may be edited on bills, a non-admin user is forced to be the card's
            // employee. Admins keep the loaded or copied employee.
            if (UserConfigSetting.BillEditEmployee)
            {
                if (!SessionManager.IsAdmin)
                {
                    hashobj["efullname"] = SessionManager.UserName;
                    hashobj["eid"] = SessionManager.EID;
                }
            }
            // SetContext reads this bill back from Context, so it must be stored before SetContext
            // runs.
            Context["bill"] = hashobj;
            // Both applicability values default to 1, so the stype and pos selectors are enabled
            // only when the card explicitly holds 0.
            Context["stypeEnabled"] = hashobj.GetValue<int>("isapplyallstype", 1) == 0;
            Context["posEnabled"] = hashobj.GetValue<int>("isapplyallpos", 1) == 0;
            Context["title"] = Isbatch ? "会员卡批量发卡" : "会员卡";
            SetContext(pageParams);
        }

        [WebMethod]
        public string GetVipMaxUsercide()
        {
            // Returns the first code in descending order, or an empty string when the scalar comes
            // back null.
            string strSql = "select top 1 VipCardCode from Bas_VipCard order by VipCardCode desc";

            string maxCode = "";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxCode = db.ExecuteScalar<string>(strSql, null, null, null, null);
            }
            if (maxCode != null) { return maxCode; }
            return "";


        }

        public IHashObject GetVipCardSign(string key)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardid", key);
                // Loads the card through the QP_GetVipCardSign stored procedure. No rows is
                // treated as an error, not as an empty record.
                IHashObjectList retList = db.Select("QP_GetVipCardSign", parameters, null, null, CommandType.StoredProcedure, true);
                if (retList == null || retList.Count == 0)
                {
                    throw new Exception("读取会员卡信息失败！");
                }
                else
                {
                    IHashObject rowObj = retList[0];
                    // keyword mirrors vipcardid, which sets an existing card apart from a new one,
                    // whose keyword is -1.
                    rowObj["keyword"] = rowObj.GetValue<string>("vipcardid");
                    // Used money is opening recharge plus accumulated recharge minus remaining
                    // balance, e.g. 100 + 50 - 30 = 120.
                    rowObj["usedmoney"] = rowObj.GetValue<decimal>("qcczmoney") + rowObj.GetValue<decimal>("ljczmoney") - rowObj.GetValue<decimal>("czyemoney");
                    return rowObj;
                }
            }
        }

        /// <summary>
        /// 设置视图
        /// </summary>
        /// <param name="PageParams"></param>
        private void SetContext(VipCardSignEditPageParams PageParams)
        {
            // DiscountType and AutoOwnerType are passed as comma-separated value=label lists built
            // by the static helpers below.
            Context["DiscountType"] = GetDiscountTypeList();
            Context["AutoOwnerType"] = GetAutoOwnerTypeList();
            // 优惠方式与车辆类型
            if (UserConfigSetting.IniCanModify == "1")
            {
                // With IniCanModify "1", readqccs is true and iniModifyTotal is "0". Otherwise
                // readqccs is false only for a bill whose iswashtimes is true, and iniModifyTotal
                // is "1".
                Context["readqccs"] = true;
                Context["iniModifyTotal"] = "0";
            }
            else
            {
                if (Context.Items.GetValue<IHashObject>("bill").GetValue<bool>("iswashtimes", false))
                {
                    Context["readqccs"] = false;
                }
                else
                {
                    Context["readqccs"] = true;
                }
                Context["iniModifyTotal"] = "1";
            }
            Context["inicanmodify"] = UserConfigSetting.IniCanModify;
            Context["rtbtype"] = UserConfigSetting.BtypeAll ? "rtbtype" : "rtjtype";
            // The card itself is read-only when an existing card is being modified or viewed.
            Context["VipCardReadOnly"] = (IsModify || IsView);
            Context["showQp"] = false;
            Context["height"] = "350";
            Context["show"] = false;
            Context["isenable"] = false;
            // Opening-data fields need an editable mode plus the LIMIT_VIP_CARD_INIDATA_MODIFY
            // permission. The employee field needs an editable mode plus either bill-employee
            // editing or admin rights.
            Context["isInienable"] = !IsView && LimitSetting.LIMIT_VIP_CARD_INIDATA_MODIFY;
            Context["Employee_Enable"] = !IsView && (UserConfigSetting.BillEditEmployee || UserInfoSetting.IsAdmin);
            AddClientContext("isenable", !IsView, true);
            Context["isbatch"] = Isbatch;
            Context["title"] = Isbatch ? "会员卡批量发卡" : "会员卡";
        }


        /// <summary>
        /// GetVipCardLx's SQL gives discounttype 0 to 4 the same preset names as this list, but it
        /// maps every value above 4 to a single member-price label.
        /// </summary>
        public static string GetDiscountTypeList()
        {
            //枚举项保持与预设折扣1,预设折扣2,3,4,5对应
            return "0=无优惠,1=预设折扣1,2=预设折扣2,3=预设折扣3,4=预设折扣4,5=会员价1,6=会员价2,7=会员价3,8=会员价4,9=会员价5,10=卡类型折扣";
        }

        //判断会员卡开卡时挂接的客户是冻结客户或明细客户
        [NeedSyncProxy]
        [WebMethod]
        public bool IsVaildBtype(string btypeid)
        {
            try
            {
                // A customer counts as valid only when its row is not deleted and has sonnum 0.
                // Any exception while querying or reading the row makes the method return false.
                StringBuilder sbsql = new StringBuilder();
                //客户是否冻结或为明细客户
                sbsql.Append(@"SELECT * FROM bas_btype ");
                sbsql.Append(@"WHERE BID=@bid");
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@bid", btypeid);
                    IHashObject obj = db.SelectFirstRow(sbsql.ToString(), parameters, null, null, CommandType.Text, true);
                    if (obj.GetValue<int>("deleted") == 1)
                    {
                        return false;
                    }
                    else if (obj.GetValue<int>("sonnum") != 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

        [WebMethod]
        public IHashObject GetBtypeInfo(int bid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns the customer's first contact row, or null when it has none.
                String sbsql = "SELECT * FROM dbo.Bas_BType_LinkMan WHERE BID=@bid";
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@bid", bid);
                IHashObjectList retList = db.Select(sbsql, param, null, null, CommandType.Text, true);
                if (retList != null && retList.Count > 0)
                    return retList[0];
                return null;
            }
        }

        /// <summary>
        /// 获取拼音码
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPinyinCode(string v)
        {
            return StringUtils.GetPinyinCode(v, false);
        }
        /// <summary>
        /// 车辆类型
        /// </summary>
        /// <returns></returns>
        public static string GetAutoOwnerTypeList()
        {
            // Value 0 maps to an empty label.
            return "0=,1=公车,2=私车";
        }

        /// <summary>
        /// 设置会员卡开卡状态
        /// </summary>
        /// <param name="oper"></param>
        private void _InInOper(string oper)
        {
            // The match is exact and case-sensitive, and batch mode is chosen by the literal
            // "isbatch".
            if (oper == "add")
            {
                IsAdd = true;
            }
            else if (oper == "copy")
            {
                IsCopy = true;
            }
            else if (oper == "isbatch")
            {
                Isbatch = true;
            }
            else if (oper == "modify")
            {
                IsModify = true;
            }
            else if (oper == "view")
            {
                IsView = true;
            }
        }

        /// <summary>
        /// 获取期末积分
        /// </summary>
        /// <param name="VipCardId">卡Id</param>
        protected void GetVipCardEndCent(string VipCardId)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // End points are opening points plus accumulated points, read as text, parsed and
                // rounded to two decimals, e.g. 10.5 + 3.456 = 13.956 gives 13.96. The card must
                // exist, since the first row is read without a count check.
                string sql = "SELECT A.BeginCent+A.totalCent AS endcent FROM Bas_VipCard A where Id=@vipcardid";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardid", VipCardId);
                IHashObjectList retList = db.Select(sql, parameters, null, null, CommandType.Text, true);
                Context["endcent"] = Math.Round(decimal.Parse(retList[0].GetValue<string>("endcent")), 2);
            }
        }

        /// <summary>
        /// 获取初始积分
        /// </summary>
        /// <param name="VipCardId">卡Id</param>
        protected IHashObject GetBeginCent(string VipCardId)
        {
            // Inner join with the employee table, so a card with no matching employee yields no
            // row.
            string sql = "select begincent,vipcardtypeid,e.Typeid AS etypeid,e.eid,e.fullname as efullname from dbo.Bas_VipCard v INNER JOIN dbo.Bas_Employee e ON  e.EID = v.EID where v.ID=@vipcardid";

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardid", VipCardId);
                return db.SelectFirstRow(sql, parameters, null, null, CommandType.Text, true);
            }
        }

        /// <summary>
        /// 获取初始金额
        /// </summary>
        /// <param name="VipCardId">卡Id</param>
        protected IHashObject GetBeginMoney(string VipCardId)
        {
            string sql = "select beginmoney from Bas_VipCard where Id=@vipcardid";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardid", VipCardId);
                return db.SelectFirstRow(sql, parameters, null, null, CommandType.Text, true);
            }
        }
        /// <summary>
        /// 根据卡类型获取须知项目
        /// </summary>
        /// <param name="typeid">卡类型</param>
        /// <returns></returns>
        [NeedSyncProxy]
        [WebMethod]
        public IHashObject GetBeginCentByType(string typeid)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@typeid", typeid);
                // Returns the issue points, points flag, name, type discount and discount type of
                // one card type. Initialize's copy branch reads typename, ifpoint and
                // cardtypediscount from it.
                return db.SelectFirstRow("select GiveCent,ifPoint,typename,cardtypediscount,discounttype from Bas_VipCardType where VipCardTypeID=@typeid", parameters, null, null, CommandType.Text, true);
            }
        }

        /// <summary>
        /// 获取系统当前日期
        /// </summary>
        /// <returns></returns>
        private string GetCruDate()
        {
            // The invariant culture keeps the result in yyyy-MM-dd form whatever the server's
            // locale.
            return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// 给含有数字的字符串自动增加序列号
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        protected string autoNumber(string str)
        {
            //不包括左侧0
            int strindex = 0;
            //退出点
            strindex = str.Length - 1;
            // str must not be null, since its Length is read first. The loop walks left from the
            // end to the first non-digit, so strindex ends on that character, or at -1 when the
            // string is all digits.
            for (; strindex >= 0; strindex--)
            {
                if (!char.IsDigit(str[strindex]))
                {
                    break;
                }
            }
            // No trailing digits means there is nothing to increment. This includes an empty
            // string, where strindex and Length - 1 are both -1.
            if (strindex == str.Length - 1)
            {
                return str;
            }
            strindex++;

            // left is the prefix, and rigth is the trailing run of digits with its leading zeros,
            // e.g. 0099.
            string left = str.Substring(0, strindex);
            string rigth = str.Substring(strindex, str.Length - strindex);

            if (string.IsNullOrEmpty(rigth))
            {
                return str;
            }
            long inc;
            // A run of digits too long for long fails to parse, and the input is returned
            // unchanged.
            if (!long.TryParse(rigth, out inc))
            {
                return str;
            }

            inc++;


            // newindex is the number of zeros needed to keep the original length. Trace for
            // VIP0099: left VIP, rigth 0099, inc 100, newindex 7 - (3 + 3) = 1, so left becomes
            // VIP0 and the result is VIP0100. When the number outgrows the width, e.g. 99 becoming
            // 100, newindex is negative, nothing is padded and the result gets longer.
            int newindex = str.Length - (left.Length + inc.ToString().Length);

            if (newindex > 0)
            {
                left = left.PadRight(left.Length + newindex, '0');
            }

            return left + Convert.ToString(inc);
        }


        private string getVipCardPassword(string vipcardid)
        {
            string pass = string.Empty;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"select top 1 PassWord  from Bas_VipCard where ID = @vipcardid";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardid", vipcardid);
                DataRow drPass = db.ExecuteFirstRowSQL(strSql, parameters);
                // Returns an empty string when no card row matches the id.
                if (drPass != null)
                {
                    pass = drPass["password"].ToString();
                }
                return pass;
            }
        }

        /// <summary>
        /// 根据卡类型ID获取卡类型名称
        /// </summary>
        /// <param name="tid"></param>
        /// <returns></returns>
        public object[] GetVipCardLx(string tid)
        {
            // Values returned when the query yields no rows: type 1, the no-discount label and an
            // empty list.
            int Vipcardtypeid = 1;
            string yhname = "不优惠";
            string vipcardlx = "", sqlstr = "";
            string strSql = @"SELECT   vipcardtypeid ,
                                    typename ,
                                    CASE discounttype
                                    WHEN 0 THEN '不优惠'
                                    WHEN 1 THEN '预设折扣1'
                                    WHEN 2 THEN '预设折扣2'
                                    WHEN 3 THEN '预设折扣3'
                                    WHEN 4 THEN '预设折扣4'
                                    ELSE '会员价'
                                    END AS yh
                                        FROM    dbo.Bas_VipCardType
                                        WHERE   deleted <> '1'
                                    ORDER BY vipcardtypeid; ";
            // tid "0" lists every non-deleted card type, and any other value limits the list to
            // that one type. @tid is added in both cases, but only this query uses it.
            if (tid != "0")
            {
                strSql = @"SELECT   vipcardtypeid ,
                                typename ,
                                CASE discounttype
                                WHEN 0 THEN '不优惠'
                                WHEN 1 THEN '预设折扣1'
                                WHEN 2 THEN '预设折扣2'
                                WHEN 3 THEN '预设折扣3'
                                WHEN 4 THEN '预设折扣4'
                                ELSE '会员价'
                                END AS yh
                                    FROM    dbo.Bas_VipCardType
                                    WHERE   deleted <> '1'
                                AND vipcardtypeid = @tid
                                ORDER BY vipcardtypeid; ";
            }
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@tid", tid);
                DataTable dt = db.QueryDataTable(strSql, parameters);

                foreach (DataRow dr in dt.Rows)
                {
                    // sqlstr is still empty only on the first row, so the returned type id and
                    // discount label come from the lowest vipcardtypeid in the result.
                    if (sqlstr == "")
                    {
                        Vipcardtypeid = Convert.ToInt32(dr["vipcardtypeid"]);
                        yhname = dr["yh"].ToString();
                    }
                    // Builds id=name pairs, each followed by a comma, e.g. rows 1 and 2 give
                    // "1=A,2=B,".
                    sqlstr += dr["vipcardtypeid"].ToString() + "=" + dr["typename"].ToString() + ",";
                }
                if (sqlstr != "")
                {
                    // ApplicationUtil.Left is given the length minus one, which excludes the final
                    // comma.
                    vipcardlx = ApplicationUtil.Left(sqlstr, sqlstr.Length - 1);
                }


                // Result order: first type id, then the id=name list, then the first type's
                // discount label.
                return new object[] { Vipcardtypeid, vipcardlx, yhname };
            }

        }
        /// <summary>
        /// 获取卡类型结束日期
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string getdatetime(string typeid, string startTime)
        {
            string result = string.Empty;
            // A blank startTime means now. Otherwise Convert.ToDateTime parses it with the current
            // culture.
            DateTime datestarttime = string.IsNullOrEmpty(startTime) ? DateTime.Now : Convert.ToDateTime(startTime);

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@typeid", typeid);
                DataRow datarow = db.ExecuteFirstRowSQL("select ValidDate,ValidType from dbo.Bas_VipCardType where vipcardtypeid=@typeid", parameters);
                // ValidType picks the unit of ValidDate: 0 means years, with one day taken off so
                // a one-year card ends the day before the anniversary, 1 means months and 2 means
                // days. Any other value returns an empty string. The text uses the current
                // culture's short date pattern.
                string validType = datarow["ValidType"].ToString();
                switch (validType)
                {
                    case "0":
                        DateTime n = datestarttime.AddYears(Convert.ToInt32(datarow["ValidDate"].ToString()));
                        n = n.AddDays(-1);
                        result = n.ToShortDateString();
                        break;
                    case "1":
                        DateTime m = datestarttime.AddMonths(Convert.ToInt32(datarow["ValidDate"].ToString()));
                        result = m.ToShortDateString();
                        break;
                    case "2":
                        DateTime d = datestarttime.AddDays(Convert.ToInt32(datarow["ValidDate"].ToString()));
                        result = d.ToShortDateString();
                        break;
                }
                return result;
            }
        }

        #region biztalk Services
        [WebMethod]
        public List<VipCardSaveOutput> SaveBill(VipCardSaveInput bill)
        {
            DateTime bday = DateTime.Now;
            // A birthday that parses is normalized to yyyy-MM-dd before saving, and one that does
            // not parse is passed on unchanged. TryParse always overwrites bday's initial value.
            if (DateTime.TryParse(bill.Bbirthday, out bday))
            {
                bill.Bbirthday = bday.ToString("yyyy-MM-dd");
            }
            VipCardSignAppService app = Manger.Resolve<VipCardSignAppService>();
            List<VipCardSaveOutput> output = new List<VipCardSaveOutput>();
            // The single save result is wrapped in a list, so callers always get exactly one
            // element.
            VipCardSaveOutput op = app.SaveVipCard(bill);
            output.Add(op);

            return output;
        }

        [WebMethod]
        public string CheckVipCard(string vipid, string vipcardcode)
        {
            // Card checks and card reads go straight to PublicAppService with no added logic here.
            var service = Manger.Resolve<PublicAppService>();
            return service.CheckVipCard(vipid, vipcardcode);
        }

        /// <summary>
        /// 获取会员卡id
        /// </summary>
        /// <param name="vipcardcode"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetVipCardID(string vipcardcode)
        {
            DataRow row;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@vipcardcode", vipcardcode);
                row = db.ExecuteFirstRowSQL("select ID from dbo.Bas_VipCard where VipCardCode=@vipcardcode", parameters);
            }
            // An empty string means no card has this code.
            if (row == null)
            {
                return string.Empty;
            }
            return row["ID"].ToString();
        }

        [WebMethod]
        public string ReadVipCardInfo(string vipid)
        {
            var service = Manger.Resolve<PublicAppService>();
            return service.ReadVipCard(vipid, false);
        }

        [WebMethod]
        public void WriteBackIdCard(int vipid, string IdCard)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@IdCard", IdCard);
                parameters.Add("@VipId", vipid);
                // Sets the IDcard column of the card with the given ID. An unknown ID updates no
                // rows.
                db.Execute("UPDATE dbo.Bas_VipCard SET IDcard = @IdCard WHERE ID = @VipId", parameters);
            }
        }
        #endregion
    }
}
