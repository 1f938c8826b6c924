/*
 * Holds a method's reflection info, parameters and attribute list, which ApiMethodDescriptor
 * copies from.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TelriDor.VelraLia.Dto
{
    public class ApiMethod
    {
        public List<Attribute> Attributes { get; set; }

        public MethodInfo Method { get; set; }

        public ParameterInfo[] Parameters { get; set; }
    }
}
