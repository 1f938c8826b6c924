/*
 * One unit of measure for a goods record. It holds the unit's conversion rate, its barcodes and a
 * price for every buy and sale price column, each stored as a string.
 */
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    public class UnitListModel
    {
        //0新增
        public string UID { get; set; }
        //单位序号
        public string UnitNum { get; set; }
        //转换关系：单位乘单位
        public string RateType { get; set; }
        //单位换算系数
        public string UnitRate { get; set; }
        //单位名称
        public string UnitName { get; set; }
        //是否默认单位：0否，1是（必须和基本单位一致）
        public string IsBaseUnitID { get; set; }

        /// <summary>
        /// Starts as an empty list, so code that adds barcodes needs no null check unless something
        /// assigns null.
        /// </summary>
        public List<EntryCodeListModel> EntryCodeList { get; set; } = new List<EntryCodeListModel>();

        public string EntryCode { get; set; }
        public string IsMultipleEntryCode { get; set; }
        /// <summary>
        /// These buy price properties carry the names of the BuyPriceTypeEnum members PreBuyPrice1
        /// to PreBuyPrice5 and TopBuyPrice, codes 1 to 6.
        /// </summary>
        public string PreBuyPrice1 { get; set; }
        public string PreBuyPrice2 { get; set; }
        public string PreBuyPrice3 { get; set; }
        public string PreBuyPrice4 { get; set; }
        public string PreBuyPrice5 { get; set; }
        public string TopBuyPrice { get; set; }
        /// <summary>
        /// 预设方案-售价1 (不含税)
        /// </summary>
        public string PreSalePrice1 { get; set; }
        /// <summary>
        /// 预设方案-售价2 (不含税)
        /// </summary>
        public string PreSalePrice2 { get; set; }
        /// <summary>
        /// 预设方案-售价3 (不含税)
        /// </summary>
        public string PreSalePrice3 { get; set; }
        /// <summary>
        /// 预设方案-售价4 (不含税)
        /// </summary>
        public string PreSalePrice4 { get; set; }
        /// <summary>
        /// 预设方案-售价5 (不含税)
        /// </summary>
        public string PreSalePrice5 { get; set; }

        /// <summary>
        /// 预设方案-售价6 (不含税)
        /// </summary>
        public string PreSalePrice6
        {
            get;
            set;
        }

        /// <summary>
        /// 预设方案-售价7 (不含税)
        /// </summary>
        public string PreSalePrice7
        {
            get;
            set;
        }

        /// <summary>
        /// 预设方案-售价8 (不含税)
        /// </summary>
        public string PreSalePrice8
        {
            get;
            set;
        }

        /// <summary>
        /// 预设方案-售价9 (不含税)
        /// </summary>
        public string PreSalePrice9
        {
            get;
            set;
        }

        /// <summary>
        /// 预设方案-售价10 (不含税)
        /// </summary>
        public string PreSalePrice10
        {
            get;
            set;
        }


        /// <summary>
        /// Together with PreSalePrice1 to PreSalePrice10 above, these carry the names of
        /// SalePriceTypeEnum codes 7 to 19, where RetailPrice is 17.
        /// </summary>
        public string RetailPrice { get; set; }
        public string TopSalePrice { get; set; }
        public string LowSalePrice { get; set; }

    }
}
