using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using System.Collections.Generic;

namespace TelriDor.Web.Api.OtherParameterTask
{
    /// <summary>
    /// 单据操作Api
    /// </summary>
    public class ApiBillResultOutput
    {
        /// <summary>
        /// 业务错误列表
        /// </summary>
        public List<ValidationError> Errors { get; set; }

        /// <summary>
        /// 作业结果
        /// </summary>
        public BillHandleResult Result { get; set; }

        /// <summary>
        /// 作业是否成功
        /// </summary>
        public bool Success { get; set; }
    }
}
