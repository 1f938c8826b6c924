/*
 * One bill's record for a single audit step, holding the step, its level and the reasons text,
 * keyed by bill and BillAuditID.
 */
namespace TelriDor.Web.Models.Auditing
{
    public class Bill_AuditingStepEntity : IEntity
    {
        public long BillNumberID { get; set; }

        /// <summary>
        /// The attribute stores the enum as an int column.
        /// </summary>
        [ColumnEntity("BillType", typeof(int))]
        public BillType BillType { get; set; }

        public int BillAuditID { get; set; }

        public int AuditingStepID { get; set; }

        public string AuditingReasons { get; set; }

        public int AuditingLevel { get; set; }

        public long AuditingID { get; set; }
    }
}
