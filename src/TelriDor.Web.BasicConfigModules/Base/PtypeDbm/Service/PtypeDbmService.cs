namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Service
{
    /// <summary>
    /// 商品条码设置-服务器端方法
    /// </summary>
    public class PtypeDbmService
    {
    }
}
