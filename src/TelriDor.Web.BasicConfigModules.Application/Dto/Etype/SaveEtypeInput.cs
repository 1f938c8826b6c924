/*
 * Carries an employee create or update request. The Validator attribute routes it to
 * EtypeValidator, which requires FullName and UserCode. When Id is above zero, that validator also
 * requires an existing employee that is not stopped. The CreateMapTo attribute names
 * TB_Bas_Employee_Entity as the target type.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Etype.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype
{
    [CreateMapTo(typeof(TB_Bas_Employee_Entity))]
    [Validator(typeof(EtypeValidator))]
    public class SaveEtypeInput : BillEntityDto
    {
        /// <summary>
        /// Zero or negative marks a new employee, for which BaseInfoCheck skips the lookup.
        /// </summary>
        public int Id { get; set; }

        public string Typeid { get; set; }

        public string Parid { get; set; }

        /// <summary>
        /// Level is a byte, so levels above 255 cannot be represented.
        /// </summary>
        public byte Level { get; set; }

        public int Soncount { get; set; }

        public int Sonnum { get; set; }

        public string FullName { get; set; }

        public string Name { get; set; }

        public string UserCode { get; set; }

        /// <summary>
        /// DID and SID are ints that default to 0 when a caller omits them.
        /// </summary>
        public int DID { get; set; }

        public int SID { get; set; }

        public string PyCode { get; set; }

        /// <summary>
        /// True marks a stopped employee, which EtypeValidator refuses to save when Id is above
        /// zero.
        /// </summary>
        public bool Deleted { get; set; }

        public bool WithPic { get; set; }

        public string Tel { get; set; }

        public string Address { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Sex is a bool and Marriage a byte here, while ApiEtypeModel holds both as strings.
        /// </summary>
        public bool Sex { get; set; }

        public string Nation { get; set; }

        public string Knowledge { get; set; }

        public string Blood { get; set; }

        public string Health { get; set; }

        public string IDcard { get; set; }

        public DateTime? Birthday { get; set; }

        public byte Marriage { get; set; }

        public string Job { get; set; }

        public string Job2 { get; set; }

        public DateTime? JobTime { get; set; }

        public string Tel2 { get; set; }

        public string Mob { get; set; }

        public string Mail { get; set; }

        public string Political { get; set; }

        public string Nat_place { get; set; }

        public string College { get; set; }

        public string For_language { get; set; }

        public string Reg_place { get; set; }

        public string Com_level { get; set; }

        public double Weight { get; set; }

        public double Stature { get; set; }

        public string Fam_status { get; set; }

        public string Informer { get; set; }

        public string Speciality { get; set; }

        public string For_lan_level { get; set; }

        public string PostCode { get; set; }

        public string Email { get; set; }

        public string QQ { get; set; }

        public string Msn { get; set; }

        public string Blog { get; set; }

        public string MBlog { get; set; }

        /// <summary>
        /// Left null when unset, unlike BuyerMinvalue and SaleMinvalue, which fall to 0.
        /// </summary>
        public double? MaxPre { get; set; }

        public double? TichengRate { get; set; }

        public double BuyerMinvalue { get; set; }

        public double SaleMinvalue { get; set; }

        /// <summary>
        /// Holds the entity type itself, not CustomValueDto.
        /// </summary>
        public CustomValueEntity CustomData { get; set; }

        public int Imgrandom { get; set; }

        /// <summary>
        /// EtypeValidator reads none of OperateType, ImportType, intPageNo or intPageSize.
        /// </summary>
        public int OperateType { get; set; }
        public int ImportType { get; set; }

        
        public int intPageNo { get; set; }


        public int intPageSize { get; set; }
    }
}
