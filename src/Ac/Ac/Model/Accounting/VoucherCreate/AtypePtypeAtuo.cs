/*
 * Extends LineConfig with a Pids string per template line.
 */
namespace Ac.Model.Accounting.VoucherCreate
{
    public class AtypePtypeAtuo : LineConfig
    {
        public string Pids { get; set; }
    }
}
