/*
 * Carries an integer id plus full-name and user-code strings.
 */
namespace TelriDor.Web.CommonModules.Validation.Atype
{
    class AtypeValidationEntity
    {
        public int Aid { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
    }
}
