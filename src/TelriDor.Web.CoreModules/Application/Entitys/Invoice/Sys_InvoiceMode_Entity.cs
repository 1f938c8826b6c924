/*
 * Maps the Sys_InvoiceMode table: one invoice mode with its name, tax rate, display order and
 * default flag.
 */
using System;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice
{
    [Serializable]
    [TableMapper("Sys_InvoiceMode", "")]
    public class Sys_InvoiceMode_Entity : IEntity
    {
        public Sys_InvoiceMode_Entity()
        {
        }
        /// <summary>
        /// Only _ID carries a ColumnMapper, flagged as identity.
        /// </summary>
        [ColumnMapper(IsIdentity = true)] public int _ID { get; set; }
        public string FullName { get; set; }
        public decimal Tax { get; set; }
        public int ShowOrder { get; set; }
        public int IsDefault { get; set; }

    }
}
