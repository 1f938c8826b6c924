/*
 * Carries an item selector's settings: bill type, supplier, parent id, and filter with its derived
 * Mode, plus a product's unit, item, cargo, dates, goods number and cost price. The constructor
 * fixes three defaults.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class FreeItemSelecotrPageParam : PageBaseParams
    {
        public FreeItemSelecotrPageParam()
        {
            // Per its doc comment, 1 means services and freight are included.
            Include = 1;
            // -1 differs from the int default of 0, so an instance nobody set still reads
            // differently from an explicit 0.
            AllotkFlag = -1;
            IsSkipExactQuery = false;
        }

        /// <summary>
        /// 是否精确查找
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        public bool IsMult { get; set; }
        public BillType BillType { get; set; }
        public int SID { get; set; }

        /// <summary>
        /// 是否包含服务与运费 0为不包含，1为包含
        /// </summary>
        public int Include { get; set; }

        /// <summary>
        /// 是否包含本单位对应仓库的货品
        /// </summary>
        public int AllotkFlag { get; set; }

        public string ParId { get; set; }
        public string Filter { get; set; }
        public string Mode
        {
            get
            {
                // A filter like "ab" gives "FullNameOrUserCode", and an empty filter gives an
                // empty Mode. Unlike CarriageUnitSelectorPageParam, this class does not preset
                // Filter.
                if (Filter.IsNotNullOrEmpty())
                {
                    return "FullNameOrUserCode";
                }
                else
                {
                    return string.Empty;
                }
            }

        }
        public bool IsGrid { get; set; }
        public int PID { get; set; }
        public int MUID { get; set; }
        public int ItemTypeID { get; set; }
        public int ItemID { get; set; }
        public int CargoID { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 包含零库存
        /// </summary>
        public int ShowZero { get; set; }

    }
}
