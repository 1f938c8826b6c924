/*
 * Request to copy a quality-check scheme: OrgPQSID and OrgPID name the source, while PQSID, PID
 * and the product name and number describe the target.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption.Validation;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcOption
{
    /// <summary>
    /// QcOptionCopyValidator reads only PID here, checking the operator's coverage of each parent
    /// product it lists; it does not check the Org fields.
    /// </summary>
    [Validator(typeof(QcOptionCopyValidator))]
    public class QcOptionCopyInput : BillEntityDto
    {
        /// <summary>
        /// 被复制的方案编码
        /// </summary>
        public string OrgPQSID { get; set; }

        /// <summary>
        /// 被复制的方案商品编码
        /// </summary>
        public string OrgPID { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string PQSID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 商品全程
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string PUserCode { get; set; }
    }
}
