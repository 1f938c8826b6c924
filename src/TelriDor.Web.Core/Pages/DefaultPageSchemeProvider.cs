/*
 * Supplies a page with its list of saved query plans: Initialize stores a DataTable under the key
 * SchemeList in the script context, built from QueryParams' EID and ReportName, so QueryParams
 * should be set first. With invalid parameters the table holds only a placeholder row. Otherwise
 * plans are read from Sys_QueryPlan_index, and a placeholder row is put first unless the first
 * plan read is a default. The two abstract parameter classes join a list of custom conditions into
 * one pipe-separated string.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Core.Pages
{
    public class DefaultPageSchemeProvider : IPageSchemeProvider
    {
        public DefaultPageSchemeProvider() { }

        public string IdentityID { get; set; }
        public SchemeDto QueryParams { get; set; }

        public void Initialize(ScriptContext context)
        {
            context["SchemeList"] = BindQuerySchemeList();
        }

        /// <summary>
        /// When EID is 0 or negative, or ReportName is null, empty or whitespace, this returns a
        /// placeholder-only table with the same three columns, so the page still gets a usable
        /// table; otherwise it queries the database.
        /// </summary>
        private DataTable BindQuerySchemeList()
        {
            // 获取查询参数，包含制单人ID
            SchemeDto dto = QueryParams ?? new SchemeDto();
            // 验证参数有效性
            if (dto.EID <= 0 || string.IsNullOrWhiteSpace(dto.ReportName))
            {
                // 返回仅包含“请选择查询方案”的DataTable
                DataTable emptyTable = new DataTable
                {
                    Columns =
                    {
                        { "queryplanid", typeof(string) },
                        { "queryplanname", typeof(string) },
                        { "isdefault", typeof(short) }
                    }
                };
                DataRow defaultRow = emptyTable.NewRow();
                defaultRow["queryplanid"] = -1;
                defaultRow["queryplanname"] = "请选择";
                defaultRow["isdefault"] = 0;
                emptyTable.Rows.InsertAt(defaultRow, 0);

                return emptyTable;
            }
            // 调用函数获取数据
            return GetQueryScheme(QueryParams);
        }


        /// <summary>
        /// 获取查询方案中关联的默认的方案Id
        /// </summary>
        /// <returns></returns>
        public DataTable GetQueryScheme(SchemeDto dto)
        {
            // 1. 定义返回的表和查询参数
            DataTable dt = new DataTable();
            // The first SELECT takes rows with ISDefault=1 and the second those with ISDefault=0;
            // UNION ALL keeps both without removing duplicates, and a row with any other ISDefault
            // value is not returned.
            string sql = @"
                            SELECT queryplanid, queryplanname, isdefault
                            FROM Sys_QueryPlan_index
                            WHERE ReportName = @ReportName AND EID = @EID AND ISDefault=1
                            UNION ALL
                            SELECT queryplanid, queryplanname, isdefault
                            FROM Sys_QueryPlan_index
                            WHERE ReportName = @ReportName AND EID = @EID AND ISDefault=0";


            using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@EID", dto.EID);
                parameters.Add("@ReportName", dto.ReportName);

                // 2. 使用 QueryDataTable 扩展方法执行查询
                dt = con.QueryDataTable(sql, parameters);
            }

            // 3. 确定是否需要添加“请选择查询方案”行
            bool shouldInsertDefault = false;
            // 检查是否有数据行且第一行的 isdefault 为 0
            if (dt.Rows.Count > 0)
            {
                // 将数据库返回的 isdefault 值转换为 bool
                shouldInsertDefault = Convert.ToBoolean(dt.Rows[0]["isdefault"]);
            }
            // 如果第一行的 isdefault 为 false，则插入“请选择”行
            if (!shouldInsertDefault)
            {
                // For example, rows (5,A,1),(7,B,0) have a first-row isdefault of 1, so no
                // placeholder is added and plan 5 stays first. Rows (7,B,0) alone, or no rows at
                // all, get the placeholder inserted at index 0.
                DataRow defaultRow = dt.NewRow();
                defaultRow["queryplanid"] = -1;
                defaultRow["queryplanname"] = "请选择查询方案";
                defaultRow["isdefault"] = 0;
                dt.Rows.InsertAt(defaultRow, 0);
            }
            return dt;
        }
    }

    /// <summary>
    /// DiyConditon is read-only and recomputed from DiyConditonList on every read: [a, b] gives
    /// a|b, and a null or empty list gives an empty string.
    /// </summary>
    [Serializable]
    public abstract class DiyConditionPageBasePamras : PageBaseParams
    {
        /// <summary>
        /// 自定义的查询条件
        /// </summary>
        public List<string> DiyConditonList { get; set; }


        /// <summary>
        /// 自定义查询条件
        /// </summary>
        public string DiyConditon
        {
            get
            {
                if (DiyConditonList != null && DiyConditonList.Any())
                {
                    return string.Join("|", DiyConditonList);
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Same joining rule for parameter classes that do not derive from PageBaseParams.
    /// </summary>
    [Serializable]
    public abstract class DiyConditionPamras
    {
        /// <summary>
        /// 自定义的查询条件
        /// </summary>
        public List<string> DiyConditonList { get; set; }


        /// <summary>
        /// 自定义查询条件
        /// </summary>
        public string DiyConditon
        {
            get
            {
                if (DiyConditonList != null && DiyConditonList.Any())
                {
                    return string.Join("|", DiyConditonList);
                }
                return string.Empty;
            }
        }
    }
}
