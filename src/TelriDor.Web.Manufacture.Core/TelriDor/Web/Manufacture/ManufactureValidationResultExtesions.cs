/*
 * Helpers that tag validation results with a grid identifier and a row, so each error can be bound
 * to one row of a product, material, procedure flow, fee or base grid. The Add* methods append one
 * new grid-bound error to an existing list through AddError. The With* methods rewrite a whole
 * list, wrapping every entry as a grid-bound result. The grid identifier is always the GridIDList
 * member name in lower case, so GridIDList.ProcedureFlow becomes "procedureflow".
 */
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.Core.Billings.Validation;

namespace TelriDor.Web.Manufacture
{
    public static class ManufactureValidationResultExtesions
    {
        /// <summary>
        /// The field defaults to an empty string, so leaving it out still passes a one-element
        /// member-name array holding "". The other Add* methods differ only in the grid they
        /// target.
        /// </summary>
        public static List<ValidationResult> AddGridProductError(this List<ValidationResult> errors, string error, int rowIndex, string field = "")
        {
            return errors.AddError(new GridIDBinderValidationResult(GridIDList.Product.ToString().ToLower(), rowIndex, error, new[] { field }));
        }
        public static List<ValidationResult> AddGridMaterialError(this List<ValidationResult> errors, string error, int rowIndex, string field = "")
        {
            return errors.AddError(new GridIDBinderValidationResult(GridIDList.Meterial.ToString().ToLower(), rowIndex, error, new[] { field }));
        }
        public static List<ValidationResult> AddGridError(this List<ValidationResult> errors, string error, int rowIndex, string field = "")
        {
            return errors.AddError(new GridIDBinderValidationResult(GridIDList.Base.ToString().ToLower(), rowIndex, error, new[] { field }));
        }
        public static List<ValidationResult> AddGridProcedureFlowError(this List<ValidationResult> errors, string error, int rowIndex, string field = "")
        {
            return errors.AddError(new GridIDBinderValidationResult(GridIDList.ProcedureFlow.ToString().ToLower(), rowIndex, error, new[] { field }));
        }
        public static List<ValidationResult> WithGridIDBinder(this List<ValidationResult> errors, GridIDList grid, int rowIndex, string Msg = "")
        {
            // A null list is handed straight back instead of throwing from Select.
            if (errors == null) return errors;
            return errors.Select(err =>
           {
               // An OrderedValidationResult keeps its own Order as the row and ignores rowIndex;
               // other results use rowIndex. Msg is prepended exactly as given, so a Msg of "Row
               // 3: " and a message of "Required" give "Row 3: Required". The result is a new
               // list, and the input list is left unchanged.
               if (err as OrderedValidationResult != null)
                   return new GridIDBinderValidationResult(grid.ToString().ToLower(), (err as OrderedValidationResult).Order, $"{Msg}{err.ErrorMessage}", err.MemberNames);
               else
                   return new GridIDBinderValidationResult(grid.ToString().ToLower(), rowIndex, $"{Msg}{err.ErrorMessage}", err.MemberNames);
           }).OfType<ValidationResult>().ToList();
        }
        /// <summary>
        /// This and the With* wrappers below fix the grid identifier and pass everything else to
        /// WithGridIDBinder.
        /// </summary>
        public static List<ValidationResult> WithGridProductBinder(this List<ValidationResult> errors, int rowIndex, string Msg = "")
        {
            return errors.WithGridIDBinder(GridIDList.Product, rowIndex, Msg);
        }
        public static List<ValidationResult> WithGridProcedureFlowBinder(this List<ValidationResult> errors, int rowIndex, string Msg = "")
        {
            return errors.WithGridIDBinder(GridIDList.ProcedureFlow, rowIndex, Msg);
        }
        public static List<ValidationResult> WithGridMaterialBinder(this List<ValidationResult> errors, int rowIndex, string Msg = "")
        {
            return errors.WithGridIDBinder(GridIDList.Meterial, rowIndex, Msg);
        }
        public static List<ValidationResult> WithGridBinder(this List<ValidationResult> errors, int rowIndex, string Msg = "")
        {
            return errors.WithGridIDBinder(GridIDList.Base, rowIndex, Msg);
        }
        public static List<ValidationResult> AddGridFeeError(this List<ValidationResult> errors, string error, int rowIndex, string field = "")
        {
            return errors.AddError(new GridIDBinderValidationResult(GridIDList.FeeDetails.ToString().ToLower(), rowIndex, error, new[] { field }));
        }
    }
}
