/*
 * Result of a Btype delete, carrying a code, a message, an id and a failure count.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    [EntityClass(LowerCaseKey = true)]
    public class DeleteBtypeOut
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public int Failed { get; set; }

        /// <summary>
        /// failed defaults to 0 and code to an empty string, so Result(3, "done") gives Id 3,
        /// Failed 0 and an empty Code.
        /// </summary>
        public static DeleteBtypeOut Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteBtypeOut
            {
                Code = code,
                Id = id,
                Message = message,
                Failed = failed
            };
        }
    }
}
