/*
 * Plain category row: an int PCID, string code, name, parent and type IDs, an int level, a comment
 * and an OpType string, with no interface or logic.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.PtypeCategory
{
    using Galbenia.Web.ORM;
    using Galbenia.Web.Ajax;

    public class PtypeCategoryEntity
    {

        public int PCID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Parid { get; set; }

        public string TypeId { get; set; }

        public int Leveal { get; set; }

        public string Comment { get; set; }

        public string OpType { get; set; }
    }
}
