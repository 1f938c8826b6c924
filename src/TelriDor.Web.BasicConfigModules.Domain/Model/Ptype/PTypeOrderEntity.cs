/*
 * Pairs a record Id with its ShowOrder value; both start at 0 and nothing here checks them.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;

    public class PTypeOrderEntity : IEntity {

        public int Id { get; set; }

        public int ShowOrder { get; set; }
    }
}
