/*
 * Serves a report page's search-condition area for the signed-in user. Initialize flags whether
 * customisation is allowed. GetSearchConditionConfigList returns the report-wide selected
 * conditions together with the user's own rows. SaveVisbleSearchCondition, DropControlSort and
 * ResetConfig change only Sys_Report_Condition_UserConfig rows keyed by the session EID, and each
 * statement resolves the report type from the report name inside the SQL.
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.ReportSearchConditonConfig.Dto;
using TelriDor.Web.CommonModules.ReportSearchConditonConfig.Param;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.ReportSearchConditonConfig
{
    /// <summary>
    /// 查询条件自定义
    /// </summary>
    public class ReportSearchConditonConfig : ParamsPagerController<ReportSearchConditionConfigParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Customisation is flagged on only when both the permission setting and the UserDefine
            // page parameter are true.
            Context["isenablediyreportconditon"] = LimitSetting.LIMIT_REPORTQUERYCONDITION_CONFIG && pageParams.UserDefine;
        }

        /// <summary>
        /// enablecontrol holds the conditions saved as selected for the report; visiblecontrol
        /// holds the current user's rows, sorted by ShowOrder. Both queries share one parameter
        /// set.
        /// </summary>
        [WebMethod]
        //查询条件定义列表
        public HashObject GetSearchConditionConfigList(string reportName)
        {
            HashObject hashObject = new HashObject();
            var parameters = new SqlDbParameters();
            parameters.Add("@reportName", reportName);
            parameters.Add("@eid", SessionManager.EID);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                hashObject["enablecontrol"] = db.Query("select * from Sys_Report_Condition_Config A inner join Sys_ReportName b on a.ReportType=b.ReportType where b.reportname=@reportname and a.IsSelected=1;", parameters);
                hashObject["visiblecontrol"] = db.Query("select * from Sys_Report_Condition_UserConfig A inner join Sys_ReportName b on a.ReportType=b.ReportType where b.reportname=@reportname and eid=@eid Order by ShowOrder;", parameters);
            }
            return hashObject;
        }

        //配置查询条件显示
        [WebMethod]
        public bool SaveVisbleSearchCondition(string reportName, string dataField, int conditionPart, int showOrder)
        {
            // When the user's row exists, IsSelected is flipped with bitwise NOT, so each call
            // toggles it between 0 and 1. When there is no row yet, one is inserted with
            // IsSelected 0 and the given show order. The method always returns true.
            string sql = @"if exists (select top 1 1 from Sys_Report_Condition_UserConfig where ReportType=(select top 1 reportType from sys_reportname where reportname=@reportName) and dataField=@dataField and eid=@eid and conditionPart=@conditionPart)
                            begin
                                update Sys_Report_Condition_UserConfig set IsSelected=~IsSelected where ReportType=(select top 1 reportType from sys_reportname where reportname=@reportName) and dataField=@dataField and eid=@eid and conditionPart=@conditionPart;
                            end
                            else
                            begin
                                insert into Sys_Report_Condition_UserConfig (DataField,ReportType,ConditionPart,IsSelected,EID,ShowOrder) Values (@dataField,(select top 1 reportType from sys_reportname where reportname=@reportName),@conditionPart,0,@eid,@showOrder);
                            end";

            // The user key comes from the session, not from the request arguments.
            var parameters = new SqlDbParameters();
            parameters.Add("@reportName", reportName);
            parameters.Add("@eid", SessionManager.EID);
            parameters.Add("@dataField", dataField);
            parameters.Add("@conditionPart", conditionPart);
            parameters.Add("@showOrder", showOrder);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                db.Execute(sql, parameters);
            }
            return true;
        }

        //拖拽后保存显示顺序到数据库
        [WebMethod]
        public bool DropControlSort(List<ReportSearchConditionConfigUserRequest> datas)
        {
            // A null or empty list does nothing. Otherwise all items go into one batch with
            // index-suffixed parameters; for example, two items use @dataField0 and @dataField1.
            if (datas != null && datas.Any())
            {
                var sql = "";
                var i = 0;
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                foreach (var item in datas)
                {
                    // An existing row only receives the new show order and keeps its IsSelected. A
                    // missing row is inserted with the item's IsSelected, and each item may name
                    // its own report.
                    sql += $@"if exists (select top 1 1 from Sys_Report_Condition_UserConfig where ReportType=(select top 1 reportType from sys_reportname where reportname=@reportName{i}) and dataField=@dataField{i} and eid=@eid and conditionPart=@conditionPart{i})
                            begin
                                update Sys_Report_Condition_UserConfig set showOrder=@showOrder{i} where ReportType=(select top 1 reportType from sys_reportname where reportname=@reportName{i}) and dataField=@dataField{i} and eid=@eid and conditionPart=@conditionPart{i};
                            end
                            else
                            begin
                                insert into Sys_Report_Condition_UserConfig (DataField,ReportType,ConditionPart,IsSelected,EID,ShowOrder) Values (@dataField{i},(select top 1 reportType from sys_reportname where reportname=@reportName{i}),@conditionPart{i},@isSelected{i},@eid,@showOrder{i});
                            end;";
                    parameters.Add($"@reportName{i}", item.ReportName);
                    parameters.Add($"@dataField{i}", item.DataField);
                    parameters.Add($"@conditionPart{i}", item.ConditionPart);
                    parameters.Add($"@isSelected{i}", item.IsSelected);
                    // Num is stored as the show order.
                    parameters.Add($"@showOrder{i}", item.Num);
                    i += 1;
                }
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    db.Execute(sql, parameters);
                }
            }
            return true;
        }

        //还原配置
        [WebMethod]
        public bool ResetConfig(string reportName)
        {
            // Deletes every row the current user has for the report; an empty or null name skips
            // the delete, and the method returns true either way.
            if (!string.IsNullOrEmpty(reportName))
            {
                string sql = @"delete from Sys_Report_Condition_UserConfig where ReportType=(select top 1 reportType from sys_reportname where reportname=@reportName) and eid=@eid;";
                var parameters = new SqlDbParameters();
                parameters.Add("@eid", SessionManager.EID);
                parameters.Add("@reportName", reportName);
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    db.Execute(sql, parameters);
                }
            }

            return true;
        }

    }
}
