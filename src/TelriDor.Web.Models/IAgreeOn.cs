namespace TelriDor.Web.Models
{
    /// <summary>
    /// 前后台同步的协议接口(各 AgreeOn 接口的根)
    /// </summary>
    public interface IAgreeOn
    {
    }
}
