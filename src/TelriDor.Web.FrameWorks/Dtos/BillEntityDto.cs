using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.FrameWorks.Dtos
{
    /// <summary>
    /// Base of the data a bill page submits; Errors holds what its validation found.
    /// </summary>
    [Serializable]
    public abstract class BillEntityDto : IBillEntityDto
    {
        public List<ValidationResult> Errors { get; set; } = new List<ValidationResult>();

        /// <summary>
        /// No validation error found
        /// </summary>
        public bool IsValid => Errors == null || Errors.Count == 0;
    }
}
