/*
 * Power entry for the purchase price strategy page, declared through the Power attribute. It
 * contributes no limit items and no page owners, and it shows no menu. Reading PageActionType
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.BasicConfigModules.Base.PriceStrategy.PageAction
{
    [Power("采购带出策略", false)]
    public class BuyPriceStrategyPageAction : IPageLimit
    {
        public Type PageActionType
        {
            get
            {
                // Callers that read this property get an exception, not a type.
                throw new NotSupportedException();
            }
        }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>() { };
        }

        public bool ShowMenu()
        {
            return false;
        }

        public bool IsMenu
        {
            get { return false; }
        }

        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum> { };
        }
    }
}
