/*
 * Adds no members and reuses every BillHeaderDto property under its own type.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    [EntityClass(LowerCaseKey=true)]
    public class ChargeOffBillHeaderdto : BillHeaderDto
    {
    }
}
