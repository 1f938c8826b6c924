/*
 * Holds the result of a batch run: Total and Failed are independent counters, and Message stays
 * null until set.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    using System.ComponentModel.DataAnnotations;

    using Galbenia.Web.ORM;
    using Galbenia.Web.Ajax;

    public class BatchHandleResultEntity : IEntity {

        public int Total { get; set; }

        public int Failed { get; set; }

        public string Message { get; set; }
    }
}
