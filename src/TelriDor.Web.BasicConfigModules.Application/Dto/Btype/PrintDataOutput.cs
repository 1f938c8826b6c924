/*
 * A message and an int Code, with no EntityClass attribute or factory.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    public class PrintDataOutput
    {
        public string Message { get; set; }

        public int Code { get; set; }
    }
}
