/*
 * Checks a DTO against its page's column configuration and records an error when a required
 * column's bound property holds an empty value. Validate loads the page's LimitColumn list from
 * ColumnInfoCache, keeps the IsRequire entries, and passes them to ValidateTarget along with a
 * reflected property table from GetMemberCache. ValidateTarget resolves each column to a property,
 * either directly or along a dotted path through ValidateMoreLayer. ValidateSingleLayer applies
 * the emptiness rules and walks collections row by row, and AddError tags grid rows when a row
 * index is known. Checking stops once tempErrors reports an error.
 */
using TelriDor.Web.Config.BaseInfoCache.Column;
using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Common.Validation
{
    /// <summary>
    /// SaveExpressCMPInPut attaches it to a DTO through the Validator attribute.
    /// </summary>
    public class ColumnConfigValidator : ValidatorBase
    {
        /// <summary>
        /// Keyed by Type.FullName and shared by all instances. Reads happen without a lock, and new
        /// tables are built under a lock on the dictionary itself.
        /// </summary>
        protected static ConcurrentDictionary<string, IList<ColumnEntityFiled>> typeCache = new ConcurrentDictionary<string, IList<ColumnEntityFiled>>();
        public override List<ValidationResult> Validate(object target)
        {
            // A null target returns null rather than an empty list.
            if (target == null)
            {
                return null;
            }

            var result = new List<ValidationResult>();
            var dto = target as IColumnLimitDto;

            // There is no page ID to look columns up by, so the target gets a single error with an
            // empty member name.
            if (dto == null)
            {
                result.AddError("实体错误，必须实现ColumnLimitDto基类！", "");

                return result;
            }

            // Columns come from the page named by the DTO. SaveExpressCMPInPut, for example,
            // supplies "Express".
            var columnConfig = ColumnInfoCache.GetData(dto.ColumnLimitPageID, "0");

            //收集获取必须设置项
            var mustColumn = columnConfig.Where(a => a.IsRequire);

            // With no required columns this returns null before any reflection is done.
            if (mustColumn.Count() <= 0)
            {
                return null;
            }

            var targetType = target.GetType();

            var targetTypeTable = GetMemberCache(targetType);

            ValidateTarget(target, targetTypeTable, mustColumn, result);

            result.HasError();

            return result;
        }

        private void ValidateTarget(object target, IList<ColumnEntityFiled> targetTypeTable, IEnumerable<LimitColumn> column, List<ValidationResult> tempErrors)
        {
            foreach (var item in column)
            {
                // If ValidateDataField is blank, ColumnDataField is lowercased and compared with
                // lowercased property names. An explicit ValidateDataField is matched exactly and
                // may be a dotted path. For example, ColumnDataField "FullName" with no
                // ValidateDataField becomes "fullname" and finds the FullName property.
                var validatefield = string.IsNullOrWhiteSpace(item.ValidateDataField) ? item.ColumnDataField.ToLower() : item.ValidateDataField;
                var toLow = string.IsNullOrWhiteSpace(item.ValidateDataField) ? true : false;

                if (!string.IsNullOrWhiteSpace(validatefield))
                {
                    var validatefields = validatefield.Split('.');

                    if (validatefields.Length == 1)
                    {
                        var field = FindMemberFiled(targetTypeTable, toLow, validatefields[0]);

                        // A column that names no existing property is skipped without an error.
                        if (field == null) continue;

                        ValidateSingleLayer(target, field, item, tempErrors);

                        // The first column that produces an error ends the loop, so later required
                        // columns are not checked.
                        if (!tempErrors.HasError()) continue;

                        break;
                    }
                    else
                    {
                        ValidateMoreLayer(target, targetTypeTable, item, tempErrors, validatefields);

                        if (!tempErrors.HasError()) continue;
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// A rowIndex of -1 means the value is not inside a collection, and AddError then reports a
        /// plain member error instead of a grid row error.
        /// </summary>
        private void ValidateSingleLayer(object target, ColumnEntityFiled filed, LimitColumn item, List<ValidationResult> tempErrors, int rowIndex = -1)
        {
            //判断当前对象是否集合对象
            if (target is IEnumerable)
            {
                // Rows are numbered from 1: the pre-increment below turns 0 into 1 for the first
                // child. A nested collection receives the running index, so counting continues
                // rather than restarting.
                if (rowIndex == -1) rowIndex = 0;

                foreach (var child in (IEnumerable)target)
                {
                    ValidateSingleLayer(child, filed, item, tempErrors, ++rowIndex);
                    if (tempErrors.HasError())
                    {
                        //.2022.03.16集合数据由于没有关联界面所以只要发现一个就提示
                        break;
                    }
                }

                return;
            }

            //获取值
            var value = filed.FiledInfo.GetValue(target);

            var error = item.ColumnName + "不能为空";
          
            // A configured default value counts as empty, as does a null value. It is compared by
            // ToString.
            if (!string.IsNullOrWhiteSpace(item.DefaultValue))
            {
                //2022.01.25   增加数据必须对比 默认值
                if (value == null || value.ToString() == item.DefaultValue)
                {
                    AddError(item, error, tempErrors, rowIndex);
                    return;
                }
            }
            else {
                //如果当前类型默认值相等则表示失败
                if (value == filed.DefaultValue)
                {
                    AddError(item, error, tempErrors, rowIndex);
                    return;
                }
                //如果允许为null,且数据等于null则直接表示失败
                if (filed.IsNullValue && value == null)
                {
                    AddError(item, error, tempErrors, rowIndex);
                    return;
                }
                //如果是字符串则并且不为null则，只允许非null或者字符不空！
                if (value != null)
                {
                    // Strings are judged by whitespace or by equality with the field default and
                    // return either way. Other types go on to the numeric check.
                    var valueType = value.GetType();
                    if (valueType == typeof(string))
                    {
                        //如果是字符串则并且不为null则，
                        if ((value is string && string.IsNullOrWhiteSpace((string)value)) || value.Equals(filed.DefaultValue))
                        {
                            AddError(item, error, tempErrors, rowIndex);
                            return;
                        }

                        return;
                    }
                    else
                    {
                        //处理Int类型数据按照-1进行控制
                        if ((valueType == typeof(int) && (int)value <= -1) || (valueType == typeof(long) && (long)value <= -1))
                        {

                            AddError(item, error, tempErrors, rowIndex);
                            return;
                        }
                        else if (value.Equals(filed.DefaultValue))
                        {
                            AddError(item, error, tempErrors, rowIndex);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks a dotted path one segment at a time with exact name matching. A segment that has a
        /// child table replaces target and targetTypeTable with the property's value and nested
        /// table. A segment without one is validated on the current target. For "Detail.Code",
        /// Detail's value becomes the target and Code is checked on it, row by row if Detail is a
        /// list. A missing segment or a null intermediate value ends the walk without error.
        /// </summary>
        private void ValidateMoreLayer(object target, IList<ColumnEntityFiled> targetTypeTable, LimitColumn item, List<ValidationResult> tempErrors, string[] validatefields)
        {
            foreach (var validate in validatefields)
            {
                //找到对应的表
                var field = FindMemberFiled(targetTypeTable, false, validate);

                if (field == null || target == null) return;

                if (field.Child == null)
                {
                    ValidateSingleLayer(target, field, item, tempErrors);
                    if (tempErrors.HasError())
                    {
                        return;
                    }
                }
                else
                {
                    targetTypeTable = field.Child;
                    target = field.FiledInfo.GetValue(target);
                }
            }
        }

        /// <summary>
        /// Only top-level types are stored, because nested types are built with isAddCache false.
        /// Recursive calls take the same lock again, which Monitor permits on the same thread.
        /// </summary>
        private IList<ColumnEntityFiled> GetMemberCache(Type type, bool isAddCache = true)
        {
            IList<ColumnEntityFiled> result = null;

            typeCache.TryGetValue(type.FullName, out result);

            if (result == null)
            {
                //线程锁
                lock (typeCache)
                {
                    typeCache.TryGetValue(type.FullName, out result);

                    if (result == null)
                    {

                        var properties = type.GetProperties();

                        result = new List<ColumnEntityFiled>();

                        //根据属性创建值类型
                        foreach (var item in properties)
                        {
                            var tempField = new ColumnEntityFiled { DataFiled = item.Name, FiledInfo = item };
                            //如果属性可以允许为null，则设置该属性
                            if (item.PropertyType.FullName.IndexOf("System.Nullable")>-1)
                            {
                                tempField.IsNullValue = true;
                                tempField.DefaultValue = Activator.CreateInstance(item.PropertyType.GenericTypeArguments[0]);
                            }
                            else if (item.PropertyType.IsValueType)
                            {
                                tempField.DefaultValue = Activator.CreateInstance(item.PropertyType);
                            }
                            else
                            {
                                tempField.DefaultValue = null;
                                //如果是引用类型列
                                //若null和string排除在外
                                //如果带有IsList
                                if (item.PropertyType.GetInterface("IEnumerable") != null && item.PropertyType.IsGenericType && item.PropertyType != typeof(string))
                                {
                                    tempField.IsList = true;
                                    tempField.Child = GetMemberCache(item.PropertyType.GetGenericArguments()[0], false);
                                }//排除字符串
                                else if (item.PropertyType.IsClass && item.PropertyType != typeof(string))
                                {
                                    tempField.Child = GetMemberCache(item.PropertyType, false);
                                }
                            }

                            result.Add(tempField);
                        }


                        if (isAddCache)
                        {
                            typeCache.TryAdd(type.FullName, result);
                        }

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With isToLower, only the property names are lowercased, so dataFiled must already be
        /// lowercase. The first match wins.
        /// </summary>
        private ColumnEntityFiled FindMemberFiled(IEnumerable<ColumnEntityFiled> source, bool isToLower, string dataFiled)
        {
            ColumnEntityFiled result = null;

            if (isToLower)
            {
                result = source.FirstOrDefault(a => a.DataFiled.ToLower() == dataFiled);
            }
            else
            {
                result = source.FirstOrDefault(a => a.DataFiled == dataFiled);
            }

            return result;
        }

        /// <summary>
        /// Row errors carry GridConfigID, the 1-based row and ColumnDataField so a grid can point
        /// at the cell. Otherwise the error is keyed by ColumnDataField alone.
        /// </summary>
        private void AddError(LimitColumn item, string error, List<ValidationResult> tempErrors, int rowIndex)
        {
            if (rowIndex > -1)
            {
                tempErrors.AddError(new GridIDBinderValidationResult(item.GridConfigID, rowIndex, error, new[] { item.ColumnDataField }));
                return;
            }

            tempErrors.AddError(error, item.ColumnDataField);
        }
    }

    /// <summary>
    /// One reflected property: its name and PropertyInfo, the default treated as empty, whether it
    /// is Nullable&lt;T&gt;, and a nested property table for class or generic collection types.
    /// </summary>
    public class ColumnEntityFiled
    {
        public string DataFiled { get; set; }
        public IList<ColumnEntityFiled> Child { get; set; }
        public bool IsList { get; set; }
        public bool IsNullValue { get; set; }
        public PropertyInfo FiledInfo { get; set; }
        public object DefaultValue { get; set; }
    }
}
