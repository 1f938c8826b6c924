/*
 * Helpers that reshape lists of DataAnnotations ValidationResult objects for bill screens. The
 * With… methods replace each error with a grid-tagged or in/out-tagged result, often prefixing its
 * message. AsResult turns a list, or a DTO's Errors, into a BillResultOutput for the front end.
 * The AddError overloads append to the list and return the same list, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings.Validation
{
    /// <summary>
    ///  单据验证助手
    /// </summary>
    public static class ValidationExtension
    {
        /// <summary>
        /// Only the first error is reported and the rest are dropped. The type checks run from most
        /// to least specific, because both grid types derive from OrderedValidationResult and would
        /// otherwise fall into the generic ordered branch. For example, a
        /// GridIDBinderValidationResult for grid "gridptype" at order 3 becomes
        /// ValidationError{RowIndex=3, InorOut=-1, GridID="gridptype"}. The list itself must not be
        /// null.
        /// </summary>
        public static BillResultOutput AsResult(this List<ValidationResult> errors)
        {
            var firstErr = errors.FirstOrDefault();
            // An empty list, or a null first entry, yields a result with an empty error list.
            if (firstErr == null || errors.Count == 0)
            {
                return new BillResultOutput(new List<ValidationError>());
            }

            if (firstErr is GridIDBinderValidationResult gridvalidationErr)
            {
                return new BillResultOutput(new List<ValidationError>
                {
                    new ValidationError
                    {
                        ErrorMessage = gridvalidationErr.ErrorMessage,
                        Field = gridvalidationErr.MemberNames.FirstOrDefault(),
                        RowIndex = gridvalidationErr.Order,
                        InorOut = -1,
                        GridID =gridvalidationErr.GridID
                    }
                });
            }

            if (firstErr is GridClassifyOrderedValidationResult classifyvalidationErr)
            {
                // Classified errors keep their InOrOut, and GridID stays at its empty-string
                // default.
                return new BillResultOutput(new List<ValidationError>
                {
                    new ValidationError
                    {
                        ErrorMessage = classifyvalidationErr.ErrorMessage,
                        Field = classifyvalidationErr.MemberNames.FirstOrDefault(),
                        RowIndex = classifyvalidationErr.Order,
                        InorOut = classifyvalidationErr.InOrOut
                    }
                });
            }

            if (firstErr is OrderedValidationResult OrdervalidationErr)
            {
                return new BillResultOutput(new List<ValidationError>
                {
                    new ValidationError
                    {
                        ErrorMessage = OrdervalidationErr.ErrorMessage,
                        Field = OrdervalidationErr.MemberNames.FirstOrDefault(),
                        RowIndex = OrdervalidationErr.Order,
                        InorOut = -1
                    }
                });
            }

            // Plain results carry no row or side, so RowIndex and InorOut are both -1.
            return new BillResultOutput(new List<ValidationError>
                {
                    new ValidationError
                    {
                        ErrorMessage = firstErr.ErrorMessage,
                        Field = firstErr.MemberNames.FirstOrDefault(),
                        RowIndex = -1,
                        InorOut = -1
                    }
                });
        }

        /// <summary>
        ///  返回
        /// </summary>
        public static BillResultOutput AsResult(this IBillEntityDto dto)
        {
            if (dto == null)
            {
                // A null DTO gives a failed result whose text is the literal "dto" produced by
                // nameof.
                return BillResultOutput.Failed(nameof(dto));
            }
            return AsResult(dto.Errors);
        }

        /// <summary>
        /// 设置出入类型信息
        /// </summary>
        public static List<ValidationResult> WithGridClassify(this List<ValidationResult> errors, int inOrOut, string Msg = "")
        {
            // A null list is returned as null. Every error is replaced by a new
            // GridClassifyOrderedValidationResult with the given inOrOut, while ordered results
            // keep their order and other results get -1. The prefixed message is also written back
            // onto the original objects, so items in the input list change too, and a second call
            // stacks the prefix, e.g. "入库表体：入库表体：…".
            if (errors == null)
            {
                return errors;
            }
            return errors.Select(err =>
            {
                if (err is GridClassifyOrderedValidationResult Orderederr)
                {
                    // For errors that are already classified, any inOrOut other than 0 gets the 出库
                    // prefix and Msg is ignored. The branches below use Msg only when inOrOut is
                    // neither 0 nor 1; for example, inOrOut 2 with Msg "X" turns an ordered error
                    // "bad" into "Xbad".
                    if (inOrOut == 0)
                    {
                        Orderederr.ErrorMessage = "入库表体：" + Orderederr.ErrorMessage;
                    }
                    else
                    {
                        Orderederr.ErrorMessage = "出库表体：" + Orderederr.ErrorMessage;
                    }
                    return new GridClassifyOrderedValidationResult(inOrOut, Orderederr.Order, Orderederr.ErrorMessage, Orderederr.MemberNames);
                }

                if (err is OrderedValidationResult classifyErr)
                {
                    if (inOrOut == 0)
                    {
                        classifyErr.ErrorMessage = "入库表体：" + classifyErr.ErrorMessage;
                    }
                    else if(inOrOut == 1)
                    {
                        classifyErr.ErrorMessage = "出库表体：" + classifyErr.ErrorMessage;
                    }
                    else
                    {
                        err.ErrorMessage = Msg + err.ErrorMessage;
                    }
                    return new GridClassifyOrderedValidationResult(inOrOut, classifyErr.Order, classifyErr.ErrorMessage, classifyErr.MemberNames);
                }

                if (inOrOut == 0)
                {
                    err.ErrorMessage = "入库表体：" + err.ErrorMessage;
                }
                else if (inOrOut == 1)
                {
                    err.ErrorMessage = "出库表体：" + err.ErrorMessage;
                }
                else
                {
                    err.ErrorMessage = Msg + err.ErrorMessage;
                }
                return new GridClassifyOrderedValidationResult(inOrOut, -1, err.ErrorMessage, err.MemberNames);
            }).OfType<ValidationResult>().ToList();
        }

        /// <summary>
        /// 设置绑定的GridID名
        /// </summary>
        public static List<ValidationResult> WithGrid(this List<ValidationResult> errors, string gridID, int rowIndex = -1)
        {
            // A null list is returned as null. Errors already bound to a grid pass through
            // untouched, so a grid set earlier is kept. Other ordered errors keep their order as
            // the row index, unordered ones take the rowIndex argument (default -1), and no
            // message is changed.
            if (errors == null)
            {
                return errors;
            }
            return errors.Select(err =>
            {
                if (err is GridIDBinderValidationResult OGriderr)
                {
                    return OGriderr;
                }
                if (err is OrderedValidationResult Orderederr)
                {
                    return new GridIDBinderValidationResult(gridID, Orderederr.Order, Orderederr.ErrorMessage, Orderederr.MemberNames);
                }
                return new GridIDBinderValidationResult(gridID, rowIndex, err.ErrorMessage, err.MemberNames);
            }).OfType<ValidationResult>().ToList();
        }

        /// <summary>
        /// 设置出入类型信息 专用于制单
        /// </summary>
        /// <param name="inOrOut">0入1出</param>
        public static List<ValidationResult> WithGridClassifyToMade(this List<ValidationResult> errors, int inOrOut, string Msg = "")
        {
            if (errors == null)
            {
                return errors;
            }
            return errors.Select(err =>
            {
                // Unlike WithGridClassify, no 入库 or 出库 prefix is added. Classified errors are
                // retagged with the new inOrOut and keep their text, while other errors only get
                // Msg prepended, so with the default empty Msg their text is unchanged.
                if (err is GridClassifyOrderedValidationResult Orderederr)
                {                  
                    return new GridClassifyOrderedValidationResult(inOrOut, Orderederr.Order, Orderederr.ErrorMessage, Orderederr.MemberNames);
                }

                if (err is OrderedValidationResult classifyErr)
                {
                    err.ErrorMessage = Msg + err.ErrorMessage;
                    return new GridClassifyOrderedValidationResult(inOrOut, classifyErr.Order, classifyErr.ErrorMessage, classifyErr.MemberNames);
                }
                err.ErrorMessage = Msg + err.ErrorMessage;
                return new GridClassifyOrderedValidationResult(inOrOut, -1, err.ErrorMessage, err.MemberNames);
            }).OfType<ValidationResult>().ToList();
        }

        /// <summary>
        /// 设置出入类型信息 专用于共享
        /// </summary>
        /// <param name="inOrOut">0入1出</param>
        public static List<ValidationResult> WithGridClassifyToShared(this List<ValidationResult> errors, int inOrOut, string Msg = "")
        {
            if (errors == null)
            {
                return errors;
            }
            // An inOrOut of 0 binds errors to "gridexpense"; any other value, including 2, binds
            // them to "gridptype". Errors already bound to a grid are moved to this one too. Their
            // prefix follows the same 0-or-other split, while other errors given a value beyond 1
            // get Msg instead of a prefix.
            string girdid = inOrOut == 0 ? "gridexpense" : "gridptype";
            return errors.Select(err =>
            {
                if (err is GridIDBinderValidationResult Orderederr)
                {
                    if (inOrOut == 0)
                    {
                        Orderederr.ErrorMessage = "费用单：" + Orderederr.ErrorMessage;
                    }
                    else
                    {
                        Orderederr.ErrorMessage = "待摊单：" + Orderederr.ErrorMessage;
                    }
                    return new GridIDBinderValidationResult(girdid, Orderederr.Order, Orderederr.ErrorMessage, Orderederr.MemberNames);
                }

                if (err is OrderedValidationResult classifyErr)
                {
                    if (inOrOut == 0)
                    {
                        classifyErr.ErrorMessage = "费用单：" + classifyErr.ErrorMessage;
                    }
                    else if (inOrOut == 1)
                    {
                        classifyErr.ErrorMessage = "待摊单：" + classifyErr.ErrorMessage;
                    }
                    else
                    {
                        err.ErrorMessage = Msg + err.ErrorMessage;
                    }
                    return new GridIDBinderValidationResult(girdid, classifyErr.Order, classifyErr.ErrorMessage, classifyErr.MemberNames);
                }

                if (inOrOut == 0)
                {
                    err.ErrorMessage = "费用单：" + err.ErrorMessage;
                }
                else if (inOrOut == 1)
                {
                    err.ErrorMessage = "待摊单：" + err.ErrorMessage;
                }
                else
                {
                    err.ErrorMessage = Msg + err.ErrorMessage;
                }
                return new GridIDBinderValidationResult(girdid, -1, err.ErrorMessage, err.MemberNames);
            }).OfType<ValidationResult>().ToList();
        }


        /// <summary>
        /// Adds the error to the list and hands the list back, so calls can be chained.
        /// </summary>
        public static List<ValidationResult> AddError(this List<ValidationResult> errors, ValidationResult error)
        {
            // Calling this on a null list throws NullReferenceException from Add.
            errors.Add(error);
            return errors;
        }

        public static List<ValidationResult> AddError(this List<ValidationResult> errors,
          string error, GridIDList grid, int rowIndex, string field = "")
        {
            // The enum value's name is lower-cased to form the grid ID, so a member named Foo
            // becomes "foo"; field becomes the single member name and is empty by default.
            return errors.AddError(new GridIDBinderValidationResult(grid.ToString().ToLower(), rowIndex, error, field));
        }

        public static List<ValidationResult> AddErrorWithGrid(this List<ValidationResult> errors,
           string error, string gridID, int rowIndex, string field = "")
        {
            // Works like the enum overload but takes the ID as a string. Lower-casing means
            // "GridPtype" and "gridptype" bind to the same grid, and the ToString call returns the
            // string unchanged.
            return errors.AddError(new GridIDBinderValidationResult(gridID.ToString().ToLower(), rowIndex, error, field));
        }
    }
}
