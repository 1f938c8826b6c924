/*
 * Attribute base whose Enable flag is true unless a subclass overrides it.
 */
using System;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.Power
{
    public class AuthorityAttribute : Attribute
    {
        public virtual bool Enable { get { return true; } }
    }
}
