/*
 * Declares one computation over a list of SelfMadeDoneProduct inputs under a
 * SelfMadeDoneComputingConfig. A bool controls rounding, and the result comes back as
 * ResultOutput.
 */
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing.Entity;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing
{
    public interface ISelfMadeDoneComputing
    {
        ResultOutput Compute(SelfMadeDoneComputingConfig configInput, List<SelfMadeDoneProduct> inputs, bool rounding);
    }
}
