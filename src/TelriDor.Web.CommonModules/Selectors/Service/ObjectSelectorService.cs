/*
 * Looks up an account row whose name or codes contain the typed filter, using inline SQL rather
 * than a stored procedure. The inner query joins each account to its currency and unit names and
 * builds a readable list of the Check* flags that are set. The outer query keeps accounts with sid
 * 2 whose FullName, UserCode or PyCode matches. As in the other selectors, a table comes back only
 * when exactly one account matches.
 */
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.Selectors.Service
{
    /// <summary>
    /// 项目选择器
    /// </summary>
    public class ObjectSelectorService : WebService
    {
        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(""); }
        }

        /// <summary>
        /// 精确查找项目
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable QueryExactly(HashObject queryParams)
        {
            // GetValue with the default "" treats a missing filter key the same as an empty one:
            // no query runs and the result is null.
            if (!string.IsNullOrEmpty(queryParams.GetValue<string>("filter", "")))
            {
                SqlDbParameters parameters = new SqlDbParameters();

                parameters.Add("@Flag", 40);
                // The filter is wrapped in % on both sides, so the LIKE below matches it anywhere
                // in the field. For example, filter 'ab' matches 'xaby'.
                parameters.Add("@FullName", "%" + queryParams.GetValue<string>("filter", "") + "%");

                parameters.Add("@OperatorId", SessionManager.EID);

                // @sid is fixed to 2 and limits the accounts to rows whose sid column equals 2.
                parameters.Add("@sid", 2);

                using (IDbContext dbContext = this.DbContextFactory.Create())
                {
                    // For each Check* column equal to 1, contentstr gets '、' plus a label
                    // appended. SUBSTRING from position 2 then drops the leading separator.
                    // Example: CheckBtype = 1 and CheckStock = 1 give '、往来单位、仓库', so Content is
                    // '往来单位、仓库'. Because currency and unit come from left joins, an account
                    // without them still appears, with a null cfullname or ufullname.
                    string strSql = @"select *,SUBSTRING(contentstr, 2, LEN(contentstr)) as Content from(
   select b.*, c.fullname as cfullname, u.fullname as ufullname,case  CheckBtype when 1 then '、往来单位' else '' end + case CheckDepartment when 1 then '、部门' else '' end
   + case CheckEmployee when 1 then '、职员' else '' end +case CheckStock when 1 then '、仓库' else '' end +case CheckBrand when 1 then '、品牌' else '' end +case CheckStype when 1 then '、分支机构' else '' end + case CheckProject when 1 then '、项目' else '' end +case CheckPtype when 1 then '、商品' else '' end as contentstr  from Ac_Bas_Account b
    left
                                                                                                                                                                                                                                                                                                                     join Ac_Currency c on b.ValidCid = c.cid left
                                                                                                                                                                                                                                                                                                                     join Bas_PType_Unit u on b.UnitId = u.uid
   )t where t.sid = @sid ";



                    // The filter reaches SQL Server only as the @FullName parameter value; it
                    // never becomes part of the SQL text.
                    strSql += @" and (t.FullName like @FullName 
                        or t.UserCode like @FullName
                        or t.PyCode like @FullName  )";


                    DataTable dt = dbContext.QueryDataTable(strSql, parameters);

                    // This is a contains search, so a short filter often hits several accounts and
                    // then yields null.
                    if (dt.Rows.Count == 1)
                    {
                        return dt;
                    }
                }
            }
            return null;

        }
    }
}
