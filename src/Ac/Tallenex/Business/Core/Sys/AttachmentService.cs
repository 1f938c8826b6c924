/*
 * Binds the current user's not-yet-valid attachments of one business type to a business id and
 * marks them valid, and removes attachments by business id.
 */
using System;
using System.Linq;
using SqlSugar;

namespace Ac.Business.Core.Sys
{
    public class AttachmentService
    {
        public void Save(Ac.Model.System.AttachmentDto par)
        {
            
            if (par.IsOperateAttachment && par.FileBusinessId > 0)
            {
               
                // Every invalid row of this type uploaded by the current user is claimed at once,
                // so pending uploads from separate forms of the same type merge.
                DbManger.Updateable<Model.System.Ac_Sys_Attachment_Db>(p=>new Model.System.Ac_Sys_Attachment_Db { 
                
                    BusinessId=par.FileBusinessId,
                    IsValid=true
                
                }, p=>p.BusinessType==par.FileBusinessType 
                        &&p.IsValid==false 
                        &&p.UploadId==LoginUserInfo.UserID);
            }
            

        }

        public void DeleteRelated(params long[] businessIdArr)
        {
            // With no ids, the method returns before building a delete with an empty filter.
            if (businessIdArr == null || businessIdArr.Length == 0)
            {
                return;
            }
            DbManger.Deleteable<Model.System.Ac_Sys_Attachment_Db>(p => businessIdArr.Contains(p.BusinessId));
        }
    }

}
