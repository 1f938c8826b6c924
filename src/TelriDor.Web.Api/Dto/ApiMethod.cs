/*
 * Bundles a reflected method with its parameter list and attributes as plain settable properties.
 */
using System.Collections.Generic;
using System.Reflection;

namespace TelriDor.Web.Api.Dto
{
    public class ApiMethod
    {
        public MethodInfo Method { get; set; }
        public ParameterInfo[] Parameters { get; set; }

        public List<System.Attribute> Attributes { get; set; }
    }
}
