/*
 * Supplies the query-scheme list to a page script: Initialize puts the result of
 * BindQuerySchemeList into the script context under SchemeList. When QueryParams is missing, has
 * an EID of zero or less, or has a blank ReportName, a one-row placeholder table is built locally
 * instead of calling SchemeForReportService.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Data;
using System.Xml.Serialization;
using TelriDor.Web.BaseModules;

namespace TelriDor.Web.CommonModules.Scheme
{
    public class PageSchemeProvider : IPageSchemeProvider, ITransientDependency
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string IdentityID { get; set; }
        /// <summary>
        /// 请求方案列表的参数
        /// </summary>
        public SchemeDto QueryParams { get; set; }

        public void Initialize(ScriptContext context)
        {
            context["SchemeList"] = BindQuerySchemeList();//查看方案
        }
        /// <summary>
        /// 获取查询方案列表
        /// </summary>
        /// <returns></returns>
        private DataTable BindQuerySchemeList()
        {
            SchemeDto queryParams = QueryParams ?? new SchemeDto();
            if (queryParams.EID <= 0 || string.IsNullOrWhiteSpace(queryParams.ReportName))
            {
                // The placeholder holds a single row with queryplanid, queryplanname and
                // isdefault. Because queryplanid is typed string, the -1 assigned below is stored
                // as the text "-1".
                DataTable planTable = new DataTable
                {
                    Columns = {
                                   {"queryplanid",typeof(string)},
                                   {"queryplanname",typeof(string)},
                                   {"isdefault",typeof(short)}
                               }
                };
                DataRow dr = planTable.NewRow();
                dr["queryplanid"] = -1;
                dr["queryplanname"] = "请选择";
                dr["isdefault"] = 0;
                planTable.Rows.InsertAt(dr, 0);
                return planTable;
            }

            return SchemeForReportService.GetQueryScheme(QueryParams);
        }

    }
}
