using System.Web;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The login's verification-code image (page renderer stand-in: no image is drawn). LastValue
    /// is the code last shown to this session, kept in the session under "VerificationCode"; empty
    /// when none was shown.
    /// </summary>
    public class VerificationCode
    {
        public const string SessionKey = "VerificationCode";

        public static string LastValue
        {
            get { return HttpContext.Current?.Session?[SessionKey] as string; }
        }
    }
}
