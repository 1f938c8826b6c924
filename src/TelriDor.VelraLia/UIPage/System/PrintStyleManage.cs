/*
 * Serves a page whose web methods manage bill print styles and a single receipt print image,
 * reading and writing SQL tables through an IDbContext from the IoC container. The image is kept
 * in the Wlt_Sys_SysData row whose CfgName is 'AppPrintImage': CfgValue holds the file name and
 * ImageValue holds the bytes. Upload writes the file to disk and to that row, and
 * GetBluetoothPrintImage rebuilds the disk file from the row when it is missing. Style rows in
 * Wlt_Print_Style are listed, read, inserted or edited after a name check, deleted, or reset from
 * Wlt_Print_StyleModel. Most web methods log exceptions and return a default or a serialized
 * WebResResult whose ErrorCode is set to 0 only on success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using JalviTec.ORM;
using Newtonsoft.Json;
using TelriDor.VelraLia.UIPage.Other;
using TelriDor.VelraLia.Dto.Input.System;
using TelriDor.VelraLia.Dto.Output.System;
using TelriDor.VelraLia.Dto.Model;

namespace TelriDor.VelraLia.UIPage.System
{
    public class PrintStyleManage : Page
    {
        /// <summary>
        /// Resolved in the constructor; every catch block in the class writes to it, so it must be
        /// set before any web method runs.
        /// </summary>
        public ILogger _logger { get; set; }

        public PrintStyleManage()
        {
            _logger = IocInstance.Resolve<ILogger>();
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            // Runs the base setup first, then the sqlite setup, then the font copy; because the
            // font copy rethrows, a failure there makes Initialize itself fail.
            base.Initialize();
            Other.InitS3DB initData = new Other.InitS3DB();
            initData.InitS3DBWeb();//初始化自定义数据库sqlite
            // Runs on every initialization, but files are only copied when the fonts folder does
            // not exist yet.
            WriteFontsDataToFxVelraLiaPath();
        }

        /// <summary>
        /// 获取小票打印图片
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBluetoothPrintImage(int id = 0)
        {
            // Returned when no image is configured and also when an exception is caught before the
            // path is built, so the caller sees the same empty string in both cases.
            string imgPath = "";
            try
            {
                string cfgValue = "";
                byte[] imageValue = new byte[] { 0x01 };//必须赋值，如果不赋值下面dt报错(空引用异常)
                //获取服务主机是否缓存了打印图片
                string selSql = string.Format(@"SELECT CfgValue,ImageValue FROM dbo.Wlt_Sys_SysData WHERE Deleted=0 AND CfgName ='{0}'", "AppPrintImage");
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // When no row matches, dt is null and cfgValue stays empty, which leads to the
                    // early return below.
                    var dt = db.SelectFirstRow(selSql);
                    if (dt != null)
                    {
                        cfgValue = dt.GetValue<string>("cfgvalue");//获取图片名称
                        imageValue = dt.GetValue<byte[]>("imagevalue");//获取图片二进制
                    }
                }
                // A cleared image also lands here, because DeleteBluetoothPrintImage sets CfgValue
                // to an empty string.
                if (cfgValue.IsNullOrWhiteSpace())
                {
                    return "";
                }
                string parPath = "/FxVelraLia/UserData/BluetoothPrintImage";//父目录
                // The cache folder must exist before File.Create below can write into it.
                CreateDir("~" + parPath, false);

                // CfgValue holds only the generated file name set by the upload, so it is appended
                // to the fixed parent folder to get the physical path.
                string savePath = GetPath("~" + parPath + "/" + cfgValue);//图片保存路径
                // The disk copy works as a cache: an existing file is reused without comparing it
                // to the stored bytes, and because each upload gets a new timestamped name, a new
                // image produces a new file rather than overwriting an old one.
                if (!File.Exists(savePath))
                {
                    //图片文件不存在则写入缓存
                    using (FileStream fs = File.Create(savePath))
                    {
                        fs.Write(imageValue, 0, imageValue.Length);
                        fs.Close();
                    }
                }
                // The physical path from GetPath is only used for writing; the caller gets the
                // "."-prefixed web-relative form.
                imgPath = "." + parPath + "/" + cfgValue;
            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so imgPath keeps whatever value it
                // had, which is the empty string unless the failure came after the path was built.
                _logger.Error($"获取蓝牙小票打印图片失败", ex);
            }
            return imgPath;
        }

        /// <summary>
        /// 删除小票打印图片
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public string DeleteBluetoothPrintImage(int id = 0)
        {
            WebResResult res = new WebResResult();
            // The failure message is preset and only replaced when the UPDATE affects at least one
            // row.
            res.Error = "删除失败!";

            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The config row is emptied rather than deleted, so a later upload's UPDATE
                    // can still find it; the cached file on disk is not removed here.
                    string delSql = string.Format(@"UPDATE dbo.Wlt_Sys_SysData SET CfgValue = '', ImageValue = NULL WHERE Deleted=0 AND CfgName ='{0}'", "AppPrintImage");
                    // Zero affected rows, meaning no 'AppPrintImage' row with Deleted=0 exists,
                    // leaves the failure message in place.
                    if (db.Execute(delSql) > 0)
                    {
                        res.ErrorCode = 0;
                        res.Error = "删除成功!";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("删除打印图片失败", ex);
            }

            return JsonConvert.SerializeObject(res);
        }

        /// <summary>
        /// 上传小票打印图片
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public string UploadBluetoothPrintImage(int id = 0)
        {
            WebResResult res = new WebResResult();
            res.Error = "上传失败!";

            try
            {
                // Only the first posted file is used; a request with no file makes this indexer
                // throw, and the catch below returns that message in res.Error.
                HttpPostedFile hpfBase = HttpContext.Current.Request.Files[0];
                int size = hpfBase.ContentLength;
                // Throws for an empty file or one over the size limit; the catch at the end turns
                // the exception message into res.Error for the client.
                CheckFileSize(size);
                string fileName = Path.GetFileName(hpfBase.FileName);
                // The extension includes the dot and is taken from the last dot, e.g.
                // "logo.final.PNG" gives ".PNG", which is lowercased to ".png" below and accepted.
                string extensionType = fileName.Substring(fileName.LastIndexOf("."));
                string[] arrImgExt = new string[] { ".bmp", ".jpg", ".png", ".gif", ".jpeg" };//可上传的文件类型
                // The comparison is case-insensitive only because of ToLower; the original file
                // name keeps its casing in the saved name.
                if (!arrImgExt.Contains(extensionType.ToLower()))
                {
                    res.Error = "请上传JPG、PNG、GIF、BMP格式文件";
                    return JsonConvert.SerializeObject(res);
                }
                string parPath = "/FxVelraLia/UserData/BluetoothPrintImage";//父目录
                CreateDir("~" + parPath, false);

                // The millisecond timestamp prefix, in the form yyyyMMddHHmmssfff_name, keeps
                // repeated uploads of the same file name as separate files.
                var savePath = $"{DateTime.Now:yyyyMMddHHmmssfff}_{fileName}";//图片保存名
                // The disk file is written before the database update, so if the UPDATE later
                // affects no row the file stays on disk while the response reports failure.
                hpfBase.SaveAs(GetPath("~" + parPath + "/" + savePath));
                //将图片以二进制方式存入数据库
                byte[] imageValue;
                // The same upload is read a second time to get the bytes for ImageValue, which
                // GetBluetoothPrintImage uses to rebuild the file on another host or after the
                // file is lost.
                using (var inputStream = hpfBase.InputStream)
                {
                    // The buffer is sized to the whole stream and filled with a single Read call.
                    imageValue = new byte[inputStream.Length];
                    inputStream.Read(imageValue, 0, (int)inputStream.Length);
                }

                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // FileName and ImageValue are bound as parameters; the UPDATE never inserts,
                    // so the 'AppPrintImage' row must already exist for the upload to succeed.
                    string updSql = string.Format(@"UPDATE dbo.Wlt_Sys_SysData SET CfgValue = @FileName, ImageValue = @ImageValue WHERE Deleted=0 AND CfgName ='{0}' ", "AppPrintImage");
                    // Only the generated name is stored in CfgValue, not a path, matching how
                    // GetBluetoothPrintImage rebuilds the path from the fixed parent folder.
                    if (db.Execute(updSql, new { FileName = savePath, ImageValue = imageValue }) > 0)
                    {
                        res.ErrorCode = 0;
                        res.Error = "上传成功!";
                        // Returns the same "./FxVelraLia/UserData/BluetoothPrintImage/<name>"
                        // form as GetBluetoothPrintImage.
                        res.Data = "." + parPath + "/" + savePath;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the raw exception message is passed back to the client
                // here, including the size-check messages.
                res.Error = ex.Message;
                _logger.Error("上传打印图片失败", ex);
            }

            return JsonConvert.SerializeObject(res);
        }

        /// <summary>
        /// 获取打印单据类型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetPrintBillTypeTeam(int id = 0)
        {
            // The dto is serialized even on failure, so the client may receive null or partly
            // filled lists.
            BluetoothPrintBillTypeTeamOutputDto dto = new BluetoothPrintBillTypeTeamOutputDto();
            try
            {
                List<BillTypeTeamModel> list = new List<BillTypeTeamModel>();
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Each team row carries a comma-separated BillTypes string, which is expanded
                    // into child bill types below.
                    list = db.Query<BillTypeTeamModel>("SELECT a.ClassID,a.ClassName,a.BillTypes FROM dbo.Wlt_Print_BillTypeTeam a ORDER BY a.SysID").ToList();
                    // Only papers that are not deleted are offered, in SysID order.
                    dto.paperList = db.Query<PrintPaperModel>("SELECT a.PaperID,a.PaperName FROM dbo.Wlt_Print_Paper a WHERE a.Deleted = 0 ORDER BY a.SysID").ToList();
                }

                if (list != null && list.Count > 0)
                {
                    // Issues one extra query per team; e.g. BillTypes "A,B" splits into ["A","B"],
                    // which QueryBillTypeGroup matches against Wlt_Sys_BillName.BillType.
                    list.ForEach(x =>
                    {
                        x.Children = QueryBillTypeGroup(x.BillTypes.Split(',')); //查询有权限的单据类型
                    });
                }

                // Wraps all teams under a single expanded root node with value "Top", giving the
                // client a tree of root, teams and bill types.
                dto.billList = new List<object>()
                {
                    new
                    {
                        label = "单据列表",
                        value = "Top",
                        expanded = true,
                        children = list  //查询有权限的单据类型
                    }
                };
            }
            catch (Exception ex)
            {
                _logger.Error($"获取打印单据类型失败", ex);
            }

            return JsonConvert.SerializeObject(dto);
        }

        /// <summary>
        /// 查询单据类型分组
        /// </summary>
        /// <param name="BillType"></param>
        public List<BillTypeGroupModel> QueryBillTypeGroup(string[] BillType)
        {
            // Returned empty when the query fails, because the exception is only logged.
            List<BillTypeGroupModel> list = new List<BillTypeGroupModel>();
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The whole string array is bound to the single @BillType parameter of the IN
                    // clause; the results keep Wlt_Sys_BillName SysID order.
                    list = db.Query<BillTypeGroupModel>("SELECT a.BillTypeID,a.BillType,a.BillName FROM dbo.Wlt_Sys_BillName a WHERE a.BillType IN @BillType ORDER BY a.SysID", new { BillType }).ToList();
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"获取单据类型失败", ex);
            }

            return list;
        }

        /// <summary>
        /// 切换单据类型获取打印样式数据
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="paperID"></param>
        [WebMethod]
        public List<PrintStyleListModel> GetPrintStyleList(string billType, string paperID)
        {
            // Left empty when the query throws, because the exception is only logged.
            List<PrintStyleListModel> list = new List<PrintStyleListModel>();
            try
            {
                // The inner join drops styles whose paper row is deleted or missing, so they never
                // appear in this list even though the style row exists.
                var sql = @" SELECT a.SysID,a.SysRow,a.StyleID,a.StyleName,a.BillType,a.PaperID FROM dbo.Wlt_Print_Style a 
                                INNER JOIN dbo.Wlt_Print_Paper b ON b.PaperID = a.PaperID AND b.Deleted = 0
                                WHERE a.BillType = @BillType AND a.PaperID = @PaperID ORDER BY a.SysID ";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    list = db.Query<PrintStyleListModel>(sql, new { billType, paperID }).ToList();
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"获取打印样式列表", ex);
            }
            return list;
        }

        /// <summary>
        /// 获取指定打印样式
        /// </summary>
        /// <param name="sysID"></param>
        [WebMethod]
        public PrintStyleModel GetPrintStyleById(int sysID)
        {
            // Replaced by whatever QueryFirstOrDefault returns; the new empty model is only kept
            // when the query throws.
            PrintStyleModel map = new PrintStyleModel();
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(" SELECT a.SysID,a.SysRow,a.StyleID,a.StyleName,a.BillType,a.PaperID,a.LineSpacing,a.Padding, ");
                strSql.AppendLine(" a.TopMargin,a.BottomMargin,a.PrintTable,a.PrintCombination,a.BodyFixedRows,a.StyleJson ");
                strSql.AppendLine(" FROM dbo.Wlt_Print_Style a  ");
                strSql.AppendLine(" WHERE a.SysID = @SysID ORDER BY a.SysID ");
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    map = db.QueryFirstOrDefault<PrintStyleModel>(strSql.ToString(), new { SysID = sysID });
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"获取指定打印样式失败", ex);
            }
            return map;
        }

        /// <summary>
        /// 删除指定打印样式
        /// </summary>
        /// <param name="sysID"></param>
        [WebMethod]
        public string DeletePrintStyleById(int sysID)
        {
            WebResResult res = new WebResResult();
            res.Error = "删除失败!";

            try
            {
                // Rows with SysRow equal to 1 can never be removed here; asking for one affects
                // zero rows and returns the failure message.
                var sql = " DELETE dbo.Wlt_Print_Style WHERE SysID =@SysID AND SysRow<>1; ";
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    if (db.Execute(sql, new { SysID = sysID }) > 0)
                    {
                        res.ErrorCode = 0;
                        res.Error = "删除成功!";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("删除指定打印样式失败", ex);
            }

            return JsonConvert.SerializeObject(res);
        }

        /// <summary>
        /// 获取指定打印样式字段
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="printTypeID"></param>
        [WebMethod]
        public PrintStyleOfBillFieldModel GetPrintStyleOfBillField(string billType, string printTypeID)
        {
            PrintStyleOfBillFieldModel map = new PrintStyleOfBillFieldModel();
            try
            {
                // The paper is looked up first because its Width is injected into every field row
                // as the Length column.
                Print_PaperModel paperData = GetPrintPaperDataById(printTypeID);//查询指定纸张类型
                List<BillFieldModel> data = new List<BillFieldModel>();

                StringBuilder strSql = new StringBuilder();
                // The same @Length value, cast to DECIMAL(18,0), appears on every row, and the
                // flag columns are cast to BIT so they map to boolean properties.
                strSql.AppendLine(" SELECT CAST(@Length AS DECIMAL(18,0)) [Length],bField.FieldTeam,CAST(1 AS BIT) InnerRow,bField.BillType, ");
                strSql.AppendLine(" bField.FieldID,bField.FieldName,bField.FieldName FieldTitle,CAST(bField.SupportMultiple AS BIT) SupportMultiple,CAST(bField.BarCodeTag AS BIT) BarCodeTag, ");
                strSql.AppendLine(" CAST(bField.MoneyTag AS BIT) MoneyTag,bField.PrintType,sField.OnlyPrintTitle,bField.SupportPrintType,bField.SmallFontDefaultLength,bField.SmallFontMinLength, ");
                strSql.AppendLine(" bField.LargeFontDefaultLength,bField.LargeFontMinLength, ");
                strSql.AppendLine(" sField.Font,CAST(sField.Bold AS BIT) Bold,CAST(sField.Underline AS BIT) Underline,sField.Layout ");
                strSql.AppendLine(" FROM dbo.Wlt_Print_BillField bField ");
                // The inner join leaves out any bill field that has no matching field style row.
                strSql.AppendLine(" INNER JOIN dbo.Wlt_Print_FieldStyle sField ON bField.FieldStyleID = sField.FieldStyleID ");
                strSql.AppendLine(" WHERE bField.BillType  = @BillType ");
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    data = db.Query<BillFieldModel>(strSql.ToString(), new { BillType = billType, Length = paperData.Width }).ToList();
                }

                // Rows are split by an exact, case-sensitive FieldTeam match; a row whose
                // FieldTeam is none of Header, Body or Footer is dropped from the result.
                map.Header = data.Where(x => x.FieldTeam.Equals("Header")).ToList();//头部字段
                map.Body = data.Where(x => x.FieldTeam.Equals("Body")).ToList();//主体字段
                map.Footer = data.Where(x => x.FieldTeam.Equals("Footer")).ToList();//底部字段
                map.PaperOpt = paperData;
            }
            catch (Exception ex)
            {
                _logger.Error($"获取指定打印样式字段失败", ex);
            }

            return map;
        }

        /// <summary>
        /// 查询指定纸张类型
        /// </summary>
        /// <param name="PaperID"></param>
        /// <returns></returns>
        public Print_PaperModel GetPrintPaperDataById(string PaperID)
        {
            // Kept only when the query throws; otherwise replaced by the QueryFirstOrDefault
            // result.
            Print_PaperModel map = new Print_PaperModel();
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Width is aliased from WidthLength, and PaddingLeftRight is derived from PaperID:
                // 'Paper58' and 'Paper114' give 5, 'Paper80' gives 4, and any other paper gives 0.
                strSql.AppendLine(" SELECT a.PaperID,a.PaperName,a.WidthLength AS Width, CASE WHEN a.PaperID IN ('Paper58','Paper114') THEN 5 WHEN a.PaperID IN ('Paper80') THEN 4 ELSE 0 END PaddingLeftRight  ");
                strSql.AppendLine(" FROM dbo.Wlt_Print_Paper a WHERE Deleted = 0 AND a.PaperID = @PaperID ");

                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    map = db.QueryFirstOrDefault<Print_PaperModel>(strSql.ToString(), new { PaperID });
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"获取指定打印纸张类型失败", ex);
            }
            return map;
        }

        /// <summary>
        /// 将指定样式恢复为系统模板样式
        /// </summary>
        /// <param name="sysID"></param>
        [WebMethod]
        public string RestoreToPrintSystemTemplateStyleById(int sysID)
        {
            WebResResult res = new WebResResult();
            res.Error = "还原失败!";

            try
            {
                StringBuilder strSql = new StringBuilder();
                // Copies only the layout columns from the template; StyleName, StyleID, BillType
                // and PaperID stay as they are, UserModify is set to 1, and XiWaMaxTime is stamped
                // in style 120 form, yyyy-mm-dd hh:mi:ss.
                strSql.AppendLine(" UPDATE ps SET ps.LineSpacing = psm.LineSpacing,ps.Padding = psm.Padding,ps.TopMargin = psm.TopMargin, ");
                strSql.AppendLine(" ps.BottomMargin = psm.BottomMargin,ps.PrintTable = psm.PrintTable,ps.PrintCombination = psm.PrintCombination, ");
                strSql.AppendLine(" ps.BodyFixedRows = psm.BodyFixedRows,ps.StyleJson = psm.StyleJson,ps.UserModify = 1, ");
                strSql.AppendLine(" ps.XiWaMaxTime = CONVERT(VARCHAR(50),GETDATE(),120) ");
                strSql.AppendLine(" FROM dbo.Wlt_Print_Style ps  ");
                // The template is matched on both BillType and PaperID; a style with no template
                // for that pair is not updated and the failure message is returned.
                strSql.AppendLine(" INNER JOIN dbo.Wlt_Print_StyleModel psm ON psm.BillType = ps.BillType AND psm.PaperID = ps.PaperID ");
                strSql.AppendLine(" WHERE ps.SysID = @SysID ");

                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    if (db.Execute(strSql.ToString(), new { SysID = sysID }) > 0)
                    {
                        res.ErrorCode = 0;
                        res.Error = "还原成功!";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"将指定样式恢复为系统模板样式失败", ex);
            }

            return JsonConvert.SerializeObject(res);
        }

        /// <summary>
        /// 提交打印样式
        /// </summary>
        /// <param name="data"></param>
        [WebMethod]
        public string SubmitPrintStyle(PrintStyleInputDto data)
        {
            WebResResult res = new WebResResult();
            res.Error = "提交失败!";
            // A null input or a blank StyleJson returns the failure message without touching the
            // database.
            if (data == null || data.StyleJson.IsNullOrWhiteSpace())
            {
                return JsonConvert.SerializeObject(res);
            }

            try
            {
                // Names must be unique across all styles of every bill type and paper; this check
                // throws on database errors, and the catch below returns that message.
                if (IsExistPrintStyleName(data.Type, data.SysID, data.StyleName))
                {
                    res.Error = "样式名称已存在";
                    return JsonConvert.SerializeObject(res);
                }

                // These parameters are shared by both the edit and the insert branch; each branch
                // adds its own extra ones.
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@StyleName", data.StyleName);
                pars.Add("@LineSpacing", data.LineSpacing);
                pars.Add("@Padding", data.Padding);
                pars.Add("@TopMargin", data.TopMargin);
                pars.Add("@BottomMargin", data.BottomMargin);
                pars.Add("@PrintTable", data.PrintTable);
                pars.Add("@PrintCombination", data.PrintCombination);
                pars.Add("@StyleJson", data.StyleJson);
                pars.Add("@BodyFixedRows", data.BodyFixedRows);
                pars.Add("@Comment", data.Comment);

                StringBuilder strSql = new StringBuilder();
                // Only the exact string "edit" updates an existing row; any other Type, including
                // null, inserts a new style.
                if (data.Type == "edit")
                {
                    pars.Add("@SysID", data.SysID);

                    // An edit sets UserModify to 1 and refreshes XiWaMaxTime, but never changes
                    // BillType or PaperID.
                    strSql.AppendLine(" UPDATE dbo.Wlt_Print_Style SET UserModify=1,StyleName=@StyleName,LineSpacing=@LineSpacing,Padding=@Padding,TopMargin=@TopMargin,BottomMargin=@BottomMargin,PrintTable=@PrintTable, ");
                    strSql.AppendLine(" PrintCombination=@PrintCombination,StyleJson=@StyleJson,BodyFixedRows=@BodyFixedRows,XiWaMaxTime = CONVERT(VARCHAR(20),GETDATE(),120),Comment=@Comment ");
                    strSql.AppendLine(" WHERE SysID = @SysID ");
                }
                else
                {
                    // A fresh GUID in "N" format, 32 hex digits without hyphens, becomes the new
                    // StyleID.
                    pars.Add("@StyleID", Guid.NewGuid().ToString("N"));
                    pars.Add("@BillType", data.BillType);
                    pars.Add("@PaperID", data.PaperID);
                    pars.Add("@CreateLoginID", UserInfoSetting.UserTypeID);

                    strSql.AppendLine(" INSERT dbo.Wlt_Print_Style ");
                    strSql.AppendLine(" (StyleID,StyleName,BillType,PaperID,LineSpacing,Padding,TopMargin,BottomMargin,PrintTable,PrintCombination,BodyFixedRows,StyleJson,CreateLoginID,CreateTime,XiWaMaxTime,Comment) ");
                    strSql.AppendLine(" VALUES ");
                    strSql.AppendLine(" ( ");
                    strSql.AppendLine(" \t@StyleID,@StyleName,@BillType,@PaperID,@LineSpacing,@Padding,@TopMargin,@BottomMargin,@PrintTable,@PrintCombination, ");
                    // CreateTime and XiWaMaxTime both get the same current time, formatted with
                    // style 120.
                    strSql.AppendLine("     @BodyFixedRows,@StyleJson,@CreateLoginID,CONVERT(VARCHAR(20),GETDATE(),120),CONVERT(VARCHAR(20),GETDATE(),120),@Comment ");
                    strSql.AppendLine("  ) ");
                }

                var isOk = false;
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Success means at least one affected row, so an edit with a SysID that
                    // matches no row returns the failure message.
                    isOk = db.Execute(strSql.ToString(), pars) > 0;
                }
                if (isOk)
                {
                    res.ErrorCode = 0;
                    res.Error = "提交成功!";
                }
            }
            catch (Exception ex)
            {
                res.Error = ex.Message;
                _logger.Error($"提交打印样式失败", ex);
            }

            return JsonConvert.SerializeObject(res);
        }

        /// <summary>
        /// 验证打印样式名称是否存在
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="SysID"></param>
        /// <param name="StyleName"></param>
        public bool IsExistPrintStyleName(string Type, string SysID, string StyleName)
        {
            var exists = false;
            try
            {
                SqlDbParameters pars = new SqlDbParameters();
                pars.Add("@StyleName", StyleName);
                StringBuilder strSql = new StringBuilder();
                // Counts style rows whose name matches exactly, regardless of bill type or paper.
                strSql.Append(" SELECT COUNT(1) NumCount FROM dbo.Wlt_Print_Style WHERE StyleName = @StyleName ");

                // The style's own row is excluded only when editing with a non-blank SysID; when
                // adding, any row with the same name counts as a clash.
                if (SysID.IsNotNullOrWhiteSpace() && Type == "edit")
                {
                    strSql.Append(" AND SysID <> @SysID ");
                    pars.Add("@SysID", SysID);
                }

                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // A count above zero means another style already uses this name.
                    if (db.ExecuteScalar<int>(strSql.ToString(), pars) > 0)
                    {
                        exists = true;//已存在
                    }
                }

            }
            catch (Exception ex)
            {
                // Unlike most methods here, errors are wrapped and rethrown, so SubmitPrintStyle's
                // catch turns them into the response message.
                throw new Exception("验证打印样式名称失败, Error:" + ex);
            }

            return exists;
        }

        /// <summary>
        /// 检查上传的图片文件大小
        /// </summary>
        /// <param name="size"></param>
        private void CheckFileSize(int size)
        {
            // An empty upload is rejected before the size limit is checked.
            if (size == 0)
            {
                throw new Exception("上传的文件不存在或没有内容");
            }

            string maxSize = "300"; // 文件大小限制

            // The limit is in kilobytes: 1024 × 300 = 307200 bytes, so a 307200-byte file passes
            // and a 307201-byte file throws.
            if (size > (1024 * Convert.ToDecimal(maxSize)))
            {
                throw new Exception(string.Format("上传图片大小不能超过{0}Kb！", maxSize));
            }
        }


        /// <summary>
        /// 将Fonts数据写入到FxVelraLia路径
        /// </summary>
        public void WriteFontsDataToFxVelraLiaPath()
        {
            // These names are the suffixes of embedded resources and also the target file names
            // inside the fonts folder.
            string[] fileNames = new string[] {
            "iconfont.svg","ionicons.eot","ionicons.eot","ionicons.svg","ionicons.ttf","ionicons.woff"
            };//所有的文件名

            var fontsPath = GetPath("~/FxVelraLia/fonts");//指定目录路径

            try
            {
                // Copying happens only when the folder is missing, so a folder that exists but
                // lacks some files is not refilled.
                if (!Directory.Exists(fontsPath))
                {
                    Directory.CreateDirectory(fontsPath);
                    //当前项目的程序集
                    global::System.Reflection.Assembly thisExe = global::System.Reflection.Assembly.GetExecutingAssembly();
                    string manifestName = thisExe.GetName().Name;//获取项目文件的名称

                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        // The resource name is the assembly name followed by ".UIPage.H5.fonts."
                        // and the file name.
                        string resFile = manifestName + ".UIPage.H5.fonts." + fileNames[i];//组装资源路径
                        //创建一个缓冲区
                        using (var file = new BufferedStream(thisExe.GetManifestResourceStream(resFile)))
                        {
                            // The whole resource is read into memory and then written out in one
                            // call.
                            byte[] buffer = new byte[file.Length];//设置一个字节大小
                            file.Read(buffer, 0, (int)file.Length);//读取最大字节数

                            // File.Create overwrites any file with the same name in the fonts
                            // folder.
                            using (FileStream fs = File.Create(Path.Combine(fontsPath, fileNames[i])))//创建文件数据之流
                            {
                                fs.Write(buffer, 0, buffer.Length);//将缓冲区数据写入
                                fs.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"将Fonts数据写入到FxVelraLia路径失败", ex);
                // Logged and then rethrown, so Initialize fails instead of continuing without
                // fonts.
                throw;
            }
        }
        #region 文件相关
        /// <summary>
        /// 获取绝对路径
        /// </summary>
        /// <param name="virtualPath">虚拟路径</param>
        /// <returns>绝对路径</returns>
        public string GetPath(string virtualPath)
        {
            // Without an HTTP context, the slashes are turned into backslashes and the result is
            // combined with the application base directory instead of being mapped by the server.
            if (HttpContext.Current == null)
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, virtualPath.Replace("/", "\\"));
            }
            // MapPath resolves the "~" prefix against the web application root.
            return HttpContext.Current.Server.MapPath(virtualPath);
        }
        /// <summary>
        /// 创建路径
        /// </summary>
        /// <param name="dir">路径</param>
        /// <param name="isPhyPath">是否物理路径</param>
        public void CreateDir(string dir, bool isPhyPath = false)
        {
            // An empty path is ignored and no folder is created.
            if (dir.Length == 0) { return; }

            // Every call in this class passes false, so the path is always mapped through GetPath
            // first.
            dir = isPhyPath ? dir : GetPath(dir);
            if (!Directory.Exists(dir))
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(dir);
            }
        }
        #endregion
    }
}
