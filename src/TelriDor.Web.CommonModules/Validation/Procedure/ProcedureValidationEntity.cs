/*
 * Result row with no logic, holding a long kid and a Name, returned by
 * IBillProcedureValidator.ValidateDetail.
 */
namespace TelriDor.Web.CommonModules.Validation.Procedure
{    
        public class ProcedureValidationEntity
        {
        /// <summary>
        /// 工序内码
        /// </summary> 
        public long kid { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string Name { get; set; }

        }
}
