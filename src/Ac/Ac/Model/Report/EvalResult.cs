using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// The result of a report step: the rows it worked out.
    /// </summary>
    [Serializable]
    public class EvalResult<T>
    {
        public T Data { get; set; }
    }
}
