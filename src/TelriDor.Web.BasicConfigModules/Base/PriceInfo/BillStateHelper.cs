/*
 * Supplies fixed id/fullname option lists for price detail states, price types and a yes/no
 * price-control flag. Each call builds a fresh HashObjectList of HashObject entries keyed "id" and
 * "fullname".
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    public static class BillStateHelper
    {
        /// <summary>
        /// Every entry is inserted at index 0, so the returned list runs in reverse of the code
        /// order: ids 4, 3, 2, 1, 0.
        /// </summary>
        public static IHashObjectList PriceDetailState()
        {
            IHashObjectList states = new HashObjectList();
            states.Insert(0, new HashObject() { { "id", 0 }, { "fullname", "新增"} });
            states.Insert(0, new HashObject() { { "id", 1 }, { "fullname", "待审核" } });
            states.Insert(0, new HashObject() { { "id", 2 }, { "fullname", "已审核" } });
            states.Insert(0, new HashObject() { { "id", 3 }, { "fullname", "作废" } });
            states.Insert(0, new HashObject() { { "id", 4 }, { "fullname", "调整待审核" } });
            return states;
        }

        /// <summary>
        /// Uses the same front-insertion pattern, so the list comes back as ids 2, 1, 0.
        /// </summary>
        public static IHashObjectList PriceType()
        {
            IHashObjectList priceTypes = new HashObjectList();
            priceTypes.Insert(0, new HashObject() { { "id", 0 }, { "fullname", "单价" } });
            priceTypes.Insert(0, new HashObject() { { "id", 1 }, { "fullname", "折后单价" } });
            priceTypes.Insert(0, new HashObject() { { "id", 2 }, { "fullname", "含税单价" } });
            return priceTypes;
        }

        /// <summary>
        /// The list comes back with id 1 first, then id 0.
        /// </summary>
        public static IHashObjectList PriceControl()
        {
            IHashObjectList priceTypes = new HashObjectList();
            priceTypes.Insert(0, new HashObject() { { "id", 0 }, { "fullname", "否" } });
            priceTypes.Insert(0, new HashObject() { { "id", 1 }, { "fullname", "是" } });
            return priceTypes;
        }

    }
}
