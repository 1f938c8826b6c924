/*
 * Gives import pages a shared upload method. It rejects empty files and files over the size limit,
 * then parses the stream through ObjConvertNew into a match preview.
 */
using Ac.Core.Tools.Npoi;
using Ac.Model.System.ExcelNew;
using Ac.Model.System.Excel;

namespace System
{
    public abstract class ImportController : Galbenia.Web.Script.Page
    {
        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<MatchPreviewDto> UploadExcelFile(ExcelUploadDto par)
        {
            if (par.File.Length == 0) return ObjResult<MatchPreviewDto>.Error("上传的文件不存在或没有内容！");

            // The limit is 1024 * 1024 * 15 = 15,728,640 bytes, and anything larger is refused
            // before the file is opened.
            if (par.File.Length > 1024 * 1024 * 15) return ObjResult<MatchPreviewDto>.Error("上传的文件大小限制为15M！");

            ObjResult<MatchPreviewDto> result = null;
            //初始加载任然先用以前的接口，只要模板匹配得上就没问题
            using (var stream = par.File.OpenReadStream())
            {
                result = ObjConvertNew.GetExcelDynamicsImportData(stream);
            }

            return result;
        }
    }
}
