/*
 * Status result with a typed ResultData payload and an AffectCount that starts at 0.
 */
using System;

namespace TelriDor
{
    /// <summary>
    /// 处理结果relt:SUCCESS, FAILURE,ERROR msg:备注输出
    /// </summary>
    [Serializable]
    public class ResultOutput<T> : ResultInfo, IResultData<T>
    {
        public T ResultData { get; set; }

        public int AffectCount { get; set; }

        public ResultOutput()
        {
        }
    }
}
