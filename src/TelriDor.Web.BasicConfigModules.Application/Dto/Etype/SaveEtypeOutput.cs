/*
 * Reports the id and message of an employee save.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype
{
    [EntityClass(LowerCaseKey = true)]
    public class SaveEtypeOutput
    {
        public int Id { get; set; }

        public string Code { get; set; }

        public string Message { get; set; }


        /// <summary>
        /// Without a code argument, Code is the empty string; for example, Result(3, msg) gives an
        /// empty Code.
        /// </summary>
        public static SaveEtypeOutput Result(int id, string message, string code = "")
        {
            return new SaveEtypeOutput { Code = code, Id = id, Message = message };
        }
    }
}
