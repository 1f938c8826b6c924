/*
 * Evaluates per-row report formulas as JavaScript with the Jint engine and writes the results into
 * DataTable cells. GetEngien builds an engine with helper functions such as abs, round, iin, like
 * and dateadd registered as globals. CalcFormula uses one engine for all formulas and rows. For
 * each row it binds every column a formula references: names containing Chinese characters are
 * substituted into the formula text, and other names become engine variables. It then wraps the
 * formula in a function and stores the typed result. CheckFormualValid wraps a formula the same
 * way with every variable set to 1 and reports whether it runs without an exception.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.FrameWorks;
using Jint;
using Jint.Native;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelriDor.Web.CommonModules.Formula
{ 
    /// <summary>
    /// The class is registered under this name so the IoC container can resolve it by name.
    /// </summary>
    [IocServiceNamed("JsReportFormula")]
    public class JsReportFormula : IReportFormulaBase,ITransientDependency  
    {
        /// <summary>
        /// Each helper takes object parameters, so any JavaScript value can be passed in; the
        /// helpers parse or stringify their arguments themselves.
        /// </summary>
        private Engine GetEngien() {
            var engine = new Engine()
            .SetValue("abs", new Func<object, decimal>(abs))
            .SetValue("round", new Func<object, object, decimal>(round))
            .SetValue("iin", new Func<object, object, bool>(iin))
            .SetValue("notin", new Func<object, object, bool>(notin))
            .SetValue("like", new Func<object, object, bool>(like))
            .SetValue("notlike", new Func<object, object, bool>(notlike))
            .SetValue("numeric", new Func<object, decimal>(numeric))
            .SetValue("dateadd", new Func<object, object, object, string>(dateadd))
            .SetValue("datesubtract", new Func<object, object, object, string>(datesubtract))
            .SetValue("parseInt", new Func<object, int>(parseInt));
            return engine;
        }
        /// <summary>
        /// Each entity needs UDFormulaValue_After to be filled in; ReportFormula does this in
        /// FunctionDeal before it calls this method. subfix names the optional twin column
        /// DataField+subfix, which also receives a value.
        /// </summary>
        public void CalcFormula(IList<ReportFormulaEntity> formulaEntity, DataTable table, Dictionary<string, ColumnDetail> columnData, string subfix)
        {
            // Globals set for earlier rows or formulas stay defined in this shared engine. Each
            // row rebinds only the variables listed in its own formula's Detail.
            var engine = GetEngien();
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            foreach (ReportFormulaEntity entity in formulaEntity)
            {
                //从下往上计算，便于维护
                for (var j = table.Rows.Count - 1; j >= 0; j--)
                {
                    DataRow row = table.Rows[j];
                    try
                    {
                        string value = entity.UDFormulaValue_After;
                        // A configured error message replaces evaluation, and the same text is
                        // written into every row.
                        if (!string.IsNullOrEmpty(entity.ErrMsg))
                        {
                            row[entity.DataField] = entity.ErrMsg;
                            continue;
                        }
                        // Keys are the formula variable names from Detail, and a repeated name is
                        // bound only once.
                        Dictionary<string, object> varList = new Dictionary<string, dynamic>();
                        foreach (var s in entity.Detail)
                        {
                            if (!varList.ContainsKey(s))
                            {
                                Object val = null;
                                // Detail names may carry 【】 brackets, which are stripped to find
                                // the column. When no column matches, val stays null.
                                DataColumn dataColumn = row.Table.Columns[s.toOriginalName()];
                                if (dataColumn != null)
                                {
                                    val = row[s.toOriginalName()];
                                    var columnType = dataColumn.DataType.Name;
                                    try
                                    {
                                        //根据控件类型区分
                                        if (columnData.ContainsKey(s.toOriginalName()))
                                        {
                                            var colDetail = columnData[s.toOriginalName()];
                                            var uiTypeName = colDetail.ScriptTypeFullName;
                                            // The value is changed into what the user sees: dates
                                            // become yyyy-MM-dd, date-times keep the time, and
                                            // dropdown values become their display text. DBNull
                                            // cells are left as they are.
                                            if (val != DBNull.Value)
                                            {
                                                if (uiTypeName == "Sys.UI.Controls.DateColumn")
                                                {
                                                    val = Convert.ToDateTime(val).ToString("yyyy-MM-dd");
                                                }
                                                else if (uiTypeName == "Sys.UI.Controls.DateTimeColumn")
                                                {
                                                    val = Convert.ToDateTime(val).ToString("yyyy-MM-dd HH:mm:ss");
                                                }
                                                else if (uiTypeName == "Sys.UI.Controls.DropDownColumn")
                                                {
                                                    // The column's Propertys JSON holds an items list
                                                    // plus the names of its text and value fields.
                                                    // Values are compared as strings, and when several
                                                    // items match, the last one wins. For example, with
                                                    // an item whose value is "1" and whose text is
                                                    // "Yes", a cell value of 1 becomes "Yes".
                                                    var propertyValue = JsonConvert.DeserializeObject<HashObject>(colDetail.Propertys);
                                                    var items = propertyValue.GetValue<object>("items").ToHashObjectList();
                                                    var dataTextField = propertyValue.GetValue<string>("dataTextField", "");
                                                    var dataValueField = propertyValue.GetValue<string>("dataValueField", "");
                                                    foreach (var item in items)
                                                    {

                                                        if (item.GetValue<string>(dataValueField) == val.ToString())
                                                        {
                                                            val = item.GetValue<string>(dataTextField, "");
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                    }
                                    catch (Exception ex)
                                    {
                                        // A formatting failure is only logged, and the raw cell
                                        // value is used.
                                        IocInstance.Log.Error(ex);
                                    }
                                }

                                //判断是否为“001”等带有0 开头为字符串的数据
                                if (val != null && val.ToString() != "0" && val.ToString().StartsWith("0") && !val.ToString().StartsWith("0."))
                                {
                                    // Text such as "001" is kept as a string so its leading zeros
                                    // survive. "0" and values such as "0.5" fall through to number
                                    // parsing.
                                    varList.Add(s, val);
                                }
                                else
                                {

                                    decimal number = 0;
                                    // Numeric text becomes a decimal. A null or empty value, which
                                    // includes DBNull, becomes 0 in a decimal formula. Any other
                                    // value is passed on unchanged.
                                    if (decimal.TryParse(val?.ToString(), out number))
                                    {
                                        varList.Add(s, number);
                                    }
                                    else if (string.IsNullOrEmpty(val?.ToString()) && entity.DataType == DataType.Decimal.ToCompleteName())
                                    {
                                        varList.Add(s, 0);

                                    }
                                    else
                                    {
                                        varList.Add(s, val);
                                    }
                                }
                                
                            }
                        }
                        //清除【原始字段】，目前已经添加【wa_in】表替换字段
                        value = value.toOriginalName();
                        foreach (KeyValuePair <string,object> temp in varList)
                        {
                            if (Regex.IsMatch(temp.Key, @"[\u4e00-\u9fa5]"))
                            {
                                // A value with any non-digit character is inserted as a
                                // single-quoted JavaScript string with its backslashes and quotes
                                // escaped. For example, 12.5 becomes '12.5' because of the dot,
                                // while 125 is inserted bare. The replacement is a plain substring
                                // replace of the key.
                                if (Regex.IsMatch(temp.Value.ToString(), @"\D"))
                                {
                                    value = value.Replace(temp.Key, "\'" + temp.Value.ToString().Replace("\\", "\\\\").Replace("\'", "\\\'") + "\'");
                                }//数字
                                else
                                {
                                    value = value.Replace(temp.Key, temp.Value.ToString());
                                }
                            }
                            else
                            {
                                // A null value, which occurs when the column is missing, is bound
                                // as 0 for decimal formulas and as an empty string otherwise.
                                if (temp.Value == null)
                                {
                                    if (entity.DataType == DataType.Decimal.ToCompleteName())
                                    {
                                        engine.SetValue(temp.Key, 0);
                                    }
                                    else
                                    {
                                        engine.SetValue(temp.Key, "");
                                    }
                                }
                                else
                                {
                                    engine.SetValue(temp.Key, temp.Value);
                                }
                            }
                        }
                        // A formula without the word "if" is treated as a single expression, so
                        // "a+b" becomes " return a+b". A formula that uses if must contain its own
                        // return statements.
                        if (!Regex.IsMatch(value, @"\bif\b"))
                        {
                            value = " return " + value;
                        }
                        // The script defines zte on the global object, which turns 0 into an empty
                        // string. It then places the formula inside formulaEvaluate, and the call
                        // to that function supplies the completion value.
                        var scriptCode =
                            @"
                        this.zte =   function (value) { return value == 0 ?'':value;}; 

                        function formulaEvaluate(){";
                        scriptCode = scriptCode + value;
                        scriptCode = scriptCode + " }; formulaEvaluate();";
                        // The completion value is turned into text, so a missing result arrives as
                        // "undefined" and a failed number as "NaN".
                        object result = engine.Execute(scriptCode).GetCompletionValue().ToString();
                        // Decimal results are handled here. Empty, "NaN" and "undefined" store
                        // DBNull. Any other result is parsed as a double and rounded half away
                        // from zero to DigitNum places, so 1.25 with DigitNum 1 is stored as 1.3.
                        // Text that cannot be parsed is stored as 0.
                        if (entity.DataType == DataType.Decimal.ToCompleteName())
                        {
                            double re = 0;

                            if (string.IsNullOrEmpty(result.ToString()))
                            {
                                result = DBNull.Value;
                                row[entity.DataField] = DBNull.Value;
                            }
                            else if (result.ToString() == "NaN" || result.ToString() == "undefined")
                            {
                                row[entity.DataField] = DBNull.Value;
                            }
                            else
                            {
                                //保留小数点
                                if (double.TryParse(result.ToString(), out re))
                                {
                                    re = Math.Round(re, entity.DigitNum, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    re = 0;
                                }

                                row[entity.DataField] = re;
                            }
                            // The twin column receives the same number. When the main cell was set
                            // to DBNull, re is still 0, so the twin column gets 0.
                            if (table.Columns.Contains(entity.DataField + subfix))
                            {
                                row[entity.DataField + subfix] = re;
                            }


                        }
                        else
                        {
                            // For non-decimal formulas, "NaN", "undefined" and "null" become
                            // DBNull, any other text is stored as it is, and the twin column is
                            // always set to 0.
                            if (result.ToString() == "NaN" || result.ToString() == "undefined" || result.ToString() == "null")
                            {
                                row[entity.DataField] = DBNull.Value;
                            }
                            else
                            {
                                row[entity.DataField] = result;
                            }
                            if (table.Columns.Contains(entity.DataField + subfix))
                            {
                                row[entity.DataField + subfix] = 0;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception affects only this cell, which is cleared and logged; the
                        // loop then moves on to the next row.
                        row[entity.DataField] = DBNull.Value;
                        IocInstance.Log.Error(ex);
                    }
                }
            }

            sw.Stop();
            // Elapsed.Seconds is only the seconds component of the elapsed time (0 to 59), not the
            // total time.
            IocInstance.Log.Error($"用时:{sw.Elapsed.Seconds}");
        }


        //校验公式是否可用
        public bool CheckFormualValid(IList<string> formulaColumnValueList, string formulaContext)
        {
            // A fresh engine is used, so values bound during earlier calculations do not affect
            // the check.
            Engine engine = GetEngien();
            foreach (var s in formulaColumnValueList)
            {
                if (Regex.IsMatch(s, @"[\u4e00-\u9fa5]"))
                {
                    // The bracket-free name is replaced by the literal 1 in the formula text,
                    // while CalcFormula replaces the name exactly as it is stored.
                    formulaContext = formulaContext.Replace(s.toOriginalName(), "1");

                }
                else
                {
                    engine.SetValue(s.toOriginalName(), 1);
                }
            }
            // Unlike CalcFormula, no return is added, so this check only tests whether the script
            // parses and runs. It does not test what the script yields.
            var value = formulaContext;
            var scriptCode =
                @"
             this.zte =   function (value) { return value == 0 ?'':value;}; 
            function formulaEvaluate(){";
            scriptCode = scriptCode + value;
            scriptCode = scriptCode + " }; formulaEvaluate();";
            try
            {
                // The result is discarded; only whether Execute throws an exception decides the
                // answer.
                var result = engine.Execute(scriptCode).GetCompletionValue().ToString();
                return true;
            }
            catch (Exception ex)
            {
                // The generated script is logged with the exception so the failing formula can be
                // seen.
                IocInstance.Log.Error(ex +" "+ scriptCode);
                return false;
            }
           

        }

        #region 函数
        /// <summary>
        /// 绝对值函数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal abs(Object value)
        {
            decimal result = 0;
            // Non-numeric input returns 0. The "0.#####" format rounds to at most five decimal
            // places, so abs(-1.234567) returns 1.23457.
            if (decimal.TryParse(value?.ToString(), out result))
            {
                if (result < 0)
                {
                    return -Convert.ToDecimal(result.ToString("0.#####"));
                }
                return Convert.ToDecimal(result.ToString("0.#####"));
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// 截取小数点，保留X位小时（四舍五入）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static decimal round(Object value, Object x)
        {
            decimal result = 0;
            int x1 = 0;
            var resultDouble = decimal.TryParse(value?.ToString(), out result);
            var xint = int.TryParse(x?.ToString(), out x1);

            // A value or place count that cannot be parsed gives 0. The value is first cut to five
            // decimal places, so round(1.234567, 6) returns 1.23457.
            if (resultDouble && xint)
            {
                // Math.Round on decimal rounds half away from zero here, like the formula result;
                // 2.5 with 0 places gives 3. A place count above 28 throws.
                return Math.Round(Convert.ToDecimal(result.ToString("0.#####")), Convert.ToInt16(x1), MidpointRounding.AwayFromZero);
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// in
        /// </summary>
        /// <param name="value"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static bool iin(Object value, Object x)
        {
            // value is a comma-separated list, and x must equal one entry exactly, ignoring case.
            // So iin("A,b", "B") is true, but iin("a, b", "b") is false because of the space.
            if (value == null || x == null) return false;
            var valueList = value.ToString().ToLower().Split(',').ToList();
            if (valueList.IndexOf(x.ToString().ToLower()) >= 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        ///not in
        /// </summary>
        /// <param name="value"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static bool notin(Object value, Object x)
        {
            // This is the negation of iin, except that a null argument gives true.
            if (value == null || x == null) return true;
            var valueList = value.ToString().ToLower().Split(',').ToList();
            if (valueList.IndexOf(x.ToString().ToLower()) < 0)
            {
                return true;
            }
            return false;
        }

        public static bool like(Object value, Object x)
        {
            // The order is reversed from iin: this checks whether value occurs inside x. The
            // comparison is case-sensitive, so like("ab", "xabc") is true.
            if (value == null || x == null) return false;
            if (x.ToString().IndexOf(value.ToString()) >= 0)
            {
                return true;
            }
            return false;
        }
        public static bool notlike(Object value, Object x)
        {
            // This is the negation of like, and a null argument gives true.
            if (value == null || x == null) return true;
            if (x.ToString().IndexOf(value.ToString()) < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 转成数值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal numeric(Object value)
        {
            decimal result = 0;
            // Text that cannot be parsed gives 0 rather than NaN.
            if (decimal.TryParse(value?.ToString(), out result))
            {
                return result;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// 向下取整
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int parseInt(Object value)
        {
            decimal result = 0;
            if (decimal.TryParse(value?.ToString(), out result))
            {

                // Convert.ToInt32 rounds to the nearest integer, and halves go to the even number.
                // Subtracting 1 whenever it rounded up gives the floor: 2.7 becomes 3 and then 2,
                // -2.3 becomes -2 and then -3, and 2.5 becomes 2.
                var i = Convert.ToInt32(result);
                if (i > result)
                {
                    i = i - 1;
                }
                return i;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 修改日期
        /// </summary>
        /// <param name="date"></param>
        /// <param name="n"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string dateadd(Object date, Object n, Object type)
        {
            // A null or empty date gives an empty string. A whole-number date is read as an OLE
            // Automation day serial.
            if (date == null || string.IsNullOrEmpty(date.ToString()) || n == null || type == null) return "";
            int days = 0;
            if (int.TryParse(date?.ToString(), out days))
            {
                date = DateTime.FromOADate(days);
            }
            int x = 0;
            var xint = int.TryParse(n?.ToString(), out x);
            DateTime dtDate;
            // The units are "d", "m" and "y", and they are case-sensitive. An unknown unit returns
            // the date reformatted but not shifted. A date or count that cannot be parsed returns
            // the input text as it is.
            if (DateTime.TryParse(date.ToString(), out dtDate))
            {
                if (xint)
                {
                    if (type.ToString() == "d")
                    {
                        dtDate=dtDate.AddDays(x);
                    }
                    else if (type.ToString() == "m")
                    {
                        dtDate=dtDate.AddMonths(x);
                    }
                    else if (type.ToString() == "y")
                    {
                        dtDate=dtDate.AddYears(x);
                    }
                    return dtDate.ToString("yyyy-MM-dd");
                }
            }
            return date.ToString();
        }
        /// <summary>
        /// 减少日期
        /// </summary>
        /// <param name="date"></param>
        /// <param name="n"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string datesubtract(Object date, Object n, Object type)
        {
            // This has the same rules as dateadd, but the count is subtracted.
            if (date == null || string.IsNullOrEmpty(date.ToString()) || n == null || type == null) return "";
            int days = 0;
            if (int.TryParse(date?.ToString(), out days))
            {
                date = DateTime.FromOADate(days);
            }
            int x = 0;
            var xint = int.TryParse(n?.ToString(), out x);
            DateTime dtDate;
            if (DateTime.TryParse(date.ToString(), out dtDate))
            {
                if (xint)
                {
                    if (type.ToString() == "d")
                    {
                        dtDate = dtDate.AddDays(-x);
                    }
                    else if (type.ToString() == "m")
                    {
                        dtDate = dtDate.AddMonths(-x);
                    }
                    else if (type.ToString() == "y")
                    {
                        dtDate = dtDate.AddYears(-x);
                    }
                    return dtDate.ToString("yyyy-MM-dd");
                }
            }
            return date.ToString();
        }
        #endregion
    }




    public class Items
    {
        public string value { get; set; }

        public string text { get; set; }
    }
}
