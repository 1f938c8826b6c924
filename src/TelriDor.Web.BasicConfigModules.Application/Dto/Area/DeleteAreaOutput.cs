/*
 * Result of an area delete, built through the static Result factory.
 */
using TelriDor.Web.FrameWorks.Dtos;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area
{
    [EntityClass(LowerCaseKey = true)]
    public class DeleteAreaOutput
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public int Failed { get; set; }

        /// <summary>
        /// Factory for DeleteAreaOutput where failed defaults to 0 and code to an empty string, so
        /// Result(5, "ok") yields Id 5, Failed 0 and an empty Code.
        /// </summary>
        public static DeleteAreaOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteAreaOutput
            {
                Code = code,
                Id = id,
                Failed = failed,
                Message = message
            };
        }
    }
}
