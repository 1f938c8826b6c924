/*
 * Runs one API request through a fixed pipeline: interceptor hooks before parsing, after parsing
 * and before invocation, then a check for business data, parsing into a method descriptor,
 * invocation and the after-invoke hook. After each stage that can fail it reads the shared
 * ValidationResult on the parameter. On failure it returns that code and message at once, so later
 * stages do not run.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Interceptor;
using TelriDor.VelraLia.Invoker;
using TelriDor.VelraLia.Management;
using TelriDor.VelraLia.Parser;
using TelriDor.VelraLia.Validation;
using System.Collections.Generic;

namespace TelriDor.VelraLia
{
    public class ApiController : IApiController
    {
        private IInterceptor _interceptor;
        private IApiParser _parser;
        private IApiInvoker _invoker;

        public ApiController()
        {
            _invoker = new ApiInvoker();
            _parser = new ApiParser(new ApiManager());
            // The default wiring validates requests through a composite holding only the
            // ValidationInterceptor.
            _interceptor = new CompositeInterceptor(new List<IInterceptor>() { new ValidationInterceptor() });
        }

        public ApiController(IApiParser parser, IApiInvoker invoker, IInterceptor interceptor = null)
        {
            _parser = parser;
            _invoker = invoker;
            _interceptor = interceptor;
            if (_interceptor != null)
                return;
            // An empty composite stands in for a missing interceptor so Invoke can call every hook
            // without null checks.
            _interceptor = new CompositeInterceptor();
        }


        /// <summary>
        /// 调用服务方法
        /// </summary>
        /// <param name="apiParameter">请求参数</param>
        /// <returns>服务执行结果</returns>

        public ExecuteResult Invoke(ApiParameter apiParameter)
        {
            _interceptor.OnParsing(apiParameter);
            if (apiParameter.ValidationResult.IsFailed())
            {
                return new ExecuteResult(apiParameter.ValidationResult.Code, apiParameter.ValidationResult.Message);
            }
            _interceptor.OnParsed(apiParameter);
            if (apiParameter.ValidationResult.IsFailed())
            {
                return new ExecuteResult(apiParameter.ValidationResult.Code, apiParameter.ValidationResult.Message);
            }
            _interceptor.OnInvoking(apiParameter);
            if (apiParameter.ValidationResult.IsFailed())
            {
                return new ExecuteResult(apiParameter.ValidationResult.Code, apiParameter.ValidationResult.Message);
            }
            // Requests without business data stop here with ApiCode.Error, before the parser sees
            // them.
            if (apiParameter.s3PostParm.ReqData == null)
            {
                return new ExecuteResult(ApiCode.Error, "请求业务参数缺失！");
            }
            apiParameter.MethodDescriptor = _parser.Parse(apiParameter);
            if (apiParameter.ValidationResult.IsFailed())
            {
                return new ExecuteResult(apiParameter.ValidationResult.Code, apiParameter.ValidationResult.Message);
            }
            var result = _invoker.Invoke(apiParameter);
            // The after-invoke hook only sees the result; the early returns above skip it.
            _interceptor.OnInvoked(result);
            return result;
        }

    }
}
