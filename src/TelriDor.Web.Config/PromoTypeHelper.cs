/*
 * Maps numeric promotion style codes to a display name and to a PromoType value. GetPromoName
 * joins a condition phrase chosen by the first code with a reward phrase chosen by the second.
 * GetPromoType uses a boolean condition flag and the reward code to select an enum member. The two
 * methods are independent and take the condition as int and bool respectively.
 */
using Galbenia.Web.Ajax;
namespace TelriDor.Web.Config
{
    public class PromoTypeHelper
    {
        public static string GetPromoName(int promostyleptype, int promostylediscount)
        {
            string promoName = string.Empty;
            // Unmatched codes add nothing: (1, 3) gives "买够商品打折", while (5, 9) gives an empty
            // string.
            if (promostyleptype == 0)
            {
                promoName = "买满金额";
            }
            else if (promostyleptype == 1)
            {
                promoName = "买够商品";
            }
            else if (promostyleptype == 2)
            {
                promoName = "近效期商品促销";
            }
            if (promostylediscount == 0)
            {
                promoName += "减免金额";
            }
            else if (promostylediscount == 1)
            {
                promoName += "送点券";
            }
            else if (promostylediscount == 2)
            {
                promoName += "送赠品";
            }
            else if (promostylediscount == 3)
            {
                promoName += "打折";
            }
            else if (promostylediscount == 4)
            {
                promoName += "特价";
            }
            else if (promostylediscount == 5)
            {
                promoName += "捆绑销售";
            }
            return promoName;
        }

        public static PromoType GetPromoType(bool promostyleptype, int promostylediscount)
        {
            // False selects the buy-over members for reward codes 0, 2 and 3; true selects the
            // enough members for codes 0, 2, 3, 4 and 5.
            if (!promostyleptype)
            {
                if (promostylediscount == 0)
                {
                    return PromoType.BuyOverMinusTotal;
                }
                else if (promostylediscount == 2)
                {
                    return PromoType.BuyOverHandselGif;
                }
                else if (promostylediscount == 3)
                {
                    return PromoType.BuyOverDiscount;
                }
            }
            else if (promostyleptype)
            {
                if (promostylediscount == 0)
                {
                    return PromoType.EnoughMinusTotal;
                }
                else if (promostylediscount == 2)
                {
                    return PromoType.EnoughGift;
                }
                else if (promostylediscount == 3)
                {
                    return PromoType.EnoughDiscount;
                }
                else if (promostylediscount == 4)
                {
                    return PromoType.EnoughSpecialPrice;
                }
                else if (promostylediscount == 5)
                {
                    return PromoType.EnoughBindGoods;
                }
            }
            // Every other combination, such as false with code 4 or either flag with code 1,
            // returns EnoughGift.
            return PromoType.EnoughGift;
        }
    }
}
