/*
 * Runs data-annotation validation over all properties of one object and throws ValidationException
 * holding a single ValidationObject when any rule fails; a null object produces no errors and
 * returns normally.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.Method
{
    /// <summary>
    /// 按对象属性上的数据注解校验对象, 有错误时抛出 ValidationException
    /// </summary>
    public class DataAnnotationValidationInvoker : IDataAnnotationValidationInvoker
    {
        public void Validate(object validatingObject)
        {
            var errors = new List<ValidationResult>();
            if (validatingObject != null)
            {
                Validator.TryValidateObject(validatingObject, new ValidationContext(validatingObject), errors, true);
            }
            if (errors.Count > 0)
            {
                throw new ValidationException(new List<ValidationObject> { new ValidationObject(validatingObject, errors) });
            }
        }
    }
}
