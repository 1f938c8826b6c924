/*
 * Pairs a service type with its service code and a lifestyle, which is Singleton when the
 * constructor gets no third argument.
 */
using TelriDor.VelraLia.Dto;
using System;

namespace TelriDor.VelraLia.Descriptor
{
    public class ServiceDescriptor
    {
        public LifeStyle LifeStyle { get; set; }

        public Type ServiceType { get; set; }

        public ServiceCode ServiceCode { get; set; }

        public ServiceDescriptor(
         Type serviceType,
         ServiceCode serviceCode,
            LifeStyle life = LifeStyle.Singleton)
        {
            this.ServiceType = serviceType;
            this.ServiceCode = serviceCode;
            this.LifeStyle = life;
        }
    }
}
