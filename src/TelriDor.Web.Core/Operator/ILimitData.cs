/*
 * Carries the inputs of one authority check: a limit enum, the class and method names, page
 * parameters and the method's argument array, all settable.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Core.Operator
{
    public interface ILimitData
    {
        Enum LimitEnum { get; set; }

        string ClassName { get; set; }

        IPageParams PageParams { get; set; }

        string MethodName { get; set; }

        object[] MethodParam { get; set; }
    }
}
