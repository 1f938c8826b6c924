/*
 * Resolves a text cell from an imported spreadsheet row to the id of a base record (往来单位, 职员, 部门,
 * 商品, 结算方式 or 科目), or explains why it cannot be used. Each Process method builds one query that
 * matches the cell value against the full name or the user code, projects the first hit into a
 * BasicInfo, and passes it to Check. Check first fills in a default label through
 * SetTipColumnName, then tests in a fixed order: missing, parent with children, stopped. Only when
 * all three tests pass is the id written into the target's property, and the method returns an
 * empty string; otherwise it returns a Chinese error message.
 */
using System;
using Models;
using System.Linq;
using System.Linq.Expressions;
using Ac.Model.System.Excel;
using Ac.Model.System.Excel.Entity;

namespace Tallenex.Business.Import
{
    /// <summary>
    /// 基础资料信息（往来单位，职员，部门，商品，结算方式）
    /// </summary>
    public static class BasicsInfoUtilis
    {
        /// <summary>
        /// 往来单位
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="target">对象</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        /// <returns></returns>
        public static string ProcessBtype<T>(this T target, string columnValue, MatchingPattern pattern, Expression<Func<T, int>> propertyLambda, string tipColumnName = null)
        {
            // WhereIF adds its predicate only when its condition is true, so FullName compares
            // fullname and UserCode compares usercode. First yields the first matching row as a
            // BasicInfo, or null when nothing matches, and Check reports null as not existing. The
            // other Process methods follow this same flow with a different table and id column.
            return Check(DbManger.Queryable<S3_Bas_BType_Db>()
                      .WhereIF(pattern == MatchingPattern.FullName, p => p.fullname == columnValue)
                      .WhereIF(pattern == MatchingPattern.UserCode, p => p.usercode == columnValue)
                      .Select(p => new BasicInfo { Id = p.bid, Sonnum = p.sonnum, Stop = p.deleted }).First(),
                      target, columnValue, pattern, propertyLambda, BasType.Btype, ref tipColumnName);
        }

        /// <summary>
        /// 职员
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="target">对象</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        /// <returns></returns>
        public static string ProcessEtype<T>(this T target, string columnValue, MatchingPattern pattern, Expression<Func<T, int>> propertyLambda, string tipColumnName = null)
        {
            // Same lookup against the employee table; the resolved eid is written through
            // propertyLambda, and the label defaults to 职员名称 or 职员编号.
            return Check(DbManger.Queryable<S3_Bas_Employee_Db>()
                      .WhereIF(pattern == MatchingPattern.FullName, p => p.fullname == columnValue)
                      .WhereIF(pattern == MatchingPattern.UserCode, p => p.usercode == columnValue)
                      .Select(p => new BasicInfo { Id = p.eid, Sonnum = p.sonnum, Stop = p.deleted }).First(),
                      target, columnValue, pattern, propertyLambda, BasType.Etype, ref tipColumnName);
        }

        /// <summary>
        /// 职员（按职员Id）：该Id须是存在、非父类、未停用的职员
        /// </summary>
        /// <param name="eid">职员Id</param>
        /// <param name="tipColumnName">提示的名称</param>
        public static string ProcessEtype(int eid, string tipColumnName)
        {
            // Checks an employee already known by id rather than by cell text; it writes to no
            // object, uses tipColumnName exactly as given, and puts the id's decimal text in place
            // of the cell value in its messages.
            BasicInfo obj = DbManger.Queryable<S3_Bas_Employee_Db>()
                      .Where(p => p.eid == eid)
                      .Select(p => new BasicInfo { Id = p.eid, Sonnum = p.sonnum, Stop = p.deleted }).First();
            if (obj == null)
            {
                return GetNotExistMsg(tipColumnName, eid.ToString());
            }
            // Sonnum above zero marks a record that has children; this test runs before the
            // stopped test, so a stopped parent is reported as a parent.
            if (obj.Sonnum > 0)
            {
                return GetClassifyMsg(tipColumnName, eid.ToString());
            }
            if (obj.Stop)
            {
                return GetStopMsg(tipColumnName, eid.ToString());
            }
            // An empty string means the id is usable, the same convention the other Process
            // methods follow.
            return string.Empty;
        }

        /// <summary>
        /// 部门
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="target">对象</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        /// <returns></returns>
        public static string ProcessDtype<T>(this T target, string columnValue, MatchingPattern pattern, Expression<Func<T, int>> propertyLambda, string tipColumnName = null)
        {
            // Department lookup; did is the id written into the target.
            return Check(DbManger.Queryable<S3_Bas_Department_Db>()
                      .WhereIF(pattern == MatchingPattern.FullName, p => p.fullname == columnValue)
                      .WhereIF(pattern == MatchingPattern.UserCode, p => p.usercode == columnValue)
                      .Select(p => new BasicInfo { Id = p.did, Sonnum = p.sonnum, Stop = p.deleted }).First(),
                      target, columnValue, pattern, propertyLambda, BasType.Dtype, ref tipColumnName);
        }

        /// <summary>
        /// 商品
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="target">对象</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        /// <returns></returns>
        public static string ProcessPtype<T>(this T target, string columnValue, MatchingPattern pattern, Expression<Func<T, int>> propertyLambda, string tipColumnName = null)
        {
            // Product lookup; pid is the id written into the target.
            return Check(DbManger.Queryable<S3_Bas_PType_Db>()
                      .WhereIF(pattern == MatchingPattern.FullName, p => p.fullname == columnValue)
                      .WhereIF(pattern == MatchingPattern.UserCode, p => p.usercode == columnValue)
                      .Select(p => new BasicInfo { Id = p.pid, Sonnum = p.sonnum, Stop = p.deleted }).First(),
                      target, columnValue, pattern, propertyLambda, BasType.Ptype, ref tipColumnName);
        }

        /// <summary>
        /// 结算方式
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="target">对象</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        /// <returns></returns>
        public static string ProcessSettlementType<T>(this T target, string columnValue, MatchingPattern pattern, Expression<Func<T, long>> propertyLambda, string tipColumnName = null)
        {
            // Settlement types have a long id column, so the projection fills LongId instead of Id
            // and sets no Sonnum, and the call binds to the Check overload that takes a long
            // property expression.
            return Check(DbManger.Queryable<Ac_Bas_Simple_Db>()
                              .WhereIF(pattern == MatchingPattern.FullName, p => p.FullName == columnValue)
                              .WhereIF(pattern == MatchingPattern.UserCode, p => p.UserCode == columnValue)
                              .Select(p => new BasicInfo { LongId = p.Id, Stop = p.IsStop }).First(),
                      target, columnValue, pattern, propertyLambda, BasType.SettlementType, ref tipColumnName);
        }

        /// <summary>
        /// 科目
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="target">对象</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        /// <returns></returns>
        public static string ProcessAccount<T>(this T target, string columnValue, MatchingPattern pattern, Expression<Func<T, int>> propertyLambda, string tipColumnName = null)
        {
            // Only rows whose Sid equals 2 are searched, in addition to the name or code filter.
            return Check(DbManger.Queryable<Ac_Bas_Account_Db>()
                      .Where(p => p.Sid == 2)
                      .WhereIF(pattern == MatchingPattern.FullName, p => p.FullName == columnValue)
                      .WhereIF(pattern == MatchingPattern.UserCode, p => p.UserCode == columnValue)
                      .Select(p => new BasicInfo { Id = p.Id, Sonnum = p.SonNum, Stop = p.IsStop }).First(),
                      target, columnValue, pattern, propertyLambda, BasType.Atype, ref tipColumnName);
        }

        /// <summary>
        /// 匹配信息
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">基础信息</param>
        /// <param name="target">对象</param>
        /// <param name="columnValue">A1的值</param>
        /// <param name="pattern">匹配模式</param>
        /// <param name="propertyLambda">属性表达式</param>
        /// <param name="basType">基础类型</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        private static string Check<T>(BasicInfo obj, T target, string columnValue, MatchingPattern pattern, Expression<Func<T, int>> propertyLambda, BasType basType, ref string tipColumnName)
        {
            // Runs before the null check so every returned message carries a label; the ref
            // changes only this call's copy of tipColumnName. Example: pattern UserCode, basType
            // Btype, no label given and cell A01 produce 往来单位编号【A01】在系统里不存在.
            SetTipColumnName(pattern, basType, ref tipColumnName);
            if (obj == null)
            {
                return GetNotExistMsg(tipColumnName, columnValue);
            }
            // The first failing test is returned, so each call reports at most one problem for a
            // cell.
            if (obj.Sonnum > 0)
            {
                return GetClassifyMsg(tipColumnName, columnValue);
            }
            if (obj.Stop) //停用
            {
                return GetStopMsg(tipColumnName, columnValue);
            }
            // The target changes only after all tests pass; on any failure its property keeps its
            // previous value.
            target.SetPropertyValue(propertyLambda, obj.Id);
            return string.Empty;
        }

        /// <summary>
        /// Same rule chain as the int overload, but it writes LongId into a long property;
        /// ProcessSettlementType calls it with a projection that leaves Sonnum unset.
        /// </summary>
        private static string Check<T>(BasicInfo obj, T target, string columnValue, MatchingPattern pattern, Expression<Func<T, long>> propertyLambda, BasType basType, ref string tipColumnName)
        {
            SetTipColumnName(pattern, basType, ref tipColumnName);
            if (obj == null)
            {
                return GetNotExistMsg(tipColumnName, columnValue);
            }
            if (obj.Sonnum > 0)
            {
                return GetClassifyMsg(tipColumnName, columnValue);
            }
            if (obj.Stop) //停用
            {
                return GetStopMsg(tipColumnName, columnValue);
            }
            target.SetPropertyValue(propertyLambda, obj.LongId);
            return string.Empty;
        }

        /// <summary>
        /// 设置提示的单元格名称
        /// </summary>
        /// <param name="pattern">模式</param>
        /// <param name="basicName">类型</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        private static void SetTipColumnName(MatchingPattern pattern, string basicName, ref string tipColumnName)
        {
            // A supplied label is kept; otherwise basicName is joined with 编号 for UserCode and
            // with 名称 for any other pattern.
            if (tipColumnName.IsNullOrEmpty())
            {
                tipColumnName = $"{basicName}{(pattern == MatchingPattern.UserCode ? "编号" : "名称")}";
            }
        }

        /// <summary>
        /// 设置提示的单元格名称
        /// </summary>
        /// <param name="pattern">模式</param>
        /// <param name="basType">类型</param>
        /// <param name="tipColumnName">提示的单元格名称</param>
        private static void SetTipColumnName(MatchingPattern pattern, BasType basType, ref string tipColumnName)
        {
            if (tipColumnName.IsNullOrEmpty())
            {
                // Maps each BasType to its display name; the mapping runs only when no label was
                // supplied, so an unlisted BasType throws only in that case.
                string basicName = string.Empty;
                if (basType == BasType.Btype)
                {
                    basicName = "往来单位";
                }
                else if (basType == BasType.Etype)
                {
                    basicName = "职员";
                }
                else if (basType == BasType.Dtype)
                {
                    basicName = "部门";
                }
                else if (basType == BasType.Ptype)
                {
                    basicName = "商品";
                }
                else if (basType == BasType.SettlementType)
                {
                    basicName = "结算方式";
                }
                else if (basType == BasType.Atype)
                {
                    basicName = "科目";
                }
                else
                {
                    //未匹配到BasType类型
                    throw new Exception("未匹配到BasType类型");
                }

                // Example: pattern FullName with Ptype gives 商品名称.
                tipColumnName = $"{basicName}{(pattern == MatchingPattern.UserCode ? "编号" : "名称")}";
            }
        }

        /// <summary>
        /// 在系统里未找到
        /// </summary>
        /// <param name="tipColumnName">单元格名称</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <returns></returns>
        public static string GetNotExistMsg(string tipColumnName, string columnValue)
        {
            // Produces text such as 部门名称【Sales】在系统里不存在, with the cell value placed inside 【】.
            return $"{tipColumnName}【{columnValue}】在系统里不存在";
        }

        /// <summary>
        /// 是父类
        /// </summary>
        /// <param name="tipColumnName">单元格名称</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <returns></returns>
        public static string GetClassifyMsg(string tipColumnName, string columnValue)
        {
            // Used when the matched record has children, meaning Sonnum is above zero.
            return $"{tipColumnName}【{columnValue}】是父类";
        }

        /// <summary>
        /// 已经停用
        /// </summary>
        /// <param name="tipColumnName">单元格名称</param>
        /// <param name="columnValue">单元格中字符串</param>
        /// <returns></returns>
        public static string GetStopMsg(string tipColumnName, string columnValue)
        {
            // Used when the record's stop flag is set; the queries read this flag from deleted or
            // IsStop.
            return $"{tipColumnName}【{columnValue}】已停用";
        }
    }
}
