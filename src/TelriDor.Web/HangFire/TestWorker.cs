/*
 * A singleton background worker that registers with the worker proxy under the ID TestWorker and
 * writes one debug log line each time it runs.
 */
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.HangFire
{
    public  class TestWorker : BackgroundWorker<TestWorker>,Galbenia.Dependency.ISingletonDependency
    {
        public TestWorker(IBackgroudWorkerProxy workMiddleware) : base(workMiddleware, new WorkerConfig()
        {
            Cron = "0 */1 * * * ?",
            WorkerID = "TestWorker"
        })
        {
        }

        public override void DoWork()
        {
            IocInstance.Log.Debug("11111111");
        }
    }
}
