/*
 * Applies per-field user parameter settings to a page's XML control definitions. When the element
 * is a Page root, the constructor also collects every nested element tagged userparam, and
 * DealBasModulXElement later rewrites Label and LabelCssClass under those elements in place.
 * CreateMoldelXElement instead returns a list of control elements. It generates new ones through
 * UserDefinedControl for user-defined or base columns, and adjusts the matching existing child
 * elements through PageControl for the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TelriDor.Web.UserParams
{
    public class ConfigModel
    {
        private List<UserParamFieldDto> _modelUserParam;

        /// <summary>
        /// 创建页面属性控件
        /// </summary>
        public XElement _xElement { get; }

        private UserDefinedControl _userDefinedControl;

        public ConfigModel(List<UserParamFieldDto> modelUserParam, XElement xElement)
        {
            _modelUserParam = modelUserParam;
            _xElement = xElement;
            _userDefinedControl = new UserDefinedControl();
            //对基础模块自行编辑的模型进行处理
            if (xElement.Name.LocalName == "Page")
            {
                // Only a Page root sets IsBasModule and creates _basModuleXElement; for any other
                // root the list stays null, so DealBasModulXElement is meant for the Page case
                // only.
                IsBasModule = true;
                _basModuleXElement = new List<XElement>();
                GetUserParamXElement(xElement);
            }
        }
        /// <summary>
        /// 用户模型配置文件生成
        /// </summary>
        /// <returns></returns>
        public List<XElement> CreateMoldelXElement()
        {
            List<XElement> XElements = new List<XElement>();
            if (_modelUserParam == null)
            {
                // A null parameter list gives null, not an empty list.
                return null;
            }

            foreach (UserParamFieldDto controlUserParam in _modelUserParam)
            {
                // Parameters without a ColumnName are skipped, so the result may hold fewer
                // elements than the parameter list.
                if (controlUserParam.ColumnName != null)
                {
                    if (controlUserParam.IsUserDefined == true || controlUserParam.IsBasColumn == true)
                    {
                        XElement controlItemXElement = _userDefinedControl.CreateControl(controlUserParam);
                        if (controlItemXElement != null)
                        {
                            XElements.Add(controlItemXElement);
                        }
                    }
                    else
                    {
                        // Looks only at direct children of the page element and keys each child by
                        // DataField, falling back to ID when DataField is absent; the first match
                        // wins, and a parameter with no match adds nothing.
                        XElement XElement = _xElement.Elements().Where(item => (((item.Attribute("DataField") != null || item.Attribute("ID") != null) &&
                           (item.Attribute("DataField") ?? item.Attribute("ID")).Value == controlUserParam.ColumnName))).FirstOrDefault();
                        if (XElement != null)
                        {
                            // SetAttributeByUserParam edits the found element in place and returns
                            // it, so the list holds the page's own elements, not copies.
                            XElements.Add(new PageControl().SetAttributeByUserParam(controlUserParam, XElement));
                        }
                    }
                }
            }
            return XElements;
        }

        public bool IsBasModule { get; }
        public List<XElement> _basModuleXElement { get; }

        /// <summary>
        /// 基础模块读配置
        /// </summary>
        public void DealBasModulXElement()
        {
            // Nothing is changed when no userparam elements were found or the parameter list is
            // empty.
            if (_basModuleXElement.Count==0||_modelUserParam.Count==0)
            {
                return;
            }

            foreach (XElement _xElement in _basModuleXElement)
            {
                SetAllChildXElementUserParam(_xElement);
            }
        }

        private void GetUserParamXElement(XElement xElement)
        {
            foreach (XElement _xElement in xElement.Elements())
            {
                // A tagged element is collected and its own children are not searched; untagged
                // elements with children are searched recursively. For Page > Panel[Tag=userparam]
                // > Div[Tag=userparam], only the Panel is collected.
                if (_xElement.Attribute("Tag") != null && _xElement.Attribute("Tag").Value == "userparam")
                {
                    _basModuleXElement.Add(_xElement);
                }
                else if (_xElement.HasElements == true)
                {
                    GetUserParamXElement(_xElement);
                }
            }
        }

        private void SetAllChildXElementUserParam(XElement xElement)
        {
            string dataField = string.Empty;
            UserParamFieldDto _modelUserParamItem = new UserParamFieldDto();

            foreach (XElement _xElement in xElement.Elements())
            {
                // Same key rule as CreateMoldelXElement: DataField if present, else ID, else
                // empty.
                dataField = (_xElement.Attribute("DataField") != null || _xElement.Attribute("ID") != null) ? (_xElement.Attribute("DataField") ?? _xElement.Attribute("ID")).Value : string.Empty;
                if (!string.IsNullOrEmpty(dataField))
                {
                    if (_xElement.Attribute("Label")!=null)
                    {
                        // A matched element gets DisplayName as its Label and is not descended
                        // into; elements without a key, without a Label or without a matching
                        // parameter are searched recursively when they have children.
                        _modelUserParamItem = _modelUserParam.Where(item => item.ColumnName == dataField).FirstOrDefault();
                        if (_modelUserParamItem != null)
                        {
                            _xElement.SetAttributeValue("Label", _modelUserParamItem.DisplayName);
                            if (_modelUserParamItem.IsMustInput == true)
                            {
                                _xElement.SetAttributeValue("LabelCssClass", "LabelStyle");
                            }
                            else if (_modelUserParamItem.IsMustInput == false)
                            {
                                // Setting an attribute value to null removes the attribute, so an
                                // optional field loses any required-field label style.
                                _xElement.SetAttributeValue("LabelCssClass", null);
                            }
                        }
                        else if (_xElement.HasElements == true)
                        {
                            SetAllChildXElementUserParam(_xElement);
                        }
                    }
                    else if (_xElement.HasElements == true)
                    {
                        SetAllChildXElementUserParam(_xElement);
                    }
                }
                else if (_xElement.HasElements == true)
                {
                    SetAllChildXElementUserParam(_xElement);
                }
            }
        }
    }
}
