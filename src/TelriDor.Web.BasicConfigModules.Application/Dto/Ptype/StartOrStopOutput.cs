/*
 * Per-record result of a start or stop request, holding a code, a message and the id.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class StartOrStopOutput
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Sets all three properties, and an omitted Code becomes "", so Result(3, "stopped") gives
        /// Id 3 and an empty Code.
        /// </summary>
        public static StartOrStopOutput Result(int id, string message, string code = "")
        {
            return new StartOrStopOutput()
            {
                Code = code,
                Id = id,
                Message = message
            };
        }
    }
}
