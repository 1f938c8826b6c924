using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.Result
{
    /// <summary>
    /// A validation error tied to a row (its order) of a bill's details.
    /// </summary>
    public class OrderedValidationResult : ValidationResult
    {
        public OrderedValidationResult(int order, string errorMessage) : base(errorMessage)
        {
            this.Order = order;
        }

        public OrderedValidationResult(int order, string errorMessage, IEnumerable<string> memberNames) : base(errorMessage, memberNames)
        {
            this.Order = order;
        }

        /// <summary>
        /// The row the error belongs to.
        /// </summary>
        public int Order { get; }
    }
}
