/*
 * Returns up to four account suggestions for a drop-down. It always keeps accounts with Sid 2,
 * SonNum 0 and not stopped, then optionally narrows them by the typed text in one of four match
 * modes, and maps the rows to DTOs. The DropDownService base class supplies the calls that read
 * and save a per-user query type.
 */
using Galbenia.Web.Ajax;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Web.Core.Selecter
{
    public class AccountDropDownService : DropDownService
    {
        [Galbenia.Web.Ajax.WebMethod]
        public List<Ac_Bas_Account_Dto> QueryData(Ac_Bas_Account_Dto queryParams, int queryType)
        {
            SqlSugar.Expressionable<Ac_Bas_Account_Db> expr = new SqlSugar.Expressionable<Ac_Bas_Account_Db>();
            expr.And(p => p.Sid == 2 && p.SonNum == 0 && p.IsStop == false);//只查询体现系统收付账户

            // Blank or whitespace-only text skips text filtering, and so does a queryType outside
            // 0 to 3, so the result is then just the first four rows of the fixed filter.
            if (!queryParams.FullName.IsNullOrWhiteSpace())
            {
                // Each mode tests the same text against FullName, UserCode and PyCode joined by
                // OR, and adds that to the fixed filter with AND. For example, "ab" in mode 0
                // matches a FullName of "Cab".
                if (queryType == 0)//模糊查询
                {
                    expr.And(p => p.FullName.Contains(queryParams.FullName) || p.UserCode.Contains(queryParams.FullName) || p.PyCode.Contains(queryParams.FullName));
                }
                else if (queryType == 1)//精确查询 
                {
                    expr.And(p => p.FullName == queryParams.FullName || p.UserCode == queryParams.FullName || p.PyCode == queryParams.FullName);
                }
                else if (queryType == 2)//头部匹配搜索
                {
                    expr.And(p => SqlSugar.SqlFunc.StartsWith(p.FullName, queryParams.FullName) || SqlSugar.SqlFunc.StartsWith(p.UserCode, queryParams.FullName) || SqlSugar.SqlFunc.StartsWith(p.PyCode, queryParams.FullName));
                }
                else if (queryType == 3)//尾部匹配搜索
                {
                    expr.And(p => SqlSugar.SqlFunc.EndsWith(p.FullName, queryParams.FullName) || SqlSugar.SqlFunc.EndsWith(p.UserCode, queryParams.FullName) || SqlSugar.SqlFunc.EndsWith(p.PyCode, queryParams.FullName));
                }
            }

            // Page 1 with page size 4 means at most four rows are returned, ordered by lowest
            // UserCode first.
            var res = DbManger.Queryable<Ac_Bas_Account_Db>().Where(expr.ToExpression()).OrderBy(it => it.UserCode).ToPageList(1, 4);
            return res.MappingList<Ac_Bas_Account_Dto>();
        }

    }
}
