/*
 * Extends the config-module query with five int ids matching those on QueryBillSelectorIndexDto,
 * plus the bill's long number and BillType enum.
 */
using TelriDor.Web.Models;


#region 自定义 引用的命名空间


#endregion

namespace TelriDor.Web.BillPublicService.UserDefine
{
    public class QueryRelativeBaseInfoDto : QueryDto
    {
        public QueryRelativeBaseInfoDto()
        { }

        public int KId { get; set; }

        public int DealBId { get; set; }

        public int BId { get; set; }

        public int EId { get; set; }

        public int DId { get; set; }

        public long BillnumberId { get; set; }

        public BillType BillType { get; set; }

    }
}
