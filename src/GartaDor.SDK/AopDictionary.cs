namespace GartaDor.SDK
{
    /// <summary>
    /// 请求的附加参数，与ApiDictionary相同
    /// </summary>
    public class AopDictionary : ApiDictionary
    {
    }
}
