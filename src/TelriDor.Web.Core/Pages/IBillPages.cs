/*
 * Exposes a page's BillType as a read-only property.
 */
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Pages
{
    public interface IBillPages
    {
        BillType BillTypes { get; }
    }
}
