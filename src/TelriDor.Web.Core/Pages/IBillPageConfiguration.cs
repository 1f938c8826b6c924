/*
 * Reports a page's bill types as an int and whether it is a bill page; Bind takes a bill type and
 * an optional callback that receives the configuration.
 */
using System;

namespace TelriDor.Web.Core.Pages
{
    public interface IBillPageConfiguration
    {
        int BillTypes { get; }

        bool IsBillPage { get; }

        void Bind(int billType, Action<IBillPageConfiguration> action = null);
    }
}
