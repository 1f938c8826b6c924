/*
 * Validates the rows of an Excel bill import and copies user-defined column values onto detail
 * objects. CustomDataDeal loads the user-defined column definitions for a config module and
 * reloads them only when the module changes. It has CustomDataIni sort them by DataTypeID and read
 * each cell, then checks text, number, base-info and date values in that order, writing BillDIY_
 * properties and ErrMsg back onto the same object. DataPreCheck and SelfDataPreCheck check each
 * cell of a DataTable and record problems in each row's ErrMsg column, sharing IsDate and
 * IsNumeric. serialRepeatCheck grows a caller-held list of serial numbers across calls.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.AdPrice;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BillModel.Sale;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;


namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill
{
    /// <summary>
    /// 自定义字段需要的结构
    /// </summary>
    public class UserDefine
    {
        public string ConfigModule { get; set; }
        /// <summary>
        /// Holds a single date column: if the module defines several columns with DataTypeID 10,
        /// CustomDataIni keeps only the last one it meets.
        /// </summary>
        public UserDefineColumn DateUd;
        /// <summary>
        /// CustomDataIni fills BaseInfoUdList with DataTypeID 4–9, TextUdList with 2 and
        /// NumberUdList with 3; columns of any other type appear in none of these lists.
        /// </summary>
        public List<UserDefineColumn> BaseInfoUdList { get; set; } = new List<UserDefineColumn>();
        public List<UserDefineColumn> TextUdList { get; set; } = new List<UserDefineColumn>();
        public List<UserDefineColumn> NumberUdList { get; set; } = new List<UserDefineColumn>();
    }

    /// <summary>
    /// Each instance caches the column definitions of one config module at a time, so calls for
    /// different modules on the same instance trigger a database query at each switch.
    /// </summary>
    public class Bill
    {
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// CustomDataDeal uses this for both the column query and the base-info lookups and
        /// dereferences it without a null check, so it must be set before that method runs.
        /// </summary>
        protected IDbContext _dbContext { get; set; }
        /// <summary>
        /// Definitions of the module named in loadedConfigModule; CustomDataIni reads them by index
        /// on every call.
        /// </summary>
        protected List<UserDefineColumn> UserDefineColumnList { get; set; }

        protected IIocManager Manger = IocManager.Instance;

        /// <summary>
        /// Records which modules have had their columns loaded. UserDefineColumnList is reloaded
        /// whenever the module id differs from the one loaded last, so it holds that module's columns.
        /// </summary>
        protected Dictionary<string, bool> IsGetConfigModule { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Compared on every CustomDataDeal call: for modules A, A, B, A the query runs on the
        /// first, third and fourth calls, because a mismatch here forces a reload even when the
        /// dictionary already has the key.
        /// </summary>
        private string loadedConfigModule;

        public Bill()
        {
            // Resolved from the IocManager singleton once, at construction.
            DbContextFacotry = Manger.Resolve<IDbContextFactory>();
        }

        /// <summary>
        /// Returns the object it was given, mutated in place: ErrMsg ends empty when every value
        /// passes, or holds the first failure's message. BillDIY_ properties written before a
        /// failure stay set.
        /// </summary>
        public IExcelUserDefineDetailsAgreeOn CustomDataDeal(IExcelUserDefineDetailsAgreeOn data, ConfigInfo configInfo, string configModule, string Prefix = "")
        {

            // "-1" means no user-defined columns: data comes back untouched, with ErrMsg not even
            // reset.
            if (configModule == "-1")
            {
                return data;
            }
            string head = "";
            // head only labels error messages ("w" and "g" give the two labels); any other Prefix
            // leaves it empty, but Prefix is still prepended to every lookup key in CustomDataIni.
            if (Prefix == "w")
            {
                head = "物料";
            }
            if (Prefix == "g")
            {
                head = "工序";
            }

            if (!IsGetConfigModule.ContainsKey(configModule) || loadedConfigModule != configModule)
            {
                // Only displayed columns (IsDisplay = 1) are loaded; DataFieldName and
                // UserDefineColumnName are both filled from SU.UserDefineColumnName.
                UserDefineColumnList = _dbContext.Query<UserDefineColumn>(@"
                   SELECT  ud.ColumnID ,
                            SU.UserDefineColumnName AS DataFieldName ,                            
                            SU.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput AS  IsMustInput ,
                            ud.MaxValue ,
                            ud.MinValue ,
                            ud.DataLen,
                            ud.DataTypeID
                    FROM    dbo.Sys_Column_UserDefine ud
                    INNER JOIN Sys_Column_UserDefineDisplayName SU ON ud.ColumnID = SU.ColumnID
                    WHERE   ud.ConfigModuleID = @ConfigModuleID AND ud.IsDisplay =1; ", new { ConfigModuleID = configModule.ToString() }).ToList();

                IsGetConfigModule[configModule] = true;
                loadedConfigModule = configModule;
            }

            UserDefine userDefine = CustomDataIni(data, configModule, Prefix);
            string errmsg = string.Empty;
            // Checks stop at the first failing value. Empty values are skipped and write nothing,
            // so an optional blank column leaves its BillDIY_ property untouched.
            foreach (UserDefineColumn item in userDefine.TextUdList)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    // Length counts UTF-16 characters, so a 1001-character value fails.
                    if (item.Value.Length > 1000)
                    {
                        errmsg = head + "【" + item.ColumnName + "】的值长度不能超过两百字符！";
                        data.SetPropertyValue("ErrMsg", errmsg);
                        return data;
                    }
                    // The same forbidden set that DataPreCheck applies to standard columns:
                    // backslash, square brackets, single and double quotes, angle brackets, ×, &
                    // and %.
                    if (item.Value.Contains("\\") || item.Value.Contains("[")
                        || item.Value.Contains("'") || item.Value.Contains("<")
                        || item.Value.Contains(">") || item.Value.Contains("×")
                        || item.Value.Contains("&") || item.Value.Contains("]")
                        || item.Value.Contains("%") || item.Value.Contains("\""))
                    {
                        errmsg = head + "【" + item.ColumnName + "】中包含特殊字符[''\"\\<>×&]% ,不支持导入，请确认后重试！";
                        data.SetPropertyValue("ErrMsg", errmsg);
                        return data;
                    }

                    // The property name is built from DataFieldName, so a column whose field name
                    // is Ud3 writes BillDIY_Ud3.
                    data.SetPropertyValue("BillDIY_" + item.DataFieldName, item.Value);
                }
            }
            foreach (UserDefineColumn item in userDefine.NumberUdList)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    // Optional minus, digits, optional dot, more digits: "12", "-3.5" and "7."
                    // pass; ".5", "+1", "1,000" and "1e3" fail.
                    string p = "^-?\\d+\\.?\\d*$";
                    if (!Regex.IsMatch(item.Value, p))
                    {
                        errmsg = head + "数字自定义【" + item.ColumnName + "】的值【" + item.Value + "】必须为数值类型！";
                        data.SetPropertyValue("ErrMsg", errmsg);
                        return data;
                    }
                    else
                    {
                        decimal k;
                        // Catches values the pattern allows but decimal can't hold: a 30-digit
                        // integer matches the regex yet exceeds decimal's maximum of about 7.9e28.
                        if (!decimal.TryParse(item.Value, out k))
                        {
                            errmsg = head + "数字自定义【" + item.ColumnName + "】的值【" + item.Value + "】必须为数值类型！";
                            data.SetPropertyValue("ErrMsg", errmsg);
                            return data;
                        }
                    }
                    // Stores the original text, not the parsed k.
                    data.SetPropertyValue("BillDIY_" + item.DataFieldName, item.Value);
                }
            }

            foreach (UserDefineColumn item in userDefine.BaseInfoUdList)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    // These defaults stay in force for DataTypeID 9 or any other type the switch
                    // doesn't list.
                    string tablename = "Bas_Ptype";
                    string keyname = "pid";
                    switch (item.DataTypeID)
                    {
                        case 4:
                            tablename = "Bas_Employee";
                            keyname = "eid";
                            break;
                        case 5:
                            tablename = "Bas_PType";
                            keyname = "pid";
                            break;
                        case 6:
                            tablename = "Bas_BType";
                            keyname = "bid";
                            break;
                        case 7:
                            tablename = "Bas_Department";
                            keyname = "did";
                            break;
                        case 8:
                            tablename = "Bas_Stock";
                            keyname = "kid";
                            break;
                    }
                    // BaseInfoKey 0 matches the cell against UserCode; any other value matches it
                    // against FullName.
                    string where = (int)configInfo.BaseInfoKey == 0 ? "UserCode" : "FullName";
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@Value", item.Value);
                    // The table name comes only from the fixed set chosen above, while the cell
                    // value is passed as @Value. Only leaf rows (sonnum = 0) that are not deleted
                    // can match.
                    IHashObjectList dr = _dbContext.Select(@"SELECT * FROM " + tablename + " WHERE sonnum = 0 AND Deleted = 0 AND " + where + " = @Value", param);
                    // No row means the value names nothing; more than one row (possible when
                    // matching by FullName) is rejected as ambiguous, with the message pointing to
                    // import by code.
                    if (dr == null || dr.Count == 0)
                    {
                        errmsg = head + configInfo.tip + "自定义" + item.ColumnName + "不存在！";
                        data.SetPropertyValue("ErrMsg", errmsg);
                        return data;
                    }
                    else if (dr.Count > 1)
                    {
                        errmsg = "检查到" + head + "自定义" + item.ColumnName + "存在多条记录，无法按名称匹配，请使用按编号导入！";
                        data.SetPropertyValue("ErrMsg", errmsg);
                        return data;
                    }
                    // The resolved id goes to BillDIY_ as an int (0 if the key column is missing),
                    // and the display name goes to BillDIYFullname_ ("" if absent).
                    data.SetPropertyValue("BillDIY_" + item.DataFieldName, dr[0].GetValue<int>(keyname, 0));
                    data.SetPropertyValue("BillDIYFullname_" + item.DataFieldName, dr[0].GetValue<string>("fullname", ""));
                }
            }
            //检查日期合法性
            if (userDefine.DateUd != null && userDefine.DateUd.Value != "")
            {
                DateTime outDate = new DateTime();
                // A bad date doesn't return early: execution reaches the final SetPropertyValue,
                // which writes the same message again.
                if (!IsDate(userDefine.DateUd.Value))
                {
                    errmsg = "验证失败：" + head + userDefine.DateUd.ColumnName + "填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入！";
                    data.SetPropertyValue("ErrMsg", errmsg);
                }
                else
                {
                    // Parsed only after IsDate passes. The property name uses
                    // UserDefineColumnName, whereas the other types use DataFieldName.
                    outDate = DateTime.Parse(userDefine.DateUd.Value);
                    data.SetPropertyValue("BillDIY_" + userDefine.DateUd.UserDefineColumnName, outDate);
                }
            }
            // On success errmsg is still empty, so this clears any ErrMsg left by an earlier call.
            data.SetPropertyValue("ErrMsg", errmsg);
            return data;

        }


        /// <summary>
        /// Builds a fresh UserDefine per call; it relies on UserDefineColumnList having been loaded
        /// by CustomDataDeal first.
        /// </summary>
        private UserDefine CustomDataIni(IExcelUserDefineDetailsAgreeOn data, string configModule, string Prefix)
        {
            UserDefine userDefine = new UserDefine()
            {
                ConfigModule = configModule
            };
            for (int i = 0; i < UserDefineColumnList.Count; i++)
            {
                // Value is set on what Clone returns, not on the entry in UserDefineColumnList.
                UserDefineColumn xcolumn = UserDefineColumnList[i].Clone();
                if (xcolumn.DataTypeID == 2) //文本
                {
                    // Key is Prefix plus the lower-cased column name: Prefix "w" and name "Ud3"
                    // look up "wud3".
                    xcolumn.Value = data.GetStringValue(Prefix + xcolumn.UserDefineColumnName.ToLower());
                    userDefine.TextUdList.Add(xcolumn);
                }
                else if (xcolumn.DataTypeID == 3)// 数字
                {
                    xcolumn.Value = data.GetStringValue(Prefix + xcolumn.UserDefineColumnName.ToLower());
                    userDefine.NumberUdList.Add(xcolumn);
                }
                else if ((xcolumn.DataTypeID >= 4 && xcolumn.DataTypeID <= 9))// 基础信息 
                {
                    xcolumn.Value = data.GetStringValue(Prefix + xcolumn.UserDefineColumnName.ToLower());
                    userDefine.BaseInfoUdList.Add(xcolumn);
                }
                else if (xcolumn.DataTypeID == 10)//日期
                {
                    // Unlike the other types, the date key uses DataFieldName without
                    // lower-casing.
                    xcolumn.Value = data.GetStringValue(Prefix + xcolumn.DataFieldName);
                    userDefine.DateUd = xcolumn;
                }
            }

            return userDefine;
        }






        /// <summary>
        /// 序列号查重
        /// </summary>
        /// <param name="serialList">汇总的序列号</param>
        /// <param name="serial_curlist">当前行的序列号</param>
        /// <returns></returns>
        public string serialRepeatCheck(List<string> serialList, List<string> serial_curlist)
        {
            // Each non-empty serial is added as it is checked, so a duplicate inside the current
            // row is caught too. With serialList {A} and serial_curlist {B, B}, B is added and the
            // second B returns the message. Serials after a duplicate are not added.
            foreach (string s in serial_curlist)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    if (serialList.Contains(s))
                    {
                        return string.Format("序列号【{0}】重复！", s);
                    }
                    else
                    {
                        serialList.Add(s);
                    }
                }
            }

            return string.Empty;
        }






        /// <summary>
        /// Checks only the table columns before the first user-defined Column: if that Column sits
        /// at index 5, cells 0–4 are checked. With none, columns.Count cells are checked. The table
        /// needs an ErrMsg column.
        /// </summary>
        public DataTable DataPreCheck(DataTable row, List<Column> columns)
        {
            int count = columns.FindIndex(col => col.IsUserDefine);
            if (count < 0)
            {
                count = columns.Count;
            }

            foreach (DataRow item in row.Rows)
            {
                for (int i = 0; i < count; i++)
                {
                    string data = item.ItemArray[i].ToString().Trim();
                    string caption = item.Table.Columns[i].Caption;
                    // Cells are matched to a Column by table caption equal to DataField; cells
                    // with no match are skipped.
                    Column col = columns.Find(column => column.DataField.Equals(caption));
                    if (col != null)
                    {
                        int? maxLen = col.MaxLength;
                        bool inputRequire = col.IsMustInput;
                        if (data.Contains("\\") || data.Contains("[")
                           || data.Contains("'") || data.Contains("<")
                           || data.Contains(">") || data.Contains("×")
                           || data.Contains("&") || data.Contains("]")
                           || data.Contains("%") || data.Contains("\""))
                        {
                            item["ErrMsg"] = "验证失败：您录入的" + col.Caption + "中包含特殊字符[''\"\\<>×&]% ,不支持导入，请确认后重试！";
                            // This break and the next two end the row's checks at the first
                            // failure; date and number failures below don't break, so a later
                            // cell's failure can replace that message.
                            break;
                        }
                        // Counts bytes in the system default encoding, not characters, so a
                        // multi-byte character uses up more than one unit of MaxLength.
                        if (maxLen != null && Encoding.Default.GetBytes(data).Length > Convert.ToInt32(maxLen))
                        {
                            item["ErrMsg"] = "验证失败：您录入的" + col.Caption + "的长度大于最大长度" + maxLen.ToString() + " ,不支持导入，请确认后重试！";
                            break;
                        }
                        // Data was trimmed, so a whitespace-only cell counts as empty here.
                        if (inputRequire && string.IsNullOrEmpty(data))
                        {
                            item["ErrMsg"] = "验证失败：" + col.Caption + "不能为空，请确认后重试！";
                            break;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(data))
                            {
                                // Only these two types are checked; other types pass once the
                                // earlier checks succeed.
                                switch (col.DataType)
                                {
                                    case "System.DateTime":
                                        if (!IsDate(data))
                                        {
                                            item["ErrMsg"] = "验证失败：" + col.Caption + "填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入";
                                        }
                                        break;
                                    case "System.Decimal":
                                        if (!IsNumeric(data))
                                        {
                                            item["ErrMsg"] = "验证失败：" + col.Caption + "的值【" + data + "】必须为数值类型，请确认后重试！";
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return row;
        }

        /// <summary>
        /// Runs exactly the same steps as DataPreCheck, with the same messages, limits and break
        /// rules.
        /// </summary>
        public DataTable SelfDataPreCheck(DataTable row, List<Column> columns)
        {
            int count = columns.FindIndex(col => col.IsUserDefine);
            if (count < 0)
            {
                count = columns.Count;
            }

            foreach (DataRow item in row.Rows)
            {
                for (int i = 0; i < count; i++)
                {
                    string data = item.ItemArray[i].ToString().Trim();
                    string caption = item.Table.Columns[i].Caption;
                    Column col = columns.Find(column => column.DataField.Equals(caption));
                    if (col != null)
                    {
                        int? maxLen = col.MaxLength;
                        bool inputRequire = col.IsMustInput;
                        if (data.Contains("\\") || data.Contains("[")
                           || data.Contains("'") || data.Contains("<")
                           || data.Contains(">") || data.Contains("×")
                           || data.Contains("&") || data.Contains("]")
                           || data.Contains("%") || data.Contains("\""))
                        {
                            item["ErrMsg"] = "验证失败：您录入的" + col.Caption + "中包含特殊字符[''\"\\<>×&]% ,不支持导入，请确认后重试！";
                            break;
                        }
                        if (maxLen != null && Encoding.Default.GetBytes(data).Length > Convert.ToInt32(maxLen))
                        {
                            item["ErrMsg"] = "验证失败：您录入的" + col.Caption + "的长度大于最大长度" + maxLen.ToString() + " ,不支持导入，请确认后重试！";
                            break;
                        }
                        if (inputRequire && string.IsNullOrEmpty(data))
                        {
                            item["ErrMsg"] = "验证失败：" + col.Caption + "不能为空，请确认后重试！";
                            break;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(data))
                            {
                                switch (col.DataType)
                                {
                                    case "System.DateTime":
                                        if (!IsDate(data))
                                        {
                                            item["ErrMsg"] = "验证失败：" + col.Caption + "填写的日期格式不符合填写规范（规范格式为YYYY/MM/DD或者YYYY.MM.DD、YYYY-MM-DD），不能导入";
                                        }
                                        break;
                                    case "System.Decimal":
                                        if (!IsNumeric(data))
                                        {
                                            item["ErrMsg"] = "验证失败：" + col.Caption + "的值【" + data + "】必须为数值类型，请确认后重试！";
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            return row;
        }
        #region 判断是否为日期时间字符串
        /// <summary>
        /// Accepts years 1800–9999 with valid month lengths and leap days: 2000-02-29 and
        /// 2024-02-29 pass, while 1900-02-29 and 2023/2/29 fail. Each separator is chosen
        /// separately from -, / and ., so 2024-02/29 passes. No time part or surrounding spaces are
        /// allowed.
        /// </summary>
        public bool IsDate(string str)
        {
            string strRegex = @"((^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(10|12|0?[13578])([-\/\.])(3[01]|[12][0-9]|0?[1-9])$)"
                         + @"|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(11|0?[469])([-\/\.])(30|[12][0-9]|0?[1-9])$)"
                         + @"|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(0?2)([-\/\.])(2[0-8]|1[0-9]|0?[1-9])$)"
                         + @"|(^([2468][048]00)([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([3579][26]00)([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([1][89][0][48])([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([2-9][0-9][0][48])([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([1][89][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([2-9][0-9][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([1][89][13579][26])([-\/\.])(0?2)([-\/\.])(29)$)"
                         + @"|(^([2-9][0-9][13579][26])([-\/\.])(0?2)([-\/\.])(29)$))";

            if (!Regex.IsMatch(str, strRegex))
            {
                return false;
            }

            return true;

        }
        #endregion

        #region 判断是否为浮点类型数字字符串
        /// <summary>
        /// Same shape as the pattern in CustomDataDeal, with no range check: "5." passes, "1.2.3"
        /// fails. A new Regex is built on every call.
        /// </summary>
        public bool IsNumeric(string str)
        {
            Regex rx = new Regex("^[-]?\\d+[.]?\\d*$");
            return rx.IsMatch(str);
        }

        #endregion

        #region 进行单据的预检查删选与每行DataRow到每行具体业务处理类的过渡处理

        public void PreCheckAndDataTableToBillList(DataTable excelData, XMLConfig Config, bool IsMaterial, bool IsProcedure)
        {

        }

        #endregion
    }
}
