namespace Galbenia.Web.Script
{
    /// <summary>
    /// The answer of a login check: when IsLogin is false, where to send the browser
    /// (ResponseRedirect) or the error to show (ErrorInfo).
    /// </summary>
    public class BusinessLoginInfo
    {
        public bool IsLogin { get; set; }
        public string ResponseRedirect { get; set; }
        public string ErrorInfo { get; set; }
    }
}
