/*
 * Plain property bag with no logic, used as the row type that the batch overload of
 * IBillCargoValidator.Validate takes.
 */
namespace TelriDor.Web.CommonModules.Validation.Cargo
{
    public class ListCargoValidationEntity
    {
        public long KID { get; set; }

        public long SID { get; set; }

        public long HDID { get; set; }

        public string Fullname { get; set; }

        public int ExtInt20 { get; set; }

        public int InOut { get; set; }
    }

}
