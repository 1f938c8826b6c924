/*
 * Carries the outcome of a workshop-type delete: a code, a message, an id and a failed count. The
 * static Result factory fills all four, with Failed defaulting to 0 and Code to an empty string.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WType
{
    [EntityClass(LowerCaseKey = true)]
    public class DeleteWtypeOutput
    {
        public string Code
        {
            get;
            set;
        }
        public string Message
        {
            get;
            set;
        }
        public int Id
        {
            get;
            set;
        }
        public int Failed
        {
            get;
            set;
        }
        public static DeleteWtypeOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteWtypeOutput
            {
                Code = code,
                Id = id,
                Failed = failed,
                Message = message
            };
        }
    }
}
