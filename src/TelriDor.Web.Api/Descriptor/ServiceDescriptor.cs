/*
 * Pairs a service type with its ServiceCode and lifestyle.
 */
using TelriDor.Web.Api.Dto;
using System;

namespace TelriDor.Web.Api.Descriptor
{
    /// <summary>
    /// 服务描述
    /// </summary>
    public class ServiceDescriptor
    {
        public LifeStyle LifeStyle { set; get; }

        public Type ServiceType { set; get; }

        public ServiceCode ServiceCode { set; get; }

        /// <summary>
        /// LifeStyle defaults to Singleton when the caller passes none.
        /// </summary>
        public ServiceDescriptor(Type serviceType, ServiceCode serviceCode, LifeStyle life = LifeStyle.Singleton)
        {
            this.ServiceType = serviceType;
            this.ServiceCode = serviceCode;
            this.LifeStyle = life;
        }
    }
}
