/*
 * Holds what reflection yields about one API method: its MethodInfo, attributes, parameters and
 * values, plus the service type and ServiceCode.
 */
using TelriDor.Web.Api.Dto;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TelriDor.Web.Api.Descriptor
{
    /// <summary>
    /// 方法描述类
    /// </summary>
    public class ApiMethodDescriptor
    {
        public MethodInfo Method { set; get; }

        public List<Attribute> Attributes { set; get; }

        public ParameterInfo[] Parameters { set; get; }

        public object[] ParameterValues { set; get; }

        public Type ServiceType { set; get; }

        public ApiMethodDescriptor()
        {

        }

        /// <summary>
        /// Copies only Method, Attributes and Parameters; ParameterValues, ServiceType and
        /// ServiceCode keep their defaults until set.
        /// </summary>
        public ApiMethodDescriptor(ApiMethod method)
        {
            this.Method = method.Method;
            this.Attributes = method.Attributes;
            this.Parameters = method.Parameters;
        }

        public ServiceCode ServiceCode { set; get; }
    }
}
