/*
 * Carries an ApiCode and message from a validation step, with a shared success instance and a
 * failure test.
 */
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Validation {
    public class ValidationResult {
        public ApiCode Code { get; private set; }

        public string Message { get; private set; }

        public ValidationResult(ApiCode code, string message = "") {
            this.Code = code;
            this.Message = message;
        }

        private ValidationResult()
            : this(ApiCode.Success, "") {
        }

        /// <summary>
        /// Shared success result with an empty message; a validator returns it when nothing failed.
        /// </summary>
        public static readonly ValidationResult Empty = new ValidationResult();
    }

    public static class ValidationResultExtension {
        /// <summary>
        /// Null counts as not failed; any code other than Success counts as failed.
        /// </summary>
        public static bool IsFailed(this ValidationResult v) {
            return v != null && !(v.Code == ApiCode.Success);
        }
    }
}
