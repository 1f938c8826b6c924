/*
 * Backs the page where a report's search conditions are picked from its customisable columns and
 * saved. Initialize calls InitContext, which reads the report's header and detail flags and, for
 * each enabled part, loads a column grid through BindData on one shared database context.
 * SaveDIYConfig then runs a single SQL batch. The batch replaces the report's saved conditions,
 * syncs the display-column table from them, removes duplicate display rows and drops per-user
 * condition rows whose condition is no longer selected.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.ReportSearchConditonConfig.Dto;
using TelriDor.Web.CommonModules.ReportSearchConditonConfig.Param;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.ReportSearchConditonConfig
{
    public class EnabledDIYSearchCondition : ParamsPagerController<ReportSearchConditionConfigParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            InitContext(pageParams.ReportName);

        }

        /// <summary>
        /// Returns one candidate row per column for the header (isindex 0) or the detail (isindex
        /// 1) part. The caller owns db and disposes it.
        /// </summary>
        DataTable BindData(string reportName, int isindex, IDbContext db)
        {
            // When no report type is found for the name, the batch raises a severity-16 error. If
            // the report already has user-defined display columns for this part, the candidates
            // come from them; otherwise every column with UseType 2 is offered. Only ColumnID 106
            // to 137 qualify. ConditionPart comes back as part index plus one, so header 0 becomes
            // 1 and detail 1 becomes 2. A column with no saved condition gets ID 0 and IsSelected
            // 0.
            string sql = @"DECLARE @ReportType nvarchar(500)=''
						SELECT @ReportType=ReportType FROM Sys_ReportName where ReportName=@reportName
						IF @ReportType=''
						BEGIN
						  RAISERROR ('系统中报表模块不存在,请确认重试!',16, 1);
						END
						
						IF EXISTS(SELECT TOP 1 1 FROM dbo.sys_userdefine_reportConfig WHERE ReportType=@ReportType and DetailPart =@ifindex)
						BEGIN
							SELECT
								ISNULL(RCC.ID,0) ID
								,rc.reportType
								,su.ColumnName DataField
								,(@ifindex+1) ConditionPart
								,rc.DefaultName AS DefaultName
								--,ISNULL(RCC.DisplayName,rc.DisplayName) DisplayName
								,rc.DisplayName DisplayName
								,ISNULL(RCC.IsSelected,0) IsSelected
							FROM dbo.sys_userdefine_reportConfig rc 
							INNER JOIN Sys_Column_UserDefineDisplayName su  ON rc.ColumnID=su.ColumnID
							Left Join Sys_Report_Condition_Config rcc ON rcc.ReportType=rc.ReportType and rcc.DataField=su.ColumnName and rcc.ConditionPart=@ifindex+1
							WHERE rc.ReportType=@ReportType and rc.DetailPart=@ifindex
									AND rc.ColumnID BETWEEN 106 AND 137 
									AND (@ifstype=1 OR su.DataTypeID<>9 AND rc.ColumnID NOT IN(154,155)) 
									AND (@isUsedThirdPartyPay=1 OR rc.ColumnID NOT IN(148,149,150)) 
							ORDER BY rc.ColumnID
						END
						ELSE
						BEGIN
								SELECT 
									ISNULL(RCC.ID,0) ID
									,@ReportType reportType
									,sc.ColumnName DataField
									,(@ifindex+1) ConditionPart
									,sc.DefaultName AS DefaultName
								    --,ISNULL(RCC.DisplayName,sc.DisplayName) DisplayName
                                    ,sc.DisplayName DisplayName
								    ,ISNULL(RCC.IsSelected,0) IsSelected
								FROM dbo.Sys_Column_UserDefineDisplayName  sc
							    Left Join (select * from Sys_Report_Condition_Config where ReportType=@ReportType and ConditionPart=@ifindex+1) rcc ON rcc.DataField=sc.ColumnName
								WHERE UseType=2 
									AND ColumnID BETWEEN 106 AND 137 
									AND (@ifstype=1 OR DataTypeID<>9 AND ColumnID NOT IN(154,155)) 
									AND (@isUsedThirdPartyPay=1 OR ColumnID NOT IN(148,149,150)) 
								ORDER BY ColumnID
						END;";

            var parameters = new SqlDbParameters();

            parameters.Add("@ReportName", reportName);
            parameters.Add("@ifindex", isindex);
            // When the IfSType setting is off, the query leaves out columns whose DataTypeID is 9;
            // both settings are sent as 1 or 0.
            parameters.Add("@ifstype", (UserConfigSetting.IfSType ? 1 : 0));
            parameters.Add("@isUsedThirdPartyPay", (UserConfigSetting.UsedThirdPartyPay ? 1 : 0));
            return db.QueryDataTable(sql, parameters);
        }


        /// <summary>
        /// The list is the report's complete new selection, not a delta. The method returns true
        /// once the batch completes, and database errors propagate to the caller.
        /// </summary>
        [WebMethod]
        public bool SaveDIYConfig(string reportName, List<ReportSearchConditionConfigRequest> list)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Saved conditions of every report type registered under this name are cleared
                // first, so columns missing from the list end up unselected.
                string sql = "Delete from Sys_Report_Condition_Config where ReportType in (Select ReportType from Sys_ReportName where reportName=@reportName);";
                var parameter = new SqlDbParameters();
                parameter.Add("@reportName", reportName);
                if (list != null && list.Any())
                {
                    var i = 0;
                    // Items repeating the same field, report type and part collapse to one row.
                    // For example, three items where two share a key give two inserts, with
                    // suffixes 0 and 1. The suffix keeps parameter names unique within the one
                    // batch.
                    foreach (var g in list.GroupBy(a => new { a.DataField, a.ReportType, a.ConditionPart }))
                    {
                        var p = g.First();
                        sql += $"Insert into Sys_Report_Condition_Config (DataField,ReportType,ConditionPart,DefaultName,DisplayName,IsSelected) Values (@DataField{i},@ReportType{i},@ConditionPart{i},@DefaultName{i},@DisplayName{i},@IsSelected{i});";
                        parameter.Add($"@DataField{i}", p.DataField);
                        parameter.Add($"@ReportType{i}", p.ReportType);
                        parameter.Add($"@ConditionPart{i}", p.ConditionPart);
                        parameter.Add($"@DefaultName{i}", p.DefaultName);
                        parameter.Add($"@DisplayName{i}", p.DisplayName ?? "");
                        parameter.Add($"@IsSelected{i}", p.IsSelected);
                        i++;
                    }
                    // This step is added only for a non-empty list, because it reads @ReportType0,
                    // the first group's report type. Each saved condition of that type is matched
                    // to a display row on column, report type and detail part (ConditionPart minus
                    // one). A matched row gets the new display name, and an unmatched condition is
                    // inserted as a new display row.
                    sql += @"MERGE dbo.sys_userdefine_reportConfig AS TARGET
                            USING
                            (
                                SELECT a.*,b.ColumnID,b.ShowOrder FROM Sys_Report_Condition_Config a
                                inner join Sys_Column_UserDefineDisplayName b on a.DataField=b.ColumnName where ReportType=@ReportType0
                            ) AS SOURCE
                            ON TARGET.ColumnID=SOURCE.ColumnID AND TARGET.ReportType=SOURCE.ReportType and TARGET.DetailPart=SOURCE.ConditionPart-1
                            WHEN MATCHED
                            THEN UPDATE SET 
                            TARGET.DisplayName=SOURCE.DisplayName
                            WHEN NOT MATCHED BY TARGET
                            THEN INSERT(ReportType,ColumnID,DefaultName,DisplayName,ShowOrder,DetailPart) 
                            VALUES(SOURCE.ReportType,SOURCE.ColumnID,SOURCE.DefaultName,SOURCE.DisplayName,SOURCE.ShowOrder,SOURCE.ConditionPart-1);";
                }
                #region 处理重复 
                // Runs on every save, across all report types: rows sharing report type, column,
                // show order, default name and detail part are numbered, and all but the first are
                // deleted.
                sql += @" delete result from (
                        select ROW_NUMBER () over(partition by ReportType,columnid,showorder,defaultName,detailpart 
                        order by ReportType,columnid,showorder,defaultName,detailpart) r
                        , * from Sys_UserDefine_ReportConfig  t ) result where result.r!=1 ;";
                #endregion
                // Removes per-user rows, except ConditionPart 0, that lack a matching selected
                // condition; with an empty list this clears all such rows of this report.
                sql += @"delete from Sys_Report_Condition_UserConfig  where id in (select id from Sys_Report_Condition_UserConfig a where not EXISTS (select * from Sys_Report_Condition_Config b 
                        where a.DataField = b.DataField and a.ReportType = b.ReportType and a.ConditionPart = b.ConditionPart and b.IsSelected = 1)) and ConditionPart != 0;";
                db.Execute(sql, parameter);
            }

            return true;
        }

        /// <summary>
        /// Sets defaults first so the page always finds these keys; isoutdetail and detailcaption
        /// are not changed afterwards.
        /// </summary>
        private void InitContext(string reportName)
        {
            string sql = string.Format(@"SELECT ReportType,IsHeader,IsDetail  FROM Sys_ReportName WHERE reportname=@reportname;");

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var data = (IDictionary<string, object>)db.SelectFirstRow(sql, new { reportname = reportName });
                Context["ishead"] = false;
                Context["isdetail"] = false;
                Context["isoutdetail"] = false;
                Context["detailcaption"] = "表体自定义";
                //表头自定义
                if ((int)data["isheader"] == 1)
                {
                    // The header grid loads only when the header flag is 1; it uses part index 0
                    // and pageParams.ReportName, which is the same value Initialize passes in.
                    Context["GridIndex"] = BindData(pageParams.ReportName, 0, db);
                    Context["ishead"] = true;
                }
                else
                    Context["GridIndex"] = null;

                //表体自定义
                if ((int)data["isdetail"] == 1)
                {
                    Context["GridDetail"] = BindData(pageParams.ReportName, 1, db);
                    Context["isdetail"] = true;                    
                }
                else
                    Context["GridDetail"] = null;
            }


        }
    }
}
