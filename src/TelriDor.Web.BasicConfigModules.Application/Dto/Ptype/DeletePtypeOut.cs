/*
 * Per-record result of a delete, holding a code, a message, the record id and a failure count or
 * flag.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class DeletePtypeOut
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public int Failed { get; set; }

        /// <summary>
        /// Sets all four properties; omitted arguments give Failed 0 and an empty Code, so
        /// Result(12, "done") yields Id 12, Failed 0 and Code "".
        /// </summary>
        public static DeletePtypeOut Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeletePtypeOut()
            {
                Code = code,
                Id = id,
                Message = message,
                Failed = failed
            };
        }
    }
}
