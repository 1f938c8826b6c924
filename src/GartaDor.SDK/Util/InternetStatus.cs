namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 网络检测方式：为真时以授权服务的测试接口判断网络，否则以 ping 判断
    /// </summary>
    public static class InternetStatus
    {
        public static bool Status { get; set; } = true;
    }
}
