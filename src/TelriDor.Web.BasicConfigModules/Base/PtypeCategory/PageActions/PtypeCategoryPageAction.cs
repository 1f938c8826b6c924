/*
 * Registers the product category power entry without adding anything to the menu: it declares no
 * limit items, no page owners and no action type, and reports itself as not a menu.
 */
using TelriDor.Web.Core.Operator.Power;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeCategory.PageActions
{
  [PowerAttribute("商品分类",false)]
  public class PtypeCategoryPageAction : IPageLimit
  {
    public Type PageActionType { get { return null; } }

    public List<LimitItem> GetLimitItem()
    {
      return new List<LimitItem>();
    }

    public bool ShowMenu()
    {
      return false;
    }

    #region Implementation of IGraspPageAction
    public bool IsMenu { get { return false; } }

    public List<Enum> GetPageOwner(Enum penum)
    {
      return new List<Enum>();
    }
    #endregion
  }
}
