/*
 * Result of saving a QC item, holding a code, the id and a message.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem
{
    [EntityClass(LowerCaseKey = true)]
    public class SaveQcItemOutput
    {
        /// <summary>
        /// The "SUCCESS" initializer holds only when the object is built directly, because Result
        /// always overwrites Code; Result(5, "ok") yields an empty Code.
        /// </summary>
        public string Code { get; set; } = "SUCCESS";
        public int Id { get; set; }
        public string Message { get; set; }

        public static SaveQcItemOutput Result(int id, string message, string code = "")
        {
            return new SaveQcItemOutput()
            {
                Code = code,
                Id = id,
                Message = message,
            };
        }
    }
}
