namespace TelriDor.Web.FrameWorks.ControlsEx
{
    /// <summary>
    /// 控件扩展注册: 启动时登记控件使用的配置
    /// </summary>
    public interface ITelriDorControlsExRegister
    {
        void Register();
    }
}
