using TelriDor;
using TelriDor.Web.Models;
using System;

#region 自定义 引用的命名空间
#endregion

namespace TelriDor.Web.BillPublicService.UserDefine
{
    [Serializable]
    public class QueryBillSelectorIndexDto : QueryBillUserDefineDto,IDto
    {
        public QueryBillSelectorIndexDto()
        {

        }

        public int KId { get; set; }
        public int DealBId { get; set; }
        public int BId { get; set; }
        public int EId { get; set; }
        public int DId { get; set; }

        /// <summary>
        /// The bill being made from the one whose fields are read (BillType), when they differ
        /// </summary>
        public BillType CurrentBillType { get; set; }
    }
}
