/*
 * Defines named integer codes for serial states, each with an explicit value, so a member's code
 * stays the same if the list is reordered.
 */
namespace TelriDor.Web.Models.Serial
{
    public enum SerialStates
    {
        /// <summary>
        /// No member is zero and the values skip numbers, so default(SerialStates) and codes such
        /// as 6 or 21 have no name.
        /// </summary>
        InStock = 1, SaleDone = 2, SaleBack = 3, Lose = 4, Gift = 5, Commissioned_Stock = 7,
        Commissioned_Back = 8, Commissioned_Sale = 9, Commissioned_Lose = 10, Commissioned_Gift = 11,
        Entrusted_Send = 13, Consignment_Settlement = 14, Consignment_DeliverGoods = 32, Packet_OutStock = 15,
        Commissioned_Packet_OutStock = 16, LendIn = 17, LendOut = 18, LendIn_ToBack = 19,
        LendOut_ToIn = 20, Repair_InStock = 25, Repair_OutStock = 26, Repair_GetProduct = 27,
        Repair_ChangeOut = 28, Repair_ReceivOut = 29, Stype_AllotOut = 30, OtherOut = 31,
        AllotOnTransporting = 33, Subcontract_Stock = 40, Subcontract_Expend = 41, Subcontract_Back = 42,
        SelfMade_InStock = 50, SelfMade_Expend = 51
    }
}
