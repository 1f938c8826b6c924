/*
 * Builds the summary shown after batch invoicing or batch receipt/payment generation. The result
 * list from the page parameters is published as "result". Total, "SUCCESS" and "ERROR" counts are
 * then formatted into a message chosen by DealType.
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
    public class BatchInvoiceResult : ParamsPagerController<BatchInvoiceResultParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // A null list becomes empty, so all three counts come out 0.
            var result = pageParams.Result ?? new List<ResultOutput>();
            int dealType = pageParams.DealType;
            Context["result"] = result;

            // The total counts every row, so rows with any other Code appear only in the total.
            // For example, 5 rows with 3 SUCCESS and 1 ERROR give 5, 3 and 1.
            int totalCount = result.Count;
            int successCount = result.Where(pre => pre.Code == "SUCCESS").Count();
            int errorCount = result.Where(pre => pre.Code == "ERROR").Count();
            // DealType 0 is invoicing, 1 is receipt bills and 2 is payment bills. Any other value
            // leaves "resultText" unset.
            if (dealType ==0)
            {
                Context["resultText"] = string.Format("批量开票生成发票共{0}张;其中{1}张单据开票成功，{2}张单据开票失败!", totalCount, successCount, errorCount);
                return;
            }
            if (dealType == 1)
            {
                Context["resultText"] = string.Format("批量生成收款单共{0}张;其中{1}张单据生单成功，{2}张单据生单失败!", totalCount, successCount, errorCount);
                return;
            }
            if (dealType==2)
            {
                Context["resultText"] = string.Format("批量生成付款单共{0}张;其中{1}张单据生单成功，{2}张单据生单失败!", totalCount, successCount, errorCount);
                return;
            }
        }
    }

    [Serializable]
    public class BatchInvoiceResultParams : PageBaseParams
    {
        public IList<ResultOutput> Result { get; set; } = new List<ResultOutput>();
        public int DealType { get; set; }

    }
}
