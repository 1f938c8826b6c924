/*
 * Pairs an integer id with an image Url string for output.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [EntityClass(LowerCaseKey = true)]
    public class BaseImageOutput
    {
        public int id { get; set; }
        public string Url { get; set; }
    }
}
