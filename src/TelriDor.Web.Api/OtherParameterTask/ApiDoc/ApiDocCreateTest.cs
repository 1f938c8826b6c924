/*
 * Builds an Excel workbook that documents API calls. For each call, the public properties of a
 * request type are walked by reflection into a flat list of rows, with XML doc summaries as
 * descriptions, and each call becomes one sheet. Create sets up the call description, GetApiInfo
 * fills its Request and Response arrays through GetClassInfo, and CreateTemplate lays the arrays
 * out with BuildExcelContent and writes the file. GetClassInfo recurses into the element types of
 * collection properties and marks each nested block with a start row and an end row. It uses the
 * shared _expandingTypes set so that a type already open in the current chain is not entered
 * again.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using Namotion.Reflection;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TelriDor.Web.Api.OtherParameterTask.ApiDoc
{
    /// <summary>
    /// 接口文档生成测试
    /// </summary>
    public class ApiDocCreateTest
    {
        // Types whose members are being listed in the current chain of nested calls.
        private readonly HashSet<Type> _expandingTypes = new HashSet<Type>();
        /// <summary>
        /// Documents one call with a reflected request type and a single plain response row, then
        /// writes it to a new workbook.
        /// </summary>
        public void Create()
        {
            InterfaceDto interfaceDto1 = GetApiInfo<SavePtypeInput>(new InterfaceDto
            {
                Description = "商品",
                Method = "FxApi.PtypeInvoker.saveptype"
            }, new ApiInofDto
            {
                Name = "Boolean",
                Description = "true:成功 false:失败"
            });
            List<InterfaceDto> interfaceDtos = new List<InterfaceDto>
            {
                    interfaceDto1
            };
            // The seconds-level timestamp gives each run its own file name, since CreateTemplate
            // opens the path with FileMode.Create and would replace an existing file.
            string filePath = @"C:\Users\docwriter\Desktop\api接口文档\API_接口文档" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx";
            CreateTemplate(filePath, interfaceDtos);
        }
        /// <summary>
        /// Reflects both types and fills the passed object in place, so the returned instance is
        /// the caller's own.
        /// </summary>
        public InterfaceDto GetApiInfo<Trequest, Tresponse>(InterfaceDto apiInfo)
        {
            apiInfo.Request = GetClassInfo(typeof(Trequest));
            apiInfo.Response = GetClassInfo(typeof(Tresponse));
            return apiInfo;
        }
        /// <summary>
        /// For a simple response the given row becomes the whole Response array, so
        /// BuildExcelContent prints only its name on the block's title row and writes no table.
        /// </summary>
        public InterfaceDto GetApiInfo<Trequest>(InterfaceDto apiInfo, ApiInofDto response)
        {
            apiInfo.Request = GetClassInfo(typeof(Trequest));
            apiInfo.Response = new ApiInofDto[] { response };
            return apiInfo;
        }
        /// <summary>
        /// 获取对象描述
        /// </summary>
        /// <param name="type">属性类型</param>
        /// <param name="isNextLevel">是否为下级对象</param>
        /// <param name="indentLevel">缩进层级</param>
        /// <returns></returns>
        public ApiInofDto[] GetClassInfo(Type type, bool isNextLevel = false, int indentLevel = 0)
        {
            // The result is a header row for the type, then one row per public property; an
            // expanded property is followed by its type's rows and then an end row. Example: at
            // indentLevel 0 the header has no indent and properties get two spaces. A nested
            // type's header also gets two spaces, its properties four, and its end row two again.
            List<ApiInofDto> apiInofDtos = new List<ApiInofDto>();
            // The type is registered before its properties are walked, so a property leading back
            // to it at any depth is not expanded. It is removed again before returning, so other
            // branches can still expand it.
            _expandingTypes.Add(type);
            string indent = new string(' ', indentLevel * 2);
            ApiInofDto apiInofDto = new ApiInofDto
            {
                Description = type.GetXmlDocsSummary(),
                Name = indent + type.Name + "（开始）",
                TypeName = "class"
            };
            apiInofDtos.Add(apiInofDto);
            //新增缩进层级
            string newIndent = new string(' ', ((indentLevel + 1) * 2));
            PropertyInfo[] properties = type.GetProperties();
            foreach (var item in properties)
            {
                ApiInofDto apiInofDto1 = new ApiInofDto
                {
                    Name = newIndent + item.Name,
                    Description = item.GetXmlDocsSummary(),
                    TypeName = GetFriendlyTypeName(item.PropertyType),
                    Required = ""
                };
                apiInofDtos.Add(apiInofDto1);
                Type nestedType = GetNestedType(item.PropertyType);
                // System types, value types and enums are not expanded, which stops recursion into
                // framework types; a type already being expanded in the current chain is not
                // expanded again.
                if (nestedType != null && !IsSystemType(nestedType) && !_expandingTypes.Contains(nestedType))
                {
                    // 缩进层级加1
                    ApiInofDto[] apiInofDtoNexts = GetClassInfo(nestedType, true, indentLevel + 1);
                    apiInofDtos.AddRange(apiInofDtoNexts);
                    // The end row carries the property name rather than the type name, matching
                    // the property row above it, and has no TypeName.
                    ApiInofDto apiInofDto3 = new ApiInofDto
                    {
                        Name = newIndent + item.Name + "（结束）",
                        Description = string.Empty,
                    };
                    apiInofDtos.Add(apiInofDto3);
                }
            }
            _expandingTypes.Remove(type);
            return apiInofDtos.ToArray();
        }
        /// <summary>
        /// 获取友好的类型名称（处理数组、泛型等）
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetFriendlyTypeName(Type type)
        {
            // Examples: int? gives "Int32?", string[] gives "String[]", and List<OrderItem> gives
            // "List<OrderItem>".
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return type.GetGenericArguments()[0].Name + "?";
            }
            if (type.IsArray)
            {
                return type.GetElementType().Name + "[]";
            }
            if (type.IsGenericType)
            {
                // The arity suffix after the backtick is dropped; Dictionary<string,int> gives
                // "Dictionary<String,Int32>".
                return type.Name.Split('`')[0] + "<" + string.Join(",", type.GetGenericArguments().Select(t => t.Name)) + ">";
            }
            return type.Name;
        }
        /// <summary>
        /// 获取嵌套类型（如 List&lt;OrderItem&gt; →  OrderItem）
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private Type GetNestedType(Type type)
        {
            // Only arrays and generics can yield a type; a plain class property returns null, so
            // it is listed but never expanded.
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType)
            {
                // 泛型类型（如 Dictionary&lt;,&gt;）
                var genericDef = type.GetGenericTypeDefinition();
                // List<T>, and the open IEnumerable<T> definition itself, give T.
                if (genericDef == typeof(List<>) || typeof(IEnumerable<>).IsAssignableFrom(genericDef))
                {
                    return type.GetGenericArguments()[0];
                }
                // For dictionaries the value type is expanded, not the key type.
                if (genericDef == typeof(Dictionary<,>))
                {
                    return type.GetGenericArguments()[1]; // Value 类型
                }
                // Any other two-argument generic also gives its second argument; Nullable<T> and
                // other one-argument generics fall through to null.
                if (type.GetGenericArguments().Length == 2)
                {
                    // 假设是类似 &lt;TKey, TValue&gt; 的类型，取第二个参数
                    return type.GetGenericArguments()[1];
                }
            }
            return null;
        }
        /// <summary>
        /// 判断是否为系统类型（避免递归）
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool IsSystemType(Type type)
        {
            // Some types have a null Namespace, and the == true check turns that case into false.
            // The prefix matches every System.* namespace, and value types (which include enums)
            // are never expanded.
            return type.Namespace?.StartsWith("System") == true ||
                    type.IsValueType ||
                    type.IsEnum;
        }
        /// <summary>
        /// 获取类对象的描述
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void GetClassInfoTest<T>()
        {
            Type type = typeof(T);
            //获取类的描述
            string xmlDocsSummary = type.GetXmlDocsSummary();
            PropertyInfo[] properties = type.GetProperties();
            foreach (var item in properties)
            {
            }
        }
        public void CreateTemplate(string path, List<InterfaceDto> list)
        {
            IWorkbook workbook = new XSSFWorkbook();
            ICellStyle cellstyle = workbook.CreateCellStyle();
            IFont font = workbook.CreateFont();
            font.Color = NPOI.HSSF.Util.HSSFColor.Blue.Index;
            cellstyle.SetFont(font);// 设置字体样式
            //创建sheet
            foreach (var item in list)
            {
                // Sheets are named by Description, so calls written to one workbook need different
                // descriptions.
                ISheet worksheet = workbook.CreateSheet(item.Description);
                IRow row0 = worksheet.CreateRow(0);//行一
                row0.CreateCell(0).SetCellValue(item.Description);
                worksheet.CreateRow(1);
                IRow row2 = worksheet.CreateRow(2);//行二
                row2.CreateCell(0).SetCellValue("接口注册method:");
                row2.CreateCell(1).SetCellValue(item.Method);
                worksheet.CreateRow(3);
                worksheet.CreateRow(4);//行四
                // Rows 0 to 4 hold the title, a blank row, the method and two blank rows, so
                // parameter blocks start at row 5.
                int line = 5;
                if (item.Request != null)
                {
                    BuildExcelContent(item, worksheet, line, item.Request, "request");
                    // A request block uses Length + 1 rows (title, header, then Length − 1
                    // entries), so adding Length + 2 leaves one blank row. Example: with 4 rows,
                    // request fills rows 5–9, row 10 stays empty, and response starts at 11.
                    line = line + item.Request.Length + 2;
                }
                if (item.Response != null)
                {
                    BuildExcelContent(item, worksheet, line, item.Response, "response");
                }
                // 设置列宽
                worksheet.SetColumnWidth(0, 2048 * 3);
                // Widths are in 1/256 of a character, so 2048 is eight characters: column 1 gets
                // 40 and column 4 gets 60.
                worksheet.SetColumnWidth(1, 2048 * 5);
                worksheet.SetColumnWidth(2, 2048 * 3.75);
                worksheet.SetColumnWidth(3, 2048 * 2);
                worksheet.SetColumnWidth(4, 2048 * 7.5);
            }
            // 写入文件
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs, false);
            }
        }
        /// <summary>
        /// A null or empty array writes nothing. Otherwise array[0] supplies the block's name,
        /// which is GetClassInfo's header row or the single response row. The remaining entries
        /// become a table in columns 1–4.
        /// </summary>
        public void BuildExcelContent(InterfaceDto index, ISheet sheet, int lineIndex, ApiInofDto[] array, string title)
        {
            if (array == null || array.Length == 0)
            {
                return;
            }
            IRow rowt = sheet.CreateRow(lineIndex);
            rowt.CreateCell(0).SetCellValue("业务参数(" + title + "):");
            rowt.CreateCell(1).SetCellValue(array[0].Name);
            lineIndex++;
            // The column header is written only when entries follow the name row, so a one-row
            // array ends after its title.
            if (array.Length > 1)
            {
                IRow rowt3 = sheet.CreateRow(lineIndex);
                rowt3.CreateCell(1).SetCellValue("名称");
                rowt3.CreateCell(2).SetCellValue("类型");
                rowt3.CreateCell(3).SetCellValue("是否必填");
                rowt3.CreateCell(4).SetCellValue("描述");
                lineIndex++;
            }
            for (int k = 1; k < array.Length; k++)
            {
                ApiInofDto paramInfo = array[k];
                IRow row2 = sheet.CreateRow(lineIndex);
                row2.CreateCell(1).SetCellValue(paramInfo.Name);
                row2.CreateCell(2).SetCellValue(paramInfo.TypeName);
                row2.CreateCell(3).SetCellValue(paramInfo.Required);
                row2.CreateCell(4).SetCellValue(paramInfo.Description);
                lineIndex++;
            }
        }
    }
    /// <summary>
    /// One output row: name with leading spaces for nesting, a type label ("class" for headers), a
    /// required mark and a description.
    /// </summary>
    public class ApiInofDto
    {
        public string Name { get; set; }//名称
        public string TypeName { get; set; }
        public string Description { get; set; }
        public string Required { get; set; }

    }
    /// <summary>
    /// One documented call, written as one sheet.
    /// </summary>
    public class InterfaceDto
    {
        public int[] TestPro { get; set; }
        public string Description { get; set; }//描述
        public string Method { get; set; }//接口注册方法
        public ApiInofDto[] Request { get; set; }//请求参数
        public bool RequestIsArray { get; set; }//请求参数是否一个列表
        public ApiInofDto[] Response { get; set; }//响应参数
        public bool ResponseIsArray { get; set; }//响应参数是否一个列表
    }
}
