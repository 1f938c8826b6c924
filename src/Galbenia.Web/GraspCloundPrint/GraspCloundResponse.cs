using System;

namespace Galbenia.Web.GraspCloundPrint
{
    /// <summary>
    /// The cloud print server's answer: whether the call went through, and the call's own result.
    /// </summary>
    [Serializable]
    public class GraspCloundResponse<T>
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public T Result { get; set; }
    }
}
