/*
 * Reports the outcome of deleting one department by id.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department
{
    [EntityClass(LowerCaseKey = true)]
    public class DeleteDepartmentOutput
    {
        public string Code { get; set; }

        public string Message { get; set; }

        public int Id { get; set; }

        public int Failed { get; set; }

        /// <summary>
        /// Failed defaults to 0 and Code to the empty string, so Result(5, msg) gives Id 5, Failed
        /// 0 and an empty Code.
        /// </summary>
        public static DeleteDepartmentOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteDepartmentOutput { Code = code, Id = id, Failed = failed, Message = message };
        }
    }
}
