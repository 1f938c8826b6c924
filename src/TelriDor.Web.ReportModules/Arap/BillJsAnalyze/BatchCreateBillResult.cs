/*
 * Builds the summary shown after a batch bill-generation run. It takes the result list from the
 * page parameters and publishes it to the view as "result". It then counts the successful target
 * bills and stores a message chosen by DealType under "resultText".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Arap.BillJsAnalyze
{
    public class BatchCreateBillResult : ParamsPagerController<BatcnCreateBillResultParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            int dealType = pageParams.DealType;
            int totalCount = 0;
            // A null list is replaced by an empty one, so the count below is simply 0 rather than
            // an exception.
            var result = pageParams.Result ?? new List<CreateBillResultOutput>();
            Context["result"] = result;
            // Grouping by TargetBillCode counts each generated bill once, even when several rows
            // share it. For example, success rows with codes A, A and B give 2.
            totalCount = result.Where(pre => pre.Code == "SUCESS").GroupBy(item => item.TargetBillCode).Count();
            // Only DealType 1, 2 and 3 write a message. Any other value leaves "resultText" unset.
            if (dealType == 1)
            {
                Context["resultText"] = string.Format("批量生成收款单共{0}张", totalCount);
                return;
            }
            if (dealType == 2)
            {
                Context["resultText"] = string.Format("批量生成付款单共{0}张", totalCount);
                return;
            }
            if (dealType == 3)
            {
                Context["resultText"] = string.Format("批量生成收付款单共{0}张", totalCount);
                return;
            }
        }
    }
    [Serializable]
    public class BatcnCreateBillResultParams : PageBaseParams
    {
        public int DealType { get; set; }
        public IList<CreateBillResultOutput> Result { get; set; } = new List<CreateBillResultOutput>();


    }
}
