/*
 * Carries a bill's account rows, bill number and bill type, together with the database context
 * handed to the base class, as the input that SaveMultAtype writes.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    public class MultipleAccountEntity : DomainEntityContext
    {
        public MultipleAccountEntity(IDbContext conn) : base(conn)
        {

        }
        public List<ATypeDetailEntity> atypeInfo { get; set; }
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }
    }
}
