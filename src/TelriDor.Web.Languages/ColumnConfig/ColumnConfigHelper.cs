/*
 * Builds a ColumnXmlConfig from an XML template embedded in the assembly, reading the root's child
 * elements as tables and their children as columns, and caches the result by file name.
 * ReferColumn elements are resolved by loading the referenced template through GetConfig again,
 * picking one of its tables by DetailPart and adding one or all of its columns with the
 * referencing element's settings laid over them. Nested elements inside a column become extra
 * group member columns. ClearConfig empties the cache.
 */
using TelriDor.Web.Languages.Dto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace TelriDor.Web.Languages.ColumnConfig
{

	/// <summary>
	/// 列配置加载
	/// </summary>
	public static class ColumnConfigHelper
	{
		/// <summary>
		/// xml配置文件字典缓存
		/// </summary>
		private static ConcurrentDictionary<string, ColumnXmlConfig> xmlConfigDir = new ConcurrentDictionary<string, ColumnXmlConfig>();

		/// <summary>
		/// 加载列配置
		/// (根据模板中的ReferColumn节点，递归查找到所有子级节点)
		/// </summary>
		public static ColumnXmlConfig GetConfig(string pageid, string filename)
		{
			// The cache key is the file name alone, so a hit returns the object stored by the
			// first cached call, PageID included, whatever pageid is passed now.
			if (xmlConfigDir.TryGetValue(filename,out var cInfo))
            {
				return cInfo;
            }

			cInfo = new ColumnXmlConfig();

			XmlDocument doc = new XmlDocument();

			// The stream is opened outside the try block, so the not-found errors from
			// LoadXMLStream keep their own messages.
			var fs = LoadXMLStream(filename);

			try
			{
				XmlReader reader = XmlReader.Create(fs);

				doc.Load(reader);

				XmlNode root = doc.DocumentElement;

				ColumnXmlConfigTable table = null;

				ColumnXmlConfigColumn column = null;

				//遍历节点，Table节点集合
				cInfo.PageID = pageid;

				// Caption is required on the root: a missing one throws here, and the catch below
				// rethrows it as the generic error.
				cInfo.Caption = root.Attributes["Caption"].Value;

				// Only the attribute's presence counts, so IsBase="false" still gives true.
				cInfo.IsBase = root.Attributes["IsBase"] != null;

				XmlNodeList tableNodeList = (root as XmlNode).ChildNodes;

				List<ColumnXmlConfigTable> tableConfigList = new List<ColumnXmlConfigTable>();

				foreach (XmlNode item in tableNodeList)
				{
					table = new ColumnXmlConfigTable();

					table.Caption = item.Attributes["Caption"]?.Value;

					// Columns without their own GridConfigID inherit this value, which is an empty
					// string rather than null when the table has none.
					if (item.Attributes["GridConfigID"]==null)
                    {
						table.GridConfigID = "";
                    }
                    else
                    {
						table.GridConfigID = item.Attributes["GridConfigID"].Value;
					}

					table.DetailPart = item.Attributes["DetailPart"]?.Value;

					table.ReplaceText = item.Attributes["ReplaceText"]?.Value;

					table.IsReferModify = item.Attributes["IsReferModify"]?.Value;

					table.IsReferRequire = item.Attributes["IsRefeRequire"]?.Value;

					//遍历子节点,Column节点集合
					XmlNodeList columnNodelist = item.ChildNodes;

					List<ColumnXmlConfigColumn> columnConfigList = new List<ColumnXmlConfigColumn>();

					foreach (XmlNode subitem in columnNodelist)
					{
						if (subitem.NodeType == XmlNodeType.Comment)
						{
							continue;
						}
						column = new ColumnXmlConfigColumn();

						// GridConfigID, IsReferModify and IsReferRequire fall back to the table's
						// values; a null table flag becomes "None" in the column setter.
						if (subitem.Attributes["GridConfigID"] == null)
						{
							column.GridConfigID = table.GridConfigID;
						}
						else
						{
							column.GridConfigID = subitem.Attributes["GridConfigID"].Value;
						}

						if (subitem.Attributes["IsReferModify"] == null)
						{
							column.IsReferModify = table.IsReferModify;
						}
						else
						{
							column.IsReferModify = subitem.Attributes["IsReferModify"].Value;
						}
						if (subitem.Attributes["IsReferRequire"] == null)
						{
							column.IsReferRequire = table.IsReferRequire;
						}
						else
						{
							column.IsReferRequire = subitem.Attributes["IsReferRequire"].Value;
						}

						column.IsConfigShow = subitem.Attributes["IsConfigShow"]?.Value;

						column.LangID = subitem.Attributes["LangID"]?.Value;

						column.Caption = subitem.Attributes["Caption"]?.Value;

						column.DataField = subitem.Attributes["DataField"]?.Value;

						column.IsVisible = subitem.Attributes["IsVisible"]?.Value;

						column.IsModify = subitem.Attributes["IsModify"]?.Value;

						column.IsRequire = subitem.Attributes["IsRequire"]?.Value;

						column.ValidateDataField = subitem.Attributes["ValidateDataField"]?.Value;

						column.DefaultValue = subitem.Attributes["DefaultValue"]?.Value;

						column.ConfigurationKey = subitem.Attributes["ConfigurationKey"]?.Value;

						column.ConfigurationValue = subitem.Attributes["ConfigurationValue"]?.Value;

						column.LimitKey = subitem.Attributes["LimitKey"]?.Value;



						//如果内部是一组字段引用ReferColumn，需要检索该表格的列内容
						if (subitem.Name == "ReferColumn")
						{
							// Without ReferPageID or ReferColumnDataField the element is dropped,
							// and continue also skips its nested children.
							if (subitem.Attributes["ReferPageID"] == null)
							{
								continue;
							}

							column.ReferPageID = subitem.Attributes["ReferPageID"].Value;

							if (subitem.Attributes["ReferColumnDataField"] == null)
							{
								continue;
							}

							column.ReferColumnDataField = subitem.Attributes["ReferColumnDataField"].Value;

							column.ReferDetailPart = subitem.Attributes["ReferDetailPart"]?.Value;

							column.ReferGridConfigID = subitem.Attributes["ReferGridConfigID"]?.Value;


							// "0" matches the DetailPart setter's default, so such a reference
							// selects the first table whose DetailPart is "0", including tables
							// with no DetailPart attribute.
							if (string.IsNullOrWhiteSpace(column.ReferDetailPart))
							{
								column.ReferDetailPart = "0";
							}

							// In a nested load (empty pageid), a reference back to the file being
							// read is skipped; at top level such a reference is followed once and
							// then stops inside the nested load.
							if (string.IsNullOrWhiteSpace(pageid) && filename == column.ReferPageID)
							{
								continue;
							}

							// The nested load passes an empty pageid, so referenced templates are
							// rebuilt on every call and never cached, and any failure inside them
							// is wrapped by the catch below.
							ColumnXmlConfigTable configTable= GetConfig("", column.ReferPageID).Tables
								.FirstOrDefault(a => a.DetailPart == column.ReferDetailPart);

							if (configTable == null)
                            {
								continue;
                            }

							// Every column is kept when ReferGridConfigID is absent; otherwise
							// only columns whose GridConfigID is null or equal to it are kept.
							// With "G1", columns with "G1" or null stay and "G2" goes.
							var renferList = configTable.Columns
								.Where(a => (column.ReferGridConfigID == null || a.GridConfigID == null || a.GridConfigID == column.ReferGridConfigID))
								.ToJsonString().ToObject<List<ColumnXmlConfigColumn>>();

							//如果是引用表格中全部表格字段
							if (column.ReferColumnDataField == "ReferAll")
							{
								// ReferAll keeps each referenced column's DataField and Caption,
								// records that DataField as ReferColumnDataField, and overlays the
								// element's display, edit and language settings.
								foreach (ColumnXmlConfigColumn Refercolumn in renferList)
								{
									//冗余保存一份，方便取值
									Refercolumn.ReferColumn = Refercolumn.ToJsonString().ToObject<ColumnXmlConfigColumn>();

									//特殊处理这几个参数以适配主表
									Refercolumn.IsReferColumn = true;
									Refercolumn.ReferPageID = column.ReferPageID;
									Refercolumn.ReferDetailPart = column.ReferDetailPart;
									Refercolumn.ReferColumnDataField = Refercolumn.DataField;

									Refercolumn.GridConfigID = column.GridConfigID;
									Refercolumn.IsConfigShow = column.IsConfigShow;
                                // column.IsVisible was already normalised by its setter, so a
                                // missing attribute arrives here as "None" and is copied as such.
                                Refercolumn.IsVisible = !string.IsNullOrWhiteSpace(column.IsVisible) ? column.IsVisible : "False";
									Refercolumn.IsModify = column.IsModify;
									Refercolumn.IsRequire = column.IsRequire;
									Refercolumn.ValidateDataField = column.ValidateDataField;

									Refercolumn.IsReferModify = column.IsReferModify;
									Refercolumn.IsReferRequire = column.IsReferRequire;
									Refercolumn.LangID = column.LangID;
								}

								columnConfigList.AddRange(renferList);
							}
							else
							{
								//寻找参照配置

								//如果按照指定字段进行参照
								ColumnXmlConfigColumn Refercolumn = renferList
									.FirstOrDefault(a => a.DataField == column.ReferColumnDataField);


								// A field name that matches no kept column drops the element along
								// with its nested children.
								if (Refercolumn == null)
								{
									continue;
								}

								//冗余保存一份，方便取值
								Refercolumn.ReferColumn = Refercolumn.ToJsonString().ToObject<ColumnXmlConfigColumn>();

								//特殊处理这几个参数以适配主表
								Refercolumn.IsReferColumn = true;

								// DataField is replaced only if the element names one, while
								// Caption below is always overwritten, even with null.
								if (subitem.Attributes["DataField"] != null)
								{
									Refercolumn.DataField = subitem.Attributes["DataField"].Value;
								}

								Refercolumn.Caption = column.Caption;

								Refercolumn.ReferPageID = column.ReferPageID;
								Refercolumn.ReferDetailPart = column.ReferDetailPart;
								Refercolumn.ReferColumnDataField = column.ReferColumnDataField;

								Refercolumn.GridConfigID = column.GridConfigID;
								Refercolumn.IsConfigShow = column.IsConfigShow;
								Refercolumn.IsVisible = !string.IsNullOrWhiteSpace(column.IsVisible) ? column.IsVisible : "False";
								Refercolumn.IsModify = column.IsModify;
								Refercolumn.IsRequire = column.IsRequire;
								Refercolumn.ValidateDataField = column.ValidateDataField;

								Refercolumn.IsReferModify = column.IsReferModify;
								Refercolumn.IsReferRequire = column.IsReferRequire;
								Refercolumn.LangID = column.LangID;

								columnConfigList.Add(Refercolumn);
							}
						}
						else
						{
							// Only plain columns inherit ReplaceText; a ReferColumn leaves it
							// null, and so do its nested children.
							if (subitem.Attributes["ReplaceText"] == null)
                            {
								column.ReplaceText = table.ReplaceText;
                            }
                            else
                            {
								column.ReplaceText = subitem.Attributes["ReplaceText"].Value;
							}
							

							columnConfigList.Add(column);
						}


						//找出内部的引用列
						foreach (XmlNode columnitem in subitem.ChildNodes)
						{
							// Each nested element becomes a column hidden from the configuration
							// panel, linked to its parent by GroupDataField and appended after the
							// parent's entries; a nested element without DataField fails the whole
							// load.
							var colitem = new ColumnXmlConfigColumn();

							colitem.IsConfigShow = ColumnAttributeValue.False.ToString();
							colitem.DataField = columnitem.Attributes["DataField"].Value;
							colitem.GroupDataField = column.DataField;
							colitem.ReplaceText = column.ReplaceText;
							columnConfigList.Add(colitem);
						}
					}

					table.Columns = columnConfigList;
					tableConfigList.Add(table);
				}

				cInfo.Tables = tableConfigList;

				// Only top-level loads are cached. TryAdd keeps the first stored object, so a
				// concurrent duplicate build returns its own unstored result.
				if (string.IsNullOrWhiteSpace(pageid) == false)
				{
					xmlConfigDir.TryAdd(filename, cInfo);
				}

			}
			catch (Exception)
			{
				// Every failure in parsing or in nested loads becomes this one message, and the
				// original exception is not attached.
				throw new Exception("列配置模版文件错误，请重试！");
			}
			return cInfo;
		}

		/// <summary>
		/// 加载XML文件
		/// </summary>
		private static Stream LoadXMLStream(string fileName)
		{
			Stream str = null;
			try
			{
				var assembly = Assembly.GetExecutingAssembly();
				// For example, file name "Order" resolves to resource
				// "TelriDor.Web.Languages.ColumnConfig.XML.Order.xml".
				var resourceName = "TelriDor.Web.Languages.ColumnConfig.XML." + fileName+".xml";

				str = assembly.GetManifestResourceStream(resourceName);
			}
			catch (FileLoadException)
			{
				throw new Exception("列配置模版文件错误，请重试！");
			}
			catch (FileNotFoundException)
			{
				throw new Exception("列配置模版文件未找到！");
			}
			if (str == null)
			{
				throw new Exception("列配置模版文件未找到，请重试！");
			}
			return str;
		}

        /// <summary>
        /// After this, the next GetConfig with a page id rebuilds its configuration from the
        /// embedded file.
        /// </summary>
        public static void ClearConfig()
        {
			xmlConfigDir.Clear();
        }
	}
}
