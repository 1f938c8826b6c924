/*
 * Extends the bill result with a payload through IResultData. The non-generic form holds an object
 * and can be filled in one constructor call. The generic form holds a typed value plus an
 * AffectCount.
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 返回结果（失败表示错误,成功表示成功）
    /// </summary>
    [Serializable]
    public class CreateBillResultOutput : CreateBillResultInfo, IResultData<object>
    {
        /// <summary>
        /// Leaves Code at its inherited SUCCESS default and ResultData null.
        /// </summary>
        public CreateBillResultOutput()
        {
        }

        public CreateBillResultOutput(string code, string msg, string SourceBillCode, string TargetBillCode, object resultData=null )
        {
            this.Msg = msg;
            this.Code = code;
            this.SourceBillCode = SourceBillCode;
            this.TargetBillCode = TargetBillCode;
            this.ResultData = resultData;

        }


        public object ResultData { get; set; }
    }

    /// <summary>
    /// 返回结果（失败表示错误,成功表示成功）
    /// </summary>
    [Serializable]

    public class CreateBillResultOutput<T> : CreateBillResultInfo, IResultData<T>
    {
        public T ResultData { get; set; }

        public int AffectCount { get; set; }

        public CreateBillResultOutput()
        {
        }
    }
}
