using System;

namespace TelriDor.Web.Core.Billings.Validation
{
    /// <summary>
    /// 单据验证错误
    /// </summary>
    [Serializable]
    public class ValidationError
    {
        /// <summary>
        /// 验证字段或行明细中的字段
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 所属行索引
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// 0入明细1出明细2普通
        /// </summary>
        public int InorOut { get; set; }

        /// <summary>
        /// 绑定到哪个GridID
        /// </summary>
        public string GridID { get; set; } = "";

        /// <summary>
        /// 前端展示Dialog
        /// </summary>
        public MsgShowDialog ShowDialog { get;set; }
    }
}
