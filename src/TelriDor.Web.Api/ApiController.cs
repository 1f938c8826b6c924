/*
 * Runs one API request through a fixed pipeline: interceptor hooks, three special-cased binding
 * and token paths, validation checks, optional decryption of the content, method resolution by the
 * parser and invocation by the invoker. The interceptor receives OnParsing, OnParsed, OnInvoking
 * and OnInvoked in that order. Each of the two middle hooks can stop the request by marking
 * apiParameter.ValidationResult as failed. The parser writes the method descriptor onto the same
 * parameter object that is then handed to the invoker.
 */
using TelriDor.Web.Api.Interceptor;
using TelriDor.Web.Api.Invoker;
using TelriDor.Web.Api.Parser;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Management;
using TelriDor.Web.Api.Validation;
using System.Collections.Generic;
using TelriDor.Common.Encrypt.AES;
using TelriDor.Web.Api.Binding;
using TelriDor.Web.Api.Token;

namespace TelriDor.Web.Api
{
    public class ApiController : IApiController
    {

        private IApiParser _parser;
        private IApiInvoker _invoker;
        private IInterceptor _interceptor;

        /// <summary>
        /// Default wiring is a fresh invoker, a parser backed by its own ApiManager cache, and a
        /// composite holding only a ValidationInterceptor.
        /// </summary>
        public ApiController()
        {
            _invoker = new ApiInvoker();
            _parser = new ApiParser(new ApiManager());
            _interceptor = new CompositeInterceptor(new List<IInterceptor>() { new ValidationInterceptor() });
        }
        /// <summary>
        /// When no interceptor is given, an empty composite stands in, so the hook calls in Invoke
        /// never need a null check.
        /// </summary>
        public ApiController(IApiParser parser, IApiInvoker invoker,IInterceptor interceptor = null)
        {
            _parser = parser;
            _invoker = invoker;
            _interceptor = interceptor;
            if (_interceptor == null)
            {
                _interceptor = new CompositeInterceptor();
            }
        }


        public ExecuteResult Invoke(ApiParameter apiParameter)
        {

            // OnParsing runs before any routing, so every request, including the special paths
            // below, passes through it.
            _interceptor.OnParsing(apiParameter);

            //解密前处理

            apiParameter.Body = apiParameter.Content;

            // Body keeps the content as received, since Content may be overwritten by decryption
            // further down. The binding and token paths are matched case-insensitively and return
            // straight away. For them OnParsed, OnInvoking and OnInvoked are never called, and no
            // content check or decryption happens here.
            if (apiParameter.MethodPath.ToLower().Equals("FxApi.ApiBinding".ToLower()))
            {
                return new ApiBinding().ApiBindingInvoke(apiParameter);
            }

            if (apiParameter.MethodPath.ToLower().Equals("FxApi.AllocateToken".ToLower()))
            {
                return new AllocateToken().AllocateTokenInvoke(apiParameter);
            }

            if (apiParameter.MethodPath.ToLower().Equals("FxApi.RefreshToken".ToLower()))
            {
                return new RefreshToken().RefreshTokenInvoke(apiParameter);
            }


            _interceptor.OnParsed(apiParameter);

            // Each check after a hook returns the code and message the interceptors stored,
            // stopping before the content is read.
            if (apiParameter.ValidationResult.IsFailed())
            {
                return new ExecuteResult(apiParameter.ValidationResult.Code, apiParameter.ValidationResult.Message);
            }

            _interceptor.OnInvoking(apiParameter);

            if (apiParameter.ValidationResult.IsFailed())
            {
                return new ExecuteResult(apiParameter.ValidationResult.Code, apiParameter.ValidationResult.Message);
            }

            // Empty content is rejected on this regular path even when the target method takes no
            // parameters.
            if (string.IsNullOrEmpty(apiParameter.Content))
            {
                return new ExecuteResult(ApiCode.ContentIsEmpty, "请求业务参数缺失！");
            }

            if (apiParameter.IsEncry)
            {
                // The AES key sent with the request is first decrypted with the server private key
                // from ApiInfo and then used to decrypt Content in place. ApiInfo has to be filled
                // in by this point, since nothing here loads it.
                apiParameter.Content = AESUtils.Descrypt(apiParameter.Content, RSA.Dncrypt(apiParameter.ApiInfo.ServerPrivateKey, apiParameter.AESKey));
            }

            else
            {
                apiParameter.Content = apiParameter.Content;
            }

            //初始化当前调用方法
            apiParameter.MethodDescriptor = _parser.Parse(apiParameter);
            // Parse may return null after setting a failed ValidationResult; the parameter is
            // still handed to the invoker in that state.
            ExecuteResult result = _invoker.Invoke(apiParameter);

            // OnInvoked runs last, so interceptors such as a signer can change the result before
            // it is returned.
            _interceptor.OnInvoked(result);

            return result;
        }
    }
}
