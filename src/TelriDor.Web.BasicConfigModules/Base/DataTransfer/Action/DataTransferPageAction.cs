/*
 * Page limit descriptor for the data transfer page. It has no limit items and no owners, and
 * reports that it is not a menu. Reading PageActionType throws NotSupportedException.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer.Action
{
    public class DataTransferPageAction : IPageLimit
    {
        public Type PageActionType
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Each call returns a new, empty list.
        /// </summary>
        public List<LimitItem> GetLimitItem()
        {
            List<LimitItem> result = new List<LimitItem>();
            return result;
        }


        public bool ShowMenu()
        {
            return false;
        }

        public bool IsMenu { get { return false; } }

        /// <summary>
        /// Each call returns a new, empty list; penum is ignored.
        /// </summary>
        public List<Enum> GetPageOwner(Enum penum)
        {
            List<Enum> list = new List<Enum>();
            return list;
        }
    }
}
