/*
 * Carries the serializable parameters of a selector popup, which the page fills and then reads
 * when querying. The constructor presets Include to 1 and AllotkFlag to -1; every other member
 * starts at its type default. Mode is computed from Filter on each read rather than stored.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;
using System.Web;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class KTypeSelecotrPageParam : PageBaseParams
    {
        /// <summary>
        /// Setting IsSkipExactQuery to false repeats the bool default; only Include and AllotkFlag
        /// actually change from their defaults here.
        /// </summary>
        public KTypeSelecotrPageParam()
        {
            Include = 1;
            AllotkFlag = -1;
            IsSkipExactQuery = false;
        }

        /// <summary>
        /// 是否跳过精确查询,1:精确查询,3:跳过精确查询
        /// 这样的话需要再次匹配，因为{"EntryCode":3,"Area":3,"UD1":3,"UD2":3,"UD3":3}这些都没有去跳过精确查询
        /// </summary>
        public bool IsSkipExactQuery { get; set; }

        /// <summary>
        /// 是否多选
        /// </summary>
        public bool IsMult { get; set; }

        public BillType BillType { get; set; }

        /// <summary>
        /// 此参数在界面上并没有被赋值。界面上赋值只有kid，filter，includetype，allotkflag，ispopup，isgrid几个参数
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 1:包括总公司;2:包括分公司;3:包括分公司存放
        /// </summary>
        public int Include { get; set; }

        /// <summary>
        /// 是否包括调拨赠送，-2：不包括调拨赠送，-1：全部，0:调入;1:调出
        /// </summary>
        public int AllotkFlag { get; set; }

        /// <summary>
        /// 此参数在界面上没有被赋值
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 过滤关键字:CodeName
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// 查询模式：
        /// 1,只有EXACT模式能使用其他的精确匹配查询字段。
        /// 2,只有InputCode匹配
        /// 3,编码或名称匹配
        /// 4,编码或助记码匹配
        /// 5、查询所有
        /// 6、编码、名称、助记码匹配查询
        /// 7、停用
        /// </summary>
        public string Mode {
            // Returns only one of two values: Filter "abc" gives "FullNameOrUserCode", while null
            // or "" gives string.Empty. Mode has no setter, so a value sent for it can't be
            // assigned, and the numbered modes in the summary above are not produced here.
            get
            {
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }

        /// <summary>
        /// 是否表格模式,可以不再侧边工具栏上显示（如：查新单据 = “账簿查询”）
        /// </summary>
        public bool IsGrid { get; set; }

        /// <summary>
        /// 此参数在界面没有值，期内方法也没用到
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// MUID through CostPrice have no initializers: the ints and CostPrice start at 0 and the
        /// strings start null.
        /// </summary>
        public int MUID { get; set; }
        public int ItemID { get; set; }
        public int CargoID { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 0：不显示当前组织上下级机构的期初余额大于的记录，1：显示
        /// </summary>
        public int ShowZero { get; set; }
    }
}
