namespace TelriDor.Web.CoreModules.UI.ReportCommon.PageParam
{
    /// <summary>
    /// 单据参照信息输出类
    /// </summary>
    public class BillOutput
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 错误编码
        /// </summary>
        public string Message { get; set; }


        /// <summary>
        /// 是否可以直接参照
        /// </summary>
        public bool IsValidate { get; set; }
    }

    /// <summary>
    /// 单据类型
    /// </summary>
    public class BillTypeIdDto
    {

        /// <summary>
        /// 单号ID
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; }
    }
}
