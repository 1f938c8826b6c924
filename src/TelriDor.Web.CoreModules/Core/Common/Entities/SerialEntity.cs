/*
 * Holds one serial number for a bill detail line, with two remark strings and a display position,
 * as a pure data holder with no logic.
 */
using System;

namespace TelriDor.Web.CoreModules.Core.Common.Entities
{
    /// <summary>
    /// The required markers are only comments, so an unset string property stays null and an unset
    /// number stays 0.
    /// </summary>
    public class SerialEntity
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
