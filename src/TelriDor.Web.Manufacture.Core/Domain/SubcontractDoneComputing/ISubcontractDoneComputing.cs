/*
 * Declares one computation over a list of SubcontractDoneProduct inputs under a
 * SubcontractDoneComputingConfig, with a rounding flag and a ResultOutput result.
 */
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing
{
    public interface ISubcontractDoneComputing
    {
        ResultOutput Compute(SubcontractDoneComputingConfig configInput, List<SubcontractDoneProduct> inputs, bool rounding);
    }
}
