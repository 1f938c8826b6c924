/*
 * Carries an item selector's settings: bill type, parent id, filter with its derived Mode, an
 * IfStop value, and switches for multi-select, grid and picture.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class QCItemSelecotrPageParam : PageBaseParams
    {
        public QCItemSelecotrPageParam()
        {
            IsSkipExactQuery = false;
        }

        /// <summary>
        /// 是否精确查找
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// Defaults to 1, not the int default of 0.
        /// </summary>
        public int IfStop { get; set; } = 1;
        public bool IfMult { get; set; }
        public BillType BillType { get; set; }
        public string ParId { get; set; }
        public string Filter { get; set; }
        public string Mode
        {
            get
            {
                // A filter like "qc" gives "FullNameOrUserCode". The constructor does not set
                // Filter, so it starts null.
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
        public bool IsPic { get; set; }
        public int Type { get; set; }

    }
}
