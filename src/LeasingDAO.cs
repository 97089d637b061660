/*
 * Reads, checks and deletes car leasing records, and refreshes the leasing columns cached on the
 * car row. Deleting loads the leasing with its car, touches the car row, then deletes and commits
 * the leasing, then removes its photocopies and saves again.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using System.Linq.Expressions;
using System.Data.Entity;
using IS.DaldeNia.Core.Data.Infrastructure;

namespace IS.DaldeNia.DAL.Registration
{
  public class LeasingDAO : AbstractDAO<Leasing>, ILeasingDAO
  {
    public LeasingDAO(UnitOfWorkBase context) : base(context)
    { }    

    public List<Leasing> Get(long car_Id)
    {
      // Includes the removals so each returned leasing carries them for GetCurrentRemoval.
      return DbSet.Where(x => x.Car.Id == car_Id).Include(x => x.LeasingRemoval).ToList();
    }

    public bool GetByLeasingCompanyId(long leasingCompany_Id)
    {
      // True if any leasing references the company.
      return DbSet.Any(x => x.LeasingCompany.Id == leasingCompany_Id);
    }

    public static LeasingRemoval GetCurrentRemoval(Leasing item)
    {
      // Prefers the removal recorded by the current inspectorate, else the first one; null when
      // the leasing has no removals.
      var currentRemoval = item.LeasingRemoval.Where(x => x.Inspectorate_Id == Current.Inspectorate_Id).FirstOrDefault();
      return currentRemoval ?? item.LeasingRemoval.FirstOrDefault();
    }

    public override void DeleteAndCommit(long id)
    {
      // If no leasing has this id, reading leasing.Car throws before anything is written.
      Leasing leasing = GetByIdWithCar(id);
      // Writes the car's Number back unchanged, updating the car row before the leasing is
      // deleted.
      _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", leasing.Car.Id);
      base.DeleteAndCommit(id);
      // Photocopies are matched by object id and the type string "Leasing", and are saved in a
      // second SaveChanges after the leasing commit.
      foreach (Photocopy photocopy in _unitOfWork.DbSet<Photocopy>().Where(x => x.Object_Id == id && x.ObjectType == "Leasing").ToList())
      {
        _unitOfWork.DbSet<Photocopy>().Remove(photocopy);
      }
      _unitOfWork.SaveChanges();
    }

    public Leasing GetByIdWithCar(long id)
    {
      return DbSet.Where(x => x.Id == id).Include(x => x.Car).FirstOrDefault();
    }

    public void UpdateCacheCar(long carid)
    {
      // Copies the leasing columns from the matching fnGetCar row into this car's CarSet row.
      this._unitOfWork.ExecuteCommand(
      @"UPDATE c
                                      SET

                                        LeasingCompany = gc.LeasingCompany,
                                        LeasingIsMortgagee = gc.LeasingIsMortgagee,
                                        LeasingContractNumber = gc.LeasingContractNumber,
                                        LeasingStartDate = gc.LeasingStartDate,
                                        LeasingEndDate = gc.LeasingEndDate,
                                        LeasingNote = gc.LeasingNote,
                                        LeasingRemovalDate = gc.LeasingRemovalDate,
                                        LeasingRemovalReason = gc.LeasingRemovalReason


                                      FROM CarSet c

                                      JOIN fnGetCar(NULL, NULL, DEFAULT, DEFAULT) gc ON gc.Car_Id = c.Id

                                      WHERE

                                        c.Id = {0}", carid);
    }
  }
}
