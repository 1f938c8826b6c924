using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeHandOver
{
    /// <summary>
    /// HandOverAndRegister页面参数
    /// </summary>
    [Serializable]
    public class HandOverAndRegisterPageParams : PageBaseParams
    {
        /// <summary>
        /// 是否是移交界面
        /// </summary>
        public Boolean IsHandOver { get; set; }

        /// <summary>
        /// 计划编号
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 计划类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 计划行ID
        /// </summary>
        public Int64 BillId { get; set; }

        /// <summary>
        /// 行号
        /// </summary>
        public Int64 MultiHandOverID { get; set; }

        /// <summary>
        /// 操作工班组ID
        /// </summary>
        public Int32 WorkGroupID { get; set; }

        /// <summary>
        /// 初始进入
        /// </summary>
        public Boolean IsIni { get; set; }
        /// <summary>
        /// 是否允许移交退回
        /// </summary>
        public Boolean CanHandOverBack { get; set; }
    }
}
