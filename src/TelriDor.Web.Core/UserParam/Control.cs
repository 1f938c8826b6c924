/*
 * Base class that turns one UserParamFieldDto into an XElement. ControlToXElement drives a fixed
 * sequence: a subclass's CreatXElement must assign _controlXElement. CreatXElementAttribute and
 * the optional SpecialDealXElement delegate then collect attributes into _controlAttributes, and
 * only at the end are they written onto the element.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// 控件
    /// </summary>
    public class Control
    {
        #region 公共变量
        /// <summary>
        /// 参数
        /// </summary>
        public UserParamFieldDto _userParam;
        /// <summary>
        /// 控件Xml对象
        /// </summary>
        public XElement _controlXElement;
        /// <summary>
        /// 控件属性集合
        /// </summary>
        public Dictionary<string, object> _controlAttributes;

        #endregion
        #region 函数
        /// <summary>
        ///变控件
        /// </summary>
        /// <param name="userParam"></param>
        /// <param name="displayField"></param>
        /// <returns></returns>
        public XElement ControlToXElement(UserParamFieldDto userParam,string displayField="")
        {
            _userParam = userParam;//用户参数
            // A fresh dictionary on each call keeps the attributes of a previous field from
            // carrying over into this one.
            _controlAttributes = new Dictionary<string, object>();//控件集合
            this.CreatXElement();

            // The base CreatXElement does nothing, so a subclass that never assigns
            // _controlXElement ends here with an exception.
            if (_controlXElement == null)
            {
                throw new System.Exception("控件" + userParam.DefaultName + "(" + userParam.DisplayName + ")未创建控件标签。");
            }
            this.CreatXElementAttribute();
            // Runs after the attribute methods, so the delegate can overwrite any attribute they
            // set.
            SpecialDealXElement?.Invoke();
            foreach (var item in _controlAttributes)
            {
                // SetAttributeValue with a null value removes the attribute instead of writing it.
                _controlXElement.SetAttributeValue(item.Key, item.Value);
            }
            return _controlXElement;
        }


        /// <summary>
        /// 创建XElement
        /// </summary>
        public virtual void CreatXElement()
        {
        }

        /// <summary>
        /// 创建XElement属性
        /// </summary>
        public virtual void CreatXElementAttribute()
        {
            // A null ColumnName becomes an empty DataField. Visible, ReadOnly and Width are added
            // only when they differ from the defaults (shown, modifiable, width 0).
            SetXAttribute("DataField", _userParam.ColumnName ?? "");
            if (!_userParam.IsDisplay)//是否显示
            {
                SetXAttribute("Visible", "false");
            }
            if (!_userParam.IsModifiable)  //当前列是否允许修改
            {
                SetXAttribute("ReadOnly", "true");
            }
            if (_userParam.Width != 0)
            {
                SetXAttribute("Width", _userParam.Width);
            }
        }
        #endregion
        #region 公共函数
        /// <summary>
        /// 赋值控件属性
        /// </summary>
        /// <param name="xAttributeName"></param>
        /// <param name="xAttributeValue"></param>
        public void SetXAttribute(string xAttributeName, object xAttributeValue)
        {
            if (string.IsNullOrEmpty(xAttributeName)) return;
            // A repeated name overwrites the earlier value, so a subclass calling this after
            // base.CreatXElementAttribute wins; e.g. Caption set twice keeps the last value.
            if (_controlAttributes.ContainsKey(xAttributeName))
            {
                _controlAttributes[xAttributeName] = xAttributeValue;
            }
            else
            {
                _controlAttributes.Add(xAttributeName, xAttributeValue);
            }
        }

        /// <summary>
        /// 特殊处理
        /// </summary>
        public _SpecialDealXElement SpecialDealXElement { get; set; }
        
        /// <summary>
        /// 委托
        /// </summary>
        public delegate void _SpecialDealXElement();
        #endregion
    }
}
