/*
 * Holds the result of a bill-creation operation: a status code string, a message, and the source
 * and target bill codes. Success, Failure and Error overwrite all four fields using a fixed code,
 * while Info accepts any code. The Is* methods compare Code against the same literals.
 */
using System;

namespace TelriDor
{

    /// <summary>
    /// 生产订单返回结果
    /// </summary>
    [Serializable]
    public class CreateBillResultInfo : ICreateBillResult
    {
        /// <summary>
        /// A new instance reports success until one of the setter methods changes it.
        /// </summary>
        public string Code { get; set; } ="SUCCESS";
        public string Msg { get; set; } = ""; 
        public string SourceBillCode { get; set; } = "";
        public string TargetBillCode { get; set; } = "";
 
        public virtual void Success(string msg, string SourceBillCode, string TargetBillCode)
        {
            Code = "SUCCESS";
            Msg = msg ;
            this.SourceBillCode = SourceBillCode;
            this.TargetBillCode = TargetBillCode;
        }
        public void Failure(string msg, string SourceBillCode, string TargetBillCode)
        {
            Code = "FAILURE";
            Msg = msg ;
            this.SourceBillCode = SourceBillCode;
            this.TargetBillCode = TargetBillCode;
        }
        public void Error(string msg, string SourceBillCode, string TargetBillCode)
        {
            Code = "ERROR";
            Msg = msg ;
            this.SourceBillCode = SourceBillCode;
            this.TargetBillCode = TargetBillCode;
        }
        /// <summary>
        /// Any code other than SUCCESS, FAILURE or ERROR leaves all three Is* checks false. The
        /// comparisons are case-sensitive, so "success" does not count as a success.
        /// </summary>
        public void Info(string code, string msg, string SourceBillCode, string TargetBillCode)
        {
            Code = code;
            Msg = msg;
            this.SourceBillCode = SourceBillCode;
            this.TargetBillCode = TargetBillCode;
        }

        public virtual bool IsSuccess()
        {
            return Code == "SUCCESS"; 
        }

        public bool IsFailure()
        {
            return Code == "FAILURE";
        }

        public bool IsError()
        {
            return Code == "ERROR";
        }
    }
}
