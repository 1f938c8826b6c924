using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// Adds an error to a list of validation results and hands the list back, so a check can
    /// return it in one line.
    /// </summary>
    public static class ValidationResultListExtensions
    {
        /// <summary>
        /// The fields of a bill's detail row that an error names, as the bill pages bind them.
        /// </summary>
        public const string USERCODE = "usercode", KID = "kid", CARGOID = "cargoid", ITEMID = "itemid",
            GOODSNUMBER = "goodsnumber", VALIDDATE = "validdate", MQTY = "mqty", FLOATQTY = "floatqty",
            FLOATUNITRATE = "floatunitrate", DISCOUNT = "discount", TAX = "tax", NMPRICE = "nmprice",
            NMTAXPRICE = "nmtaxprice", NMDISCOUNTPRICE = "nmdiscountprice", NTOTAL = "ntotal",
            NTAXTOTAL = "ntaxtotal", NDISCOUNTTOTAL = "ndiscounttotal";

        /// <summary>
        /// An error on the field of a bill's row (the row's order).
        /// </summary>
        public static List<ValidationResult> AddError(this List<ValidationResult> errors, string error, int rowIndex, string field = "")
        {
            errors.Add(new OrderedValidationResult(rowIndex, error, new[] { field }));
            return errors;
        }

        /// <summary>
        /// An error on a field of the whole bill.
        /// </summary>
        public static List<ValidationResult> AddError(this List<ValidationResult> errors, string error, string field = "")
        {
            errors.Add(new ValidationResult(error, new[] { field }));
            return errors;
        }

        /// <summary>
        /// The list holds an error
        /// </summary>
        public static bool HasError(this List<ValidationResult> errors)
        {
            return errors != null && errors.Count > 0;
        }
    }
}
