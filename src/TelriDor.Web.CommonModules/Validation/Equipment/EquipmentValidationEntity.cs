/*
 * Result row with no logic, holding a long kid and a Name, returned in lists by
 * IBillEquipmentValidator.ValidateDetail.
 */
namespace TelriDor.Web.CommonModules.Validation.Equipment
{    
        public class EquipmentValidationEntity
        {
            /// <summary>
            /// 设备内码
            /// </summary> 
            public long kid { get; set; }

        /// <summary>
        /// 设备简名
        /// </summary>
        public string Name { get; set; }

    } 
}
