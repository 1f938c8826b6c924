using TelriDor.Web.Models;
using System.Web;
using System.Web.SessionState;

namespace TelriDor.Web.Core.Operator.Power
{
    /// <summary>
    /// 获取权限key值
    /// </summary>
    public delegate string PowerKey(HttpSessionState session);
}
