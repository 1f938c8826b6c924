/*
 * One Btype contact row, mapped onto TB_Bas_BType_LinkMan_Entity. SaveBtypeInput carries a list of
 * these in LinkManDetails, which maps to Contacts on the Btype entity.
 */
using System;
using TelriDor.Web.BasicConfigModules.Domain.Model.Btype;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    [Galbenia.AutoMappers.CreateMapTo(typeof(TB_Bas_BType_LinkMan_Entity))]
    public class ContactsDto
    {
        /// <summary>
        /// A string key, unlike the int ID on CombinationProductInputDetail.
        /// </summary>
        public string ID { get; set; }
        public string Linkman { get; set; }
        public bool LinkSex { get; set; }
        /// <summary>
        /// Nullable, so a contact may be saved without a birthday.
        /// </summary>
        public DateTime? LinkBirthday { get; set; }
        public string LinkJob { get; set; }
        public string LinkCall { get; set; }
        public string LinkEmail { get; set; }
        public string LinkTel { get; set; }
        public string ProvinceName { get; set; }
        public string CityName { get; set; }
        public string ExpAreaName { get; set; }
        public string LinkMobile { get; set; }
        public string LinkPost { get; set; }
        public string LinkAddress { get; set; }
        public string LinkComment { get; set; }
        public int ShowOrder { get; set; }
    }
}
