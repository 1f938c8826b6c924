/*
 * Two obsolete generic page classes that add nothing to ParamsPagerController. Both constructors
 * are empty, each Initialize only calls its base, and the second class chains to the first. The
 * PageLimit and PageParams type parameters are constrained but not used here.
 */
using System;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Core.Operator
{
    /// <summary>
    /// 已过期,请直接使用ParamsPagerController进行替换
    /// </summary>
    [Obsolete("已过期,请直接使用ParamsPagerController进行替换")]
    public class IocResolvePage<PageLimit> : ParamsPagerController
        where PageLimit : IPageLimit, new()
    {
        public IocResolvePage()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }

    /// <summary>
    /// 已过期,请直接使用ParamsPagerController进行替换
    /// </summary>
    [Obsolete("已过期,请直接使用ParamsPagerController进行替换")]
    public class IocResolvePage<PageLimit, PageParams> : IocResolvePage<PageLimit>
        where PageLimit : IPageLimit, new()
        where PageParams : PageBaseParams
    {
        public IocResolvePage()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
