using System.Collections.Generic;

namespace GartaDor.SDK
{
    /// <summary>
    /// 请求的附加参数（名称、值）
    /// </summary>
    public class ApiDictionary : Dictionary<string, string>
    {
    }
}
