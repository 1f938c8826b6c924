/*
 * Validates user-defined (custom) field values and Excel rows before import. When the constructor
 * gets a configModule other than -1, it loads that module's enabled custom column definitions. If
 * any exist, it also loads the allowed codes of the module's combo columns, and both lists then
 * serve every later call. CustomDataDeal has CustomDataIni split the columns by type, with values
 * taken from a hash object. It then checks each group, writes accepted values into costom keys and
 * reports the outcome through ErrMsg and ReturnID. DataPreCheck works separately: it screens a
 * DataTable's standard columns and records at most one error per row in the table's ErrMsg column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks.Dependency;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class BaseExcelTransfer
    {
        protected readonly string connectionString;
        /// <summary>
        /// Initialized from IocManager.Instance before the constructor body runs, which the Resolve
        /// call at the top of the constructor relies on.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// Holds -1 when no module was given; in that case neither list below is loaded and both
        /// stay null.
        /// </summary>
        protected readonly int configModule;
        protected IDbContextFactory DbContextFacotry { get; }
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// Enabled (IsUsed = 1) column definitions of the constructor's module; they serve as
        /// shared templates that CustomDataIni clones, and row values are never stored in them.
        /// </summary>
        protected List<UserDefineColumn> UserDefineColumnList { get; set; }
        /// <summary>
        /// Allowed codes for the module's combo columns (DataTypeID 1), each tagged with its
        /// ColumnID; loaded only when at least one enabled column exists, otherwise null.
        /// </summary>
        protected List<CodeType> CodeValueListAll { get; set; }

        public BaseExcelTransfer(string connectionString, int configModule = -1)
        {
            DbContextFacotry = Manger.Resolve<IDbContextFactory>();
            if (configModule != -1)
            {
                // The context created here is disposed when this block ends; only the lists read
                // through it are kept.
                using (DbContext = DbContextFacotry.Create())
                {
                    // DefaultName is read as ColumnName, the label used in every validation
                    // message, and UserDefineColumnName doubles as DataFieldName, the key looked
                    // up in incoming data.
                    UserDefineColumnList = DbContext.Query<UserDefineColumn>($@"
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
                    WHERE   ud.ConfigModuleID = @ConfigModuleID AND ud.IsUsed =1; ", new { ConfigModuleID = configModule }).ToList();
                    if (UserDefineColumnList.Count > 0)
                    {
                        // The inner joins keep only combo columns whose code type has values, so a
                        // combo column with no codes gets no entries and any non-empty input for
                        // it is rejected.
                        CodeValueListAll = DbContext.Query<CodeType>($@"
SELECT  cv.CodeValue,cv.CodeValueID,ud.ColumnID
FROM    dbo.Sys_Column_UserDefine ud
        INNER JOIN dbo.Bas_CodeType ct ON ud.CodeTypeID = ct.CodeTypeID
        INNER JOIN dbo.Bas_CodeValue cv ON ct.CodeTypeID = cv.CodeTypeID
WHERE   ud.DataTypeID = 1 AND ud.ConfigModuleID = @ConfigModuleID  ", new { ConfigModuleID = configModule }).ToList();
                    }
                }
            }
            this.connectionString = connectionString;
            this.configModule = configModule;
        }

        /// <summary>
        /// Validates the module's user-defined values found in data and copies accepted ones into
        /// costom keys, mutating and returning the same object. Checks run for combo, then text,
        /// then number columns. The first failure sets ErrMsg and ReturnID -2 and returns at once,
        /// leaving keys already written by earlier columns in place; success sets ErrMsg to empty
        /// and ReturnID to 0. It requires an instance built with a configModule other than -1,
        /// since only then does the column list exist; the configModule argument only tags the
        /// UserDefine.
        /// </summary>
        public IHashObject CustomDataDeal(IHashObject data, int configModule)
        {
            var userDefine = CustomDataIni(data, configModule);
            //从HashObject中获取传过来的自定义的值放到clone的UserDefineColumn中，判断该值是否合法，如根据CodeType数据类型，文本类型的值是否超过了DataMaxLen,是否该填写的填写了，最后赋值到DataFieldName中。如超过长度就不通过，没有填该填写但是没有填写就不通过。
            foreach (var combineUd in userDefine.CombineUdList)
            {
                // Narrows the module-wide code list to the codes belonging to this column.
                var udCodeValues = CodeValueListAll.Where(p => p.ColumnID == combineUd.ColumnId).ToList();
                //是否为空
                if (combineUd.IsMustInput && string.IsNullOrEmpty(combineUd.Value))
                {
                    data["ErrMsg"] = $"启用了组合自定义【{combineUd.ColumnName}】为必填，不能为空！";
                    data["ReturnID"] = -2;
                    return data;
                }
                //是否在该key的list中，没找到就为null
                var udCodeValue = udCodeValues.FirstOrDefault(r => r.CodeValue == combineUd.Value);
                if (udCodeValue == null && !string.IsNullOrEmpty(combineUd.Value))
                {
                    data["ErrMsg"] = $"组合自定义【{combineUd.ColumnName}】的值【{combineUd.Value}】不属于该自定义类型！";
                    data["ReturnID"] = -2;
                    return data;
                }

                //都通过之后，合法的值就赋值进database中要保存的字段
                if (udCodeValue != null && !string.IsNullOrEmpty(combineUd.Value))
                {
                    // Stores the code's id, not its text, under costom plus the last character of
                    // DataFieldName; a name ending in 3 writes costom3.
                    data["costom" + combineUd.DataFieldName.Substring(combineUd.DataFieldName.Length - 1, 1)] = udCodeValue.CodeValueId;
                }

            }

            foreach (var textUd in userDefine.TextUdList)
            {
                //是否为空
                if (textUd.IsMustInput && string.IsNullOrEmpty(textUd.Value))
                {
                    data["ErrMsg"] = $"启用了文本自定义【{textUd.ColumnName}】为必填，现在没有填写，请确认后重试！";
                    data["ReturnID"] = -2;
                    return data;
                }

                // Length is counted in characters: with DataLen 10, an 11-character value fails
                // and a 10-character one passes.
                if (!string.IsNullOrEmpty(textUd.Value) && textUd.Value.Length > textUd.DataLen)
                {
                    data["ErrMsg"] = $"文本自定义【{textUd.ColumnName}】的值【{textUd.Value}】超过最大长度【{textUd.DataLen.ToString()}】，请确认后重试！";
                    data["ReturnID"] = -2;
                    return data;
                }
                // Text values are written even when empty, under costom plus the last two
                // characters of DataFieldName, so a name ending in 05 writes costom05.
                data["costom" + textUd.DataFieldName.Substring(textUd.DataFieldName.Length - 2, 2)] = textUd.Value;
            }

            foreach (var numUd in userDefine.NumberUdList)
            {
                //是否为空
                if (numUd.IsMustInput && string.IsNullOrEmpty(numUd.Value))
                {
                    data["ErrMsg"] = $"启用了数字自定义【{numUd.ColumnName}】为必填，现在没有填写，请确认后重试！";
                    data["ReturnID"] = -2;
                    return data;
                }

                if (!string.IsNullOrEmpty(numUd.Value))
                {
                    // Accepts an optional minus, digits, then an optional dot and digits: -12, 3.
                    // and 3.50 pass; .5, +1 and 1e3 fail.
                    var regex = @"^-?\d+\.?\d*$";
                    if (!Regex.IsMatch(numUd.Value, regex))
                    {
                        data["ErrMsg"] = $"数字自定义【{numUd.ColumnName}】的值【{numUd.Value}】必须为数值类型！";
                        data["ReturnID"] = -2;
                        return data;
                    }
                    decimal numUdDe;
                    // The parsed decimal is what the range check compares.
                    if (!decimal.TryParse(numUd.Value, out numUdDe))
                    {
                        data["ErrMsg"] = $"数字自定义【{numUd.ColumnName}】的值【{numUd.Value}】必须为数值类型！";
                        data["ReturnID"] = -2;
                        return data;
                    }
                    // Both bounds are inclusive: with MinValue 0 and MaxValue 100, 100 passes and
                    // 100.01 fails.
                    if (numUdDe > numUd.MaxValue || numUdDe < numUd.MinValue)
                    {
                        data["ErrMsg"] = $"数字自定义【{numUd.ColumnName}】的值【{numUd.Value}】超出范围[{numUd.MaxValue},{numUd.MinValue}]！";
                        data["ReturnID"] = -2;
                        return data;
                    }
                    // Counts the digits after the dot: 1.12345678 has 8 and passes, 1.123456789
                    // has 9 and fails.
                    if (numUd.Value.IndexOf('.') >= 0 && numUd.Value.Substring(numUd.Value.IndexOf('.') + 1).Length > 8)
                    {
                        data["ErrMsg"] = $"数字自定义【{numUd.ColumnName}】的值【{numUd.Value}】不能超过最大小数位数（8位）！";
                        data["ReturnID"] = -2;
                        return data;
                    }

                    // Writes the original text, not the parsed decimal; unlike text columns, an
                    // empty optional number writes nothing.
                    data["costom" + numUd.DataFieldName.Substring(numUd.DataFieldName.Length - 2, 2)] = numUd.Value;
                }
            }
            data["ErrMsg"] = "";
            data["ReturnID"] = 0;
            return data;
        }

        /// <summary>
        /// Builds a UserDefine by cloning every column definition, so setting Value never touches
        /// the shared list. Each value is read from data by DataFieldName, with an empty string for
        /// a missing key. Columns whose DataTypeID is not 1, 2 or 3 are dropped.
        /// </summary>
        private UserDefine CustomDataIni(IHashObject data, int configModule)
        {
            var userDefine = new UserDefine();
            userDefine.ConfigModule = configModule;
            for (var i = 0; i < UserDefineColumnList.Count; i++)
            {
                var combineUd = UserDefineColumnList[i].Clone();
                //1组合，2文本，3数字
                if (combineUd.DataTypeID == 1)
                {
                    combineUd.Value = data.GetValue<string>(combineUd.DataFieldName, "");
                    userDefine.CombineUdList.Add(combineUd);
                }
                else if (combineUd.DataTypeID == 2)
                {
                    combineUd.Value = data.GetValue<string>(combineUd.DataFieldName, "");
                    userDefine.TextUdList.Add(combineUd);
                }
                else if (combineUd.DataTypeID == 3)
                {
                    combineUd.Value = data.GetValue<string>(combineUd.DataFieldName, "");
                    userDefine.NumberUdList.Add(combineUd);
                }
            }
            return userDefine;
        }

        /// <summary>
        /// Checks each row against columns by position, so the table's column order must match the
        /// list. Only the columns before the first IsUserDefine one are checked, or all columns if
        /// there is none. Checks go column by column: special characters, then length, then
        /// required. The first failure writes ErrMsg and stops that row, and rows that pass keep
        /// their ErrMsg unchanged. The table must have an ErrMsg column, and the same table is
        /// returned.
        /// </summary>
        public DataTable DataPreCheck(DataTable row, List<Column> columns)
        {
            var index = columns.FindIndex(col => col.IsUserDefine);
            if (index < 0)
            {
                index = columns.Count;
            }
            foreach (DataRow item in row.Rows)
            {
                for (var i = 0; i < index; i++)
                {
                    // Trimming comes before every check, so a cell of spaces counts as empty and
                    // surrounding spaces don't count toward length; a DBNull cell becomes an empty
                    // string.
                    var value = item.ItemArray[i].ToString().Trim();
                    var name = columns[i].Caption;
                    var maxLen = columns[i].MaxLength;
                    var isMustInput = columns[i].IsMustInput;
                    if (value.Contains(@"\") || value.Contains(@"[") || value.Contains(@"'") || value.Contains(@"<")
                        || value.Contains(@">") || value.Contains(@"×") || value.Contains(@"&") || value.Contains(@"]")
                        || value.Contains(@"%") || value.Contains("\""))
                    {
                        item["ErrMsg"] = $"验证失败：您录入的{name}中包含特殊字符[''\"\\<>×&]% ,不支持导入，请确认后重试！";
                        break;
                    }

                    if (maxLen.HasValue && value.Length > Convert.ToInt32(maxLen))
                    {
                        item["ErrMsg"] = $"验证失败：您录入的{name}的长度大于最大长度{maxLen.ToString()} ,不支持导入，请确认后重试！";
                        break;
                    }


                    if (isMustInput && string.IsNullOrEmpty(value))
                    {
                        item["ErrMsg"] = $"验证失败：{name}不能为空，请确认后重试！";
                        break;
                    }

                }
            }
            return row;
        }

    }


    /// <summary>
    /// One allowed code of a combo column: CodeValue is the text matched against input, CodeValueId
    /// is the value written, and ColumnID ties it to UserDefineColumn.ColumnId.
    /// </summary>
    public class CodeType
    {
        public string CodeValue { get; set; }
        public string CodeValueId { get; set; }
        public int ColumnID { get; set; }
    }

}
