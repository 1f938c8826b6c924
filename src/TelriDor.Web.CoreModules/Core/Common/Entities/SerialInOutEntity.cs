/*
 * Holds the same serial-number data as SerialEntity plus an InOrOut direction field, again as a
 * plain data holder with no validation or behaviour.
 */
using System;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    /// <summary>
    /// InOrOut is an unrestricted int and the required markers are only comments, so nothing blocks
    /// missing or out-of-range values, and unset strings stay null.
    /// </summary>
    public class SerialInOutEntity
    {
        ///单据内码
        ///0（发起单据时） 
        public /*required*/ Int64 BillNumberId
        {
            get;
            set;
        }
        ///单据表体编号
        ///0（发起单据时） 
        public /*required*/ int BillDetailID
        {
            get;
            set;
        }
        ///进出库
        public /*required*/ int InOrOut
        {
            get;
            set;
        }
        ///序列号
        public /*required*/ string Serial
        {
            get;
            set;
        }
        ///备注1(单据号)
        public /*required*/ string Remarks1
        {
            get;
            set;
        }
        ///备注2(单据ID)
        public /*required*/ string Remarks2
        {
            get;
            set;
        }      
        ///显示次序
        public /*required*/ int ShowOrder
        {
            get;
            set;
        }
    }
}
