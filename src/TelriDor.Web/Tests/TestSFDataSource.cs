/*
 * Pages through SkinsTest.GetList(), calling it again for the count and for every page, so both
 * follow whatever the list holds at that moment.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;

namespace TelriDor.Web.Tests
{
    /// <summary>
    /// 皮肤测试页的列表数据源(SFList): 按页列出页面的示例项(id、text、key、enable)
    /// </summary>
    [Serializable]
    public class TestSFDataSource : CustomServerPagerDataSource
    {
        public TestSFDataSource(IHashObject queryParams)
        {
            SetQueryParams(queryParams);
        }

        public override int GetItemCount()
        {
            return SkinsTest.GetList().Count;
        }

        public override object GetItemList(int first, int count)
        {
            IHashObjectList items = new HashObjectList();
            // With first 20 and count 10, this yields items 21 to 30; a first value past the end
            // gives an empty list.
            foreach (var item in SkinsTest.GetList().Skip(first).Take(count))
            {
                items.Add(item);
            }
            return items;
        }
    }
}
