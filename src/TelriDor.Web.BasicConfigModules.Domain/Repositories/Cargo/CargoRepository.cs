/*
 * Cargo type repository built on RepositoryBase and exposed as ICargoRepository. Delete accepts a
 * generic IEntity, and only a DeleteEntity is acted on. It is aimed at the Bas_CargoType table and
 * then handed to DeleteCargo.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Cargo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using System;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Cargo
{
    public class CargoRepository: RepositoryBase<CargoTypeEntity>,ICargoRepository
    {
        public CargoRepository(TelriDor.DbConnection.IDbContext dbContext) : base(dbContext)
        {

        }

        public override void Delete(IEntity entity)
        {
            // The pattern match means any other IEntity passed in is ignored without an error.
            if(entity is DeleteEntity delentity)
            {
                // Table is filled in before DeleteCargo receives the entity, so callers need not
                // set it, and any value they did set is overwritten.
                delentity.Table = "Bas_CargoType";
                DeleteCargo(delentity);
            }
        }

        public override IQueryable<CargoTypeEntity> GetAll()
        {
            throw new NotImplementedException();
        }

        public override int Insert(CargoTypeEntity entity)
        {
            throw new NotImplementedException();
        }

        public void InsertCustomValue(CustomValueEntity customValueEntity, int KID)
        {
            throw new NotImplementedException();
        }

        public override void Update(CargoTypeEntity entity)
        {
            throw new NotImplementedException();
        }

        public void UpdateCustomValue(CustomValueEntity customValueEntity, int kID)
        {
            throw new NotImplementedException();
        }
    }
}
