/*
 * Plain data object with two independent flags, IsHead and IsDetail.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using Newtonsoft.Json;

namespace TelriDor.Web.Core.DataProviderQuery
{
    public class UseDefineDto
    {
        public bool IsHead { get; set; }
        public bool IsDetail { get; set; }
    }
}
