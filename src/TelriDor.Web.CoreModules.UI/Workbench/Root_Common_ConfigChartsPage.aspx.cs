/*
 * Backs the BI chart configuration page. Initialization puts the enterprise's chart settings and
 * an option list into the request context, and two web methods read and save those settings in
 * Sys_BIReport_Config. Rows keyed by the session EID hold per-enterprise settings, and rows with
 * eid -1 serve as defaults when the enterprise has none. LIMIT_CHECKSALEPRICE shapes both the
 * option list and the YAxis returned for two charts.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Workbench
{
    public class ConfigChartsPage : Page
    {
      
        public override void Initialize()
        {
            base.Initialize();
            DataTable dt = this.getBIReport();
            this.Context["datasource"] = dt;
            // When LIMIT_CHECKSALEPRICE is off, option 0 (sales amount) is left out of the
            // value=text list. getBIReport matches this by returning YAxis 1 for ShowID 5100601
            // and 5100602.
            if (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE)
            {
                this.Context["listItems"] = "1=销售数量（基本计量单位）,2=超出数量,3=超出成本金额,4=少于数量,5=少于成本金额,6=报警时间长度（天）,7=应收金额";

            }
            else
            {
                this.Context["listItems"] = "0=销售金额（价税合计）,1=销售数量（基本计量单位）,2=超出数量,3=超出成本金额,4=少于数量,5=少于成本金额,6=报警时间长度（天）,7=应收金额";

            }
        }
        /// <summary>
        /// 获取BI生成报表内容
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable getBIReport()
        {
            string strWhere = @"  ";
            //--判断是否使用系统参数
            var limitSetting = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE;
            var yAxis = string.Empty;
            if (limitSetting)
            {
                yAxis = "YAxis,";
            }
            else
            {
                yAxis = @"CASE WHEN ShowID IN (5100601,5100602) THEN 1 ELSE YAxis END YAxis,";
            }
            // In both branches chart 544 gets XAxis 7 whenever any sys_userconfig row has
            // usedthirdpartypay set to 1. Begin and end dates are formatted with style 23
            // (yyyy-mm-dd) and joined with '至' into querytimeto, the same text UpdateConfigDate
            // later splits.
            string sql = @" IF NOT EXISTS(SELECT TOP 1 1 from Sys_BIReport_Config where eid = @eid)
begin
     select ShowOrder,ShowID,ShowName,DateType, CONVERT(varchar(200),BeginDate,23)+'至'+CONVERT(varchar(200),EndDate,23) as querytimeto,
 case showid when 544 then
 case   when (select count(*) from sys_userconfig where configname ='usedthirdpartypay' and value=1) > 0 then 7 else XAxis end
 else XAxis
 end as XAxis," + yAxis + @"
ChartStyle,IsShow from Sys_BIReport_Config  where eid=-1 " + strWhere + @"
end
else
begin
      select ShowOrder,ShowID,ShowName,DateType, CONVERT(varchar(200),BeginDate,23)+'至'+CONVERT(varchar(200),EndDate,23) as querytimeto,
 case showid when 544 then
 case   when (select count(*) from sys_userconfig where configname ='usedthirdpartypay' and value=1) > 0 then 7 else XAxis end
 else XAxis
 end as XAxis," + yAxis + @"ChartStyle,IsShow from Sys_BIReport_Config  where eid=@eid " + strWhere + @"
end ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@eid", SessionManager.EID);
                return db.QueryDataTable(sql, param, commandType: System.Data.CommandType.Text, retainConnectionOpenAfterCommand: true);
            }
        }
        /// <summary>
        /// 修改BI图表显示数据
        /// </summary>
        [WebMethod]
        public bool UpdateConfigDate(List<BIReportModel> ModelList)
        {
            // Upsert keyed by eid and showid. An existing row has its settings updated and keeps
            // its ShowName, and a missing row is inserted. Neither branch writes ShowOrder.
            string sql = @"IF EXISTS(SELECT TOP 1 1 from Sys_BIReport_Config where eid = @eid and showid=@showid)
begin
update Sys_BIReport_Config set datetype=@datetype,begindate=@begindate,enddate=@enddate,XAxis=@xaxis,YAxis=@yaxis,ChartStyle=@chartstyle,isshow=@isshow where showid=@showid and eid=@eid
end
else
begin
    insert into Sys_BIReport_Config(ShowID,ShowName,DateType,BeginDate,EndDate,XAxis,YAxis,ChartStyle,IsShow,EID)
values(@showid,@showname,@datetype,@begindate,@enddate,@xaxis,@yaxis,@chartstyle,@isshow,@eid)
end
";
            // Any exception while saving makes the method return false instead of propagating.
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The statement runs once per model with fresh parameters and the session EID.
                    // An empty list writes nothing and still returns true.
                    for (var i = 0; i < ModelList.Count; i++)
                    {
                        string beginDate = null;
                        string endDate = null;
                        var model = ModelList[i];
                        // A null or empty QueryTimeTo saves null dates. Otherwise 'A至B' splits
                        // into begin 'A' and end 'B'. Text without '至' gives one part, so reading
                        // index 1 throws and the method returns false.
                        if (!string.IsNullOrEmpty(model.QueryTimeTo))
                        {
                            string[] dateTime = model.QueryTimeTo.Split('至');
                            beginDate = dateTime[0];
                            endDate = dateTime[1];
                        }
                        var param = new SqlDbParameters();
                        param.Add("@eid", SessionManager.EID);
                        param.Add("@showname", model.ShowName);
                        param.Add("@datetype", model.DateType);
                        param.Add("@begindate", beginDate);
                        param.Add("@enddate", endDate);
                        param.Add("@isshow", model.IsShow);
                        param.Add("@xaxis", model.XAxis);
                        param.Add("@yaxis", model.YAxis);
                        param.Add("@chartstyle", model.ChartStyle);
                        param.Add("@showid", model.ShowID);
                        db.Execute(sql, param);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
