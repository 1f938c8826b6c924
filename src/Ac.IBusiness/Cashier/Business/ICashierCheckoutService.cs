/*
 * Contract for closing a cashier journal period by sid and reversing it for a given year and
 * month.
 */
using Ac.Model;
using System;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 日记账结账Serivce
    /// </summary>
    public interface ICashierCheckoutService
    {
        ObjResult<bool> Checkout(int sid);

        ObjResult<bool> ReverseCheckout(int sid, Int16 year, byte month);
    }
}
