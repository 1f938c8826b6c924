/*
 * Quartz job that calls ExcelExportService.ClearExcelFiles on a thread-pool task.
 * DisallowConcurrentExecution stops the scheduler from starting another run of this job while one
 * is still running, and every exception is swallowed, so a failed cleanup never faults the job.
 */
using System.Threading.Tasks;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Versions;
using Quartz;
using System;

namespace TelriDor.Web.Quartz
{
    [DisallowConcurrentExecution]
    public class ClearExcelFileJob : IJob
    {
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();
        protected IDbContextFactory DbContextFactory { get { return IocInstance.Resolve<IDbContextFactory>(); } }

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() =>
            {
                try
                {
                    ExcelExportService service = new ExcelExportService();
                    // A new service instance is created on each run, so no state carries over
                    // between executions.
                    service.ClearExcelFiles();
                }
                catch
                {
                    //不做写入处理
                }
            });
        }
    }
}
