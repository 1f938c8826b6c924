/*
 * Carries one API method's reflection data and attributes, the service type and code it belongs
 * to, and a slot for bound argument values.
 */
using TelriDor.VelraLia.Dto;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TelriDor.VelraLia.Descriptor
{
    public class ApiMethodDescriptor
    {
        public ApiMethodDescriptor()
        {
        }

        /// <summary>
        /// Copies the list and array references, not their contents; ServiceType, ServiceCode and
        /// ParameterValues stay unset.
        /// </summary>
        public ApiMethodDescriptor(ApiMethod method)
        {
            this.Method = method.Method;
            this.Attributes = method.Attributes;
            this.Parameters = method.Parameters;
        }

        public MethodInfo Method { get; set; }

        public List<Attribute> Attributes { get; set; }

        public ParameterInfo[] Parameters { get; set; }

        public object ParameterValues { get; set; }


        public Type ServiceType { get; set; }

        public ServiceCode ServiceCode { get; set; }
    }
}
