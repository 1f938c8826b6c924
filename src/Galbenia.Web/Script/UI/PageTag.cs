/*
 * Writes a whole HTML page from a ScriptContext: each context item becomes a section, with
 * ScriptControl values rendering themselves and other values turned into tables, lists or text by
 * WriteValue. Controls may register script includes and init scripts while they render, so the
 * body is rendered into a buffer first and the head, which lists the includes, is written
 * afterwards. Pager data sources met on the way are also stored in Settings.CacheProvider under
 * the session id and the item name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Galbenia.Web.Common;
using Galbenia.Web.Models;
using Newtonsoft.Json;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// STAND-IN for the gspx page renderer's page tag. The real one lays out the template's
    /// controls and loads their client scripts; this one writes a plain HTML page: the title,
    /// then each value the controller put in the context (text, rows of a table or data source,
    /// controls), the client context as JSON, and the page's init scripts.
    /// </summary>
    public class PageTag
    {
        /// <summary>
        /// Filled while the body renders; written in adding order after the body and the client
        /// context.
        /// </summary>
        private readonly List<string> initScripts = new List<string>();
        private readonly List<string> scriptIncludes = new List<string>();

        public string Title { get; set; }

        public ScriptContext Context { get; set; }

        public void AddInitScript(string script)
        {
            this.initScripts.Add(script);
        }

        /// <summary>
        /// Loads a script file of an assembly's resources ("Galbenia.Dress", "src/dressGrid.js"),
        /// as ResourceMiddleware serves them.
        /// </summary>
        public void RegisterScriptResourceInclude(string assemblyName, string resourcePath)
        {
            // Assembly and path are joined with "/" and escaped as one value, so
            // ("Galbenia.Dress", "src/dressGrid.js") gives r=Galbenia.Dress%2Fsrc%2FdressGrid.js.
            string url = WebUtils.AppRootPath + "R.axd?r=" + Uri.EscapeDataString(assemblyName + "/" + resourcePath);
            // The exact-text check keeps a script registered by several controls from loading
            // twice.
            if (!this.scriptIncludes.Contains(url))
                this.scriptIncludes.Add(url);
        }

        public async Task DoRenderPage(HtmlTextWriter writer)
        {
            // The body goes to a buffer first because rendering it can add includes that the head,
            // written next, must already list.
            var body = new StringBuilder();
            var bodyWriter = new HtmlTextWriter(body, writer.Indent);
            if (this.Context != null)
            {
                foreach (var pair in this.Context.Items)
                {
                    bodyWriter.Write("<section");
                    bodyWriter.WriteAttribute("data-name", pair.Key);
                    bodyWriter.Write("><h2>");
                    bodyWriter.WriteEncodedText(pair.Key);
                    bodyWriter.Write("</h2>");
                    // Caching needs a session id; without a session the source is still rendered,
                    // just not stored.
                    if (pair.Value is IPagerDataSource dataSource && this.Context.Session != null)
                    {
                        // Kept for the grid's later page requests (PagerInfo), under the value's name.
                        dataSource.PagerId = pair.Key;
                        dataSource.UserIdentifier = this.Context.Session.Id;
                        Settings.CacheProvider?.Add(dataSource.UserIdentifier, dataSource.PagerId, dataSource);
                    }
                    if (pair.Value is ScriptControl control)
                    {
                        // Page is set before Render so that, during rendering, the control can
                        // reach this page, for example to register scripts.
                        control.Page = this;
                        await control.Render(bodyWriter);
                    }
                    else
                    {
                        WriteValue(bodyWriter, pair.Value);
                    }
                    bodyWriter.WriteLine("</section>");
                }
            }
            writer.WriteLine("<!DOCTYPE html>");
            writer.Write("<html><head><meta charset=\"utf-8\" /><title>");
            writer.WriteEncodedText(this.Title);
            writer.WriteLine("</title>");
            foreach (string url in this.scriptIncludes)
            {
                writer.Write("<script");
                writer.WriteAttribute("src", url);
                writer.WriteLine("></script>");
            }
            writer.Write("</head><body><h1>");
            writer.WriteEncodedText(this.Title);
            writer.WriteLine("</h1>");
            writer.Write(body.ToString());
            // The block is left out when the client context is empty; its JSON has "</" written as
            // "<\/", which JSON reads back as "</", so a "</script>" inside a value cannot end the
            // element early.
            if (this.Context != null && this.Context.ClientContext.Count > 0)
            {
                writer.Write("<script type=\"application/json\" id=\"__clientContext\">");
                writer.Write(ToJson(this.Context.ClientContext).Replace("</", "<\\/"));
                writer.WriteLine("</script>");
            }
            foreach (string script in this.initScripts)
            {
                writer.WriteLine("<script>" + script + "</script>");
            }
            writer.WriteLine("</body></html>");
        }

        /// <summary>
        /// The error of a partial refresh, in the block the page's script reads.
        /// </summary>
        public static void PrepareAsyncPageErrorBlock(StringBuilder output, string error)
        {
            output.Append("<div class=\"ErrorBlock\">").Append(error).Append("</div>");
        }

        /// <summary>
        /// Writes a value as HTML: rows (a data source's first page, a table, a list of rows) as
        /// a table, a set of named values as a list of names and values, anything else as text.
        /// </summary>
        public static void WriteValue(HtmlTextWriter writer, object value)
        {
            // Null and DBNull write nothing, not even an empty element.
            if (value == null || value is DBNull)
                return;
            // Scalars become encoded text through Convert.ToString, so numbers and dates follow
            // the current culture; decimal, DateTime and enums are named because IsPrimitive is
            // false for them, and string must be caught before the IEnumerable branch because a
            // string enumerates its chars.
            if (value is string || value.GetType().IsPrimitive || value is decimal || value is DateTime || value is Enum)
            {
                writer.WriteEncodedText(Convert.ToString(value));
                return;
            }
            // Shows the item count, then sends GetItemList(0, Settings.DefaultRowCount) back
            // through WriteValue, so whatever shape that returns is handled by the branches below.
            if (value is IPagerDataSource dataSource)
            {
                writer.Write("<p class=\"ItemCount\">");
                writer.WriteEncodedText(dataSource.GetItemCount().ToString());
                writer.Write("</p>");
                WriteValue(writer, dataSource.GetItemList(0, Settings.DefaultRowCount));
                return;
            }
            if (value is _ScriptDbItemList itemList)
            {
                // Null fields or rows count as empty; each row must be an object[], or the Cast
                // throws once the table is written.
                WriteTable(writer, itemList.fields ?? new string[0], (itemList.rows ?? new object[0]).Cast<object[]>());
                return;
            }
            if (value is DataTable table)
            {
                string[] fields = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                WriteTable(writer, fields, table.Rows.Cast<DataRow>().Select(r => r.ItemArray));
                return;
            }
            // Checked before IDictionary and IEnumerable, so a HashObjectList becomes one table
            // rather than a list of rows.
            if (value is IEnumerable<IHashObject> rows)
            {
                var list = rows.ToList();
                // Columns are the union of all rows' keys, compared ignoring case and keeping the
                // first spelling seen: rows with keys Id, Name and id, Qty give Id, Name, Qty;
                // every row is then read by every column.
                string[] fields = list.SelectMany(r => r.Keys).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                WriteTable(writer, fields, list.Select(r => fields.Select(f => r[f]).ToArray()));
                return;
            }
            // Must come before IEnumerable, since a dictionary also enumerates, as key-value
            // pairs.
            if (value is IDictionary<string, object> values)
            {
                WriteNamedValues(writer, values);
                return;
            }
            if (value is IEnumerable items)
            {
                writer.Write("<ul>");
                foreach (object item in items)
                {
                    writer.Write("<li>");
                    WriteValue(writer, item);
                    writer.Write("</li>");
                }
                writer.WriteLine("</ul>");
                return;
            }
            // Any other object is shown as its properties by name; a getter that throws is left
            // out instead of failing the page.
            var properties = new Dictionary<string, object>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value))
            {
                try
                {
                    properties[property.Name] = property.GetValue(value);
                }
                catch (Exception)
                {
                }
            }
            WriteNamedValues(writer, properties);
        }

        private static void WriteNamedValues(HtmlTextWriter writer, IDictionary<string, object> values)
        {
            writer.Write("<dl>");
            foreach (var pair in values)
            {
                writer.Write("<dt>");
                writer.WriteEncodedText(pair.Key);
                writer.Write("</dt><dd>");
                // Collections inside a named value are written as JSON text rather than nested
                // tables or lists; strings are excluded because they are enumerable too.
                if (pair.Value is IEnumerable && !(pair.Value is string))
                    writer.WriteEncodedText(ToJson(pair.Value));
                else
                    WriteValue(writer, pair.Value);
                writer.Write("</dd>");
            }
            writer.WriteLine("</dl>");
        }

        /// <summary>
        /// Cells follow each row's own order and length; nothing matches a row's length to the
        /// header count.
        /// </summary>
        private static void WriteTable(HtmlTextWriter writer, string[] fields, IEnumerable<object[]> rows)
        {
            writer.Write("<table><thead><tr>");
            foreach (string field in fields)
            {
                writer.Write("<th>");
                writer.WriteEncodedText(field);
                writer.Write("</th>");
            }
            writer.WriteLine("</tr></thead><tbody>");
            foreach (object[] row in rows)
            {
                writer.Write("<tr>");
                foreach (object cell in row)
                {
                    writer.Write("<td>");
                    // Null and DBNull give an empty cell, so the following cells keep their
                    // columns.
                    writer.WriteEncodedText(cell == null || cell is DBNull ? "" : Convert.ToString(cell));
                    writer.Write("</td>");
                }
                writer.WriteLine("</tr>");
            }
            writer.WriteLine("</tbody></table>");
        }

        private static string ToJson(object value)
        {
            try
            {
                // Looping references are dropped instead of throwing; any other serialization
                // failure falls back to the value's Convert.ToString text.
                return JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            }
            catch (Exception)
            {
                return Convert.ToString(value);
            }
        }
    }
}
