/*
 * Evaluates per-row report formulas over a DataTable and checks formula text before use.
 * CalcFormula applies each formula entity to every row: it gathers the row's values for the
 * columns the formula references and turns date and drop-down values into display text. Text is
 * quoted and numbers normalized before they and the entity's function mappings are substituted
 * into the expression. The expression runs through DataTable.Compute or, for IIF expressions,
 * through a computed column named exp1 that stays in the table. The result goes to
 * entity.DataField and, when present, to the column named DataField plus subfix.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor;
using TelriDor.Repository;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

namespace TelriDor.Web.CommonModules.Formula
{
    /// <summary>
    /// 计算公式托管类，当单元项需要以表达式计算时调用
    /// </summary>
    [IocServiceNamed("ComupteReportFormula")]
    public class ComupteReportFormula : IReportFormulaBase, ITransientDependency
    {
        /// <summary>
        /// 计算报表公式
        /// </summary>
        /// <param name="table">参与计算的表</param>
        public void CalcFormula(IList<ReportFormulaEntity> formulaEntity, DataTable table, Dictionary<string, ColumnDetail> columnData, string subfix)
        {

            // The stopwatch only feeds the console timing output at the end.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Each entity is applied to every row before the next entity starts, so a later
            // formula that references an earlier entity's DataField column reads the value just
            // written.
            foreach (ReportFormulaEntity entity in formulaEntity)
            {
                // Rows are visited from last to first; i is also used to read the exp1 computed
                // value for this same row.
                for (int i = table.Rows.Count - 1; i >= 0; i--)
                {
                    DataRow row = table.Rows[i];
                    try
                    {
                        // 表达式明细
                        string formula = entity.UDFormulaValue_After;
                        // An entity carrying an error message writes that message into every row
                        // instead of evaluating.
                        if (!string.IsNullOrEmpty(entity.ErrMsg))
                        {
                            row[entity.DataField] = entity.ErrMsg;
                            continue;
                        }

                        // Rebuilt for each row; maps each referenced column key to the literal
                        // text or number substituted into the formula, and a key repeated in
                        // entity.Detail is added only once.
                        Dictionary<string, object> detailValueDic = new Dictionary<string, object>();

                        bool isFortmula = false;
                        foreach (string columnKey in entity.Detail)
                        {
                            if (!detailValueDic.ContainsKey(columnKey))
                            {
                                object objValue = null;
                                // A referenced column missing from the table leaves objValue null,
                                // which later becomes the empty literal '' or, for a Decimal
                                // entity, 0.
                                DataColumn dc = row.Table.Columns[columnKey.toOriginalName()];
                                if (dc != null)
                                {
                                    objValue = row[columnKey.toOriginalName()];
                                    string dataType = dc.DataType.Name;

                                    try
                                    {
                                        // Conversion only happens for columns described in
                                        // columnData and for non-null values; DBNull falls through
                                        // to the rules below, where its ToString() is empty.
                                        if (columnData.ContainsKey(columnKey.toOriginalName()))
                                        {
                                            var column = columnData[columnKey.toOriginalName()];
                                            var formulaScriptType = column.ScriptTypeFullName;
                                            if (objValue != DBNull.Value)
                                            {
                                                if (formulaScriptType == "Sys.UI.Controls.DateColumn")
                                                {
                                                    objValue = Convert.ToDateTime(objValue).ToString("yyyy-MM-dd");
                                                }
                                                else if (formulaScriptType == "Sys.UI.Controls.DateTimeColumn")
                                                {
                                                    objValue = Convert.ToDateTime(objValue).ToString("yyyy-MM-dd HH:mm:ss");
                                                }
                                                else if (formulaScriptType == "Sys.UI.Controls.DropDownColumn")
                                                {
                                                    // The column's Propertys JSON supplies an items list
                                                    // and the names of its value and text fields; the
                                                    // stored value is replaced by the text of a matching
                                                    // item, and with no match the raw value stays.
                                                    var propertys = Newtonsoft.Json.JsonConvert.DeserializeObject<HashObject>(column.Propertys);
                                                    var dataitems = propertys.GetValue<object>("items").ToHashObjectList();
                                                    var dataValueField = propertys.GetValue<string>("dataValueField", "");
                                                    var dataTextField = propertys.GetValue<string>("dataTextField", "");

                                                    foreach (var item in dataitems)
                                                    {
                                                        if (item.GetValue<string>(dataValueField) == objValue.ToString())
                                                        {
                                                            objValue = item.GetValue<string>(dataTextField, "");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (System.Exception err)
                                    {
                                        // A failed conversion is only logged; objValue keeps
                                        // whatever value it had at that point.
                                        IocInstance.Log.Error(err);
                                    }
                                }

                                //判断是不是以0开头的文本串特殊成特殊处理
                                if (objValue != null && objValue.ToString() != "0" && objValue.ToString().StartsWith("0") && !objValue.ToString().StartsWith("0."))
                                {
                                    detailValueDic.Add(columnKey, "'" + objValue.ToString().Replace("'", "''") + "'");
                                    continue;
                                }

                                decimal decimalValue = 0;
                                if (decimal.TryParse(objValue?.ToString(),out decimalValue))
                                {
                                    // Formatting with 0.##### keeps at most five decimals and
                                    // drops trailing zeros, e.g. 1.500000 becomes 1.5 and
                                    // 2.1234567 becomes 2.12346.
                                    decimalValue = Convert.ToDecimal(decimalValue.ToString("0.#####"));
                                    detailValueDic.Add(columnKey, decimalValue);
                                }
                                else if(string.IsNullOrEmpty(objValue?.ToString())&&entity.DataType== DataType.Decimal.ToCompleteName())
                                {
                                    detailValueDic.Add(columnKey, 0);
                                }
                                else
                                {
                                    detailValueDic.Add(columnKey, "'" + objValue?.ToString()?.Replace("'", "''") + "'");
                                }
                            }
                        }

                        if (isFortmula)
                        {
                            continue;
                        }

                        // 表达式替换
                        formula = formula.toOriginalName();
                        // Substitution is plain string replacement in dictionary insertion order,
                        // followed by the entity's function name mappings.
                        foreach (KeyValuePair<string, object> pair in detailValueDic)
                        {
                            formula = formula.Replace(pair.Key, pair.Value.ToString());
                        }
                        foreach (KeyValuePair<string, string> functionPair in entity.FunctionDic)
                        {
                            formula = formula.Replace(functionPair.Key, functionPair.Value.ToString());
                        }

                        string compleStr = formula.toOriginalName().ConvertType();
                        object result;
                        // The IIF path is chosen regardless of letter case.
                        if (compleStr.Contains("IIF", System.StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                // The exp1 column is created once per table with the type named by
                                // entity.DataType, then its Expression is reassigned for each row;
                                // reading row i evaluates that expression against this row.
                                DataColumn exp1Column = table.Columns["exp1"];
                                //判断新增的表达式是不是已经存在
                                if (exp1Column == null)
                                {
                                    exp1Column = new DataColumn("exp1", System.Type.GetType(entity.DataType));
                                    table.Columns.Add(exp1Column);
                                }
                                exp1Column.Expression = compleStr;
                                result = table.Rows[i]["exp1"];
                            }
                            catch (System.Exception err)
                            {
                                //对iif（）处理时不要异常，否则会导致数据计算错误
                                result = table.Compute(compleStr, "");
                                // When the column path throws, the expression is evaluated with
                                // Compute over the whole table instead and the error is logged; if
                                // Compute also throws, the outer catch stores DBNull.
                                IocInstance.Log.Error(err);
                            }
                        }
                        else
                            result = table.Compute(compleStr, null);


                        // Example with DigitNum 2: a result of 3.14159 is stored as 3.14; an empty
                        // result or NaN stores DBNull, and an unparsable result stores 0.
                        if (entity.DataType == DataType.Decimal.ToCompleteName())
                        {
                            double d = 0.0;
                            if (string.IsNullOrEmpty(result.ToString()))
                            {
                                result = DBNull.Value;
                                row[entity.DataField] = DBNull.Value;
                            }
                            else if (result.ToString() == "NaN")
                            {
                                row[entity.DataField] = DBNull.Value;
                            }
                            else
                            {
                                if (double.TryParse(result.ToString(), out d))
                                {
                                    d = System.Math.Round(d, entity.DigitNum, System.MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    d = 0;
                                }

                                row[entity.DataField] = d;
                            }

                            //若同时存在差异字段，则对差异字段进行计算
                            if (table.Columns.Contains(entity.DataField + subfix))
                            {
                                // The companion column receives d, which stays 0 when the result
                                // was empty or NaN.
                                row[entity.DataField + subfix] = d;
                            }
                        }
                        else
                        {
                            row[entity.DataField] = result;
                            // For non-Decimal results the companion column is set to 0.
                            if (table.Columns.Contains(entity.DataField + subfix))
                            {
                                row[entity.DataField + subfix] = 0;
                            }
                        }
                    }
                    catch (System.Exception err)
                    {
                        // Any failure for this entity and row stores DBNull and moves on to the
                        // next row.
                        row[entity.DataField] = DBNull.Value;
                        IocInstance.Log.Error(err);
                    }
                }
            }

            stopwatch.Stop();
            // Prints the elapsed milliseconds and the seconds component of the elapsed time.
            System.Console.WriteLine("用时：" + stopwatch.ElapsedMilliseconds ?? "");
            System.Console.WriteLine(string.Format("{0}", stopwatch.Elapsed.Seconds));
        }

        /// <summary>
        /// 验证表达式合理性
        /// </summary>
        /// <returns></returns>
        public bool CheckFormualValid(IList<string> formulaColumnValueList, string formulaContext)
        {
            // A throwaway one-row table on which the expression is evaluated once; nothing from it
            // is returned.
            DataTable tableValue = new DataTable("Data");

            //没值会计算报错，创建了无意义的列
            DataColumn columnKey = tableValue.Columns.Add("ID", System.Type.GetType("System.Int32"));
            columnKey.AutoIncrement = true;     //设置新列的AutoIncrement属性为True
            columnKey.AutoIncrementSeed = 1;    //设置新列的自动增长起始数为1，常用为（1，1）
            columnKey.AutoIncrementStep = 1;    //设置新列的增长步长为1，常用为（1，1）
            columnKey.AllowDBNull = false;      //设置此列不允许为空

            // Every referenced column is created as decimal, repeats skipped, and set to 1 in the
            // single row, so the check exercises column names and syntax rather than real data,
            // and a division by a referenced column sees a non-zero divisor.
            foreach (var columnValue in formulaColumnValueList)
            {
                if (!tableValue.Columns.Contains(columnValue.toOriginalName()))
                {
                    tableValue.Columns.Add(columnValue.toOriginalName(), typeof(decimal));
                }
            }
            var newRow = tableValue.NewRow();
            foreach (var columnValue in formulaColumnValueList)
            {
                newRow[columnValue.toOriginalName()] = 1;
            }
            tableValue.Rows.Add(newRow);
            try
            {
                formulaContext = formulaContext.toOriginalName().ConvertType();
                // Only lowercase iif selects the computed-column path here; if assigning the
                // expression fails, Compute is tried, and a failure there reaches the outer catch.
                if (formulaContext.Contains("iif"))
                {
                    try
                    {
                        DataColumn myNewColumn = new DataColumn("exp1", typeof(string));
                        tableValue.Columns.Add(myNewColumn);
                        myNewColumn.Expression = formulaContext;
                    }
                    catch
                    {
                        tableValue.Compute(formulaContext, "");
                    }
                }
                else
                {
                    tableValue.Compute(formulaContext, null);
                }

                // Reaching here means the expression was accepted; any exception is logged and
                // reported as false.
                return true;
            }
            catch (System.Exception e)
            {
                IocInstance.Log.Error(e);
                return false;
            }
        }
    }
}
