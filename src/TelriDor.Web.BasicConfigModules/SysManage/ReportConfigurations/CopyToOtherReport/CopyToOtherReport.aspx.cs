/*
 * Backs a page that copies one report's custom column configuration to other report types.
 * Initialize puts a ReportTypeDataProvider, built from the page parameters, into Context as
 * ReportTypelist, so the page can list target reports. Save runs a stored procedure with the
 * source report type and the chosen targets. It then deletes duplicate rows in
 * Sys_UserDefine_ReportConfig and commits both steps in one transaction.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Linq;
using System.Web;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.CopyToOtherReport
{
    /// <summary>
    /// 单据拷贝至其他报表
    /// </summary>
    public class CopyReportTypeParams
    {
        /// <summary>
        /// 报表类型
        /// </summary>
        public string ReportType { get; set; }

        /// <summary>
        /// 拷贝至其他报表
        /// </summary>
        public string CopyReportTypes { get; set; }
    }

    public class CopyToOtherReport : ParamsPagerController<ReportTypePagerParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["ReportTypelist"] = new ReportTypeDataProvider(pageParams);
        }


        /// <summary>
        /// 保存方法
        /// </summary>
        [WebMethod]
        public void Save(CopyReportTypeParams pamas)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure and the cleanup both run on this transaction, so they commit
                // together; Commit is called only when HasBeginTransaction reports an open
                // transaction.
                var tran = dbContext.BeginTransaction();
                var parms = new SqlDbParameters();
                parms.Add("@ReportType", pamas.ReportType);
                parms.Add("@CopyReportTypes", pamas.CopyReportTypes);

                // The ROW_NUMBER cleanup that follows keeps one row for each combination of
                // ReportType, columnid, showorder, defaultName and detailpart; for example, three
                // identical rows after the copy leave one.
                dbContext.ExecuteNonQueryProcedure("Web_CopySaveReportDiyColumnsConfig", parms, tran);

                //清理数据。
                dbContext.Execute(@"delete result from (
                        select ROW_NUMBER () over(partition by ReportType,columnid,showorder,defaultName,detailpart 
                        order by ReportType,columnid,showorder,defaultName,detailpart) r
                        , * from Sys_UserDefine_ReportConfig  t ) result where result.r!=1 ;", null, tran);

                if (dbContext.HasBeginTransaction())
                {
                    dbContext.Commit();
                }
            }
        }

    }
}
