using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// A bill's submitted data with the errors its validation found, which AsResult hands back.
    /// </summary>
    public interface IBillEntityDto
    {
        List<ValidationResult> Errors { get; }
    }
}
