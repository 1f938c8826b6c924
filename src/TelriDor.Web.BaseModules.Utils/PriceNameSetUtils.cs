/*
 * Caches the price-name list in a static table shared by every instance, stored under one fixed
 * key, and serves lookups from that cache. The int[] and PriceEnum[] overloads lead into the
 * filtering overload, and the lookup by default name scans the full list. All paths read through
 * GetListData(PriceNameSet). That method loads from the database when the entry is missing or
 * empty. RemoveData empties the entry, so the next read reloads it.
 */
using System.Collections;
using System.Collections.Generic;

namespace TelriDor.Web.BaseModules.Utils
{
    public class PriceNameSetUtils
    {
        /// <summary>
        /// Hashtable.Synchronized makes each single get or set thread-safe. A check followed by a
        /// set is two separate calls, though.
        /// </summary>
        public static Hashtable priceNameList = Hashtable.Synchronized(new Hashtable());
        public PriceNameSetUtils()
        {
        }

        /// <summary>
        /// Does a case-sensitive scan and returns the first row whose DefaultName matches. With no
        /// match it returns a new empty model, never null.
        /// </summary>
        public PriceNameSetModel GetListData(string defaultName)
        {
            foreach (PriceNameSetModel item in GetListData())
            {
                if (string.Compare(item.DefaultName, defaultName) == 0)
                {
                    return item;
                }
            }
            return new PriceNameSetModel();
        }

        public List<PriceNameSetModel> GetListData(int[] key)
        {
            List<PriceEnum> priceEnums = new List<PriceEnum>();
            // Each int is cast to PriceEnum with no range check. For example, 4029 becomes
            // RetailPrice, and a value outside the enum is still compared against row IDs.
            for (int i = 0; i < key.Length; i++)
            {
                priceEnums.Add((PriceEnum)key[i]);
            }
            return this.GetListData(priceEnums.ToArray());
        }

        public List<PriceNameSetModel> GetListData(PriceEnum[] priceList)
        {
            return this.GetListData(priceList, new PriceNameSet());
        }

        public List<PriceNameSetModel> GetListData()
        {
            return this.GetListData(new PriceNameSet());
        }

        public List<PriceNameSetModel> GetListData(PriceEnum[] key, PriceNameSet clsGetData)
        {
            List<PriceNameSetModel> priceNameSetModels = new List<PriceNameSetModel>();
            List<PriceNameSetModel> listDatas = this.GetListData(clsGetData);
            // An empty key array returns the cached list object itself, not a filtered copy.
            if (key.Length == 0)
            {
                return listDatas;
            }
            for (int i = 0; i < listDatas.Count; i++)
            {
                // Rows keep their cached order, and each row is added at most once even if its
                // code repeats in the key. For example, key {RetailPrice} keeps only the row with
                // ID 4029.
                if (System.Array.IndexOf<PriceEnum>(key, (PriceEnum)listDatas[i].ID) >= 0)
                {
                    priceNameSetModels.Add(listDatas[i]);
                }
            }
            return priceNameSetModels;
        }

        public List<PriceNameSetModel> GetListData(PriceNameSet clsGetData)
        {
            string str = string.Empty;
            // On the first call the entry is absent, so the list is loaded from the database and
            // stored.
            if (!PriceNameSetUtils.priceNameList.ContainsKey(str))
            {
                PriceNameSetUtils.priceNameList[str] = clsGetData.GetListData();
                return (List<PriceNameSetModel>)(PriceNameSetUtils.priceNameList[str] ?? new List<PriceNameSetModel>());
            }
            // An empty cached list, left by RemoveData or an empty table, is reloaded on every
            // call. A non-empty list is returned without a database query.
            if (((List<PriceNameSetModel>)(PriceNameSetUtils.priceNameList[str] ?? new List<PriceNameSetModel>())).Count <= 0)
            {
                PriceNameSetUtils.priceNameList[str] = clsGetData.GetListData();
            }
            return (List<PriceNameSetModel>)(PriceNameSetUtils.priceNameList[str] ?? new List<PriceNameSetModel>());
        }

        public void RemoveData()
        {
            string str = string.Empty;
            // The key stays in place and holds an empty list, so the next GetListData call takes
            // the reload path.
            PriceNameSetUtils.priceNameList[str] = new List<PriceNameSetModel>();
        }
    }
}
