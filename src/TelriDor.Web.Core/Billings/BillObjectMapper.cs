/*
 * Mappers that tie an input DTO to a bill type, and BillResultOutput, which carries either
 * validation errors or a handle result back from a save. The base mapper reads the bill type from
 * the DTO, while the default mapper uses a type fixed at construction.
 */
using System;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings.Validation;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings
{
    public abstract class BillObjectMapper<TDto> : IBillObjectMapper where TDto : BillInputDto
    {
        public TDto Dto { get; set; }

        public BillObjectMapper(TDto dto)
        {
            this.Dto = dto;
        }

        public virtual BillType GetBillType()
        {
            // With no DTO the bill type is (BillType)(-1).
            if (Dto == null) return (BillType)(-1);
            return Dto.BillType;
        }


    }


    public class BillResultOutput
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public List<ValidationError> Errors { get; set; }

        /// <summary>
        /// 成功信息
        /// </summary>
        public BillHandleResult Result { get; set; }

        /// <summary>
        /// The error constructor and the result constructor each set only one side and leave the
        /// other null. GenerateBills treats a null Result as a failure and then builds its message
        /// from Errors.
        /// </summary>
        public BillResultOutput(List<ValidationError> errors)
        {
            this.Errors = errors;
        }

        public BillResultOutput(BillHandleResult result)
        {
            this.Result = result;
        }

        public BillResultOutput()
        {
        }

        public static BillResultOutput Failed(string err)
        {
            // The single error has RowIndex -1, an empty Field and InorOut -1. In GenerateBills
            // its text becomes the batch message.
            return new BillResultOutput(new List<ValidationError>() {
               new ValidationError(){   ErrorMessage=err,RowIndex=-1,Field=string.Empty, InorOut=-1 }
            });
        }

        public static BillResultOutput Exception(string err)
        {
            // Exception results keep the default BillNumberid of 0, so GenerateBills stops on them
            // and uses this message. This overload also sets ShowDialog to Alert.
            return new BillResultOutput(new BillHandleResult() { ShowDialog = Validation.MsgShowDialog.Alert, Type = MsgType.Exception, State = BillHandleState.Exception, Message = err });

        }

        public static BillResultOutput Exception(string err, params string[] formatMsgArgs)
        {
            // err is a composite format string: Exception("Bill {0} missing", "A1") gives "Bill A1
            // missing". ShowDialog keeps its default here.
            return new BillResultOutput(new BillHandleResult() { Type = MsgType.Exception, State = BillHandleState.Exception, Message = string.Format(err, formatMsgArgs) });

        }

    }

    /// <summary>
    /// 默认单据
    /// </summary>
    public class DefaultBillObjectMapper<TDto> : BillObjectMapper<TDto> where TDto : BillInputDto
    {
        BillType billType = (BillType)(-1);

        public DefaultBillObjectMapper(TDto dto, BillType billtype) : base(dto)
        {
            // GetBillType returns this type even when the DTO is null or carries a different
            // BillType.
            billType = billtype;
        }

        public override BillType GetBillType()
        {
            return billType;
        }
    }
}
