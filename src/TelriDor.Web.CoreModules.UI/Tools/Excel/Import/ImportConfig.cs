/*
 * Builds an import column schema from an XML file embedded in the assembly, chosen by an Excel
 * type number. The constructor asks LoadXMLStream for the resource stream, reads the root's
 * Caption as the table name, then parses column nodes into Column objects stored in xmlConfig.
 * Type 160001 reads two column groups, 701001 three and 801001 two, into TableColumn, TableColumn1
 * and TableColumn2 in that order. Any other type treats the root's direct children as one column
 * list. Every column node goes through the same attribute rules for type, length and flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import
{
    public class ImportConfig
    {
        /// <summary>
        /// Result of parsing. It is created empty in the constructor, so callers get a non-null
        /// object even when no resource is found; in that case ExcelType, TableName and the column
        /// lists are never assigned.
        /// </summary>
        public XMLConfig xmlConfig;

        /// <summary>
        /// excelType is both cast to ExcelType to name the resource and compared to raw numbers to
        /// pick the layout. All parsing happens here, once.
        /// </summary>
        public ImportConfig(int excelType)
        {
            this.xmlConfig = new XMLConfig();
            Column column = null;
            XmlDocument document = new XmlDocument();
            // A null stream means there is no matching embedded resource, and the whole parse is
            // then skipped without an error.
            Stream stream = this.LoadXMLStream(excelType);
            if (stream != null)
            {
                this.xmlConfig.ExcelType = (ExcelType) excelType;
                XmlReader reader = XmlReader.Create(stream);
                document.Load(reader);
                XmlNode documentElement = document.DocumentElement;
                // The root must carry a Caption attribute. This read is outside any try, so a
                // missing one throws a NullReferenceException out of the constructor.
                this.xmlConfig.TableName = documentElement.Attributes["Caption"].Value;
                List<Column> list = new List<Column>();
                List<Column> secondTableColumns = new List<Column>();
                // Layout for this type: the root's first child holds the main table's column nodes
                // and its second child holds the second table's. Both must exist, since
                // ChildNodes[0] and [1] are read outside the try blocks and a missing one makes
                // the constructor throw.
                if (excelType == 160001)
                {
                    for (int i = 0; i < documentElement.ChildNodes[0].ChildNodes.Count; i++)
                    {
                        column = new Column();
                        XmlNode columnNode = documentElement.ChildNodes[0].ChildNodes[i];
                        // Any exception while reading attributes is swallowed, and the column is
                        // still added with whatever was set before the failure. For example, a
                        // node without DataField, or a non-element child such as a comment (whose
                        // Attributes is null), yields a Column with no fields filled in.
                        try
                        {
                            int maxLength;
                            column.DataField = columnNode.Attributes["DataField"].Value;
                            column.Caption = columnNode.Attributes["Caption"].Value;
                            // With no DataType, the column defaults to System.String with a
                            // provisional length of 200. A parsable MaxLength below can still
                            // replace that length.
                            if (columnNode.Attributes["DataType"] == null)
                            {
                                column.DataType = "System.String";
                                column.MaxLength = 200;
                            }
                            else
                            {
                                column.DataType = columnNode.Attributes["DataType"].Value;
                            }
                            // With no MaxLength, only string columns get 200 and other types keep
                            // Column's own default; a MaxLength that fails int.TryParse changes
                            // nothing. Example: no DataType and MaxLength="abc" ends at 200 from
                            // the step above, while DataType="System.Int32" with no MaxLength gets
                            // no length set here.
                            if (columnNode.Attributes["MaxLength"] == null)
                            {
                                if (column.DataType == "System.String")
                                {
                                    column.MaxLength = 200;
                                }
                            }
                            else if ((columnNode.Attributes["MaxLength"] != null) && int.TryParse(columnNode.Attributes["MaxLength"].Value, out maxLength))
                            {
                                column.MaxLength = maxLength;
                            }
                            // Both flags are true only for the exact string "1"; "true", "01" or a
                            // missing attribute all give false.
                            if ((columnNode.Attributes["IsMustInput"] != null) && (columnNode.Attributes["IsMustInput"].Value == "1"))
                            {
                                column.IsMustInput = true;
                            }
                            else
                            {
                                column.IsMustInput = false;
                            }
                            if ((columnNode.Attributes["IsUserDefine"] != null) && (columnNode.Attributes["IsUserDefine"].Value == "1"))
                            {
                                column.IsUserDefine = true;
                            }
                            else
                            {
                                column.IsUserDefine = false;
                            }
                            // RC is optional and left at its default when absent.
                            if (columnNode.Attributes["RC"] != null)
                            {
                                column.RC = columnNode.Attributes["RC"].Value;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        list.Add(column);
                    }
                    // The list is assigned after the loop, so TableColumn is an empty list rather
                    // than null when the first group has no children.
                    this.xmlConfig.TableColumn = list;
                    // The second group uses the same per-column rules as above, with results kept
                    // apart in secondTableColumns for TableColumn1.
                    for (int j = 0; j < documentElement.ChildNodes[1].ChildNodes.Count; j++)
                    {
                        column = new Column();
                        XmlNode columnNode = documentElement.ChildNodes[1].ChildNodes[j];
                        try
                        {
                            int maxLength;
                            column.DataField = columnNode.Attributes["DataField"].Value;
                            column.Caption = columnNode.Attributes["Caption"].Value;
                            if (columnNode.Attributes["DataType"] == null)
                            {
                                column.DataType = "System.String";
                                column.MaxLength = 200;
                            }
                            else
                            {
                                column.DataType = columnNode.Attributes["DataType"].Value;
                            }
                            if (columnNode.Attributes["MaxLength"] == null)
                            {
                                if (column.DataType == "System.String")
                                {
                                    column.MaxLength = 200;
                                }
                            }
                            else if ((columnNode.Attributes["MaxLength"] != null) && int.TryParse(columnNode.Attributes["MaxLength"].Value, out maxLength))
                            {
                                column.MaxLength = maxLength;
                            }
                            if ((columnNode.Attributes["IsMustInput"] != null) && (columnNode.Attributes["IsMustInput"].Value == "1"))
                            {
                                column.IsMustInput = true;
                            }
                            else
                            {
                                column.IsMustInput = false;
                            }
                            if ((columnNode.Attributes["IsUserDefine"] != null) && (columnNode.Attributes["IsUserDefine"].Value == "1"))
                            {
                                column.IsUserDefine = true;
                            }
                            else
                            {
                                column.IsUserDefine = false;
                            }
                            if (columnNode.Attributes["RC"] != null)
                            {
                                column.RC = columnNode.Attributes["RC"].Value;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        secondTableColumns.Add(column);
                    }
                    this.xmlConfig.TableColumn1 = secondTableColumns;
                }
                else if ((excelType == 701001) || (excelType == 801001))
                {
                    // Group count by type: 701001 reads the root's first three children and 801001
                    // its first two. Extra children are ignored, and missing ones make the
                    // constructor throw at the index access.
                    int tableCount = (excelType == 701001) ? 3 : 2;
                    for (int k = 0; k < tableCount; k++)
                    {
                        // A fresh list per group is needed because each list object is stored
                        // directly in xmlConfig; reusing one would make the properties share the
                        // same columns.
                        list = new List<Column>();
                        for (int m = 0; m < documentElement.ChildNodes[k].ChildNodes.Count; m++)
                        {
                            column = new Column();
                            XmlNode columnNode = documentElement.ChildNodes[k].ChildNodes[m];
                            try
                            {
                                int maxLength;
                                column.DataField = columnNode.Attributes["DataField"].Value;
                                column.Caption = columnNode.Attributes["Caption"].Value;
                                if (columnNode.Attributes["DataType"] == null)
                                {
                                    column.DataType = "System.String";
                                    column.MaxLength = 200;
                                }
                                else
                                {
                                    column.DataType = columnNode.Attributes["DataType"].Value;
                                }
                                if (columnNode.Attributes["MaxLength"] == null)
                                {
                                    if (column.DataType == "System.String")
                                    {
                                        column.MaxLength = 200;
                                    }
                                }
                                else if ((columnNode.Attributes["MaxLength"] != null) && int.TryParse(columnNode.Attributes["MaxLength"].Value, out maxLength))
                                {
                                    column.MaxLength = maxLength;
                                }
                                if ((columnNode.Attributes["IsMustInput"] != null) && (columnNode.Attributes["IsMustInput"].Value == "1"))
                                {
                                    column.IsMustInput = true;
                                }
                                else
                                {
                                    column.IsMustInput = false;
                                }
                                if ((columnNode.Attributes["IsUserDefine"] != null) && (columnNode.Attributes["IsUserDefine"].Value == "1"))
                                {
                                    column.IsUserDefine = true;
                                }
                                else
                                {
                                    column.IsUserDefine = false;
                                }
                                if (columnNode.Attributes["RC"] != null)
                                {
                                    column.RC = columnNode.Attributes["RC"].Value;
                                }
                            }
                            catch (Exception)
                            {
                            }
                            list.Add(column);
                        }
                        // The group index picks the target: k = 0 goes to TableColumn, 1 to
                        // TableColumn1 and 2 to TableColumn2. For 801001, TableColumn2 is
                        // therefore never assigned.
                        if (k == 0)
                        {
                            this.xmlConfig.TableColumn = list;
                        }
                        else if (k == 1)
                        {
                            this.xmlConfig.TableColumn1 = list;
                        }
                        else
                        {
                            this.xmlConfig.TableColumn2 = list;
                        }
                    }
                }
                else
                {
                    // Default layout: every direct child of the root is one column node, parsed
                    // with the same rules, into TableColumn only.
                    for (int n = 0; n < documentElement.ChildNodes.Count; n++)
                    {
                        column = new Column();
                        XmlNode columnNode = documentElement.ChildNodes[n];
                        try
                        {
                            int maxLength;
                            column.DataField = columnNode.Attributes["DataField"].Value;
                            column.Caption = columnNode.Attributes["Caption"].Value;
                            if (columnNode.Attributes["DataType"] == null)
                            {
                                column.DataType = "System.String";
                                column.MaxLength = 200;
                            }
                            else
                            {
                                column.DataType = columnNode.Attributes["DataType"].Value;
                            }
                            if (columnNode.Attributes["MaxLength"] == null)
                            {
                                if (column.DataType == "System.String")
                                {
                                    column.MaxLength = 200;
                                }
                            }
                            else if ((columnNode.Attributes["MaxLength"] != null) && int.TryParse(columnNode.Attributes["MaxLength"].Value, out maxLength))
                            {
                                column.MaxLength = maxLength;
                            }
                            if ((columnNode.Attributes["IsMustInput"] != null) && (columnNode.Attributes["IsMustInput"].Value == "1"))
                            {
                                column.IsMustInput = true;
                            }
                            else
                            {
                                column.IsMustInput = false;
                            }
                            if ((columnNode.Attributes["IsUserDefine"] != null) && (columnNode.Attributes["IsUserDefine"].Value == "1"))
                            {
                                column.IsUserDefine = true;
                            }
                            else
                            {
                                column.IsUserDefine = false;
                            }
                            if (columnNode.Attributes["RC"] != null)
                            {
                                column.RC = columnNode.Attributes["RC"].Value;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        list.Add(column);
                    }
                    this.xmlConfig.TableColumn = list;
                }
            }
        }

        /// <summary>
        /// Builds the manifest resource name from the namespace, an XML folder segment and the
        /// ExcelType name of billType. An int with no matching ExcelType member is named by its
        /// digits, e.g. 12345 gives ...Import.XML.12345.xml.
        /// </summary>
        private Stream LoadXMLStream(int billType)
        {
            Stream manifestResourceStream = null;
            string str = "TelriDor.Web.CoreModules.UI.Tools.Excel.Import.XML." + ((ExcelType)billType).ToString() + ".xml";
            try
            {
                // Returns null rather than throwing when no resource has that name, and the
                // constructor relies on that null to skip parsing.
                manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(str);
            }
            catch (System.IO.FileLoadException)
            {
                // Load failures are rethrown as a plain Exception with a user-facing message; the
                // original exception is not passed on as the inner exception.
                throw new Exception("导入配置文件错误，请重试！");
            }
            catch (System.IO.FileNotFoundException)
            {
                throw new Exception("导入配置文件未找到！");
            }
            return manifestResourceStream;
        }
    }
}
