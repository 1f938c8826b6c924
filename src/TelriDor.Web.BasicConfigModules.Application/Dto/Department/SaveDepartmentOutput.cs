/*
 * Reports the id and message of a department save.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department
{
    [EntityClass(LowerCaseKey = true)]
    public class SaveDepartmentOutput
    {
        public string Code { get; set; } = "SUCCESS";

        public int Id { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Result overrides the SUCCESS initializer: without a code argument, Code ends up empty
        /// rather than SUCCESS.
        /// </summary>
        public static SaveDepartmentOutput Result(int id, string message, string code = "")
        {
            return new SaveDepartmentOutput { Code = code, Id = id, Message = message };
        }
    }
}
