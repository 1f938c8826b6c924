/*
 * Turns one user parameter field into a generated XML control node. CreateControl chooses the
 * basic-area or table-body family from DetailPart. Each family method chooses a control class from
 * DataTypeID, builds a fresh instance and returns its ControlToXElement result. Unhandled
 * DetailPart or DataTypeID values return null, so callers must allow for it.
 */
using System;
using System.Xml.Linq;
using TelriDor.Web.Core.UserParam.Controls;
using TelriDor.Web.Core.UserParam.Controls.Number;
using TelriDor.Web.Core.UserParam.Controls.Selector;
using TelriDor.Web.Core.UserParam.Controls.Text;

namespace TelriDor.Web.Core.UserParam
{
    /// <summary>
    /// 创建自定义参数控件
    /// </summary>
    public class UserDefinedControl
    {

        public UserDefinedControl()
        {

        }
        public XElement CreateControl(UserParamFieldDto userParam)
        {
            // DetailPart 0 and 3 give edit controls, and 1, 2 and 4 give columns; for example,
            // DetailPart 2 with DataTypeID 10 returns a DateColumn node.
            switch (userParam.DetailPart)
            {
                case 0:
                case 3:
                    return CreateEditControl(userParam);
                case 1:
                case 2:
                case 4:
                    return CreateColumnControl(userParam);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 根据自定义参数类型创建基本信息区控件
        /// </summary>
        /// <param name="userParam"></param>
        /// <returns></returns>
        public XElement CreateEditControl(UserParamFieldDto userParam)
        {
            switch (userParam.DataTypeID)
            {
                //文本
                case 1:
                case 2:
                    // The edit side opens a selector when IsTextSelector is set or SelectorGroup
                    // is above 0, while the column side checks only IsTextSelector.
                    if (userParam.IsTextSelector || userParam.SelectorGroup > 0)
                        return new UserDefinedTextSelectorEdit().ControlToXElement(userParam);
                    return new UserDefinedTextEdit().ControlToXElement(userParam);
                //数字
                case 3:
                    return new UserDefinedNumberEdit().ControlToXElement(userParam);
                //收发类别
                case 4:
                    return new UserDefinedETypeSelectorEdit().ControlToXElement(userParam);
                //业务类别
                case 5:
                    return new UserDefinedPTypeSelectorEdit().ControlToXElement(userParam);
                //单位类别
                case 6:
                    return new UserDefinedDealBTypeSelectorEdit().ControlToXElement(userParam);
                //部门类别
                case 7:
                    return new UserDefinedDTypeSelectorEdit().ControlToXElement(userParam);
                //资金项目类别
                case 8:
                    return new UserDefinedKTypeSelectorEdit().ControlToXElement(userParam);
                //交易状态类别
                case 9:
                    return new UserDefinedSTypeSelectorEdit().ControlToXElement(userParam);
                //日期
                case 10:
                    // Dates use DateEdit directly, with no user-defined subclass.
                    return new DateEdit().ControlToXElement(userParam);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 根据自定义参数类型创建表体区控件
        /// </summary>
        /// <param name="userParam"></param>
        /// <returns></returns>
        public XElement CreateColumnControl(UserParamFieldDto userParam)
        {
            // The field is lower-cased before the switch, so DisplayField must be non-null for
            // every column type, though only the selector columns, types 4 to 9, receive it.
            var field = userParam.DisplayField.ToLower();
            switch (userParam.DataTypeID)
            {
                //文本
                case 1:
                case 2:
                    if (userParam.IsTextSelector)
                        return new UserDefinedTextSelectorColumn().ControlToXElement(userParam);
                    return new UserDefinedTextColumn().ControlToXElement(userParam);
                //数字
                case 3:
                    // Type 3 uses the subclass that adds AllowSort false for report fields; type
                    // 12 below uses FxNumberColumn itself and gets no such attribute from it.
                    return new UserDefinedNumberColumn().ControlToXElement(userParam);
                //收发类别
                case 4:
                    return new UserDefinedETypeSelectorColumn().ControlToXElement(userParam, field);
                //业务类别
                case 5:
                    return new UserDefinedPTypeSelectorColumn().ControlToXElement(userParam, field);
                //单位类别
                case 6:
                    return new UserDefinedDealBTypeSelectorColumn().ControlToXElement(userParam, field);
                //部门类别
                case 7:
                    return new UserDefinedDTypeSelectorColumn().ControlToXElement(userParam, field);
                //资金项目类别
                case 8:
                    return new UserDefinedKTypeSelectorColumn().ControlToXElement(userParam, field);
                //交易状态类别
                case 9:
                    return new UserDefinedSTypeSelectorColumn().ControlToXElement(userParam, field);
                //日期
                case 10:
                    return new DateColumn().ControlToXElement(userParam);
                //图片控件
                case 11:
                    // Image columns exist only on the table-body side; the edit switch has no case
                    // 11 and returns null for it.
                    return new ImageColumn().ControlToXElement(userParam);
                //数字
                case 12:
                    return new FxNumberColumn().ControlToXElement(userParam);
                default:
                    return null;
            }
        }
    }
}
