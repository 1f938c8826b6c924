/*
 * Turns page-layout XML into column-configuration rows. Each control element that has a caption
 * and a data field becomes a ControlAttributeDto, and the DTOs are turned into INSERT statements
 * that are executed against the database and also appended to text files on the D: drive. The
 * constructor must run first: it loads the existing column dictionaries, reads the target module
 * table from the first mapped config ID and seeds four ID and show-order counters from table
 * maxima. XElementToDtoList drives the rest, calling GetControlAttribute or
 * GetBaseControlAttribute for each control; these assign new IDs by advancing the shared counters
 * and append new entries to the shared in-memory lists. It then emits base display-name rows,
 * property rows, base property rows, and system and user plan rows, in that order.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace TelriDor.Web.UserParams.Tool
{
    /// <summary>
    /// 自动创建配置表数据辅助工具
    /// </summary>
    public class ToolForPageControlData
    {
        #region 相关路径
        /// <summary>
        /// Output path for property rows; {0} is filled with the module table name in the
        /// constructor, or the path is cleared to an empty string, which switches property output
        /// off.
        /// </summary>
        private string Sys_Column_Property_File = @"D:\{0}.txt";

        private string Sys_Column_BasInfoProperty_File = @"D:\Sys_Column_BasInfoProperty_File.txt";

        private string Sys_Column_System_Plan_File = @"D:\Sys_Column_System_Plan.txt";

        private string Sys_Column_User_Plan_File = @"D:\Sys_Column_User_Plan.txt";

        private string Sys_Column_BasInfoDisplayName_File = @"D:\Sys_Column_BasInfoDisplayName.txt";
        #endregion



        #region 模板
        /// <summary>
        /// The slots follow the column list, and the text slots are wrapped in N'...', so every
        /// text argument must pass through SqlText first.
        /// </summary>
        private string Sys_Column_BasInfoDisplayName_Insert = @"INSERT Sys_Column_BasInfoDisplayName   (   ColumnID,  DataField,  ColumnName, DefaultName, DisplayName, BaseTableName,IsUserDefined, UserDefineColumnName, IsBaseInfoExpandCol, ShowOrder) VALUES ({0}, N'{1}', N'{2}', N'{3}', N'{4}', N'{5}', {6}, N'{7}',{8},{9})";

        /// <summary>
        /// All slots are numeric and unquoted, so only integer values may be formatted into it.
        /// </summary>
        private string Sys_Column_BasInfoProperty_Insert = @"INSERT Sys_Column_BasInfoProperty (ConfigModuleID, ColumnID, DataType, DefaultMustDisplay, IsExpression,IsSort, IsCostField) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6})";


        /// <summary>
        /// Starts at the column list with no INSERT keyword; the constructor prefixes "INSERT dbo."
        /// and the module table name.
        /// </summary>
        private string Sys_Column_Property_Insert = @" (ConfigModuleID,ColumnID,ColumnName,DefaultName,DisplayName,DataType,DefaultMustDisplay,IsExpression,IsSort,IsCostField,ShowOrder,IsBillUserDefined) VALUES ({0},{1},N'{2}',N'{3}',N'{4}',{5},{6},{7},{8},{9},{10},{11})";

        /// <summary>
        /// Also starts at the column list, so one formatted fragment can later be prefixed with
        /// either the system plan table or the user plan table.
        /// </summary>
        private string Sys_Column_System_Plan_Insert = @" (ColumnID, ConfigModuleID, IsMustInput, IsDisplay, IsMemory, IsSummary, Expression, Width, ShowOrder, IsModifiable) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, N'{6}', {7}, {8}, {9})";
        #endregion

        /// <summary>
        /// Rows from Sys_Column_DisplayName plus every new column built by GetControlAttribute in
        /// this run; the user-defined plan filter reads it.
        /// </summary>
        private List<ControlAttributeDto> columnDataField;

        /// <summary>
        /// Rows from Sys_Column_BasInfoDisplayName plus new base columns from this run; entries
        /// with IsNewColumn set are the ones inserted as display names.
        /// </summary>
        private List<ControlAttributeDto> baseColumnDataField;

        /// <summary>
        /// Maps the ConfigID written in the XML to the config module ID used in every row; the
        /// constructor replaces this empty instance with the caller's dictionary.
        /// </summary>
        private IDictionary<int, int> configIDs = new Dictionary<int, int>();

        /// <summary>
        /// Highest ColumnID so far in the target table; a module-type-1 column takes this value
        /// plus one and then advances it.
        /// </summary>
        private int maxColumnId;
        /// <summary>
        /// ShowOrder counterpart of maxColumnId, advanced in step with it.
        /// </summary>
        private int maxShowOrder;
        /// <summary>
        /// Highest base-info ColumnID so far; both GetBaseControlAttribute and the non-type-1 path
        /// of GetControlAttribute draw from it.
        /// </summary>
        private int maxBaseColumnId;
        /// <summary>
        /// ShowOrder counterpart of maxBaseColumnId, advanced in step with it.
        /// </summary>
        private int maxBaseShowOrder;


        /// <summary>
        /// Taken from the first mapped module and used for every module in the run, both in the
        /// file name and in the property INSERT prefix.
        /// </summary>
        private string moduleTableName = string.Empty;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ToolForPageControlData(IDictionary<int, int> configID)
        {
            // The list must exist before GetControlAttribute runs, because every new column is
            // appended to it; the baseline is loaded from Sys_Column_DisplayName, so
            // user-defined matching for non-base modules also sees existing columns.
            GetColumnDataField();
            // The caller's dictionary must hold at least one entry, because First() on an empty
            // collection throws InvalidOperationException.
            GetBaseColumnDataField();
            configIDs = configID;
            // Only the first mapped module decides the target table, so every module processed
            // later writes its property rows to that same table.
            IHashObject model = configModelInfo(configIDs.Values.First());
            moduleTableName = model.GetValue<string>("moduletablename");
            // MaxID builds its query from moduleTableName, so it has to run after the assignment
            // above.
            IHashObject maxid = MaxID();

            // When the target is Sys_Column_BasInfoProperty the path becomes empty, and
            // XElementToDtoList then writes and executes no generic property rows; base rows go
            // through the BasInfoProperty file instead.
            Sys_Column_Property_File = moduleTableName == "Sys_Column_BasInfoProperty" ? "" : string.Format(Sys_Column_Property_File, moduleTableName);

            // The prefix is added once, here, so the constructor must not run twice on the same
            // instance's template.
            Sys_Column_Property_Insert = "INSERT dbo." + moduleTableName + Sys_Column_Property_Insert;

            IHashObject baseMaxInfo = MaxBaseID();

            // The counters start at the current maxima; for example, with a maximum ColumnID of
            // 120 the first new column gets 121.
            maxColumnId = maxid.GetValue<int>("columnid");
            maxShowOrder = maxid.GetValue<int>("showorder");
            maxBaseColumnId = baseMaxInfo.GetValue<int>("columnid");
            maxBaseShowOrder = baseMaxInfo.GetValue<int>("showorder");
        }

        /// <summary>
        /// 将XML 集配 转 Dto集合
        /// </summary>
        public void XElementToDtoList(List<XElement> configXML)
        {
            // Null or empty input returns before anything is read, written or executed.
            if (configXML == null || configXML.Count == 0)
            {
                return;
            }
            // Reassigned on each XML element, so after the loop it holds the info of the last
            // module processed.
            IHashObject xconfigmodel = new HashObject();
            var configxmldic = new Dictionary<int, List<ControlAttributeDto>>();
            foreach (var configitem in configXML)
            {
                var configcontroldto = new List<ControlAttributeDto>();
                // Reads the ConfigID attribute and maps it through configIDs; a missing attribute
                // throws NullReferenceException, a non-numeric value throws FormatException, and
                // an unmapped ID throws KeyNotFoundException.
                int configid = configIDs[int.Parse(configitem.Attribute("ConfigID").Value)];

                xconfigmodel = configModelInfo(configid);

                int detailPart = xconfigmodel.GetValue<int>("detailpart", 0);

                int moduleType = xconfigmodel.GetValue<int>("moduletype", 0);

                var controlarr = configitem.Elements().ToList();

                // Counts only controls that qualify, so it gives each module's controls a
                // consecutive property show order starting at 1.
                int showIndex = 1;

                for (int i = 0; i < controlarr.Count(); i++)
                {
                    // A control qualifies when it has one of Label, Caption or Text and also
                    // DataField or ID. For example, if elements are labelled+DataField,
                    // unlabelled, Caption+ID, they get show orders 1 and 2 and the unlabelled one
                    // is skipped.
                    if ((controlarr[i].Attribute("Label") != null || controlarr[i].Attribute("Caption") != null || controlarr[i].Attribute("Text") != null) && (controlarr[i].Attribute("DataField") != null || controlarr[i].Attribute("ID") != null))
                    {
                        // Module type 2 is the base-info path; every other type goes through
                        // GetControlAttribute, which draws from the type-1 counter or the base
                        // counter.
                        if (moduleType != 2)
                        {

                            configcontroldto.Add(GetControlAttribute(controlarr[i], configid, showIndex, detailPart, moduleType));
                        }
                        if (moduleType == 2)
                        {
                            configcontroldto.Add(GetBaseControlAttribute(controlarr[i], configid, showIndex, detailPart, moduleType));
                        }
                        showIndex++;
                    }
                }

                // Modules with no qualifying controls are left out of the dictionary; two XML
                // elements that map to the same config module make Add throw ArgumentException.
                if (configcontroldto != null && configcontroldto.Count > 0)
                {
                    configxmldic.Add(configid, configcontroldto);
                }
            }


            //基础信息插入

            List<string> baseDictionarySQL = new List<string>();

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only base columns created in this run carry IsNewColumn, so display names that
                // matched existing rows are not inserted again.
                foreach (var item in baseColumnDataField.Where(item => item.IsNewColumn).ToList())
                {
                    // The column name is passed for both the DataField and ColumnName slots,
                    // BaseTableName is the column's base table and IsBaseInfoExpandCol is always 0.
                    string sql = string.Format(Sys_Column_BasInfoDisplayName_Insert, item.ColumnID, SqlText(item.ColumnName), SqlText(item.ColumnName), SqlText(item.DefaultName), SqlText(item.DisplayName), SqlText(item.BaseTableName), item.IsUserDefined, SqlText(item.UserDefineColumnName), 0, item.DisplayNameShowOrder);
                    baseDictionarySQL.Add(sql);
                    // These rows are executed here as they are built and are only written to the
                    // text file below.
                    db.Execute(sql);
                }
            }

            // These statements were already executed in the loop above; they are only appended to
            // the file here.
            WriteToTxt(Sys_Column_BasInfoDisplayName_File, baseDictionarySQL);

            List<string> basPropertySQL = new List<string>();

            List<string> propertySQL = new List<string>();

            List<string> planSQL = new List<string>();

            // Each module contributes its property and plan rows; base property rows come only
            // from controls whose DTO has ModuleType 2.
            foreach (var item in configxmldic)
            {
                foreach (var controlItem in item.Value)
                {

                    if (controlItem.ModuleType == 2)
                    {
                        // The constants fill DefaultMustDisplay=1, IsExpression=1, IsSort=1 and
                        // IsCostField=0.
                        basPropertySQL.Add(string.Format(Sys_Column_BasInfoProperty_Insert, controlItem.ConfigModuleID, controlItem.ColumnID, controlItem.DataType, 1, 1, 1, 0));
                    }
                    // Built for every control, reused or new; the constants are
                    // DefaultMustDisplay=1, IsExpression=1, IsSort=1, IsCostField=0 and
                    // IsBillUserDefined=0, and ShowOrder takes DisplayNameShowOrder, which is 0
                    // for reused columns.
                    propertySQL.Add(string.Format(Sys_Column_Property_Insert, controlItem.ConfigModuleID, controlItem.ColumnID, SqlText(controlItem.ColumnName), SqlText(controlItem.DefaultName), SqlText(controlItem.DisplayName), controlItem.DataType, 1, 1, 1, 0, controlItem.DisplayNameShowOrder, 0));
                    // The fragment has no table name yet; the same list is later prefixed once for
                    // Sys_Column_System_Plan and once for Sys_Column_User_Plan.
                    planSQL.Add(string.Format(Sys_Column_System_Plan_Insert, controlItem.ColumnID, controlItem.ConfigModuleID, controlItem.IsMustInput, controlItem.IsDisplay, controlItem.IsMemory, controlItem.IsSummary, SqlText(controlItem.Expression), controlItem.Width, controlItem.PropertyShowOrder, controlItem.IsModifiable));
                }
                // Every DTO in a module carries the same detailPart, so checking the first DTO
                // stands for the whole module.
                if (item.Value.FirstOrDefault().DetailPart == 0 || item.Value.FirstOrDefault().DetailPart == 1 || item.Value.FirstOrDefault().DetailPart == 2)
                {
                    // User-defined plan rows continue after the module's controls; for example,
                    // with 5 controls they get show orders 6, 7, and so on.
                    int controlShowOrder = item.Value.Count + 1;

                    // The column IDs registered for this module in Sys_Column_UserDefine limit
                    // which user-defined columns get plan rows.
                    var columnConfigIDarr = GetConfigModuleIDAndColumnID(item.Key);

                    List<ControlAttributeDto> lstUserDefine = new List<ControlAttributeDto>();
                    if (xconfigmodel.GetValue<int>("moduletype", 0) != 2)
                    {
                        // A column needs both flags set to 1 and an ID in the module's registered
                        // list; columns created in this run have IsBillUserDefined 0 and never
                        // match.
                        lstUserDefine = columnDataField.Where(col => col.IsBillUserDefined == 1
                                                                && col.IsUserDefined == 1
                                                                && columnConfigIDarr.Select(ii => ii.ColumnID).Contains(col.ColumnID)
                                                                ).ToList();
                    }
                    else
                    {
                        lstUserDefine = baseColumnDataField.Where(col => col.IsBillUserDefined == 1
                                                                            && col.IsUserDefined == 1
                                                                            && columnConfigIDarr.Select(ii => ii.ColumnID).Contains(col.ColumnID)
                                                                            ).ToList();
                    }
                    foreach (var planItem in lstUserDefine)
                    {
                        // The module key from the dictionary is used as ConfigModuleID, and the
                        // running controlShowOrder replaces the column's own order.
                        planSQL.Add(string.Format(Sys_Column_System_Plan_Insert, planItem.ColumnID, item.Key, planItem.IsMustInput, planItem.IsDisplay, planItem.IsMemory, planItem.IsSummary, SqlText(planItem.Expression), planItem.Width, controlShowOrder, planItem.IsModifiable));
                        controlShowOrder++;
                    }
                }
            }
            // Since xconfigmodel holds the last module processed, the heading line uses that
            // module's bill name, which the query falls back to the module name for.
            string billName = xconfigmodel.GetValue<string>("billname", string.Empty);
            if (!string.IsNullOrEmpty(xconfigmodel.GetValue("billname", string.Empty)))
            {
                // The leading "--" makes the heading a SQL line comment, so the text files stay
                // runnable as scripts.
                billName = "--" + billName;

                // Each file gets a blank line and then the heading, which separates this run's
                // block from earlier appended content.
                if (!string.IsNullOrEmpty(Sys_Column_Property_File))
                {
                    File.AppendAllText(Sys_Column_Property_File, "\r\n");
                    WriteToTxt(Sys_Column_Property_File, new List<string>() { billName });
                }

                File.AppendAllText(Sys_Column_System_Plan_File, "\r\n");
                WriteToTxt(Sys_Column_System_Plan_File, new List<string>() { billName });

                File.AppendAllText(Sys_Column_User_Plan_File, "\r\n");
                WriteToTxt(Sys_Column_User_Plan_File, new List<string>() { billName });

                if (!string.IsNullOrEmpty(Sys_Column_BasInfoProperty_File))
                {
                    File.AppendAllText(Sys_Column_BasInfoProperty_File, "\r\n");
                    WriteToTxt(Sys_Column_BasInfoProperty_File, new List<string>() { billName });
                }
            }
            // Property rows are skipped entirely when the constructor cleared the path for the
            // BasInfoProperty target.
            if (!string.IsNullOrEmpty(Sys_Column_Property_File))
            {
                WriteToTxtAndExecSQLList(Sys_Column_Property_File, propertySQL);
            }
            if (!string.IsNullOrEmpty(Sys_Column_BasInfoProperty_File))
            {
                WriteToTxtAndExecSQLList(Sys_Column_BasInfoProperty_File, basPropertySQL);
            }
            // Each list is appended to its file in full and then executed statement by statement,
            // so a failing statement leaves the file already holding every line.
            WriteToTxtAndExecSQLList(Sys_Column_System_Plan_File, planSQL.Select(item => "INSERT Sys_Column_System_Plan" + item).ToList());
            // Uses the same fragments as the system plan, so both plan tables receive identical
            // rows.
            WriteToTxtAndExecSQLList(Sys_Column_User_Plan_File, planSQL.Select(item => "INSERT Sys_Column_User_Plan" + item).ToList());

        }

        /// <summary>
        /// 将控件节点信息，转成模型属性
        /// </summary>
        public ControlAttributeDto GetControlAttribute(XElement control, int configID, int showOrder, int detailPart, int moduleType)
        {
            ControlAttributeDto model = new ControlAttributeDto();

            // The DataField attribute wins; ID is the fallback, and the caller's qualification
            // check guarantees one of them exists.
            string DataField = (control.Attribute("DataField") ?? control.Attribute("ID")).Value;

            string ControlName = (control.Attribute("Label") ?? control.Attribute("Caption") ?? control.Attribute("Text")).Value;

            ControlAttributeDto columnDatafiled = null;

            // XName.ToString gives "{namespace}Local"; the substring after '}' keeps the local
            // name, and with no namespace IndexOf returns -1, so the whole name is kept.
            string nodeName = control.Name.ToString().Substring(control.Name.ToString().IndexOf('}') + 1);

            // Cuts at "Edit", otherwise at "Column", otherwise keeps the name: "DropDownEdit"
            // gives "DropDown", "NumberColumn" gives "Number", and "DateLimitEdit" gives
            // "DateLimit".
            nodeName = nodeName.Substring(0, nodeName.IndexOf("Edit") != -1 ? nodeName.IndexOf("Edit") : nodeName.IndexOf("Column") == -1 ? nodeName.Length : nodeName.IndexOf("Column"));
            int dataType = 0;

            // Maps the control kind to a data-type code; any kind not listed leaves 0.
            switch (nodeName)
            {
                case "DropDown":
                    dataType = 1;
                    break;
                case "Text":
                    dataType = 2;
                    break;
                case "Number":
                    dataType = 3;
                    break;
                case "Date":
                case "DateLimit":
                    dataType = 10;
                    break;
                case "Selector":
                    dataType = 11;
                    break;
                default:
                    break;
            }

            model.DataType = dataType;

            
            if (columnDatafiled != null)
            {
                model.ConfigModuleID = configID;
                model.ColumnID = columnDatafiled.ColumnID;
                model.ColumnName = DataField;
                model.DefaultName = columnDatafiled.DefaultName;
                model.DisplayName = columnDatafiled.DisplayName;
                model.IsUserDefined = columnDatafiled.IsUserDefined;
                model.UserDefineColumnName = "";
                model.IsBillUserDefined = 0;
                model.IsMustInput = control.Attribute("LabelCssClass") != null && control.Attribute("LabelCssClass").Value == "LabelStyle" ? 1 : 0;
                model.IsModifiable = 1;
                model.IsDisplay = (control.Attribute("Visible") != null && control.Attribute("Visible").Value == "false") ? 0 : 1;
                model.IsMemory = 0;
                model.IsSummary = 0;
                model.Expression = "";
                model.Width = (control.Attribute("Width") != null && !string.IsNullOrEmpty(control.Attribute("Width").Value)) ? int.Parse(control.Attribute("Width").Value) : 0;
                model.PropertyShowOrder = showOrder;
                model.DisplayNameShowOrder = 0;
                model.IsNewColumn = false;
                model.DetailPart = detailPart;

                return model;
            }


            model.ConfigModuleID = configID;

            // Module type 1 draws IDs from the target-table counter and every other type from the
            // base-info counter, and each type advances the counter it draws from below.
            model.ColumnID = moduleType == 1 ? maxColumnId + 1 : maxBaseColumnId + 1;

            model.ColumnName = DataField;

            // Label wins, with any trailing full-width colons trimmed; otherwise Caption, then
            // Text is used unchanged.
            model.DefaultName = control.Attribute("Label") != null ? control.Attribute("Label").Value.TrimEnd('：') : (control.Attribute("Caption") ?? control.Attribute("Text")).Value;

            model.DisplayName = model.DefaultName;

            model.IsUserDefined = 0;

            model.UserDefineColumnName = "";

            model.IsBillUserDefined = 0;

            // Required only when LabelCssClass is exactly "LabelStyle"; any other value or no
            // attribute gives 0.
            model.IsMustInput = control.Attribute("LabelCssClass") != null && control.Attribute("LabelCssClass").Value == "LabelStyle" ? 1 : 0;

            model.IsModifiable = 1;

            // Hidden only for the exact lowercase value "false"; "False" or no attribute counts as
            // displayed.
            model.IsDisplay = (control.Attribute("Visible") != null && control.Attribute("Visible").Value == "false") ? 0 : 1;

            model.IsMemory = 0;

            model.IsSummary = 0;

            model.Expression = "";

            // A missing or empty Width gives 0; a non-numeric value such as "100px" makes
            // int.Parse throw FormatException.
            model.Width = (control.Attribute("Width") != null && !string.IsNullOrEmpty(control.Attribute("Width").Value)) ? int.Parse(control.Attribute("Width").Value) : 0;

            model.PropertyShowOrder = showOrder;

            // Drawn from the same counter family as the ColumnID above, so ID and display order
            // advance together.
            model.DisplayNameShowOrder = moduleType == 1 ? maxShowOrder + 1 : maxBaseShowOrder + 1;

            model.IsNewColumn = true;

            model.DetailPart = detailPart;

            model.ModuleType = moduleType;

            // Added to the shared list that the user-defined filter in XElementToDtoList also
            // reads.
            columnDataField.Add(model);

            // Exactly one counter pair advances per new column: with maxColumnId at 120, a type-1
            // column takes 121 and leaves the counter at 121 for the next.
            if (moduleType == 1)
            {
                maxColumnId++;
                maxShowOrder++;
            }
            if (moduleType != 1)
            {
                maxBaseColumnId++;
                maxBaseShowOrder++;
            }

            return model;
        }

        /// <summary>
        /// 基础信息的 column 到 dto
        /// </summary>
        public ControlAttributeDto GetBaseControlAttribute(XElement control, int configID, int showOrder, int detailPart, int moduleType)
        {
            ControlAttributeDto model = new ControlAttributeDto();

            // The base table is looked up from the config module ID; unlisted IDs fall back to
            // bas_ptype.
            string TableName = GetBasTableName(configID);


            string DataField = (control.Attribute("DataField") ?? control.Attribute("ID")).Value;

            string ControlName = (control.Attribute("Label") ?? control.Attribute("Caption") ?? control.Attribute("Text")).Value;

            // A control reuses an existing base column only when its data field, raw caption text
            // and base table all match, ignoring case; entries added earlier in this run can match
            // too, so a repeated field gets the same ID.
            ControlAttributeDto columnDatafiled = baseColumnDataField.Where(item => item.ColumnName.ToLower() == DataField.ToLower() && item.DefaultName.ToLower() == ControlName.ToLower() && item.BaseTableName.ToLower() == TableName.ToLower()).FirstOrDefault();

            string nodeName = control.Name.ToString().Substring(control.Name.ToString().IndexOf('}') + 1);

            // Same name trimming as in GetControlAttribute: the namespace is dropped, then the
            // name is cut at "Edit" or "Column".
            nodeName = nodeName.Substring(0, nodeName.IndexOf("Edit") != -1 ? nodeName.IndexOf("Edit") : nodeName.IndexOf("Column") == -1 ? nodeName.Length : nodeName.IndexOf("Column"));
            int dataType = 0;

            switch (nodeName)
            {
                case "DropDown":
                    dataType = 1;
                    break;
                case "Text":
                    dataType = 2;
                    break;
                case "Number":
                    dataType = 3;
                    break;
                case "Date":
                case "DateLimit":
                    dataType = 10;
                    break;
                case "Selector":
                    dataType = 11;
                    break;
                default:
                    break;
            }

            model.DataType = dataType;

            //非空时，存在标志，IsNewColumn为false
            if (columnDatafiled != null)
            {
                model.ConfigModuleID = configID;
                // Keeps the stored ColumnID and names; DisplayNameShowOrder 0 and IsNewColumn
                // false keep the column out of the display-name inserts, and ModuleType is not
                // assigned here, unlike the new-column path.
                model.ColumnID = columnDatafiled.ColumnID;
                model.ColumnName = DataField;
                model.DefaultName = columnDatafiled.DefaultName;
                model.DisplayName = columnDatafiled.DisplayName;
                model.IsUserDefined = columnDatafiled.IsUserDefined;
                model.UserDefineColumnName = "";
                model.IsBillUserDefined = 0;
                model.IsMustInput = control.Attribute("LabelCssClass") != null && control.Attribute("LabelCssClass").Value == "LabelStyle" ? 1 : 0;
                model.IsModifiable = 1;
                model.IsDisplay = (control.Attribute("Visible") != null && control.Attribute("Visible").Value == "false") ? 0 : 1;
                model.IsMemory = 0;
                model.IsSummary = 0;
                model.Expression = "";
                model.Width = (control.Attribute("Width") != null && !string.IsNullOrEmpty(control.Attribute("Width").Value)) ? int.Parse(control.Attribute("Width").Value) : 0;
                model.PropertyShowOrder = showOrder;
                model.DisplayNameShowOrder = 0;
                model.IsNewColumn = false;
                model.DetailPart = detailPart;
                return model;
            }


            model.ConfigModuleID = configID;

            // Base columns always draw from the base counter, whatever moduleType is passed in.
            model.ColumnID = maxBaseColumnId + 1;

            model.BaseTableName = TableName;

            model.ColumnName = DataField;

            // Same caption rule as GetControlAttribute: Label with trailing full-width colons
            // trimmed, otherwise Caption, then Text.
            model.DefaultName = control.Attribute("Label") != null ? control.Attribute("Label").Value.TrimEnd('：') : (control.Attribute("Caption") ?? control.Attribute("Text")).Value;

            model.DisplayName = model.DefaultName;

            model.IsUserDefined = 0;

            model.UserDefineColumnName = "";

            model.IsBillUserDefined = 0;

            model.IsMustInput = control.Attribute("LabelCssClass") != null && control.Attribute("LabelCssClass").Value == "LabelStyle" ? 1 : 0;

            model.IsModifiable = 1;

            model.IsDisplay = (control.Attribute("Visible") != null && control.Attribute("Visible").Value == "false") ? 0 : 1;

            model.IsMemory = 0;

            model.IsSummary = 0;

            model.Expression = "";

            model.Width = (control.Attribute("Width") != null && !string.IsNullOrEmpty(control.Attribute("Width").Value)) ? int.Parse(control.Attribute("Width").Value) : 0;

            model.PropertyShowOrder = showOrder;

            model.DisplayNameShowOrder = maxBaseShowOrder + 1;

            model.IsNewColumn = true;
            
            model.DetailPart = detailPart;

            model.ModuleType = moduleType;

            // Appending here marks the column for the display-name insert in XElementToDtoList and
            // lets later controls in this run match it.
            baseColumnDataField.Add(model);

            // Advanced together, so the next new base column gets the following ID and display
            // order.
            maxBaseColumnId++;
            maxBaseShowOrder++;

            return model;
        }

        /// <summary>
        /// 判断当前模块是否存在配置数据
        /// </summary>
        private bool IsExsitConfigID(int configID)
        {
            //模块属性
            string sql = "SELECT TOP 1 1 AS isexsit FROM dbo." + moduleTableName + " WHERE ConfigModuleID=" + configID;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                if (db.SelectFirstRow(sql) == null)
                {
                    return false;
                }
                return db.SelectFirstRow(sql).GetValue<int>("isexsit", 0) == 1 ? true : false;
            }
        }



        /// <summary>
        /// 获取当前目标表的最大ID，用于补齐ColumnID,ShowOrder
        /// </summary>
        private IHashObject MaxID()
        {
            // Maxima over the whole target table, not per module, so new IDs are unique across all
            // of its modules.
            string sql = "SELECT MAX(ColumnID) AS columnid,MAX(ShowOrder) AS showorder FROM dbo." + moduleTableName;

            // For the base-property target the counters come from the base display-name table, the
            // same source MaxBaseID reads.
            if (moduleTableName == "Sys_Column_BasInfoProperty")
            {
                sql = "SELECT MAX(ColumnID) AS columnid,MAX(ShowOrder) AS showorder FROM dbo.Sys_Column_BasInfoDisplayName ";
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.SelectFirstRow(sql);
            }
        }

        private IHashObject MaxBaseID()
        {
            // Gives the starting point for both base counters in the constructor.
            string sql = "SELECT MAX(ColumnID) AS columnid,MAX(ShowOrder) AS showorder FROM dbo.Sys_Column_BasInfoDisplayName";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.SelectFirstRow(sql);
            }
        }

        /// <summary>
        /// 获取当前模块配置信息
        /// </summary>
        private IHashObject configModelInfo(int configID)
        {



            // The left join keeps modules without a bill type, and the CASE then uses the module
            // name as the bill name.
            string sql = @"
                            SELECT scc.configmoduleid,scc.configmodulename,scc.detailpart,sb.billtype,scc.moduletype,scc.moduletablename,
                                CASE WHEN sb.billname IS NULL THEN scc.configmodulename ELSE sb.billname END AS billname
                            FROM Sys_Column_ConfigMoudle scc
                            LEFT JOIN dbo.Sys_BillName sb ON scc.BillType = sb.BillType
                            WHERE scc.ConfigModuleID=@configID";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parm = new SqlDbParameters();
                // configID is passed as a parameter, not concatenated into the SQL text.
                parm.Add("@configID", configID);
                return db.SelectFirstRow(sql, parm);
            }
        }

        /// <summary>
        /// 从配置表中，获取当前模块配置的用户自定义列数据
        /// </summary>
        private List<ConfigModuleIDAndColumnIDDto> GetConfigModuleIDAndColumnID(int configID)
        {
            // Returns the ConfigModuleID and ColumnID pairs for one module; a module with no
            // user-defined columns gives an empty list, so the filter built from it matches
            // nothing.
            string sql = "SELECT ConfigModuleID,ColumnID FROM dbo.Sys_Column_UserDefine WHERE ConfigModuleID=@configID";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parm = new SqlDbParameters();
                parm.Add("@configID", configID);
                return db.Query<ConfigModuleIDAndColumnIDDto>(sql, parm).ToList();
            }
        }

        /// <summary>
        /// 获取所有的ColumnID信息
        /// </summary>
        private void GetColumnDataField()
        {

            // Loads every display-name row with no filter, so the list covers all modules.
            string sql = "SELECT ColumnID,ColumnName,DefaultName,DisplayName,IsUserDefined,IsBillUserDefined FROM dbo.Sys_Column_DisplayName";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                columnDataField = db.Query<ControlAttributeDto>(sql).ToList();
            }
        }

        private void GetBaseColumnDataField()
        {
            // Loads every base display-name row; IsBillUserDefined is not among the selected
            // columns.
            string sql = @"SELECT ColumnID,
                                                DataField,
                                                ColumnName,
                                                DefaultName,
                                                DisplayName,
                                                BaseTableName,
                                                IsUserDefined,
                                                UserDefineColumnName,
                                                IsBaseInfoExpandCol
                                    FROM dbo.Sys_Column_BasInfoDisplayName
                                   ";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                baseColumnDataField = db.Query<ControlAttributeDto>(sql).ToList();
            }
        }
        #region 工具方法

        /// <summary>
        /// 插入数据到文件
        /// </summary>
        /// <param name="txtFilePath"></param>
        /// <param name="insertSQL"></param>
        public void WriteToTxt(string txtFilePath, List<string> insertSQL)
        {
            // AppendAllLines creates the file if it is absent and writes each string followed by a
            // line break; the directory must already exist.
            File.AppendAllLines(txtFilePath, insertSQL);
        }
        public void WriteToTxtAndExecSQLList(string txtFilePath, List<string> insertSQL)
        {
            // The file is written before any statement runs.
            File.AppendAllLines(txtFilePath, insertSQL);
            ExecSQLList(insertSQL);
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        private void ExecSQLList(List<string> sqlList)
        {
            // One context serves the whole list, and statements run in list order; an exception
            // stops the loop at the failing statement.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                foreach (var sql in sqlList)
                {
                    db.Execute(sql);
                }
            }
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubling single quotes keeps text inside the N'...' literals: O'Neil becomes
            // O''Neil. Null stays null, and string.Format renders it as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取基础信息的表名
        /// </summary>
        public string GetBasTableName(int moduleID)
        {
            // The default applies to any module ID outside the cases below.
            string tableName = "bas_ptype";

            // Module IDs 344 to 371 each map to the base-info table of their group; all four IDs
            // of the first group give the same table as the default.
            switch (moduleID)
            {
                //商品资料
                case 344:
                    tableName = "bas_ptype";
                    break;
                case 345:
                    tableName = "bas_ptype";
                    break;
                case 346:
                    tableName = "bas_ptype";
                    break;
                case 347:
                    tableName = "bas_ptype";
                    break;

                //客户资料
                case 348:
                    tableName = "bas_btype";
                    break;
                case 349:
                    tableName = "bas_btype";
                    break;

                //供应商资料
                case 350:
                    tableName = "bas_btype";
                    break;
                case 351:
                    tableName = "bas_btype";
                    break;

                //客商账户
                case 352:
                    tableName = "bas_btype";
                    break;
                case 353:
                    tableName = "bas_btype";
                    break;
                case 354:
                    tableName = "bas_btype";
                    break;
                    
                //往来单位
                case 355:
                    tableName = "bas_stype";
                    break;
                case 356:
                    tableName = "bas_stype";
                    break;
                case 357:
                    tableName = "bas_stype";
                    break;

                //地区管理
                case 358:
                    tableName = "bas_areatype";
                    break;
                case 359:
                    tableName = "bas_areatype";
                    break;
                case 360:
                    tableName = "bas_areatype";
                    break;

                //部门资料
                case 361:
                    tableName = "bas_department";
                    break;
                case 362:
                    tableName = "bas_department";
                    break;
                case 363:
                    tableName = "bas_department";
                    break;

                //职员
                case 364:
                    tableName = "bas_employee";
                    break;
                case 365:
                    tableName = "bas_employee";
                    break;
                case 366:
                    tableName = "bas_employee";
                    break;

                //仓库管理
                case 367:
                    tableName = "bas_stock";
                    break;
                case 368:
                    tableName = "bas_stock";
                    break;
                case 369:
                    tableName = "bas_stock";
                    break;

                //库位分类
                case 370:
                    tableName = "bas_cargotype";
                    break;
                case 371:
                    tableName = "bas_cargotype";
                    break;

                default:
                    break;
            }
            return tableName;
        }
        #endregion
    }
}
