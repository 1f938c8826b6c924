/*
 * Result of a save, holding a code, the record id and a message.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class SavePtypeOutput
    {
        public string Code { get; set; }

        public int Id { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Sets all three properties, and Code is empty unless passed, so Result(42, "saved") gives
        /// Id 42 and Code "".
        /// </summary>
        public static SavePtypeOutput Result(int id, string message, string code = "")
        {
            return new SavePtypeOutput()
            {
                Code = code,
                Id = id,
                Message = message
            };
        }
    }
}
