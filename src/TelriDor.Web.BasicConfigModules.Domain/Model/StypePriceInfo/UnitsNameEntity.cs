/*
 * Pairs a unit's FullName and UnitId with IsDefaultUnit, an int flag rather than a bool, so
 * readers compare it to a number.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo {
    using System.ComponentModel.DataAnnotations;

    using Galbenia.Web.ORM;
    using Galbenia.Web.Ajax;

    public class UnitsNameEntity : IEntity {

        public string FullName { get; set; }

        public int UnitId { get; set; }

        public int IsDefaultUnit { get; set; }

    }
}
