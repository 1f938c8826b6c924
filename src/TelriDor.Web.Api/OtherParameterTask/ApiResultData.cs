namespace TelriDor.Web.Api.OtherParameterTask
{
    /// <summary>
    /// Holds a row count together with detail rows of any shape.
    /// </summary>
    public class ApiResultData
    {
        /// <summary>
        /// 当前记录数
        /// </summary>
        public int CountRows { get; set; }

        /// <summary>
        /// 单据明细数据集
        /// </summary>
        public object DetailList { get; set; }
    }
}
