/*
 * Mutable result of a dog operation whose calls chain. Info overwrites Code and Msg on the same
 * instance and returns it, and Success is Info(0, "").
 */
using System;

namespace GartaDor.SDK
{
    /// <summary>
    /// 软件狗操作的结果：Code为0表示成功，其他为错误码，Msg为说明
    /// </summary>
    [Serializable]
    public class SeriesSecurityResult
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public SeriesSecurityResult Info(int code, string msg)
        {
            Code = code;
            Msg = msg;
            return this;
        }

        public SeriesSecurityResult Success()
        {
            return Info(0, "");
        }
    }
}
