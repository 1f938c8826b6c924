using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings.PassVch
{
    /// <summary>
    /// 单据过账转换器
    /// </summary>
    public class PassBillObjectMapper<TDto> : BillObjectMapper<TDto> where TDto : BillInputDto
    {
        //单据过账类型
        private BillType billType = (BillType)(-1);

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="billtype"></param>
        public PassBillObjectMapper(TDto dto, BillType billtype) : base(dto)
        {
            // The type given here overrides whatever the base mapper would return, so posting
            // looks up the provider under this bill type.
            billType = billtype;
        }

        /// <summary>
        /// 单据类型 优先判断是否设置 单据类型用于过账寻找
        /// </summary>
        /// <returns></returns>
        public override BillType GetBillType()
        {
            return billType;
        }
    }
}
