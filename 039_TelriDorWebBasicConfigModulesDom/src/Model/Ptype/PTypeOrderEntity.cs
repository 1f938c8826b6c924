namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    using System.Web.Script.Serialization;
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;
    using TelriDor.Web.Cloud.ModelExts;
    using Galbenia.Web.ModelExtenders;

    /// <summary>
    /// A new display position for one product.
    /// </summary>
    public class PTypeOrderEntity : IEntity {

        public int Id { get; set; }

        public int ShowOrder { get; set; }
    }
}
