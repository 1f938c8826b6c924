using Microsoft.AspNetCore.SignalR;

namespace TelriDor.Web.FrameWorks.SignalR
{
    /// <summary>
    /// 实时消息的公共集线器(/commonHub)
    /// </summary>
    public class CommonHub : Hub
    {
    }
}
