/*
 * Loads account rows for a subject selector by building a parameterized SQL text query over
 * Ac_Bas_Account, joined to currency and unit names, and then fills a Content column listing the
 * check flags each row has. Query always filters on Sid and IsStop, then adds either a search on
 * the flags and the name, limited to rows whose SonNum is 0, or a browse of one parent level.
 * QueryExactly always returns null. SetQueryParams copies the flag, type and name fields into the
 * held parameters before the next Query.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using DbConnection = TelriDor.DbConnection.ConnectionUtils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using System.Text;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class SubjectSelectorDataProvider : MemoryDataProviderBase<SubjectSelectorPageParam>
    {
        public SubjectSelectorDataProvider(SubjectSelectorPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override System.Data.DataTable QueryExactly()
        {
            return null;
        }

        protected override DataTable Query()
        {
            SubjectSelectorPageParam param = queryParams;
            DataTable dt = null;
            StringBuilder sbSql = new StringBuilder();
            SqlDbParameters parameters = new SqlDbParameters();
            // Turns a flag into the 1 or 0 that the bit columns are compared with; each flag is
            // added only when it is true, so the value sent is always 1.
            Func<bool, int> getBool = e => e ? 1 : 0;
            // The inner select builds contentstr by joining a separator-prefixed label for each
            // set flag, and SUBSTRING from position 2 drops the leading separator to give Content.
            // The condition "where 1=1" lets every later condition start with "and".
            sbSql.AppendLine(@"select *,SUBSTRING(contentstr,2,LEN(contentstr)) as Content from (
select b.*,c.fullname as cfullname,u.fullname as ufullname,case  CheckBtype when 1 then '、往来单位' else '' end+ case CheckDepartment when 1 then '、部门' else '' end
+ case CheckEmployee when 1 then '、职员' else '' end+case CheckStock when 1 then '、仓库' else '' end +case CheckBrand when 1 then '、品牌' else '' end+case CheckStype when 1 then '、分支机构' else '' end + case CheckProject when 1 then '、项目' else '' end +case CheckPtype when 1 then '、商品' else '' end  as contentstr  from Ac_Bas_Account b
left join Ac_Currency c on b.ValidCid=c.cid left join Bas_PType_Unit u on b.UnitId=u.uid
)t where 1=1 ");
            #region 查询条件

            // A Sid of 0 is replaced by 2; any other value is used as given.
            int sid = param.Sid == 0 ? 2 : param.Sid;
            sbSql.AppendLine("and t.Sid=@Sid");
            parameters.Add("@Sid", sid);

            sbSql.AppendLine("and t.IsStop=0");
            #region 根据过滤条件查询
            // Any set flag, ValidQty, or a non-empty FullName switches to search mode; otherwise
            // the rows are browsed by TypeId.
            if (param.CheckBtype || param.CheckDepartment || param.CheckPtype || param.CheckStock
                || param.CheckEmployee || param.CheckProject || param.CheckBrand
                || param.CheckStype || param.ValidQty || !param.FullName.IsNullOrEmpty())
            {
                // A TypeId of "99999" skips the parent condition, so the search covers every
                // parent.
                if (param.TypeId != "99999")
                {
                    sbSql.AppendLine(" and t.ParId=@ParId");
                    parameters.Add("@ParId", param.TypeId);

                }
                if (param.CheckBtype)
                {
                    sbSql.AppendLine(" and t.CheckBtype=@CheckBtype");
                    parameters.Add("@CheckBtype", getBool(param.CheckBtype));
                }
                if (param.CheckDepartment)
                {
                    sbSql.AppendLine(" and t.CheckDepartment=@CheckDepartment");
                    parameters.Add("@CheckDepartment", getBool(param.CheckDepartment));
                }
                if (param.CheckPtype)
                {
                    sbSql.AppendLine(" and t.CheckPtype=@CheckPtype");
                    parameters.Add("@CheckPtype", getBool(param.CheckPtype));
                }
                if (param.CheckEmployee)
                {
                    sbSql.AppendLine(" and t.CheckEmployee=@CheckEmployee");
                    parameters.Add("@CheckEmployee", getBool(param.CheckEmployee));
                }
                if (param.CheckProject)
                {
                    sbSql.AppendLine(" and t.CheckProject=@CheckProject");
                    parameters.Add("@CheckProject", getBool(param.CheckProject));
                }
                if (param.CheckBrand)
                {
                    sbSql.AppendLine(" and t.CheckBrand=@CheckBrand");
                    parameters.Add("@CheckBrand", getBool(param.CheckBrand));
                }
                if (param.CheckStype)
                {
                    sbSql.AppendLine(" and t.CheckStype=@CheckStype");
                    parameters.Add("@CheckStype", getBool(param.CheckStype));
                }
                if (param.ValidQty)
                {
                    sbSql.AppendLine(" and t.ValidQty=@ValidQty");
                    parameters.Add("@ValidQty", getBool(param.ValidQty));
                }
                if (param.CheckStock)
                {
                    sbSql.AppendLine(" and t.CheckStock=@CheckStock");
                    parameters.Add("@CheckStock", getBool(param.CheckStock));
                }
                // A FullName made only of whitespace passes the outer test, which uses
                // IsNullOrEmpty, but adds no name condition here.
                if (!string.IsNullOrWhiteSpace(param.FullName))
                {
                    // Wraps the name in % wildcards, so "ab" matches any FullName, UserCode or
                    // PyCode that contains ab.
                    parameters.Add("@FullName", string.Format("%{0}%", param.FullName));
                    sbSql.AppendLine(@" and (t.FullName like @FullName 
                        or t.UserCode like @FullName
                        or t.PyCode like @FullName  )");

                }
                sbSql.AppendLine(" and t.SonNum=0");
            }
            else
            {
                if (param.TypeId == "99999")
                {
                    // With TypeId "99999" the browse lists rows with Leveal 1 and a ten-character
                    // TypeId instead of one parent's children.
                    sbSql.AppendLine(" and t.Leveal = 1 and len( t.TypeId)= 10");
                }
                else
                {
                    sbSql.AppendLine(" and t.ParId =@ParId ");
                    parameters.Add("@ParId", param.TypeId);
                }
            }

            #endregion

            #endregion

            #region 执行查询

            using (var dbContext = DbContextFactory.Create())
            {
                string sql = sbSql.ToString();
                // The SQL text is built only from fixed fragments, and every value taken from the
                // page parameters is passed as a parameter.
                dt = dbContext.QueryDataTable(sql, parameters, commandType: CommandType.Text);
            }

            #endregion

            #region 拼接标识后返回结果

            // A null or empty result is returned unchanged.
            if (dt == null || dt.Rows == null || dt.Rows.Count == 0)
            {
                return dt;
            }
            // Result stays empty and serves as the text for each unset flag.
            string Result = string.Empty;
            foreach (DataRow dr in dt.Rows)
            {
                string Str = string.Empty;

                // Rebuilds the same label list in C# in the same flag order as the SQL;
                // Convert.ToBoolean throws if a flag column holds DBNull.
                Str = (Convert.ToBoolean(dr["CheckBtype"]) ? "、往来单位" : Result)
                    + (Convert.ToBoolean(dr["CheckDepartment"]) ? "、部门" : Result)
                    + (Convert.ToBoolean(dr["CheckEmployee"]) ? "、职员" : Result)
                    + (Convert.ToBoolean(dr["CheckStock"]) ? "、仓库" : Result)
                    + (Convert.ToBoolean(dr["CheckBrand"]) ? "、品牌" : Result)
                    + (Convert.ToBoolean(dr["CheckStype"]) ? "、分支机构" : Result)
                    + (Convert.ToBoolean(dr["CheckProject"]) ? "、项目" : Result)
                    + (Convert.ToBoolean(dr["CheckPtype"]) ? "、商品" : Result);
                // Drops the leading separator. With no flags set, Str is empty and Content becomes
                // empty; with CheckStock and CheckPtype set, Content is their two labels with one
                // separator between them.
                dr["Content"] = Str.Length > 1 ? Str.Substring(1) : Result;
            }
            #endregion

            return dt;
        }

        /// <summary>
        /// A null ParId becomes empty. Sid, ValidQty and the other fields not listed here keep
        /// their earlier values.
        /// </summary>
        public override void SetQueryParams(SubjectSelectorPageParam queryParams)
        {
            this.queryParams.ParId = queryParams.ParId.AsEmptyIfNull();
            this.queryParams.CheckBrand = queryParams.CheckBrand;
            this.queryParams.CheckBtype = queryParams.CheckBtype;
            this.queryParams.CheckDepartment = queryParams.CheckDepartment;
            this.queryParams.CheckEmployee = queryParams.CheckEmployee;
            this.queryParams.CheckProject = queryParams.CheckProject;
            this.queryParams.CheckPtype = queryParams.CheckPtype;
            this.queryParams.CheckStock = queryParams.CheckStock;
            this.queryParams.CheckStype = queryParams.CheckStype;
            this.queryParams.Content = queryParams.Content;
            this.queryParams.Direction = queryParams.Direction;
            this.queryParams.TypeId = queryParams.TypeId;
            this.queryParams.FullName = queryParams.FullName;
        }

    }
}
