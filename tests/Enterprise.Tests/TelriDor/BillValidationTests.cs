/*
 * Checks the validation helpers behind the page's error reply. AsResult keeps only the first error
 * and fills grid id, row, side and field according to the ValidationResult subtype.
 * WithGridClassify tags row errors with a side of the bill. The null-value handler fills unset
 * members of an object.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;
using Xunit;

namespace Enterprise.Tests.TelriDorCore
{
    public class BillValidationTests
    {
        [Fact]
        public void AsResultReportsOnlyTheFirstErrorWithItsGridRowAndSide()
        {
            var grid = new List<ValidationResult>()
                .AddError(new GridIDBinderValidationResult("PtypeGrid", 3, "数量不能为0", "qty"))
                .AddError(new ValidationResult("second"));
            // The second error is dropped. A grid error carries no side, so InorOut is -1.
            var gridErr = Assert.Single(grid.AsResult().Errors);
            Assert.Equal(("PtypeGrid", 3, -1, "qty", "数量不能为0"), (gridErr.GridID, gridErr.RowIndex, gridErr.InorOut, gridErr.Field, gridErr.ErrorMessage));

            var side = new List<ValidationResult> { new GridClassifyOrderedValidationResult(1, 2, "出库数量不足") }.AsResult().Errors[0];
            // GridClassifyOrderedValidationResult takes the side first and the row second, so 1
            // and 2 come out as InorOut 1 and RowIndex 2.
            Assert.Equal((2, 1), (side.RowIndex, side.InorOut));

            var row = new List<ValidationResult> { new OrderedValidationResult(4, "row") }.AsResult().Errors[0];
            Assert.Equal((4, -1), (row.RowIndex, row.InorOut));

            // A plain result with a member name fills Field, while row and side stay at -1.
            var bill = new List<ValidationResult> { new ValidationResult("单据日期不能为空", new[] { "date" }) }.AsResult().Errors[0];
            Assert.Equal((-1, -1, "date"), (bill.RowIndex, bill.InorOut, bill.Field));

            // No errors give an empty list, not a null one.
            Assert.Empty(new List<ValidationResult>().AsResult().Errors);
        }

        [Fact]
        public void WithGridClassifyPrefixesTheSideOfTheBill()
        {
            // Side 0 puts that side's body label before the message, and the order 1 is kept.
            var errors = new List<ValidationResult> { new OrderedValidationResult(1, "数量不能为0") }.WithGridClassify(0);

            var err = Assert.IsType<GridClassifyOrderedValidationResult>(Assert.Single(errors));
            Assert.Equal(("入库表体：数量不能为0", 0, 1), (err.ErrorMessage, err.InOrOut, err.Order));
        }

        /// <summary>
        /// The constant and the list are there to show the handler copes with them while it fills
        /// the null members.
        /// </summary>
        private class Line
        {
            public const int Kind = 1;
            public string Name;
            public int? Qty { get; set; }
            public List<int> Ids = new List<int> { 1, 2 };
        }

        [Fact]
        public void NullMembersAreFilledOnAnObjectWithAConstantAndAListOfNumbers()
        {
            var line = new Line();
            new DefaultObjectMemberNullValueHandler().HandleObject(line);
            // The null string becomes empty and the null int? becomes 0.
            Assert.Equal(("", 0), (line.Name, line.Qty));
        }
    }
}
