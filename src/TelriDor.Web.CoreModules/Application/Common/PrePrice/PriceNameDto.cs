/*
 * PriceNameDto holds one row of Bas_PriceNameSet. PriceNameSetUtils caches all rows in a static
 * synchronized Hashtable under a single empty-string key, so every instance shares one list. Each
 * GetListData overload ends in GetListData(PriceNameSet), which loads from the database on first
 * use or whenever the cached list is empty. The other overloads then filter that list, either by
 * default name or by PriceEnum IDs. RemoveData stores an empty list, which makes the next read
 * reload.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Common.PrePrice
{
        public class PriceNameDto
    {
        public int ID { get; set; }
        public string FiledName { get; set; }
        public string DefaultName { get; set; }
        public string SetName { get; set; }
        public OperatorLimit LimitValue { get; set; }
    }

    public class PriceNameSetUtils
    {
        /// <summary>
        /// Static, so the cache is shared by all instances; the Synchronized wrapper makes each
        /// single Hashtable operation thread-safe.
        /// </summary>
        public static System.Collections.Hashtable priceNameList = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

        private TelriDor.DbConnection.IDbContextFactory _dbConnectionFacotry;

        public PriceNameSetUtils(TelriDor.DbConnection.IDbContextFactory dbConnectionFacotry)
        {
            this._dbConnectionFacotry = dbConnectionFacotry;
        }
        /// <summary>
        /// 根据指定名称获取价格名称设置
        /// </summary>
        /// <param name="defaultName"></param>
        /// <returns></returns>
        public PriceNameDto GetListData(string defaultName)
        {
            List<PriceNameDto> lis = GetListData();
            foreach (var item in lis)
            {
                // Culture-sensitive, case-sensitive comparison; the first matching row in cache
                // order is returned.
                if (string.Compare(item.DefaultName, defaultName)==0)
                {
                    return item;
                }
            }
            // With no match the caller gets an empty PriceNameDto (ID 0, null names) rather than
            // null.
            return new PriceNameDto(); 
        }
        /// <summary>
        /// 根据对象主键获取对象集合
        /// </summary>
        /// <param name="key">以数组形式传入主键参数</param>
        /// <returns></returns>
        public List<PriceNameDto> GetListData(int[] key)
        {
            List<PriceEnum> lstEnum = new List<PriceEnum>();
            for (int i = 0; i < key.Length; i++)
            {
                // Each int is cast directly, so values with no named PriceEnum member are still
                // kept and compared.
                lstEnum.Add((PriceEnum)key[i]);
            }
            return GetListData(lstEnum.ToArray());
        }
        /// <summary>
        /// 根据对象价格设置枚举获取对象集合
        /// </summary>
        /// <param name="priceList">以数组形式传入价格枚举</param>
        /// <returns></returns>
        public List<PriceNameDto> GetListData(PriceEnum[] priceList)
        {
            return GetListData(priceList, new PriceNameSet(_dbConnectionFacotry));
        }
        public List<PriceNameDto> GetListData()
        {
            return GetListData(new PriceNameSet(_dbConnectionFacotry));
        }
        /// <summary>
        /// 根据对象主键获取对象集合
        /// </summary>
        /// <param name="key">以数组形式传入主键参数</param>
        /// <returns></returns>
        public List<PriceNameDto> GetListData(PriceEnum[] key, PriceNameSet clsGetData)
        {
            List<PriceNameDto> listEntity = new List<PriceNameDto>();
            List<PriceNameDto> itemlist = GetListData(clsGetData);
            // An empty key returns the cached list object itself, so changes a caller makes to it
            // change the cache.
            if (key.Length == 0)
                return itemlist;

            for (int i = 0; i < itemlist.Count; i++)
            {
                // Keeps rows whose ID is in key, in cache order; e.g. key {(PriceEnum)1,
                // (PriceEnum)3} over cached IDs 1, 2, 3 keeps rows 1 and 3, and a key listed twice
                // adds no duplicate rows.
                if (Array.IndexOf(key,(PriceEnum)itemlist[i].ID) >= 0)
                {
                    listEntity.Add(itemlist[i]);
                }
            }
            return listEntity;
        }
        /// <summary>
        /// 获取缓存的对象集合
        /// </summary>
        /// <param name="clsGetData">数据获取对象</param>
        /// <returns></returns>
        public List<PriceNameDto> GetListData(PriceNameSet clsGetData)
        {
            // Every read and RemoveData use this one empty-string key, so there is only one cached
            // list.
            string gName = string.Empty;
            if (!priceNameList.ContainsKey(gName))
            {
                priceNameList[gName] = clsGetData.GetListData();
                // The as-cast with ?? turns a null or non-list value into an empty list for the
                // caller.
                return priceNameList[gName] as List<PriceNameDto> ?? new List<PriceNameDto>();
            }
            List<PriceNameDto> fnames = priceNameList[gName] as List<PriceNameDto> ?? new List<PriceNameDto>();

            // An empty cached list forces a reload, so after RemoveData, or while the table has no
            // rows, each call queries again.
            if (fnames.Count <= 0)
            {
                priceNameList[gName] = clsGetData.GetListData();
            }
            return priceNameList[gName] as List<PriceNameDto> ?? new List<PriceNameDto>();

        }
        public void RemoveData()
        {
            string gName = string.Empty;
            // Storing an empty list rather than removing the key is enough to trigger the reload
            // on the next read.
            priceNameList[gName] = new List<PriceNameDto>();
        }
    }
}
