/*
 * Runs the costing computation as a scheduled job and reports the outcome to the user who queued
 * it. The trigger's data map supplies a connection string and a user identifier. The job detail's
 * data map supplies the costing input. The job resolves ICostingCompute to compute the result,
 * then wraps that result as a bill message and pushes it through QuartzNotification.
 */
using TelriDor.Web.FrameWorks.Quartz;
using Jint;
using Newtonsoft.Json.Linq;
using Quartz;
using System;
using System.Threading.Tasks;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Costing;

namespace TelriDor.Web.CommonModules.Quartz
{
    /// <summary>
    /// Quartz will not run two instances of this job detail at the same time.
    /// </summary>
    [DisallowConcurrentExecution]
    public class CostingCompute_Quartz : IJob
    {
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();

        public async Task Execute(IJobExecutionContext context)
        {
            await Task.Run(() =>
            {
                var str = string.Empty;
                var dataMap = context.Trigger.JobDataMap;
                if (dataMap != null && dataMap.Count > 0)
                {
                    var connectionstring = dataMap.Get("connectionstring").ToString();
                    var UserIdentifier = (IUserIdentifier)dataMap.Get("useridentifier");

                    var jobDetailDataMap = context.JobDetail.JobDataMap;
                    if (connectionstring != null && UserIdentifier != null && jobDetailDataMap != null && jobDetailDataMap.Count > 0)
                    {
                        // The job detail's data map is serialized to JSON and read back as
                        // CostingInput, so its keys must match CostingInput's property names.
                        var input = JsonConvert.DeserializeObject<CostingInput>(JsonConvert.SerializeObject(jobDetailDataMap));

                        var resultout = new ResultOutput();
                        resultout = IocInstance.Resolve<ICostingCompute>().Compute(input);
                        BillResultOutput result;
                        // The branches are checked in order. Success with data returns OK with
                        // MetaData. Success with only a message returns OK without data. Anything
                        // else returns an error, including a success that has no data and no
                        // message.
                        if (resultout.IsSuccess() && resultout.ResultData != null)
                        {
                            result = new BillResultOutput(new BillHandleResult { Message = resultout.Msg, Type = MsgType.WithOk, MetaData = resultout.ResultData });
                        }
                        else if (resultout.IsSuccess() && !string.IsNullOrEmpty(resultout.Msg))
                        {
                            result = new BillResultOutput(new BillHandleResult { Message = resultout.Msg, Type = MsgType.WithOk });
                        }
                        else
                        {
                            result = new BillResultOutput(new BillHandleResult { Message = resultout.Msg, Type = MsgType.WithError });
                        }
                        
                        new QuartzNotification().RealTimeNotify( UserIdentifier, QuartzNotification.EventType.CreateOrder, result);
                    }
                }
            });
        }
    }
}
