/*
 * Serializable holder, exposed to web script, that carries the promotion type and index id
 * returned by a promo selector.
 */
using System;

namespace TelriDor.Web.Config
{
    using Galbenia.Web.Ajax;

    [Serializable]
    [WebType]
    public class PromoListReturnParams
    {
        public PromoType SelectorPromoType
        {
            get;
            set;
        }

        public decimal SelectorPromoIndexID
        {
            get;
            set;
        } 
    }
}
