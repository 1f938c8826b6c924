/*
 * Looks up account records by a batch of codes or full names and builds the standard Chinese error
 * texts that import checks report for a column value. GetAccountDictionary runs one query for the
 * whole batch and returns a dictionary, so callers can test each spreadsheet row by key without
 * querying again. The three message helpers only format text and touch no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Business.Import;
using Models;
using Ac.Model.System.Excel.Entity;

namespace Tallenex.Business.Import.Utilities
{
    public static class BasicsInfoUtilisNew
    {

        /// <summary>
        /// 获取科目字典
        /// </summary>
        /// <param name="values">编号数组</param>
        /// <param name="pattern">匹配模式</param>
        /// <returns>键值对字典：名称或编号为Key，科目模型为Value</returns>
        public static Dictionary<string, Ac_Bas_Account_Db> GetAccountDictionary(string[] values, MatchingPattern pattern)
        {
            // Null or empty input returns an empty dictionary without querying.
            if (values == null || values.Length == 0)
            {
                return new Dictionary<string, Ac_Bas_Account_Db>();
            }

            var accountList = DbManger.Queryable<Ac_Bas_Account_Db>()
                                      .Where(p => p.Sid == 2)
                                      .WhereIF(pattern == MatchingPattern.FullName, p => values.Contains(p.FullName))
                                      .WhereIF(pattern == MatchingPattern.UserCode, p => values.Contains(p.UserCode))
                                      .Select(p => p)
                                      .ToList();
            if (pattern == MatchingPattern.UserCode)
            {
                return accountList.ToDictionary(p => p.UserCode);
            }

            return accountList.ToDictionary(p => p.FullName);
        }



        /// <summary>
        /// 去除空值并去重
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private static string[] Distinct(string[] values)
        {
            return values.Where(p => p != "").Distinct().ToArray();
        }

        /// <summary>
        /// 获取不存在的消息提示
        /// </summary>
        /// <param name="tipColumnName"></param>
        /// <param name="columnValue"></param>
        /// <returns></returns>
        public static string GetNotExistMsg(string tipColumnName,string columnValue)
        {
            // For example, ("科目编号", "1001") gives "科目编号【1001】在系统里不存在".
            return $"{tipColumnName}【{columnValue}】在系统里不存在";
        }

        /// <summary>
        /// 获取存在父类的提示信息
        /// </summary>
        /// <param name="tipColumnName"></param>
        /// <param name="columnValue"></param>
        /// <returns></returns>
        public static string GetClassifyMsg(string tipColumnName,string columnValue)
        {
            return $"{tipColumnName}【{columnValue}】是父类";
        }

        /// <summary>
        /// 获取存在已停用的提示消息
        /// </summary>
        /// <param name="tipColumnName"></param>
        /// <param name="columnValue"></param>
        /// <returns></returns>
        public static string GetStopMsg(string tipColumnName, string columnValue)
        {
            return $"{tipColumnName}【{columnValue}】已停用";
        }



    }
}
