/*
 * Maps one contact row of the Bas_BType_LinkMan table onto properties through the ORM table
 * attribute. ID is marked as both identity and primary key; BID links the contact to its partner
 * record.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Btype
{
    /// <summary>
    /// 往来单位联系人(Bas_BType_LinkMan): ID is the table's identity, BID the trading partner
    /// </summary>
    [TableMapperAttribute("Bas_BType_LinkMan")]
    public class TB_Bas_BType_LinkMan_Entity : IEntity
    {
        /// <summary>
        /// Marked as identity, so the ORM treats the value as assigned by the database.
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public string ID { get; set; }
        public int BID { get; set; }
        public string Linkman { get; set; }
        public bool LinkSex { get; set; }
        /// <summary>
        /// Nullable, so a missing birthday maps to null instead of a default date.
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
        /// <summary>
        /// Plain integer used to order a partner's contacts; it defaults to 0 when not set.
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
