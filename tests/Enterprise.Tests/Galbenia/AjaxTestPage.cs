using System.Collections.Generic;
using Galbenia.Web.Ajax;

namespace Enterprise.Tests.Galbenia
{
    /// <summary>
    /// A page class whose Ajax methods the tests call at Tests/Galbenia/AjaxTestPage.gspx.ajax/Method.
    /// </summary>
    public class AjaxTestPage
    {
        [EntityClass(LowerCaseKey = true)]
        public class Line
        {
            public string Name { get; set; }
            public decimal Qty { get; set; }
        }

        [WebMethod]
        public string Describe(int count, Line line, List<int> ids, string note = "none")
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}", count, line.Name, line.Qty, string.Join(",", ids), note);
        }

        [WebMethod]
        public Line Double(Line line)
        {
            return new Line { Name = line.Name, Qty = line.Qty * 2 };
        }

        /// <summary>
        /// Two members whose names differ only in case, as the bill pages' parameters and order lists have
        /// </summary>
        [EntityClass(LowerCaseKey = true)]
        public class Order
        {
            public int Billtype { get; set; }
            public int BillType { get; set; }
        }

        public class Filter
        {
            public int FromBillnumberId { get; set; }
            public int FromBillNumberId { get; set; }
        }

        [WebMethod]
        public Order Rows(global::Galbenia.Web.Script.HashObjectList rows, Filter filter)
        {
            return new Order { Billtype = rows[0].GetValue<int>("qty") + filter.FromBillNumberId, BillType = -1 };
        }

        [WebMethod]
        public string Guarded(int count)
        {
            return "ran " + count;
        }

        /// <summary>
        /// The method interceptor the dispatch runs: it refuses Guarded when count is negative.
        /// </summary>
        public class GuardIntercept : global::Galbenia.Web.Script.IMethodIntercept
        {
            public void MethodIntercept(object target, System.Reflection.MethodInfo methodInfo, object[] methodParams)
            {
                if (methodInfo.Name == nameof(Guarded) && (int)methodParams[0] < 0)
                {
                    throw new System.InvalidOperationException("refused by the interceptor");
                }
            }
        }
    }
}
