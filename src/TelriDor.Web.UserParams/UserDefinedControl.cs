/*
 * Turns one user-parameter field into an XML control description. CreateControl sends master-part
 * fields to CreateEditControl and detail-grid fields to CreateColumnControl. Each of those picks a
 * control class by DataTypeID and returns that control's ControlToXElement output. An unlisted
 * part or data type yields null rather than an exception, so callers must check for null. The
 * class keeps no state, so one instance can serve any number of fields.
 */
using TelriDor.Web.UserParams.Controls;
using TelriDor.Web.UserParams.Controls.Selector;
using System;
using System.Xml.Linq;

namespace TelriDor.Web.UserParams
{
    public class UserDefinedControl
    {
        public UserDefinedControl()
        {

        }

        /// <summary>
        /// Both master variants share the edit path and both detail-grid variants share the column
        /// path, so a spare-UDF part differs from its plain counterpart only in its enum value.
        /// </summary>
        public XElement CreateControl(UserParamFieldDto userParam)
        {
            switch (userParam.DetailPart)
            {
                case (int)enumDetailPartType.Master:
                case (int)enumDetailPartType.MasterSpareUDF:
                    return CreateEditControl(userParam);
                case (int)enumDetailPartType.DetailGrid:
                case (int)enumDetailPartType.DetailGridSpareUDF:
                    return CreateColumnControl(userParam);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every branch builds a fresh control and passes string.Empty as the second argument.
        /// String and added-string both map to the same text edit, and dates use DateEdit rather
        /// than a UserDefined class.
        /// </summary>
        public XElement CreateEditControl(UserParamFieldDto userParam)
        {
            switch (userParam.DataTypeID)
            {
                case (int)enumUserDefinedDataType.String:
                case (int)enumUserDefinedDataType.AddedString:
                    return new UserDefinedTextEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.Int32:
                    return new UserDefinedNumberEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.ETypeSelector:
                    return new UserDefinedETypeSelectorEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.PTypeSelector:
                    return new UserDefinedPTypeSelectorEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.DealBTypeSelector:
                    return new UserDefinedDealBTypeSelectorEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.DTypeSelector:
                    return new UserDefinedDTypeSelectorEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.KTypeSelector:
                    return new UserDefinedKTypeSelectorEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.STypeSelector:
                    return new UserDefinedSTypeSelectorEdit().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.DateTime:
                    return new DateEdit().ControlToXElement(userParam, string.Empty);
                default:
                    return null;
            }
        }

        public XElement CreateColumnControl(UserParamFieldDto userParam)
        {
            // DisplayField is lowercased before the switch, so it must be non-null for every data
            // type, even text, number and date, which never use it; for example "UserDef01"
            // reaches a selector column as "userdef01".
            string Field = userParam.DisplayField.ToLower();
            switch (userParam.DataTypeID)
            {
                case (int)enumUserDefinedDataType.String:
                case (int)enumUserDefinedDataType.AddedString:
                    // Text, number and date columns get string.Empty as the field argument, and
                    // only the selector columns receive the lowercased DisplayField.
                    return new UserDefinedTextColumn().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.Int32:
                    return new UserDefinedNumberColumn().ControlToXElement(userParam, string.Empty);
                case (int)enumUserDefinedDataType.ETypeSelector:
                    return new UserDefinedETypeSelectorColumn().ControlToXElement(userParam, Field);
                case (int)enumUserDefinedDataType.PTypeSelector:
                    return new UserDefinedPTypeSelectorColumn().ControlToXElement(userParam, Field);
                case (int)enumUserDefinedDataType.DealBTypeSelector:
                    return new UserDefinedDealBTypeSelectorColumn().ControlToXElement(userParam, Field);
                case (int)enumUserDefinedDataType.DTypeSelector:
                    return new UserDefinedDTypeSelectorColumn().ControlToXElement(userParam, Field);
                case (int)enumUserDefinedDataType.KTypeSelector:
                    return new UserDefinedKTypeSelectorColumn().ControlToXElement(userParam, Field);
                case (int)enumUserDefinedDataType.STypeSelector:
                    return new UserDefinedSTypeSelectorColumn().ControlToXElement(userParam, Field);
                case (int)enumUserDefinedDataType.DateTime:
                    return new DateColumn().ControlToXElement(userParam, string.Empty);
                default:
                    return null;
            }
        }
    }
}
