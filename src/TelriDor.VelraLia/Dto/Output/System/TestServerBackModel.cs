namespace TelriDor.VelraLia.Dto.Output.System
{
    /// <summary>
    /// 测试服务器联通-返回参数
    /// </summary>
    public class TestServerBackModel
    {
        /// <summary>
        /// 是否云账套(0=否，1=是)，快开必填
        /// </summary>
        public string IsSaas { get; set; } = "0";
    }
}
