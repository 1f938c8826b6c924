/*
 * Uploads pictures whose bytes are stored in database tables. It is registered under the name
 * "PicToDatabase", so PictureManager.UpLoad resolves it when that storage type is configured.
 * Execute maps the DTOs to PictureEntity objects and then, inside one transaction, filters them by
 * name, gives each a storage TableID and saves the picture records through PictureDomainService.
 * It then saves the bytes through PictureStorageWithDBService. All these steps share one
 * connection and transaction, so any exception rolls back every write and returns an error that
 * carries the logged ID.
 */
using Galbenia.Dependency;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.PictureManager;
using AutoMapper;
using Galbenia.AutoMappers;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片上传
    /// </summary>
    [IocServiceNamed("PicToDatabase")]
    internal class PicUploadWithDBAppService : IPicUpLoad, ITransientDependency
    {
        private readonly IUserIdentifier userIdentifier;
        private readonly IDbContextFactory dbfactory;
        private readonly IIocManager iocManager;
        private readonly ILogger Logger;
        private readonly ICreateMapper mapper;
        public PicUploadWithDBAppService(IIocManager ioc, IUserIdentifier userIdentifier, IDbContextFactory factory, ILogger logger, ICreateMapper mapper)
        {
            this.userIdentifier = userIdentifier;
            this.dbfactory = factory;
            this.iocManager = ioc;
            Logger = logger;
            this.mapper = mapper;
        }

        public ResultOutput<PictureResultSet> Execute(List<PictureDto> dtos)
        {
            var output = new ResultOutput<PictureResultSet>
            {
                ResultData = new PictureResultSet
                {
                    PicIDs = new List<long>()
                }
            };

            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<PictureDto, PictureEntity>();
            });
            var mapper = config.CreateMapper();
            var picEntitys = mapper.Map<List<PictureEntity>>(dtos);

            using (IDbContext conn = dbfactory.CreateModuleConn_BasicComponents(userIdentifier.TenantId, ComponentInBasicComponents.Basic))
            {
                try
                {
                    conn.BeginTransaction();
                    IPictureValidationService validationService = new PictureValidationService(conn);

                    string validationResult = string.Empty;
                    // ValidateName gives back the entities that go on to be saved, plus a message
                    // for rejected ones in validationResult; a non-empty message is kept in
                    // ErrorPics and later adds the duplicate-name notice.
                    picEntitys = validationService.ValidateName(picEntitys, out validationResult);
                    if (!string.IsNullOrEmpty(validationResult))
                    {
                        output.ResultData.ErrorPics = validationResult;
                    }
                    StringBuilder sb = new StringBuilder();
                    if (picEntitys.Count > 0)
                    {
                        // GenerateTableID can empty the list when no storage table is available,
                        // which is why the count is checked a second time.
                        GenerateTableID(conn, picEntitys);
                        if (picEntitys.Count > 0)
                        {
                            var pics = new PictureDomainService(conn).Save(picEntitys).ResultData;
                            for (int i = 0; i < picEntitys.Count; i++)
                            {
                                // The new PicID is found by matching FolderID and Name against the
                                // saved records, and entities sharing both get the same first
                                // match; if nothing matches, indexing the empty list throws and
                                // the catch rolls everything back.
                                var itemString = (from item in pics where item.FolderID == picEntitys[i].FolderID && item.Name == picEntitys[i].Name select item.PicID).ToList();
                                picEntitys[i].PicID = itemString[0];
                            }
                            new PictureStorageWithDBService(conn).Save(picEntitys).ResultData.ForEach(item =>
                            {
                                output.ResultData.PicIDs.Add(item.PicID);
                            });
                            sb.Append("上传图片成功！");
                        }
                        else
                        {
                            sb.Append("上传图片失败！");
                        }
                    }
                    else
                    {
                        sb.Append("上传图片失败！");
                    }
                    if (output.ResultData.ErrorPics != null && !string.IsNullOrEmpty(output.ResultData.ErrorPics.ToString()))
                    {
                        sb.Append("\r\n");
                        sb.Append("注意：有相同文件名称的图片，请修改文件名称后上传！");
                    }
                    // Both the success and the failure texts go through output.Success, and the
                    // transaction commits either way; only an exception leads to Rollback and
                    // output.Error.
                    output.Success(sb.ToString());
                    conn.Commit();
                }
                catch (Exception ex)
                {
                    conn.Rollback();
                    var logId = Logger.Error(ex);
                    output.Error("上传图片失败！错误ID：" + logId);
                }
            }
            return output;
        }

        private void GenerateTableID(IDbContext conn, List<PictureEntity> entity)
        {
            var tableEntity = new PictureTableCreateService(userIdentifier, conn).GetTableName(entity.Count);
            int pointer = 0;//计数指针
            for (int i = 0; i < tableEntity.Count; i++)
            {
                var table = tableEntity[i];
                // left is a table's free space. With TableMaxCount 3000 and a first table holding
                // 2990, entities 0 to 9 get its TableId, pointer moves to 10 and the next table
                // starts at entity 10; the break stops once entities run out.
                var left = (PictureManagerSettings.TableMaxCount - table.PictureCount);
                for (int j = 0; j < left; j++)
                {
                    if (pointer + j >= entity.Count)
                        break;
                    entity[pointer + j].TableID = table.TableId;
                }
                pointer += left;
            }
            if (tableEntity.Count == 0)
            {
                // With no table the list is emptied, which Execute reports as a failed upload.
                entity.Clear();
            }
        }
    }
}
