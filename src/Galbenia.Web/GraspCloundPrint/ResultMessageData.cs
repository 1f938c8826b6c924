using System;

namespace Galbenia.Web.GraspCloundPrint
{
    /// <summary>
    /// The answer of a print setting or cloud print call: whether it succeeded, its message and its
    /// data.
    /// </summary>
    public class ResultMessageData
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; } = "";

        public object Data { get; set; }

        public void Success()
        {
            IsSuccess = true;
            Message = "";
        }

        public void Error(string message)
        {
            IsSuccess = false;
            Message = message;
        }

        public void Error(Exception ex)
        {
            Error(ex.Message);
        }
    }
}
