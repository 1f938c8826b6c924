namespace TelriDor.VelraLia.Dto.Input.System
{
    /// <summary>
    /// 获取流水输入参数体
    /// </summary>
    public class GetWltS3GodNumberModel : PubReqDataModel
    {
    }
}
