/*
 * Intercepts proxied service calls. Methods marked with LicenseValidationAttribute first pass the
 * license check. Then each argument not marked ignorable is validated by its parameter's
 * annotations, and by its named validators or, when it has none, by its type's annotations.
 * Failures are collected as one ValidationObject per argument. A BillEntityDto argument keeps its
 * own errors; any other failing argument throws ValidationException before Proceed, so the target
 * never runs. Validators come from the container or are built from its services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.Method
{
    /// <summary>
    /// 服务方法的拦截器: [LicenseValidation] 的方法先校验许可; 再校验参数(参数上的数据注解, 及参数或其类型上 [Validator] 指定的校验器,
    /// 没有指定时按类型上的数据注解), [IgnoreValidation] 的方法或参数不校验。有错误时抛出 ValidationException, 方法不执行。
    /// </summary>
    public class ParameterValidationInterceptor : IInterceptor
    {
        private readonly IIocManager iocManager;

        public ParameterValidationInterceptor(IIocManager iocManager)
        {
            this.iocManager = iocManager;
        }

        public void Intercept(IInvocation invocation)
        {
            // The target's method is preferred so attributes on its parameters count; Method is
            // the fallback when the proxy has no target.
            var method = invocation.MethodInvocationTarget ?? invocation.Method;
            // The license check runs before, and independently of, IgnoreValidation.
            if (HasAttribute<LicenseValidationAttribute>(invocation))
            {
                ValidateLicense();
            }
            if (!HasAttribute<IgnoreValidationAttribute>(invocation))
            {
                // a bill dto takes its errors into Errors, for the method to read IsValid; other data throws
                var objects = ValidateParameters(method.GetParameters(), invocation.Arguments)
                    .Where(o => !(o.Target is BillEntityDto dto && AddErrors(dto, o.Errors))).ToList();
                if (objects.Count > 0)
                {
                    throw new ValidationException(objects);
                }
            }
            // Reached only when neither check threw.
            invocation.Proceed();
        }

        /// <summary>
        /// Always returns true, so the Where drops every BillEntityDto argument once its errors are
        /// moved; the list is created on first use and later calls append to it.
        /// </summary>
        private static bool AddErrors(BillEntityDto dto, List<ValidationResult> errors)
        {
            (dto.Errors ??= new List<ValidationResult>()).AddRange(errors);
            return true;
        }

        private static bool HasAttribute<T>(IInvocation invocation) where T : Attribute
        {
            // Looks at both the proxied method and the target's method, including inherited
            // attributes.
            return invocation.Method.IsDefined(typeof(T), true)
                || (invocation.MethodInvocationTarget != null && invocation.MethodInvocationTarget.IsDefined(typeof(T), true));
        }

        /// <summary>
        /// 许可未通过(或没有许可校验服务)时抛出 ValidationException
        /// </summary>
        private void ValidateLicense()
        {
            // Stays null when no ILicenseProvider is registered, and the next check treats that as
            // a failure.
            ResultInfo result = null;
            if (iocManager.IsRegistered<ILicenseProvider>())
            {
                result = iocManager.Resolve<ILicenseProvider>().Validate();
            }
            if (result == null || !result.IsSuccess())
            {
                var message = string.IsNullOrEmpty(result?.Msg) ? "许可校验未通过" : result.Msg;
                // Target is null because the failure belongs to no argument.
                throw new ValidationException(new List<ValidationObject> { new ValidationObject(null, new List<ValidationResult> { new ValidationResult(message) }) });
            }
        }

        internal IList<ValidationObject> ValidateParameters(ParameterInfo[] parameters, object[] arguments)
        {
            var objects = new List<ValidationObject>();
            // Stops at the shorter array, so extra parameters or arguments are not validated.
            for (var i = 0; i < parameters.Length && i < arguments.Length; i++)
            {
                var parameter = parameters[i];
                var argument = arguments[i];
                // Skips the argument when the parameter or the argument's runtime type carries
                // IgnoreValidationAttribute.
                if (parameter.IsDefined(typeof(IgnoreValidationAttribute), true) || (argument != null && argument.GetType().IsDefined(typeof(IgnoreValidationAttribute), true)))
                {
                    continue;
                }
                var errors = new List<ValidationResult>();
                var parameterAttributes = parameter.GetCustomAttributes<ValidationAttribute>(true).ToList();
                if (parameterAttributes.Count > 0)
                {
                    // ValidationContext needs a non-null instance, so a null argument uses a
                    // placeholder, and MemberName puts the parameter name in messages. Example: a
                    // [Required] parameter given null yields one error.
                    Validator.TryValidateValue(argument, new ValidationContext(argument ?? new object()) { MemberName = parameter.Name, DisplayName = parameter.Name }, errors, parameterAttributes);
                }
                // Simple values are checked only by parameter attributes, and a null argument
                // skips object validation.
                if (argument != null && !IsSimple(argument.GetType()))
                {
                    // Distinct merges a validator named on both the parameter and the type, so it
                    // runs once.
                    var validatorTypes = parameter.GetCustomAttributes<ValidatorAttribute>(true)
                        .Concat(argument.GetType().GetCustomAttributes<ValidatorAttribute>(true))
                        .Select(a => a.ValidatorType).Distinct().ToList();
                    if (validatorTypes.Count == 0)
                    {
                        Validator.TryValidateObject(argument, new ValidationContext(argument), errors, true);
                    }
                    foreach (var validatorType in validatorTypes)
                    {
                        // A null result counts as no errors; an exception from creation or
                        // validation propagates out of Intercept.
                        errors.AddRange(CreateValidator(validatorType).Validate(argument) ?? new List<ValidationResult>());
                    }
                }
                if (errors.Count > 0)
                {
                    objects.Add(new ValidationObject(argument, errors));
                }
            }
            return objects;
        }

        private static bool IsSimple(Type type)
        {
            // A boxed nullable reports its underlying type, so int? counts as simple; other
            // structs such as TimeSpan are validated as objects.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid);
        }

        /// <summary>
        /// 容器中注册的校验器; 未注册时用参数都可由容器给出的构造函数创建, 并注入容器中有的可写属性
        /// </summary>
        private ValidatorBase CreateValidator(Type validatorType)
        {
            // A registered validator comes from the container with its registered lifestyle.
            if (iocManager.IsRegistered(validatorType))
            {
                return (ValidatorBase)iocManager.Resolve(validatorType);
            }
            // Takes the widest constructor whose parameters are all registered. Example: with only
            // IA registered, constructors (), (IA) and (IA, IB) give (IA); a parameterless
            // constructor always qualifies.
            var constructor = validatorType.GetConstructors()
                .Where(c => c.GetParameters().All(p => iocManager.IsRegistered(p.ParameterType)))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
            {
                throw new InvalidOperationException("No constructor of " + validatorType.FullName + " can be served by the container.");
            }
            var validator = (ValidatorBase)constructor.Invoke(constructor.GetParameters().Select(p => iocManager.Resolve(p.ParameterType)).ToArray());
            // its settable service properties too (the validators it calls), as the container does for its components
            foreach (var property in validatorType.GetProperties().Where(p => p.GetSetMethod() != null && iocManager.IsRegistered(p.PropertyType)))
            {
                // Only properties with a public setter and a registered type are set, after
                // construction.
                property.SetValue(validator, iocManager.Resolve(property.PropertyType));
            }
            return validator;
        }
    }
}
