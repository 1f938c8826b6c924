namespace TelriDor.VelraLia.Dto.Input.System
{
    /// <summary>
    /// 获取管理平台配置信息
    /// </summary>
    public class GetTTERPSConfigModel: PubReqDataModel
    {
        /// <summary>
        /// 公司名称（公司代码）
        /// </summary>
        public string CompanyName { get; set; }
    }
}
