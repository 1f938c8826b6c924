/*
 * Status result carrying an untyped payload in ResultData; the parameterless constructor keeps the
 * SUCCESS default and leaves the payload null.
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 处理结果relt:SUCCESS, FAILURE,ERROR msg:备注输出
    /// </summary>
    [Serializable]
    public class ResultOutput : ResultInfo, IResultData<object>
    {
        public ResultOutput()
        { }

        public ResultOutput(string code, string msg, object resultData = null)
        {
            this.Msg = msg;
            this.Code = code;
            this.ResultData = resultData;
        }

        public object ResultData { get; set; }
    }
}
