/*
 * A dialog page that adds or edits a BOM type. Initialize loads the type named by BomTypeId and
 * fills the dialog. Save passes the input to SaveBomType and turns validation exceptions into an
 * error result.
 */
using Galbenia.Web.Script;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [NeedLogin]
    public class BomTypeEdit : BOMPage<BomTypeEditPageParams>
    {
        private readonly IBomAppService _appService;
        public BomTypeEdit()
        {
            _appService = Resolve<IBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // A Type of 0 gives the add title ("新增"); any other value gives the edit title ("修改").
            Context["title"] = this.pageParams.Type == 0 ? "新增" : "修改"; //对话框的标题

            //获取数据
            var getBomtypeEditOutputDto = _appService.LoadBomType(this.pageParams.BomTypeId);
            if (this.pageParams.Type == 0)
            {
                // In add mode the loaded type becomes the parent. Loading type 5 gives
                // ParBomTypeId 5 and an empty FullName, so the form starts as a new child of type
                // 5.
                getBomtypeEditOutputDto.FullName = string.Empty; //编辑时不包括名称。获取时，全名为code+名称；
                getBomtypeEditOutputDto.ParBomTypeId = getBomtypeEditOutputDto.BomTypeId;
            }
            Context["DataSource"] = getBomtypeEditOutputDto;
            // Fills the type list shown in the dialog, using false for both of the service's
            // arguments.
            Context["BomTypeList"] = _appService.GetBomType(false,false);
        }

        [WebMethod]
        public BillResultOutput Save(BomTypeInputDto input)
        {
            try
            {
                return _appService.SaveBomType(input);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException e)
            {
                // Collects the errors of every invalid object into one list and returns them as a
                // result instead of throwing; only this validation exception type is caught.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
    }
}
