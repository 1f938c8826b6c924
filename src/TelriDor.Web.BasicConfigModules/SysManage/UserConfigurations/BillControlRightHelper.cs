/*
 * Builds per-operator column settings for bill and report screens. GetBillField and GetReportField
 * first load the distinct config module ids for one module type. They then query every column of
 * those modules, joined to the employee's control settings, into one table. GetDataTable splits
 * that table into one showorder-sorted list per module id. GetReportFields does the same keyed by
 * report name: it reads the operator's saved display choices from Sys_LoginUserCol and splits
 * through GetDataTables, which also drops some fields per report. Each query opens its own context
 * from the IoC factory and disposes it when done.
 */
using System;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TelriDor.Web.DataValidate;
using TelriDor.Web.Core.Operator;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations
{
    /// <summary>
    /// 单据控制栏位辅助类
    /// </summary>
    public class BillControlRightHelper
    {
        public IDbContext dbContext;
        public BillControlRightHelper(IDbContext obj)
        {
            this.dbContext = obj;
        }

        /// <summary>
        /// 获取操作员的单据栏位设置
        /// </summary>
        /// <param name="EID"></param>
        /// <returns></returns>
        public IHashObjectList GetOperatorBillRight(string EID)
        {
            // Opens its own context from the IoC factory, and the using block disposes it once the
            // select returns.
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@EID", EID);
                return db.Select("select * from Sys_LoginUserCol where EID=@EID", parameters); 
            }
        }

        public static Dictionary<string, IHashObjectList> GetBillField(string etypeid)
        {
            Dictionary<string, IHashObjectList> Fields = new Dictionary<string, IHashObjectList>();
            IHashObjectList list = new HashObjectList();
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only modules with DetailPart 1 become dictionary keys; DISTINCT keeps
                // Dictionary.Add from throwing on a repeated id.
                list = db.Select("SELECT DISTINCT ConfigModuleID as configmoduleid FROM dbo.Sys_Column_ConfigMoudle WHERE ModuleType = '1' AND  DetailPart = 1  ");
            }
            DataTable datasource;
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var par = new SqlDbParameters();
                par.Add("@etypeid", etypeid);
                string sql = "";
                sql += " SELECT b.columnid, c.columnname as field, displayname as name, c.showorder, a.configmoduleid, ";
                // IsDisplay maps to two flags. 0 gives checked 0 and readonly 0; 1 gives checked 1
                // and readonly 0; 2 gives checked 1 and readonly 1. With no matching control row
                // the value is NULL, which falls to ELSE and gives 0 and 0.
                sql += " (CASE  e.IsDisplay WHEN 0 THEN 0 WHEN 1 THEN 1 WHEN 2 THEN 1  ELSE 0 END) as checked,  ";
                sql += " (CASE  e.IsDisplay WHEN 0 THEN 0 WHEN 1 THEN 0 WHEN 2 THEN 1  ELSE 0 END) as readonly  ";
                sql += " FROM dbo.Sys_Column_ConfigMoudle a ";
                sql += " INNER  JOIN Sys_Column_Property b ON a.ConfigModuleID = b.ConfigModuleID ";
                sql += " INNER JOIN Sys_Column_DisplayName c ON b.ColumnID = c.ColumnID  AND  isbilluserdefined = 0 AND IsUserDefined = 0";
                // The employee is found by typeid, and that employee's EID ties the
                // Sys_Column_Control join to the operator; with no matching employee, e stays NULL
                // and every column comes back unchecked.
                sql += " LEFT JOIN dbo.Bas_Employee f ON f.typeid = @etypeid ";
                sql += " LEFT JOIN Sys_Column_Control e ON e.ColumnID = c.ColumnID AND e.ConfigModuleID = a.ConfigModuleID  AND e.eid = f.EID ";
                // Columns of DetailPart 2 modules are fetched too, but their rows reach the result
                // only when the same module id is also a DetailPart 1 key from the first query.
                sql += " WHERE a.ModuleType = '1' AND  (a.DetailPart = 1 or a.DetailPart = 2) ";
                sql += " AND c.IsUserDefined = 0 ";
                // The ORDER BY is added only when DoubleUnit is off; the split per module sorts by
                // showorder either way, so the order within each list does not depend on it.
                if (!UserConfigSetting.DoubleUnit)
                {
                    sql += "ORDER BY a.ConfigModuleID,showorder";
                }
                datasource = db.QueryDataTable(sql, par);
            }
            foreach (var hash in list)
            {
                // Each key maps to a filtered copy of datasource turned into an object list; a
                // module with no matching rows gets an empty list.
                Fields.Add(hash.GetValue<string>("configmoduleid"), DbHelper.DataTableToObjectList(GetDataTable(datasource, hash.GetValue<string>("configmoduleid"))));
            }
            return Fields;
        }

        public static Dictionary<string, IHashObjectList> GetReportField(string etypeid)
        {
            Dictionary<string, IHashObjectList> Fields = new Dictionary<string, IHashObjectList>();
            IHashObjectList list = new HashObjectList();
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Same as GetBillField, but for module type 3 and DetailPart 1 only.
                list = db.Select("SELECT DISTINCT ConfigModuleID as configmoduleid FROM dbo.Sys_Column_ConfigMoudle WHERE ModuleType = '3' AND  DetailPart = 1  ");
            }
            DataTable datasource;
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var par = new SqlDbParameters();
                par.Add("@etypeid", etypeid);
                string sql = "";
                sql += " SELECT b.columnid , c.ColumnName AS field, DisplayName AS name, c.showorder, a.ConfigModuleID as configmoduleid, ";
                sql += " (CASE  e.IsDisplay WHEN 0 THEN 0 WHEN 1 THEN 1 WHEN 2 THEN 1  ELSE 0 END) as checked,  ";
                sql += " (CASE  e.IsDisplay WHEN 0 THEN 0 WHEN 1 THEN 0 WHEN 2 THEN 1  ELSE 0 END) as readonly  ";
                sql += " FROM dbo.Sys_Column_ConfigMoudle a ";
                sql += " INNER  JOIN Sys_Column_Property b ON a.ConfigModuleID = b.ConfigModuleID ";
                // Display names come from Sys_Column_BasInfoDisplayName, and the employee join is
                // INNER, so no rows come back when no employee has the given typeid.
                sql += " INNER JOIN Sys_Column_BasInfoDisplayName c ON b.ColumnID = c.ColumnID ";
                sql += " INNER JOIN dbo.Bas_Employee f ON f.typeid = @etypeid ";
                sql += " LEFT JOIN Sys_Column_Control e ON e.ColumnID = c.ColumnID AND e.ConfigModuleID = a.ConfigModuleID  AND e.eid = f.EID ";
                sql += " WHERE a.ModuleType = '3' AND  a.DetailPart = 1 ";
                sql += " AND c.IsUserDefined = 0 ";
                if (!UserConfigSetting.DoubleUnit)
                {
                    sql += "ORDER BY a.ConfigModuleID,showorder";
                }
                datasource = db.QueryDataTable(sql, par);
            }
            foreach (var hash in list)
            {
                Fields.Add(hash.GetValue<string>("configmoduleid"), DbHelper.DataTableToObjectList(GetDataTable(datasource, hash.GetValue<string>("configmoduleid"))));
            }
            return Fields;
        }

        public static Dictionary<string, IHashObjectList> GetReportFields(string etypeid)
        {
            Dictionary<string, IHashObjectList> Fields = new Dictionary<string, IHashObjectList>();
            IHashObjectList list = new HashObjectList();
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The keys are every distinct report name in Sys_ColumnsField.
                list = db.Select("SELECT DISTINCT reportname from Sys_ColumnsField");
            }
            DataTable datasource;
            using (var db = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var par = new SqlDbParameters();
                par.Add("@etypeid", etypeid);
                StringBuilder sbSql = new StringBuilder();
                // checked defaults to 1 when the operator has no saved Sys_LoginUserCol row for
                // the column, and readonly is always 1 here.
                sbSql.AppendLine("SELECT c.ID,c.DataField as field,c.FullName as name,c.showorder,c.reportname, CONVERT(bit,ISNULL(l.Display,1)) as checked,CONVERT(bit,1) as readonly");
                // The etypeid argument is compared with the EID column of Sys_LoginUserCol, and
                // rows are matched to each report through BillType.
                sbSql.AppendLine("FROM Sys_ColumnsField  c LEFT JOIN Sys_LoginUserCol l ON c.DataField=l.ColDataField AND c.reportname=l.BillType AND  l.EID=@etypeid ");
                if (!UserConfigSetting.DoubleUnit)
                {
                    // Without double units the "unitrelationship" column is left out for every
                    // report.
                    sbSql.AppendLine(string.Format("WHERE c.DataField <> '{0}'", "unitrelationship"));
                }
                sbSql.AppendLine("ORDER BY reportname,showorder");
                datasource = db.QueryDataTable(sbSql.ToString(), par);
            }
            foreach (var hash in list)
            {
                Fields.Add(hash.GetValue<string>("reportname"), DbHelper.DataTableToObjectList(GetDataTables(datasource, hash.GetValue<string>("reportname"))));
            }
            return Fields;
        }

        private static DataTable GetDataTables(DataTable table, string reportname)
        {
            // Clone copies only the schema, so copy starts empty with the same columns as table.
            DataTable copy = table.Clone();
            // The filter picks this report's rows and sorts them by showorder; the report name is
            // placed in the filter string between single quotes.
            foreach (var row in table.Select(string.Format("reportname='{0}'", reportname), "showorder"))
            {
                DataRow newrow = copy.NewRow();
                foreach (DataColumn column in row.Table.Columns)
                {
                    newrow[column.ColumnName] = row[column.ColumnName];
                }
                // Continuing before Rows.Add leaves the new row out of copy. The fzsl field is
                // always dropped from stockDistributing, and dropped from saleReport only when
                // DoubleUnit is off.
                if (reportname == "stockDistributing")
                {
                    //配货安排报表不启用辅助数量
                    if (Convert.ToString(newrow["field"]) == "fzsl")
                    {
                        continue;
                    }
                }
                if (!UserConfigSetting.DoubleUnit && reportname == "saleReport")
                {
                    if (Convert.ToString(newrow["field"]) == "fzsl")
                    {
                        continue;
                    }
                }
                copy.Rows.Add(newrow);
            }
            return copy;
        }

        /// <summary>
        /// Works like GetDataTables, but filters by configmoduleid and drops no fields.
        /// </summary>
        private static DataTable GetDataTable(DataTable table, string configmoduleid)
        {
            DataTable copy = table.Clone();
            foreach (var row in table.Select(string.Format("configmoduleid='{0}'", configmoduleid), "showorder"))
            {
                DataRow newrow = copy.NewRow();
                foreach (DataColumn column in row.Table.Columns)
                    newrow[column.ColumnName] = row[column.ColumnName];

                copy.Rows.Add(newrow);
            }
            return copy;
        }
    }
}
