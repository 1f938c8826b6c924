/*
 * Streams a stored attachment chosen by the id query value. It reads FileData and FileType from
 * Ac_Sys_Attachment and answers 404 when no row matches. Otherwise it sends the bytes with
 * FileType as Content-Type and ends the response.
 */
using Ac.Model.System;
using Galbenia.Web.Script.Controllers;
using System;

namespace Ac.Web.Ui.Pages.Sys
{
    public class ShowImage : BinaryContent
    {
        public override void Initialize()
        {
            base.Initialize();

            var Id = (string)this.Request.Query["id"];

            Ac_Sys_Attachment_Db Ac_Sys_Attachment = DbManger.Ado.SqlQuerySingle<Ac_Sys_Attachment_Db>("select top 1 FileData,FileType FROM Ac_Sys_Attachment WHERE Id = @id", new { id = Id });

            if (Ac_Sys_Attachment == null)
            {
                this.Response.StatusCode = 404;
                base.End();
                return;
            }

            this.Response.ContentType = Ac_Sys_Attachment.FileType;

            this.Response.Body.WriteAsync(Ac_Sys_Attachment.FileData, 0, Ac_Sys_Attachment.FileData.Length).GetAwaiter().GetResult();

            base.End();
        }
    }
}
