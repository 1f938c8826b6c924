/*
 * Plain entity that pairs a local name and a data field with a configuration id and an ID.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Pages
{
    public class PageConfigIDEntity : IEntity
    {
        public string LocalName { get; set; }
        public string DataField { get; set; }
        public string ConfigID { get; set; }
        public string ID { get; set; }
    }
}
