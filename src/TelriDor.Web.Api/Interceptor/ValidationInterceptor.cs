/*
 * Three ApiValidationInterceptor variants choose the validations for each stage in Initialize. The
 * Yun variant checks conventions while parsing and the signature after parsing.
 * ValidationInterceptor checks conventions and the app id while parsing, resets Parsed to an empty
 * list, and checks the token before invoking. ValidationInterceptor20 matches it but also checks
 * the signature after parsing.
 */
using System.Collections.Generic;
using TelriDor.Web.Api.Validation;

namespace TelriDor.Web.Api.Interceptor
{
    public class YunValidationInterceptor : ApiValidationInterceptor
    {
        protected override void Initialize()
        {
            Parsing.Add(new ApiYunConventionalValidation());
            Parsed.Add(new SignValidation());
        }
    }

    public class ValidationInterceptor : ApiValidationInterceptor
    {

        protected override void Initialize()
        {
            Parsed = new List<IApiValidation>(); 
            Parsing.Add(new ConventionalValidation());
            Parsing.Add(new AppidValidation());

            Invoking.Add(new TokenValidation());


        }
    }

    public class ValidationInterceptor20 : ApiValidationInterceptor
    {

        protected override void Initialize()
        {

            Parsing.Add(new ConventionalValidation());
            Parsing.Add(new AppidValidation());
            Parsed.Add(new SignValidation());
            Invoking.Add(new TokenValidation());


        }
    }
}
