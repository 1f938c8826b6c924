/*
 * Auditing error with a code and message, passed unchanged to EnCodeException.
 */
namespace TelriDor.Web.BillPublicService.Auditing {
    public class AuditingException : EnCodeException {
        public AuditingException (string code, string msg) 
            : base (code, msg) { }
    }
}
