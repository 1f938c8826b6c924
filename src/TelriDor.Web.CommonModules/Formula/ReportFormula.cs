/*
 * Loads the formula definitions for one report key from the database and applies them to a result
 * DataTable. The constructor resolves a database context factory and a formula calculator chosen
 * by configuration, and then runs Web_GetReportFormula. When the procedure returns three tables,
 * it builds one ReportFormulaEntity per formula with that formula's referenced columns and
 * optional error message. BindReportFormulaData must run its steps in order: add the result
 * columns, rewrite aggregate calls into placeholders with helper column names, add and fill those
 * helper columns, evaluate the formulas, and store the column sums in the session.
 */
using Galbenia.Dependency;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelriDor.Web.CommonModules.Formula
{
    internal static class extend
    {
        /// <summary>
        /// 去除变量上的中括号
        /// </summary>
        /// <param name="stringName"></param>
        /// <returns></returns>
        public static string toOriginalName(this string stringName)
        {
            // Full-width brackets mark a variable in formula text, so "【数量】" becomes "数量".
            return stringName.Replace("【", "").Replace("】", "");
        }
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // A null source yields a lifted null comparison, which is false.
            return source?.IndexOf(toCheck, comp) >= 0;
        }

        public static string ConvertType(this string compute)
        {
            var replaceS = new Dictionary<string, string>() {
                {
                    "string","System.String"
                },
                {
                    "int","System.Int32"
                },
                {
                    "decimal","System.Decimal"
                },
                {
                    "notin"," not in "
                },
                {
                    "and"," and "
                },
                {
                    "or"," or "
                }
            };
            // Replacement runs only when the text mentions convert or iif. Each key is matched as
            // a case-insensitive regex anywhere in the text, not only as a whole word.
            if (compute.Contains("convert", StringComparison.OrdinalIgnoreCase) || compute.Contains("iif", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var keyValuePair in replaceS)
                {
                    compute = Regex.Replace(compute, keyValuePair.Key, keyValuePair.Value, RegexOptions.IgnoreCase);
                }
            }
            return compute;
        }

        public static string ToCompleteName(this DataType c)
        {
            // For example, Decimal gives "System.Decimal", which is the form stored in
            // ReportFormulaEntity.DataType.
            return "System." + c.ToString();
        }
    }




    public class ReportFormula : WebService
    {
        public ReportFormula(string KeyId, Dictionary<string, ColumnDetail> columnData)
        {
            this.KeyId = KeyId;
            this.DbContextFacotry = Manger.Resolve<TelriDor.DbConnection.IDbContextFactory>();
            // The calculator implementation is resolved by the name configured in
            // ReportFormulaVersionName.
            ReportFormulaBase = Manger.Resolve<IReportFormulaBase>(TelriDor.Web.Config.UserConfigSetting.ReportFormulaVersionName);
            this.columnData = columnData;
            using (var dbContext = this.DbContextFacotry.Create())
            {
                var parameter = new DbConnection.SqlDbParameters();
                parameter.Add("@KeyId", KeyId);
                var result = dbContext.ExecuteProcedureEx("Web_GetReportFormula", parameter);
                // Any other result shape leaves formulaEntity empty, and binding then adds and
                // computes nothing.
                if (result != null && result.Length == 3)
                {
                    IniReportFormula(result);
                }
            }
        }
        #region 全局变量
        /// <summary>
        /// 求和正则表达式
        /// </summary>
        private const string pattern = @"(sum|count|avg|min|max)+\(.+?\)";
        /// <summary>
        /// 数据库工程
        /// </summary>
        protected DbConnection.IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// This calculator performs the per-row evaluation in BindFormulaFields.
        /// </summary>
        protected IReportFormulaBase ReportFormulaBase { get; }
        /// <summary>
        /// 公式实体
        /// </summary>
        private IList<ReportFormulaEntity> formulaEntity = new List<ReportFormulaEntity>();
        /// <summary>
        /// 函数表达式中替换字符,主要为了区分实际字段，后缀在下面定义，记得换
        /// </summary>
        private string subfix = "_instead";
        /// <summary>
        /// 函数列名
        /// </summary>
        private IList<string> newColumn = new List<string>();
        /// <summary>
        /// ioc
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;
        /// <summary>
        /// 主键ID，就是界面上的FullName
        /// </summary>
        private string KeyId;
        /// <summary>
        /// 公式计算表
        /// </summary>
        private DataTable table;
        /// <summary>
        /// UI column details keyed by column name. The calculator uses them to format dates and
        /// dropdown values before evaluating.
        /// </summary>
        private readonly Dictionary<string, ColumnDetail> columnData;

        #endregion

        /// <summary>
        /// 初始化报表公式
        /// </summary>
        /// <param name="result"></param>
        private void IniReportFormula(DataTable[] result)
        {
            /** 
     * 获取DataTable对应的数据
     * 主要是根据公式表，将公式表的数据从上到下加载
     **/
            //公式表
            DataTable dtFormula = result[2];
            //公式字段表
            DataTable dtFormulaColumn = result[1];
            //公式错误结果表
            DataTable dtFormulaErrMsg = result[0];
            //遍历公式表
            for (int i = 0; i <= dtFormula.Rows.Count - 1; i++)
            {
                ReportFormulaEntity reportFormula = new ReportFormulaEntity();
                //循环公式表
                DataRow row = dtFormula.Rows[i];
                reportFormula.DataField = row["DataField"].ToString();
                reportFormula.UDFormulaValue = row["UDFormulaValue"].ToString();
                // DigitNum sets the number of decimal places for decimal results, and ShowSum set
                // to 1 turns on summing in DoSum.
                reportFormula.DigitNum = Convert.ToInt16(row["DigitNum"]);
                reportFormula.ShowSum = Convert.ToInt16(row["ShowSum"]);
                reportFormula.DataType = row["DataType"].ToString();
                //循环公式字段表
                var columnList = dtFormulaColumn.Select(string.Format("DataField='{0}'", reportFormula.DataField.Replace("'", "''")));
                // The referenced columns are the FormulaColumnValue entries of the rows whose
                // DataField matches. Single quotes are doubled because the name sits inside a
                // DataTable.Select filter literal.
                foreach (DataRow dtColumn in columnList)
                {
                    reportFormula.Detail.Add(dtColumn["FormulaColumnValue"].ToString());
                }
                //自定义公式错误信息
                DataRow[] filterRows = dtFormulaErrMsg.Select(string.Format("DataField='{0}'", reportFormula.DataField.Replace("'", "''")));
                if (filterRows.Length >= 1)
                {
                    // Only the first matching message row is used.
                    reportFormula.ErrMsg = filterRows[0]["Message"].ToString();
                }
                //添加
                formulaEntity.Add(reportFormula);
            }

        }
        /// <summary>
        /// 绑定所有结果
        /// </summary>
        public void BindReportFormulaData(DataTable table)
        {
            /** 
                * 绑定报表公式
                * 说明：根据公式表格，进行公式计算
                * 1.拓展table
                * 2.公式解析
                **/
            if (table == null) return;
            //拓展字段
            if (table.Columns.Count <= 0) return;
            // The table is kept in a field because every later step works on it in place.
            this.table = table;
            ExpandReportFormula();
            //函数处理
            FunctionDeal();
            //创建函数字段
            CreateFunctionColumn();
            //初始化函数字段值
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                // The helper columns are filled before evaluation so the aggregate placeholders
                // have their data.
                IniFunctionColumnValue(table.Rows[i]);
            }
            //绑定计算字段
            BindFormulaFields();
            //求和操作
            DoSum();
        }
        /// <summary>
        /// 求和
        /// </summary>
        private void DoSum()
        {
            // Only formulas with ShowSum set to 1 and a decimal type whose column exists are
            // summed. If Compute fails, for example because every cell is DBNull, the error is
            // logged and 0 is stored.
            Dictionary<string, double> sumDic = new Dictionary<string, double>();
            foreach (var entity in formulaEntity)
            {
                //获取开启求和的列
                if (entity.ShowSum == 1 && entity.DataType == DataType.Decimal.ToCompleteName() && table.Columns.Contains(entity.DataField))
                {
                    string expression = string.Format("SUM({0})", entity.DataField);
                    double value = 0;
                    try
                    {
                        value = Convert.ToDouble(table.Compute(expression, ""));

                    }
                    catch (Exception ex)
                    {
                        IocInstance.Log.Error(ex);
                    }
                    sumDic.Add(entity.DataField, value);
                }
            }
            // The sums are stored per report key so that other requests in the same session can
            // read them.
            Session[KeyId + "ReportFormulaSummary"] = sumDic;

        }
        /// <summary>
        /// 以后的虚拟列肯定不会存在数据库，故获取实体赋值公式需要的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetOriginalColumnName(string name)
        {
            // For example, "【数量_instead】" becomes "数量".
            return (name.Replace(subfix, "")).toOriginalName();
        }
        /// <summary>
        /// 初始化添加函数值
        /// </summary>
        /// <param name="newRow"></param>
        private void IniFunctionColumnValue(DataRow newRow)
        {
            foreach (string columnName in newColumn)
            {
                //获取原始名称，主要是为了获取值
                var tempColumnName = GetOriginalColumnName(columnName);
                object val = null;
                if (newRow.Table.Columns.Contains(tempColumnName))
                {
                    val = newRow[tempColumnName];
                }
                decimal result = 0;
                if (decimal.TryParse(val?.ToString(), out result))
                {
                    // Each helper column gets the numeric value of its source column. A missing
                    // source column or a value that is not numeric gives 0.
                    newRow[columnName.toOriginalName()] = result;
                }
                else
                {
                    newRow[columnName.toOriginalName()] = 0;
                }
            }
        }
        /// <summary>
        /// 创建函数字段
        /// </summary>
        private void CreateFunctionColumn()
        {
            foreach (ReportFormulaEntity entity in formulaEntity)
            {
                foreach (var cname in entity.FunctionDetail)
                {
                    // One decimal column is added per helper name. Only the names created here go
                    // into newColumn, so helper columns that already existed are not refilled.
                    if (!table.Columns.Contains(cname.toOriginalName()))
                    {
                        Type type = Type.GetType("System.Decimal");
                        DataColumn column = new DataColumn(cname.toOriginalName(), type);
                        table.Columns.Add(column);
                        newColumn.Add(cname);
                    }
                }
            }
        }
        /// <summary>
        /// 函数处理
        /// </summary>
        private void FunctionDeal()
        {
            // Each sum, count, avg, min or max call is replaced by a $i$ placeholder, and its
            // argument is renamed to a helper column. For example, "sum(【数量】)*2" becomes "$0$*2",
            // FunctionDic maps "$0$" to "sum(【数量_instead】)", and FunctionDetail gets
            // "【数量_instead】". The lazy match ends at the first closing parenthesis.
            Regex regex = new System.Text.RegularExpressions.Regex(pattern, RegexOptions.IgnoreCase);
            foreach (var entity in formulaEntity)
            {
                var functionStr = entity.UDFormulaValue;
                var matches = regex.Matches(functionStr);
                for (var i = 0; i < matches.Count; i++)
                {
                    //src:search  $1$  rel:search   $0$
                    var src = matches[i].Value;
                    var rel = "$" + i + "$";
                    functionStr = functionStr.Replace(src, rel);
                    //function replace
                    var search = Regex.Match(src, @"\((.*)\)").Groups[1].Value.Trim();
                    var replace = GetInsteadName(search);
                    src = src.Replace(search, replace);
                    //将替换后的表达式放进字典
                    entity.FunctionDic.Add(rel, src);
                    entity.FunctionDetail.Add(replace);
                }
                entity.UDFormulaValue_After = functionStr;
            }
        }
        /// <summary>
        /// 获取替换名字 key to 【key_instead】
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetInsteadName(string name)
        {
            // The suffix is placed inside the closing bracket: "【数量】" becomes "【数量_instead】".
            return (name.Replace("】", "") + subfix) + "】";
        }
        /// <summary>
        /// 绑定表格公式字段
        /// </summary>
        private void BindFormulaFields()
        {
            // subfix is passed along so the calculator can also write to the twin column
            // DataField+subfix.
            ReportFormulaBase.CalcFormula(formulaEntity, table, columnData, subfix);
        }
        /// <summary>
        /// 扩展表结构
        /// </summary>
        private void ExpandReportFormula()
        {
            if (table == null) return;

            //拓展字段
            if (table.Columns.Count <= 0) return;
            foreach (var entity in formulaEntity)
            {
                if (!table.Columns.Contains(entity.DataField))
                {
                    // The column type comes from the full type name in DataType, such as
                    // "System.Decimal". Columns that already exist keep their own type.
                    Type type = Type.GetType(entity.DataType);
                    DataColumn column = new DataColumn(entity.DataField, type);
                    table.Columns.Add(column);
                }
            }
        }

    }

    /// <summary>
    /// 报表公式对象映射
    /// </summary>
    public class ReportFormulaEntity
    {
        /// <summary>
        /// 公式明细
        /// </summary>
        public IList<string> Detail { get; set; } = new List<string>();
        /// <summary>
        /// This is the result column that the formula writes to.
        /// </summary>
        public string DataField { get; set; }
        public int Type { get; set; }
        public string UDFormulaValue { get; set; }
        /// <summary>
        /// 替换后的公式
        /// </summary>
        public string UDFormulaValue_After { get; set; }
        /// <summary>
        /// 小数点
        /// </summary>
        public int DigitNum { get; set; }
        /// <summary>
        /// A value of 1 includes this column in the session sums built by DoSum.
        /// </summary>
        public int ShowSum { get; set; }
        /// <summary>
        /// This holds a full .NET type name. It is compared with ToCompleteName results and passed
        /// to Type.GetType.
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; } = "";

        /// <summary>
        /// 函数详情，放的是需要分割的列名
        /// </summary>
        public IList<string> FunctionDetail { get; set; } = new List<string>();
        /// <summary>
        /// 函数字典，放的是公式和替换的
        /// </summary>
        public Dictionary<string, string> FunctionDic { get; set; } = new Dictionary<string, string>();
    }
}
