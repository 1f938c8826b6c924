using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    /// <summary>
    /// The header of a called-up source bill, with its detail rows, as a call-up data provider returns
    /// it; its user-defined fields are bound from the source bill's.
    /// </summary>
    public interface ICallUpStreamDto : IBillUserDefineIndexAgreeOn
    {
    }

    /// <summary>
    /// A detail row of a called-up source bill.
    /// </summary>
    public interface ICallUpStreamDetailsDto
    {
    }
}
