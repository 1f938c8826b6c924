using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.Method
{
    /// <summary>
    /// 调用实体注释验证: Bind names a service method and the data meant for it; Validate checks the data by the
    /// rules of the method parameter that takes it (as ParameterValidationInterceptor does for a call). A bill
    /// dto gets the errors in its Errors, for the caller to read IsValid; other data throws ValidationException.
    /// </summary>
    public class ParamterAnnotationValidationInvokerAdapter : ITransientDependency
    {
        private readonly IIocManager iocManager;

        private ParameterInfo parameter;

        private object target;

        public ParamterAnnotationValidationInvokerAdapter(IIocManager iocManager)
        {
            this.iocManager = iocManager;
        }

        public void Bind(MethodInfo method, object target)
        {
            this.target = target;
            this.parameter = method?.GetParameters().FirstOrDefault(p => target != null && p.ParameterType.IsInstanceOfType(target))
                ?? method?.GetParameters().FirstOrDefault();
        }

        public void Validate()
        {
            if (parameter == null)
            {
                return;
            }
            var objects = new ParameterValidationInterceptor(iocManager).ValidateParameters(new[] { parameter }, new[] { target });
            if (objects.Count == 0)
            {
                return;
            }
            if (target is BillEntityDto dto)
            {
                (dto.Errors ??= new List<ValidationResult>()).AddRange(objects.SelectMany(o => o.Errors));
                return;
            }
            throw new ValidationException(objects);
        }
    }
}
