/*
 * Extends LineConfig with an ItemIds string per template line.
 */
namespace Ac.Model.Accounting.VoucherCreate
{
    public class AtypeItemAtuo : LineConfig
    {
        public string ItemIds { get; set; }
    }
}
