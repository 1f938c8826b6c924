namespace TelriDor.VelraLia.Dto.Input.MainBill
{

    /// <summary>
    /// BillData is an untyped object, so its shape is set by the caller.
    /// </summary>
    public class SubmitHandOverData: PubReqDataModel
    {
        /// <summary>
        /// 交单Data
        /// </summary>
        public object BillData { get; set; }

    }

    /// <summary>
    /// 接口统一返回的类型
    /// </summary>
    public class SubmitHandOverDataRealt
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public string Success { get; set; }

        /// <summary>
        /// 返回的错误码
        /// </summary>
        public string ResCode { get; set; }

        /// <summary>
        /// 返回错误信息
        /// </summary>
        public string ResMess { get; set; }

        /// <summary>
        /// 返回的数据
        /// </summary>
        public object ResData { get; set; }

    }
}
