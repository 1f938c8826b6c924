using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow
{
    /// <summary>
    /// 工序流转查询参数
    /// </summary>
    [Serializable]
    public class ProcFBathModParam : PageBaseParams
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        public string Usercode { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string Fullname { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public string ProcedureIds { get; set; }

        /// <summary>
        /// 工段ID
        /// </summary>
        public string WorkGroupIds { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public string Pids { get; set; }

        /// <summary>
        /// 机台ID
        /// </summary>
        public string Eids { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }

        public string Explains { get; set; }

        /// <summary>
        /// Defaults to -1 rather than 0, so a new parameter object sends -1 unless an audit state
        /// is set.
        /// </summary>
        public int Ifaudit { get; set; } = -1;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProcFBathModParam()
        {

        }
    }
}
