namespace TelriDor.VelraLia.Invoker.System.Domain
{
    /// <summary>
    /// 移动端登录用户允许登录的设备
    /// </summary>
    public class TB_AppMacAddress_Entity
    {
        /// <summary>
        /// 允许登录的设备号, 以';'分隔
        /// </summary>
        public string AppMacAddress { get; set; }
    }
}
