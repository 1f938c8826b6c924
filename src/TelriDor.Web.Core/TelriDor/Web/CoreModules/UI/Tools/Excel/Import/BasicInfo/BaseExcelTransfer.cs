/*
 * Validates and normalizes rows imported from Excel before they are saved, combining fixed
 * per-column checks with checks driven by user-defined column definitions read from the database.
 * The constructor resolves a context factory from the IoC container and, for a given config
 * module, caches that module's user-defined columns and the code values of its combined columns.
 * CustomDataDeal then reads those caches to check one data object and copy accepted values into
 * "costom" keys. The DataTable methods mark a failing row by writing a message into its ErrMsg
 * column instead of throwing, and DataPreCheck and DataPmPriceCheck pass every row to the
 * overridable fillRowData hook afterwards. Each database step opens its own context through the
 * factory inside a using block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using Newtonsoft.Json;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Subclasses can override fillRowData to post-process each row after the shared checks in
    /// DataPreCheck and DataPmPriceCheck.
    /// </summary>
    public class BaseExcelTransfer
    {
        #region 变量
        protected readonly string connectionString;
        /// <summary>
        /// Shared IoC container instance; the constructor resolves the context factory from it.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// Set once in the constructor. Every method that queries the database uses it to create a
        /// fresh context.
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            get;
        }
        /// <summary>
        /// 数据库连接对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 公用列
        /// </summary>
        protected List<UserDefineColumn> UserDefineColumnList { get; set; }

        /// <summary>
        /// Config module ID given to the constructor; the default "-1" means no user-defined
        /// columns were loaded.
        /// </summary>
        protected readonly string configModule;

        /// <summary>
        /// Code values of the combined (DataTypeID 1) user-defined columns, each tagged with its
        /// ColumnID. Loaded only when UserDefineColumnList is non-empty, and otherwise left null.
        /// </summary>
        protected List<CodeType> CodeValueListAll { get; set; }
        #endregion


        /// <param name="connectionString">数据库连接字符串</param>
        public BaseExcelTransfer(string connectionString, string configModule = "-1")
        {
            // Resolved before anything else because the optional loading below needs the factory.
            DbContextFacotry = Manger.Resolve<IDbContextFactory>();
            // With the default "-1", both caches stay null, so CustomDataDeal, which reads
            // UserDefineColumnList, needs an instance built with a real config module.
            if (configModule != "-1")
            {
                // The context is assigned to the shared IDbContext property and disposed when the
                // block ends.
                using (IDbContext = DbContextFacotry.Create())
                {
                    // Only columns in use (IsUsed = 1) for this module are cached, and IsNullable
                    // is mapped onto IsMustInput.
                    UserDefineColumnList = IDbContext.Query<UserDefineColumn>(@"
                    SELECT  ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsNullable AS  IsMustInput ,
                            ud.MaxValue ,
                            ud.MinValue ,
                            ud.DataLen,
                            ud.DataTypeID
                    FROM    dbo.Sys_Column_UserDefine ud
                    WHERE   ud.ConfigModuleID = @ConfigModuleID AND ud.IsUsed =1; ", new
                    {
                        ConfigModuleID = configModule
                    }).ToList();

                    // The code value query runs only when the module has user-defined columns at
                    // all.
                    if (UserDefineColumnList.Count > 0)
                    {
                        //组合自定义时获取自定义组合的值
                        CodeValueListAll = IDbContext.Query<CodeType>(@"
SELECT  cv.CodeValue,cv.CodeValueID,ud.ColumnID
FROM    dbo.Sys_Column_UserDefine ud
        INNER JOIN dbo.Bas_CodeType ct ON ud.CodeTypeID = ct.CodeTypeID
        INNER JOIN dbo.Bas_CodeValue cv ON ct.CodeTypeID = cv.CodeTypeID
WHERE   ud.DataTypeID = 1 AND ud.ConfigModuleID = @ConfigModuleID  ", new
                        {
                            ConfigModuleID = configModule
                        }).ToList();
                    }
                }
            }
            this.connectionString = connectionString;
            this.configModule = configModule;
        }

        #region 实例化处理基础数据
        /// <summary>
        /// 实例化处理基础数据
        /// </summary>
        public IHashObject CustomDataDeal(IHashObject data, string configModule)
        {
            // A row that already carries an error is returned untouched, so an earlier failure is
            // not overwritten by this method.
            if (!string.IsNullOrEmpty(data.GetValue<string>("ErrMsg")))
            {
                return data;
            }
            // Splits the cached definitions by data type and attaches this row's value to each
            // one.
            UserDefine userDefine = CustomDataIni(data, configModule);

            // Every check below returns at the first failure with ReturnID -2 and a message in
            // ErrMsg, and later columns are then not examined.
            foreach (var combineUd in userDefine.CombineUdList)
            {
                // Narrows the cached code values to those belonging to this column.
                List<CodeType> codeValueList = CodeValueListAll.Where(r => r.ColumnID == combineUd.ColumnId).ToList();
                if (combineUd.IsMustInput && string.IsNullOrEmpty(combineUd.Value))
                {
                    data["ErrMsg"] = "导入失败：启用了组合自定义【" + combineUd.ColumnName + "】为必填，不能为空！";
                    data["ReturnID"] = -2;
                    return data;
                }
                // The cell text is compared to CodeValue with plain equality, so case and spacing
                // must agree exactly.
                CodeType codeType = codeValueList.FirstOrDefault(r => r.CodeValue == combineUd.Value);
                if (codeType == null && !string.IsNullOrEmpty(combineUd.Value))
                {
                    data["ErrMsg"] = "导入失败：组合自定义【" + combineUd.ColumnName + "】的值【" + combineUd.Value + "】不属于该自定义类型！";
                    data["ReturnID"] = -2;
                    return data;
                }

                if (codeType != null && !string.IsNullOrEmpty(combineUd.Value))
                {
                    // The key suffix is the last character of the field name, or the last two for
                    // UD10, so UD3 becomes costom3 and UD10 becomes costom10. The stored value is
                    // the CodeValueId, not the text.
                    int suffixLength = 1;
                    if (combineUd.DataFieldName == "UD10")
                    {
                        suffixLength = 2;
                    }
                    data["costom" + combineUd.DataFieldName.Substring(combineUd.DataFieldName.Length - suffixLength, suffixLength)] = codeType.CodeValueId;
                }
            }
            // Text columns are written to their costom key even when empty, once the must-input
            // and length checks pass.
            foreach (var textUd in userDefine.TextUdList)
            {
                if (textUd.IsMustInput && string.IsNullOrEmpty(textUd.Value))
                {
                    data["ErrMsg"] = "导入失败：启用了文本自定义【" + textUd.ColumnName + "】为必填，现在没有填写，请确认后重试！";
                    data["ReturnID"] = -2;
                    return data;
                }
                // Length is counted in characters against DataLen.
                if (!string.IsNullOrEmpty(textUd.Value) && textUd.Value.Length > textUd.DataLen)
                {
                    data["ErrMsg"] = "导入失败：文本自定义【" + textUd.ColumnName + "】的值【" + textUd.Value + "】超过最大长度【" + textUd.DataLen + "】，请确认后重试！";
                    data["ReturnID"] = -2;
                    return data;
                }
                // Uses the last two characters of the field name, so UD12 gives costom12.
                data["costom" + textUd.DataFieldName.Substring(textUd.DataFieldName.Length - 2, 2)] = textUd.Value;
            }
            // An empty optional number passes without writing any costom key.
            foreach (var numberUd in userDefine.NumberUdList)
            {
                if (numberUd.IsMustInput && string.IsNullOrEmpty(numberUd.Value))
                {
                    data["ErrMsg"] = "导入失败：启用了数字自定义【" + numberUd.ColumnName + "】为必填，现在没有填写，请确认后重试！";
                    data["ReturnID"] = -2;
                    return data;
                }
                if (!string.IsNullOrEmpty(numberUd.Value))
                {
                    // The pattern accepts an optional minus, digits, then an optional dot and
                    // digits: "-12.5" and "12." pass, while ".5" and "1e3" fail.
                    string strRegexNumber = @"^-?\d+\.?\d*$";
                    if (!Regex.IsMatch(numberUd.Value, strRegexNumber))
                    {
                        data["ErrMsg"] = "导入失败：数字自定义【" + numberUd.ColumnName + "】的值【" + numberUd.Value + "】必须为数值类型！";
                        data["ReturnID"] = -2;
                        return data;
                    }
                    // TryParse can still fail after the regex passes, for instance on a digit
                    // string too large for decimal, and that case leads to the else branch below.
                    if (decimal.TryParse(numberUd.Value, out decimal decimalValue))
                    {
                        // MaxValue and MinValue come from the column definition, and both bounds
                        // are inclusive.
                        if (decimalValue > numberUd.MaxValue || decimalValue < numberUd.MinValue)
                        {
                            data["ErrMsg"] = "导入失败：数字自定义【" + numberUd.ColumnName + "】的值【" + numberUd.Value + "】超出范围[" + numberUd.MaxValue + "," + numberUd.MinValue + "]！";
                            data["ReturnID"] = -2;
                            return data;
                        }
                        // Only values containing a '.' are checked for decimal places. Example:
                        // "123456789" passes, while "1.123456789" fails on its 9 decimal places.
                        if (numberUd.Value.IndexOf('.') >= 0 && numberUd.Value.Substring(numberUd.Value.IndexOf('.') + 1).Length > 8)
                        {
                            data["ErrMsg"] = "导入失败：数字自定义【" + numberUd.ColumnName + "】的值【" + numberUd.Value + "】不能超过最大小数位数（8位）！";
                            data["ReturnID"] = -2;
                            return data;
                        }
                        // Stores the original text rather than the parsed decimal.
                        data["costom" + numberUd.DataFieldName.Substring(numberUd.DataFieldName.Length - 2, 2)] = numberUd.Value;
                    }
                    else
                    {
                        data["ErrMsg"] = "导入失败：数字自定义【" + numberUd.ColumnName + "】的值【" + numberUd.Value + "】必须为数值类型！";
                        data["ReturnID"] = -2;
                        return data;
                    }
                }
            }
            // Reached only when every user-defined value passed: ErrMsg is cleared and ReturnID is
            // set to 0.
            data["ErrMsg"] = "";
            data["ReturnID"] = 0;
            return data;
        }

        #endregion

        #region 检查并实例化自定义列

        /// <summary>
        /// 检查并实例化自定义列
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns, int billtype, int partid,string columnName="")
        {
            // Loads the displayed user-defined columns for a bill type and detail part, then
            // checks each Excel row against them. columnName is a caption prefix: a definition
            // named X is matched to the grid column captioned columnName + X.
            List<UserDefineColumn> list = new List<UserDefineColumn>();
            using (IDbContext = DbContextFacotry.Create())
            {
                var sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  from Sys_Column_UserDefine ud inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=@partid and ud.IsDisplay=1";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billType", billtype);
                parameters.Add("@partid", partid);
                //获取对应自定义的原始表头
                list = IDbContext.Query<UserDefineColumn>(sql, parameters).ToList();
                //规范化处理自定义值
                foreach (DataRow row in excelData.Rows)
                {
                    // Each missing required value overwrites ErrMsg, so a row with several gaps
                    // reports the last one. A matching caption is expected in columns, since find
                    // is used without a null check.
                    foreach (var col in list.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var find = columns.Find(t => t.Caption == columnName + col.ColumnName);
                        if (string.IsNullOrEmpty(row[find.DataField].ToString()))
                        {
                            row["ErrMsg"] = $"{find.Caption}为必填项!";
                        }
                    }
                    // User-defined grid columns that have no displayed definition are blanked,
                    // using DBNull for System.Decimal and an empty string otherwise, so values
                    // typed under them are dropped.
                    foreach (var col in columns.Where(t => t.IsUserDefine && t.Caption.StartsWith(columnName)))
                    {
                        if (list.Where(t => t.IsDisplay).FirstOrDefault(t => (columnName + t.ColumnName) == col.Caption) == null)
                        {
                            if (col.DataType == "System.Decimal")
                                row[col.DataField] = DBNull.Value;
                            else row[col.DataField] = "";
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 检查并实例化自定义列
        /// </summary>
        public void CheckProcedureDefinee(DataTable excelData, List<Column> columns, string columnName = "")
        {
            List<UserDefineColumn> list = new List<UserDefineColumn>();
            // Uses a fixed query for config module 524 that keeps only used columns with
            // DataTypeID above 1 whose four-character names end in 11–25 or 31–40. For example,
            // UD12 and UD35 are kept and UD28 is not.
            var sql = @"select 524003 as ConfigModuleID,scu.ColumnID,
						0 billtype,
						1 as ModuleType,
						0 AS IsReportUserDefine,
						1 as DetailPart,
						scu.DefaultName as ColumnName,
						scu.DefaultName,
						scu.DisplayName,
						scu.ShowOrder,
						dtype.DataTypeID,
						dtype.DataTypeName,
						scu.IsUsed as IsDisplay,
						scu.IsNullable as IsMustInput,
						0 IsModifiable,
						--CASE WHEN  scu.IsReadOnly = 0 THEN 1 ELSE 0 END AS IsModifiable,
						'' AS FromField,
						scu.UserDefineColumnName AS DisplayField,
						1 AS UdColumn,
						1 AS CanSetUDFormula,
						1 AS FormulaContentSource
						,scu.IsTextSelector from Sys_Column_UserDefine scu 
						LEFT JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=scu.DataTypeID   where scu.ConfigModuleID=524 AND scu.IsUsed=1 and scu.DataTypeID>1  and len(UserDefineColumnName)=4 and (CAST(RIGHT(UserDefineColumnName,2) as int) between 11 and 25 or CAST(RIGHT(UserDefineColumnName,2) as int) between 31 and 40)";
            using (IDbContext = DbContextFacotry.Create())
            {
                //获取对应自定义的原始表头
                list = IDbContext.Query<UserDefineColumn>(sql).ToList();
                //规范化处理自定义值
                foreach (DataRow row in excelData.Rows)
                {
                    // This is the same required-value check as in CheckUserDefine, and the last
                    // failing caption wins.
                    foreach (var col in list.Where(t => t.IsMustInput && t.IsDisplay))
                    {
                        var find = columns.Find(t => t.Caption == columnName + col.ColumnName);
                        if (string.IsNullOrEmpty(row[find.DataField].ToString()))
                        {
                            row["ErrMsg"] = $"{find.Caption}为必填项!";
                        }
                    }
                    foreach (var col in columns.Where(t => t.IsUserDefine && t.Caption.StartsWith(columnName)))
                    {
                        // Columns without a displayed definition are blanked. Otherwise, a
                        // number-typed definition (DataTypeID 3) has its non-empty cell checked
                        // with the same pattern used in CustomDataDeal.
                        if (list.Where(t => t.IsDisplay).FirstOrDefault(t => (columnName + t.ColumnName) == col.Caption) == null)
                        {
                            if (col.DataType == "System.Decimal")
                                row[col.DataField] = DBNull.Value;
                            else row[col.DataField] = "";
                        } 
                        else if(list.FirstOrDefault(t => (columnName + t.ColumnName) == col.Caption).DataTypeID == 3 &&
                              !string.IsNullOrEmpty(row[col.DataField].ToString()))
                        {
                            string strRegexNumber = @"^-?\d+\.?\d*$";
                            if (!Regex.IsMatch(row[col.DataField].ToString(), strRegexNumber))
                            {
                                row["ErrMsg"] = $"{col.Caption}必须为数字类型!";
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 检查并实例化自定义列
        /// </summary>
        public void CheckUserDefine(DataTable excelData, List<Column> columns, int billtype, int partid, string columnName = "", string existField = "")
        {
            // Follows the same flow as the other CheckUserDefine, adds a numeric check for
            // DataTypeID 3, and uses an optional existField that limits checking to rows where
            // that field has a value.
            List<UserDefineColumn> list = new List<UserDefineColumn>();
            using (IDbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                string sql = @"select ud.ColumnID ,
                            ud.UserDefineColumnName AS DataFieldName ,
                            ud.UserDefineColumnName ,
                            ud.DefaultName AS ColumnName ,
                            ud.IsMustInput,ud.IsDisplay  ,ud.DataTypeID
                            from Sys_Column_UserDefine ud 
                            inner join Sys_Column_ConfigMoudle ccm on ud.ConfigModuleID=ccm.ConfigModuleID 
                            WHERE ccm.BillType =@billType AND ccm.DetailPart=@partid and ud.IsDisplay=1";
                //物料档案自定义
                if (billtype == 800301)
                {
                    // Bill type 800301 swaps in a query on config module 524 joined to display
                    // names with UseType 2. That query forces IsDisplay to 1, maps IsNullable onto
                    // IsMustInput, and does not use the two parameters added below.
                    sql = @"SELECT scu.ColumnID ,
                            scu.UserDefineColumnName AS DataFieldName ,
                            scu.UserDefineColumnName ,
                            scu.DefaultName AS ColumnName ,
                            scu.IsNullable IsMustInput,1 IsDisplay ,scu.DataTypeID
                            FROM dbo.Sys_Column_UserDefine  scu 
                            join Sys_Column_UserDefineDisplayName scudd on scu.DefaultName=scudd.DefaultName and scudd.UseType=2  
                            WHERE scu.ConfigModuleID = '524' and IsUsed=1";
                }
                parameters.Add("@billType", billtype);
                parameters.Add("@partid", partid);
                //获取对应自定义的原始表头
                list = IDbContext.Query<UserDefineColumn>(sql, parameters).ToList();
                //规范化处理自定义值
                if (!string.IsNullOrEmpty(existField) && !excelData.Columns.Contains(existField)) return;
                 
                // If existField names a column the table lacks, the method has already returned
                // without touching any row. Rows whose existField cell is empty are skipped, and
                // with no existField every row is checked.
                foreach (DataRow row in excelData.Rows)
                {
                    if (string.IsNullOrEmpty(existField) || !string.IsNullOrEmpty(row[existField].ToString()))
                    {
                        foreach (var col in list.Where(t => t.IsMustInput && t.IsDisplay))
                        {
                            var find = columns.Find(t => t.Caption == columnName + col.ColumnName);
                            if (string.IsNullOrEmpty(row[find.DataField].ToString()))
                            {
                                row["ErrMsg"] = $"{find.Caption}为必填项!";
                            }
                        }
                        foreach (var col in columns.Where(t => t.IsUserDefine && t.Caption.StartsWith(columnName)))
                        {
                            // dr holds the displayed definitions. The first one whose prefixed
                            // name equals the caption decides whether the cell is blanked or
                            // number-checked.
                            var dr = list.Where(t => t.IsDisplay);
                            if (dr.FirstOrDefault(t => (columnName + t.ColumnName) == col.Caption) == null)
                            {
                                if (col.DataType == "System.Decimal")
                                    row[col.DataField] = DBNull.Value;
                                else row[col.DataField] = "";
                            }
                            else if (dr.FirstOrDefault(t => (columnName + t.ColumnName) == col.Caption).DataTypeID == 3 &&
                                 !string.IsNullOrEmpty(row[col.DataField].ToString()))
                            {
                                string strRegexNumber = @"^-?\d+\.?\d*$";
                                if (!Regex.IsMatch(row[col.DataField].ToString(), strRegexNumber))
                                {
                                    row["ErrMsg"] = $"{col.Caption}必须为数字类型!";
                                }
                            }
                        }
                    }
                   
                }
            }
        }


        #endregion

        #region Utils私有化函数
        /// <summary>
        /// 实例化处理基础数据
        /// </summary>
        private UserDefine CustomDataIni(IHashObject data, string configModule)
        {
            // Builds the per-row view of the cached definitions: each entry goes through Clone()
            // and its Value is filled from data by DataFieldName, with an empty string used when
            // the key is absent.
            UserDefine userDefine = new UserDefine();
            userDefine.ConfigModule = configModule;
            for (int i = 0; i < UserDefineColumnList.Count; i++)
            {
                var item = UserDefineColumnList[i].Clone();

                // Type 1 goes to the combined list, 2 to text and 3 to number. Definitions of any
                // other type are left out and never checked.
                if (item.DataTypeID == 1)
                {
                    item.Value = data.GetValue<string>(item.DataFieldName, "");
                    userDefine.CombineUdList.Add(item);
                }
                else if (item.DataTypeID == 2)
                {
                    item.Value = data.GetValue<string>(item.DataFieldName, "");
                    userDefine.TextUdList.Add(item);
                }
                else if (item.DataTypeID == 3)
                {
                    item.Value = data.GetValue<string>(item.DataFieldName, "");
                    userDefine.NumberUdList.Add(item);
                }
            }
            return userDefine;
        }
        

        #endregion

        /// <summary>
        /// 导入前的公共处理校验
        /// </summary>
        public DataTable DataPreCheck(DataTable row, List<Column> columns)
        {
            // Checking stops before the first user-defined column, so those columns are expected
            // after all fixed ones; with none, every column is checked. For example, if columns
            // 0–4 are fixed and column 5 is the first user-defined one, only cells 0–4 are
            // examined.
            int userDefineStartIndex = columns.FindIndex(col => col.IsUserDefine);

            if (userDefineStartIndex < 0)
            {
                userDefineStartIndex = columns.Count;
            }
            foreach (DataRow v in row.Rows)
            {
                // columns[i] is paired with ItemArray[i] by position, so the column list must
                // follow the DataTable's column order.
                for (int i = 0; i < userDefineStartIndex; i++)
                {
                    string value = v.ItemArray[i].ToString().Trim();
                    string displayCaption = columns[i].Caption;
                    int? maxLength = columns[i].MaxLength;
                    bool isMustInput = columns[i].IsMustInput;


                    // The checks run in this order and break at the first failure, so each row
                    // reports at most one fixed-column problem. An empty value passes the first
                    // two checks and can only fail the must-input one.
                    if (value.Contains("\\") || value.Contains("[") || value.Contains("\'") || value.Contains("<")
                         || value.Contains(">") || value.Contains("×") || value.Contains("&") || value.Contains("]") || value.Contains("%") || value.Contains("\"") || value.Contains("`") || value.Contains("^"))
                    {
                        v["ErrMsg"] = $"验证失败：您录入的{displayCaption}中包含特殊字符[''\"\\<>×&]% `^,不支持导入，请确认后重试！";
                        break;
                    }
                    // Length is counted in bytes of Encoding.Default rather than in characters, so
                    // a character that encodes to several bytes uses several units of MaxLength.
                    if (maxLength != null && Encoding.Default.GetBytes(value).Length > Convert.ToInt32(maxLength))
                    {
                        v["ErrMsg"] = $"验证失败：您录入的{displayCaption}的长度大于最大长度{maxLength} ,不支持导入，请确认后重试！";
                        break;
                    }
                    if (isMustInput && string.IsNullOrEmpty(value))
                    {
                        v["ErrMsg"] = $"验证失败：{displayCaption}不能为空，请确认后重试！";
                        break;
                    }
                }
                // Called for every row, including rows that just failed a check.
                fillRowData(v);
            }
            return row;
        }

        /// <summary>
        /// 表头画面中客商表每行数据检验
        /// </summary>
        public DataTable DataPreCheckWhole(DataTable dataTable, List<Column> columns)
        {
            // Returns null for a null table instead of throwing.
            if (dataTable == null)
            {
                return null;
            }
            // All columns are checked here, user-defined ones included, again pairing columns[i]
            // with ItemArray[i] by position.
            int columnCount = columns.Count;
            foreach (DataRow v in dataTable.Rows)
            {
                for (int i = 0; i < columnCount; i++)
                {
                    string value = v.ItemArray[i].ToString().Trim();
                    string displayCaption = columns[i].Caption;
                    //空行不检验
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Only non-empty cells reach the checks below.
                        bool isMustInput = columns[i].IsMustInput;
                        // This character set leaves out &, ` and ^, which DataPreCheck also
                        // rejects.
                        if (value.Contains("\\") || value.Contains("[") || value.Contains("\'") || value.Contains("<")
                             || value.Contains(">") || value.Contains("×")|| value.Contains("]") || value.Contains("%") || value.Contains("\""))
                        {
                            v["ErrMsg"] = $"验证失败：您录入的{displayCaption}中包含特殊字符[''\"\\<>×&]% ,不支持导入，请确认后重试！";
                            break;
                        }
                        if (isMustInput && string.IsNullOrEmpty(value))
                        {
                            v["ErrMsg"] = $"验证失败：{displayCaption}不能为空，请确认后重试！";
                            break;
                        }
                        int? maxLength = columns[i].MaxLength;
                        // Uses the same byte-based length rule as DataPreCheck.
                        if (maxLength != null && Encoding.Default.GetBytes(value).Length > Convert.ToInt32(maxLength))
                        {
                            v["ErrMsg"] = $"验证失败：您录入的{displayCaption}的长度大于最大长度{maxLength} ,不支持导入，请确认后重试！";
                            break;
                        }
                        var columnDataType = columns[i].DataType;
                        // Type errors below do not break, so later columns keep being checked and
                        // a later failure replaces this message.
                        switch (columnDataType)
                        {
                            case "System.DateTime":
                                // Accepts years 1800–9999, month and day with an optional leading
                                // zero, and separators -, / or .; it also applies day limits per
                                // month and allows 29 February only in leap years, so 2023-2-29
                                // fails while 2024-2-29 passes.
                                string strRegexDate = @"((^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(10|12|0?[13578])([-\/\.])(3[01]|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(11|0?[469])([-\/\.])(30|[12][0-9]|0?[1-9])$)|(^((1[8-9]\d{2})|([2-9]\d{3}))([-\/\.])(0?2)([-\/\.])(2[0-8]|1[0-9]|0?[1-9])$)|(^([2468][048]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([3579][26]00)([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][0][48])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][2468][048])([-\/\.])(0?2)([-\/\.])(29)$)|(^([1][89][13579][26])([-\/\.])(0?2)([-\/\.])(29)$)|(^([2-9][0-9][13579][26])([-\/\.])(0?2)([-\/\.])(29)$))";
                                if (!Regex.IsMatch(value, strRegexDate))
                                {
                                    v["ErrMsg"] = $"验证失败：{displayCaption}填写的日期格式不符合填写规范（规范格式为YYYY-MM-DD），不能导入";

                                }
                                else
                                {
                                    // A value that matched is parsed again and written back into
                                    // the cell as yyyy-MM-dd, so 2024-2-5 becomes 2024-02-05.
                                    DateTime dateTime = DateTime.Parse(value);
                                    v[i] = dateTime.ToString("yyyy-MM-dd");
                                }
                                break;
                            case "System.Decimal":
                                // IsNumeric allows a leading minus and a trailing dot.
                                if (!IsNumeric(value))
                                {
                                    v["ErrMsg"] = $"验证失败：{displayCaption}的值【{value}】必须为数值类型，请确认后重试！";
                                }
                                break;
                            case "System.Int32":
                                int item = 0;
                                // Any int that is not negative passes, including 0. Text beyond
                                // the int range fails TryParse.
                                if (!int.TryParse(value, out item) || item < 0)
                                {
                                    v["ErrMsg"] = $"验证失败：{displayCaption}的值【{value}】必须为正整数，请确认后重试！";
                                }
                                break;
                            default:
                                break;
                        }

                    }
                }
            }
            // Unlike DataPreCheck, this method does not call fillRowData.
            return dataTable;
        }
        /// <summary>
        /// 导入前的公共处理校验
        /// </summary>
        public DataTable DataPmPriceCheck(DataTable row, List<Column> columns, int priceCount)
        {
            // Walks the fixed columns the same way as DataPreCheck, with a narrower
            // special-character set (no ` or ^) and a price rule added after the must-input check.
            int userDefineStartIndex = columns.FindIndex(col => col.IsUserDefine);

            if (userDefineStartIndex < 0)
            {
                userDefineStartIndex = columns.Count;
            }
            foreach (DataRow v in row.Rows)
            {
                for (int i = 0; i < userDefineStartIndex; i++)
                {
                    string value = v.ItemArray[i].ToString().Trim();
                    string displayCaption = columns[i].Caption;
                    int? maxLength = columns[i].MaxLength;
                    bool isMustInput = columns[i].IsMustInput;


                    if (value.Contains("\\") || value.Contains("[") || value.Contains("\'") || value.Contains("<")
                         || value.Contains(">") || value.Contains("×") || value.Contains("&") || value.Contains("]") || value.Contains("%") || value.Contains("\""))
                    {
                        v["ErrMsg"] = $"验证失败：您录入的{displayCaption}中包含特殊字符[''\"\\<>×&]% ,不支持导入，请确认后重试！";
                        break;
                    }
                    if (maxLength != null && Encoding.Default.GetBytes(value).Length > Convert.ToInt32(maxLength))
                    {
                        v["ErrMsg"] = $"验证失败：您录入的{displayCaption}的长度大于最大长度{maxLength} ,不支持导入，请确认后重试！";
                        break;
                    }
                    if (isMustInput && string.IsNullOrEmpty(value))
                    {
                        v["ErrMsg"] = $"验证失败：{displayCaption}不能为空，请确认后重试！";
                        break;
                    }
                    // An empty optional cell is set to 0 in the row itself, so later steps read 0
                    // rather than a blank.
                    if (string.IsNullOrEmpty(value))
                    {
                        v[i] = 0;
                        value = "0";
                    }
                    else
                    {
                        var columnDataType = columns[i].DataType;
                        if (columnDataType == "System.Decimal")
                        {
                            // IsZNumeric has no minus sign, so negatives fail, while 0 and 0.00
                            // pass. Errors here do not break the column loop.
                            if (!IsZNumeric(value))
                            {
                                v["ErrMsg"] = $"验证失败：{displayCaption}的值必须为正数值类型，请确认后重试！";
                            }
                            else
                            {
                                //判断位数是否正确
                                if (!CheckNumberLength(value, priceCount))
                                {
                                    // With priceCount 2, 3.14 passes and 3.145 fails because it
                                    // has three decimals.
                                    v["ErrMsg"] = $"验证失败：您填写的{displayCaption}的价格小数位数大于{priceCount}位！";
                                }
                            }
                        }
                    }
                    
                }
                // Runs for each row after its checks, as in DataPreCheck.
                fillRowData(v);
            }
            return row;
        }
        /// <summary>
        /// The pattern requires a digit before any dot: -12.5 and 7. match, while .5 and 1,000 do
        /// not.
        /// </summary>
        bool IsNumeric(string str)
        {
            Regex reg1 = new Regex(@"^[-]?\d+[.]?\d*$");
            return reg1.IsMatch(str);
        }

        /// <summary>
        /// Counts the digits after the first dot: for 12.345, index is 2 and 6 - 2 - 1 = 3
        /// decimals. A value with no dot, or with a dot at position 0, returns true.
        /// </summary>
        public bool CheckNumberLength(string value, int length)
        {
            var index = value.IndexOf('.');
            if (index > 0)
            {
                if (value.Length - index - 1 > length)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Works like IsNumeric without the optional minus, so only unsigned values match.
        /// </summary>
        bool IsZNumeric(string str)
        {
            Regex reg1 = new Regex(@"^\d+[.]?\d*$");
            return reg1.IsMatch(str);
        }
        /// <summary>
        /// No-op hook that DataPreCheck and DataPmPriceCheck call for each row; subclasses override
        /// it to adjust row data.
        /// </summary>
        public virtual void fillRowData(DataRow dr)
        {

        }
    }

}
