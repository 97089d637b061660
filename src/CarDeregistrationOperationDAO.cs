/*
 * Data access for car deregistration operations. Reads by id or by EPGU statement go through
 * DbSetView, which eager-loads the car, its mark, the deregistration reason, the ownership
 * document and the inspector. Those reads then call PaidActionDAO.Load on the same unit of work.
 * The car-based lookups query DbSet directly, so they do not include those navigation properties.
 * Deletion first clears the EPGU registration link in a separate unit of work, and only then
 * deletes through the base class.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.EPGU;
using IS.DaldeNia.DAL.Operation;
using IS.DaldeNia.DAL.Registration.Interface;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Data.Entity;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
  public class CarDeregistrationOperationDAO : AbstractOperationDAO<CarDeregistrationOperation>, ICarDeregistrationOperationDAO
  {
    public CarDeregistrationOperationDAO(UnitOfWorkBase context) : base(context)
    {
    }

    protected override IQueryable<CarDeregistrationOperation> DbSetView
    {
      get
      {
        return DbSet
            .Include(x => x.Car)
            .Include(x => x.Car.Mark)
            .Include(x => x.DeregistrationReason)
            .Include(x => x.OwnershipDocument)
            .Include(x => x.Inspector);
      }
    }

    /// <summary>
    /// Получить Операцию по Id 
    /// </summary>
    /// <param name="id">Идентификатор</param>
    /// <returns>Операция(CarDeregistrationOperation)</returns>
    public override CarDeregistrationOperation GetById(long id)
    {
      // Single throws when no operation has this id or when more than one does, so callers get an
      // exception rather than null.
      var result = DbSetView
        .Where(x => x.Id == id)
        .Single();
      new PaidActionDAO(_unitOfWork).Load(id);

      return result;
    }

    /// <summary>
    /// Получить Операцию по Id Заявки на ЕПГУ
    /// </summary>
    /// <param name="EPGUStatement_Id">Идентификатор</param>
    /// <returns>Операция(CarDeregistrationOperation)</returns>
    public CarDeregistrationOperation GetByEPGUStatementId(string EPGUStatement_Id)
    {
      // SingleOrDefault returns null when no operation has this statement id and throws if several
      // do. PaidActionDAO.Load runs only when a row is found.
      var result = DbSetView
        .Where(x => x.EPGUStatement_Id == EPGUStatement_Id)
        .SingleOrDefault();
      if (result != null)
      {
        new PaidActionDAO(_unitOfWork).Load(result.Id);
      }
      return result;
    }

    /// <summary>
    /// Получить Операцию по Car_Id
    /// </summary>
    /// <param name="id">Идентификатор Ts</param>
    /// <returns>Операция(CarDeregistrationOperation)</returns>
    public CarDeregistrationOperation GetByCarId(long id)
    {
      // This reads DbSet rather than DbSetView, so the related entities are not eager-loaded. It
      // returns null when the car has no deregistration.
      return this.DbSet
        .Where(x => x.Car.Id == id)
        .FirstOrDefault();
    }

    /// <summary>
    /// Получить CarId по operation_id
    /// </summary>
    /// <param name="operation_id">Идентификатор</param>
    /// <returns>Car_id</returns>
    public long GetCarIdByOperationId(long operation_id)
    {
      // When no operation matches, FirstOrDefault yields 0 rather than null.
      return this.DbSet
        .Where(x => x.Id == operation_id)
        .Select(x => x.Car.Id)
        .FirstOrDefault();
    }

    /// <summary>
    /// Удалить Операцию 
    /// </summary>
    /// <param name="entity">Операция(CarDeregistrationOperation)</param>
    public override void DeleteAndCommit(CarDeregistrationOperation entity)
    {
      // The EPGU update uses its own UnitOfWork. That unit of work is disposed before
      // base.DeleteAndCommit runs on this DAO's context.
      using (UnitOfWork context = new UnitOfWork(false))
      {
        new EPGURegistrationCarDAO(context).SetOperationNullAfterDeleteOperation(entity.Id);
      }

      base.DeleteAndCommit(entity);
    }
  }
}
