/*
 * Base class for building one control element from a user parameter field. ControlToXElement runs
 * a fixed sequence: store the field and reset the attribute map, let the subclass create
 * _controlXElement, let it collect attributes through SetXAttribute, run the optional hook, then
 * write every collected attribute onto the element. Since fields hold the current call's state,
 * one instance builds one control at a time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelriDor.Web.UserParams
{
    public class Control
    {
        public UserParamFieldDto _userParam;

        public XElement _controlXElement;

        public Dictionary<string,object> _controlAttributes;

        public Control()
        {
        }

        public delegate void _SpecialDealXElement();

        public _SpecialDealXElement SpecialDealXElement   
        {
            get;set;
        }

       public XElement ControlToXElement(UserParamFieldDto userParam,string displayField="")
        {
            _userParam = userParam;
            _controlAttributes = new Dictionary<string, object>();
            CreatXElement();
            // If CreatXElement leaves the element null, the build stops with an exception naming
            // the field's default and display names.
            if (_controlXElement==null)
            {
                throw new Exception("控件"+userParam.DefaultName+"("+ userParam.DisplayName + ")未创建控件标签。");
            }
            CreatXElementAttribute();
            // The hook runs after the attribute step and before the map is applied, so it can
            // still add or replace attributes.
            SpecialDealXElement?.Invoke();
            foreach (var attributeItem in _controlAttributes)
            {
                _controlXElement.SetAttributeValue(attributeItem.Key,attributeItem.Value);
            }
            if (!string.IsNullOrEmpty(displayField))
            {
                // DisplayField is written last and outside the map, so it overrides any
                // DisplayField set earlier.
                _controlXElement.SetAttributeValue("DisplayField",displayField);
            }
            return _controlXElement;
        }

        /// <summary>
        /// 创建控件标签
        /// </summary>
        public virtual void CreatXElement()
        {

        }

        /// <summary>
        /// 创建控件属性
        /// </summary>
        public virtual void CreatXElementAttribute() 
        {
            // DataField is always set, as an empty string when the column name is null; Width is
            // written only when nonzero.
            SetXAttribute("DataField", _userParam.ColumnName ?? "");

            if (_userParam.IsDisplay == false)
            {
                SetXAttribute("Visible", "false");
            }
            if (_userParam.IsModifiable == false)
            {
                SetXAttribute("ReadOnly", "true");
            }
            if (_userParam.Width != 0)
            {
                SetXAttribute("Width",_userParam.Width);
            }
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="xAttributeName"></param>
        /// <param name="xAttributeValue"></param>
        public void SetXAttribute(string xAttributeName,object xAttributeValue)
        {
            // A repeated name replaces the earlier value, so a subclass that calls the base method
            // first can override its attributes.
            if (string.IsNullOrEmpty(xAttributeName))
            {
                return;
            }
            if (_controlAttributes.ContainsKey(xAttributeName))
            {
                _controlAttributes[xAttributeName] = xAttributeValue;
            }
            else
            {
                _controlAttributes.Add(xAttributeName, xAttributeValue);
            }
        }
    }
}
