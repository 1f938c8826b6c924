/*
 * Wraps BillService in a Castle interface proxy whose ParameterValidationInterceptor checks each
 * call's arguments before the target runs, and reads Calls to see whether a call got through. The
 * tests try data annotations on the input, a validator named by the Validator attribute,
 * IgnoreValidation on a method and the licence check on a LicenseValidation method. A refusal
 * comes out as a ValidationException, and the target is not called.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Castle.DynamicProxy;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Xunit;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;

namespace Enterprise.Tests.TelriDorBase
{
    public class ValidationTests
    {
        public class SaveInput
        {
            /// <summary>
            /// Under MinValueCompare(0), an EID of 0 is refused and 3 is accepted.
            /// </summary>
            [MinValueCompare(0, ErrorMessage = "经手人不能为空！")]
            public int EID { get; set; }

            [Required(ErrorMessage = "单据编号不能为空")]
            public string BillCode { get; set; }
        }

        public class QtyValidator : ValidatorBase
        {
            public override List<ValidationResult> Validate(object target)
            {
                // The base's results come first; this check adds its own only when Qty is over
                // 100, so 100 is still allowed.
                var errors = base.Validate(target);
                if (((OrderInput)target).Qty > 100) errors.Add(new ValidationResult("数量超出"));
                return errors;
            }
        }

        [Validator(typeof(QtyValidator))]
        public class OrderInput : SaveInput
        {
            public decimal Qty { get; set; }
        }

        public interface IBillService
        {
            int Save(SaveInput input);

            int Order(OrderInput input);

            [IgnoreValidation]
            int Draft(SaveInput input);

            [LicenseValidation]
            int Audit(int id);
        }

        /// <summary>
        /// Besides the proxied interface, BillService implements ILicenseIdentifier; Calls counts
        /// every call that reaches it.
        /// </summary>
        public class BillService : IBillService, ILicenseIdentifier
        {
            public int Calls;
            public int Save(SaveInput input) => ++Calls;
            public int Order(OrderInput input) => ++Calls;
            public int Draft(SaveInput input) => ++Calls;
            public int Audit(int id) => ++Calls;
        }

        private class RefusingLicence : ILicenseProvider
        {
            public ResultInfo Validate() => new ResultInfo { Code = "DogExpired", Msg = "加密狗已过期" };
        }

        private static IBillService Proxy(BillService target, IocManager ioc)
        {
            return new ProxyGenerator().CreateInterfaceProxyWithTarget<IBillService>(target, new ParameterValidationInterceptor(ioc));
        }

        [Fact]
        public void InvalidArgumentsStopTheCallWithEveryMessage()
        {
            var target = new BillService();
            var service = Proxy(target, new IocManager());

            var error = Assert.Throws<ValidationException>(() => service.Save(new SaveInput { EID = 0 }));
            // Both messages arrive in one exception. They are sorted by length so the assertion
            // does not depend on the order the rules ran in.
            Assert.Equal(new[] { "经手人不能为空！", "单据编号不能为空" }, error.Objects.SelectMany(o => o.Errors).Select(e => e.ErrorMessage).OrderByDescending(m => m.Length).ToArray());
            Assert.Equal(0, target.Calls);

            Assert.Equal(1, service.Save(new SaveInput { EID = 3, BillCode = "XS-1" }));
            // Draft carries IgnoreValidation, so an empty input passes and the count moves from 1
            // to 2.
            Assert.Equal(2, service.Draft(new SaveInput()));
        }

        [Fact]
        public void NamedValidatorRunsOnItsType()
        {
            var service = Proxy(new BillService(), new IocManager());

            var error = Assert.Throws<ValidationException>(() => service.Order(new OrderInput { EID = 3, BillCode = "XS-1", Qty = 101 }));
            Assert.Equal("数量超出", error.Objects.Single().Errors.Single().ErrorMessage);
            Assert.Equal(1, service.Order(new OrderInput { EID = 3, BillCode = "XS-1", Qty = 100 }));
        }

        [Fact]
        public void LicenceCheckRefusesWithoutOrAgainstTheProvider()
        {
            var target = new BillService();
            // With no ILicenseProvider registered, the licence check still refuses.
            Assert.Throws<ValidationException>(() => Proxy(target, new IocManager()).Audit(1));

            var ioc = new IocManager();
            ioc.Register<ILicenseProvider, RefusingLicence>();
            var error = Assert.Throws<ValidationException>(() => Proxy(target, ioc).Audit(1));
            // The exception carries the provider's Msg, and Calls stays 0 across both refusals.
            Assert.Equal("加密狗已过期", error.Message);
            Assert.Equal(0, target.Calls);
        }
    }
}
