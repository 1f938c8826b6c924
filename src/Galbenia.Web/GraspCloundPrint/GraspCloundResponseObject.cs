using System;

namespace Galbenia.Web.GraspCloundPrint
{
    /// <summary>
    /// The result of a cloud print call: whether it succeeded, and why not.
    /// </summary>
    [Serializable]
    public class GraspCloundResponseObject
    {
        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
