/*
 * Data access for registered cars, built on AbstractDAO: it loads a car with its related entities,
 * flips a flag, deletes, and runs the duplicate-number checks for VIN, passport (PSM) and
 * registration certificate (SVR) numbers. CheckNumbers walks a fixed chain of sources: active
 * cars, stolen cars, the constraint register and stolen blank ranges. It stops at the first hit
 * and returns the found object, with a question text built by one of the GetCheck…Message helpers.
 * The raw SQL methods GetActiveCarIdsByPsm and GetActiveCarIdsBySvr feed the first step of that
 * chain. Inside the two check methods, an exception becomes message text and the result is null;
 * it is not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using System.Data.Entity;
using IS.DaldeNia.DAL.NSI;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarDAO : AbstractDAO<IS.DaldeNia.Core.Data.Car>
    {


        public CarDAO(UnitOfWorkBase context)
            : base(context)
        {
        }


        /// <summary>
        /// Eager-loads Mark, Leasing, Country and Osago with the car in one query. Single throws
        /// when no car has the id, so callers get an exception rather than null for a missing car.
        /// </summary>
        public override Car GetById(long id)
        {
            return DbSet.Include(x => x.Mark).Include(x => x.Leasing).Include(x => x.Country).Include(x => x.Osago).Single(x => x.Id == id);
        }


        public List<Car> GetAllByInspectorateId(long inspectorate_Id)
        {
            // Filters through the car's Mark, so a car is listed under the inspectorate its mark
            // belongs to.
            return DbSetView.Where(x => x.Mark.Inspectorate_Id == inspectorate_Id).ToList();
        }
            
        /// <summary>
        /// Toggles IsGetByGRZ and saves at once, without the checks SaveChanges would run. Calling
        /// it twice restores the original value. Single throws when the id does not exist.
        /// </summary>
        public void SetIsGetByGRZ(long id_Car)
        {
                using (UnitOfWork uw = new UnitOfWork(false))
                {
                    Car _car = _unitOfWork.DbSet<Car>().Single(x => x.Id == id_Car);
                    _car.IsGetByGRZ = !_car.IsGetByGRZ;
                    // Saves the whole shared _unitOfWork, so any other pending changes tracked
                    // there are written too.
                    _unitOfWork.SaveChangesWithoutCheck();
                }
        }

        public override void Delete(long id)
        {
            // Leasing is loaded together with the car, so the related record is in the context
            // when the removal is tracked. Single throws for an unknown id.
            Car item = DbSet.Include(x => x.Leasing).Single(x => x.Id == id);

            // Only marks the car as deleted in the context; nothing reaches the database until the
            // owning unit of work saves.
            DbSet.Remove(item);
        }

        public IEnumerable<Int64?> GetActiveCarIdsByPsm(string psmSerie, int psmNumber)
        {
            // The LEFT JOIN with "cdo.id IS NULL" keeps only cars that have no deregistration
            // operation, i.e. cars still on the register. {0} and {1} are filled from the
            // arguments passed to ExecuteQuery.
            string query =
            @"SELECT c.Id FROM CarSet c LEFT JOIN OperationSet_CarDeregistrationOperation cdo on cdo.Car_Id = c.id WHERE c.PsmSerie = {0} AND c.PsmNumber = {1} AND cdo.id IS NULL ";
            // Nullable ids let callers use FirstOrDefault: an empty result gives null and HasValue
            // false, instead of 0.
            return _unitOfWork.ExecuteQuery<Int64?>(query, psmSerie, psmNumber);
        }

        public IEnumerable<Int64?> GetActiveCarIdsBySvr(string svrSerie, int svrNumber)
        {
            // Same active-car filter as the PSM query, but matching on the registration
            // certificate series and number.
            string query =
            @"SELECT c.Id FROM CarSet c LEFT JOIN OperationSet_CarDeregistrationOperation cdo on cdo.Car_Id = c.id WHERE c.SvrSerie = {0} AND c.SvrNumber = {1} AND cdo.id IS NULL ";
            return _unitOfWork.ExecuteQuery<Int64?>(query, svrSerie, svrNumber);
        }

        public static string GetCheckNumberMessage(CarView viewItem, string aggregate)
        {
            // Placeholders: 0 is the matched field name from the caller, 2 the owner, 4 the issued
            // plate number, 5 the mark; 1, 3 and 6 insert line breaks. The text ends with a
            // question asking whether to open the card.
            string message =
                string.Format(
                    "В базе регистрации обнаружена машина с совпадающим {0}.{1}Владелец {2}{3}г/н {4}, марка {5}.{6}Открыть?",
                    aggregate,
                    Environment.NewLine,
                    viewItem.PersonName,
                    Environment.NewLine,
                    viewItem.IssuedGrz,
                    viewItem.Mark,
                    Environment.NewLine);
            return message;
        }

        public static string GetCheckNumberStealingMessage(Stealing item, string aggregate)
        {
            // Same layout as GetCheckNumberMessage, but it reads owner, plate and mark from the
            // Stealing record.
            string message =
                string.Format(
                    "В угоне обнаружена машина с совпадающим {0}.{1}Владелец {2}{3}г/н {4}, марка {5}.{6}Открыть?",
                    aggregate,
                    Environment.NewLine,
                    item.OwnerName,
                    Environment.NewLine,
                    item.GrzNumber,
                    item.Mark,
                    Environment.NewLine);
            return message;
        }

        public static string GetCheckNumberConstraintMessage(CarConstraintRegister item, string aggregate)
        {
            // Same layout again, filled from a constraint-register entry.
            string message =
                string.Format(
                    "В реестре ограничений ТС обнаружена машина с совпадающим {0}.{1}Владелец {2}{3}г/н {4}, марка {5}.{6}Открыть?",
                    aggregate,
                    Environment.NewLine,
                    item.OwnerName,
                    Environment.NewLine,
                    item.GrzNumber,
                    item.Mark,
                    Environment.NewLine);
            return message;
        }

        public static string GetCheckNumberStealingMessage(StealingSpecialDocument item)
        {
            // Reports a whole stolen blank range (Serie, StartNumber–EndNumber) and its subtype
            // name. It needs Subtype loaded, which is why the callers Include it.
            string message =
                string.Format(
                    "В хищении обнаружен блок {0} с совпадающими серией и номером {1} {2} - {3}. Открыть карточку похищенной спецпродукции?",
                    item.Subtype.Name,
                    item.Serie,
                    item.StartNumber,
                    item.EndNumber);
            return message;
        }

        /// <summary>
        /// Looks for another record holding the same number as car's property propertyName and
        /// returns the first match: a CarView, Stealing, CarConstraintRegister or
        /// StealingSpecialDocument. message gets the prompt text. No match gives null with a null
        /// message. An error, including an unsupported property name, gives null with the error
        /// text in message. Callers therefore tell error from no match by message alone.
        /// </summary>
        public Object CheckNumbers(Car car, string propertyName, out string message)
        {
            try
            {
                if (propertyName == ReflectionHelper.GetPropertyName<Car>(x => x.VIN))
                {
                    using (UnitOfWork uw = new UnitOfWork(false))
                    {
                        // A null VIN skips every check and ends in the no-match result.
                        if (car.VIN != null)
                        {
                            // Only cars with no deregistration operation count. A VIN held by a
                            // deregistered car is not a conflict.
                            var existingCar = DbSet.FirstOrDefault(x => x.VIN == car.VIN && !x.CarDeregistrationOperation.Any());
                            // A match is ignored when Car.IsNotAggregateNumber returns true for
                            // the VIN. The same test guards the stealing and constraint checks
                            // below.
                            if (existingCar != null && !Car.IsNotAggregateNumber(car.VIN))
                            {
                                using (UnitOfWork uowCarView = new UnitOfWork(false))
                                {
                                    CarViewDAO carViewDao = new CarViewDAO(uowCarView);
                                    // The CarView is read through its own unit of work and
                                    // returned to the caller as the found object.
                                    CarView viewItem = carViewDao.GetByCarId(existingCar.Id);
                                    message = CarDAO.GetCheckNumberMessage(viewItem, "VIN");
                                    return viewItem;
                                }
                            }
                            // DateReturn null selects thefts that are still open; returned
                            // vehicles are skipped.
                            Stealing stealingItem = uw.DbSet<Stealing>().FirstOrDefault(x => x.VIN == car.VIN && x.DateReturn == null);
                            if (stealingItem != null && !Car.IsNotAggregateNumber(car.VIN))
                            {
                                message = CarDAO.GetCheckNumberStealingMessage(stealingItem, "VIN");
                                return stealingItem;
                            }
                            // DateRemoval null selects constraints that are still in force.
                            CarConstraintRegister carConstraintItem = uw.DbSet<CarConstraintRegister>().FirstOrDefault(x => x.VIN == car.VIN && x.DateRemoval == null);
                            if (carConstraintItem != null && !Car.IsNotAggregateNumber(car.VIN))
                            {
                                message = CarDAO.GetCheckNumberConstraintMessage(carConstraintItem, "VIN");
                                return carConstraintItem;
                            }
                        }
                    }
                }
                else if (propertyName == ReflectionHelper.GetPropertyName<Car>(x => x.DiscardPsmSerie) || propertyName == ReflectionHelper.GetPropertyName<Car, int?>(x => x.DiscardPsmNumber))
                {
                    using (UnitOfWork uw = new UnitOfWork(false))
                    {
                        if (car.DiscardPsmSerie != null)
                        {
                            // With a series but no number, nothing is checked and the no-match
                            // result is returned.
                            if (car.DiscardPsmNumber.HasValue)
                            {
                                // Takes the first active car id, or null when the query returns no
                                // rows.
                                long? carId = GetActiveCarIdsByPsm(car.DiscardPsmSerie, car.DiscardPsmNumber.Value).FirstOrDefault();
                                if (carId.HasValue)
                                {
                                    CarViewDAO carViewDao = new CarViewDAO(uw);
                                    CarView viewItem = carViewDao.GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(viewItem, "паспортом самоходной машины");
                                    return viewItem;
                                }
                                else
                                {
                                    // If no active car holds the passport,
                                    // CarOperationDAO.CheckPsmForRegestration gets a second chance
                                    // to find a conflicting car before the theft checks run.
                                    using (UnitOfWork uowCarOperation = new UnitOfWork(false))
                                    {
                                        CarOperationDAO carOperationDao = new CarOperationDAO(uowCarOperation);
                                        Car existingCar = carOperationDao.CheckPsmForRegestration(car);
                                        if (existingCar != null)
                                        {
                                            CarViewDAO carViewDao = new CarViewDAO(uowCarOperation);
                                            CarView viewItem = carViewDao.GetByCarId(existingCar.Id);
                                            message = CarDAO.GetCheckNumberMessage(viewItem, "паспортом самоходной машины");
                                            return viewItem;
                                        }
                                    }
                                }
                                // Stolen and constraint records store the passport as
                                // PsmSerie/PsmNumber. They are compared with the car's Discard*
                                // values.
                                Stealing stealingItem = uw.DbSet<Stealing>().FirstOrDefault(x => x.PsmSerie == car.DiscardPsmSerie && x.PsmNumber == car.DiscardPsmNumber && x.DateReturn == null);
                                if (stealingItem != null)
                                {
                                    message = CarDAO.GetCheckNumberStealingMessage(stealingItem, "паспортом самоходной машины");
                                    return stealingItem;
                                }
                                CarConstraintRegister carConstraintItem = uw.DbSet<CarConstraintRegister>().FirstOrDefault(x => x.PsmSerie == car.DiscardPsmSerie && x.PsmNumber == car.DiscardPsmNumber && x.DateRemoval == null);
                                if (carConstraintItem != null)
                                {
                                    message = CarDAO.GetCheckNumberConstraintMessage(carConstraintItem, "паспортом самоходной машины");
                                    return carConstraintItem;
                                }
                                // Matches a stolen blank block by range. Example: Serie equal to
                                // the car's series, StartNumber 100 and EndNumber 200, with number
                                // 150, gives 100 <= 150 <= 200, so the block matches; 201 would
                                // not. Only subtypes of the Psm document type and blocks not yet
                                // returned count.
                                StealingSpecialDocument specialItem = uw.DbSet<StealingSpecialDocument>().Include(x => x.Subtype).FirstOrDefault(x => x.Serie == car.DiscardPsmSerie && x.StartNumber <= car.DiscardPsmNumber && x.EndNumber >= car.DiscardPsmNumber && x.DateReturn == null && x.Subtype.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Psm);
                                if (specialItem != null)
                                {
                                    message = CarDAO.GetCheckNumberStealingMessage(specialItem);
                                    return specialItem;
                                }
                            }
                        }
                    }
                }
                else if (propertyName == ReflectionHelper.GetPropertyName<Car>(x => x.DiscardSvrSerie) || propertyName == ReflectionHelper.GetPropertyName<Car, int?>(x => x.DiscardSvrNumber))
                {
                    using (UnitOfWork uw = new UnitOfWork(false))
                    {
                        if (car.DiscardSvrSerie != null)
                        {
                            if (car.DiscardSvrNumber.HasValue)
                            {
                                // SVR has no CarOperationDAO fallback; after the active-car query
                                // it goes straight to the theft and constraint checks.
                                long? carId = GetActiveCarIdsBySvr(car.DiscardSvrSerie, car.DiscardSvrNumber.Value).FirstOrDefault();
                                if (carId.HasValue)
                                {
                                    CarViewDAO carViewDao = new CarViewDAO(uw);
                                    CarView viewItem = carViewDao.GetByCarId(carId.Value);
                                    message = CarDAO.GetCheckNumberMessage(viewItem, " свидетельством о регистрации");
                                    return viewItem;
                                }
                                Stealing stealingItem = uw.DbSet<Stealing>().FirstOrDefault(x => x.SvrSerie == car.DiscardSvrSerie && x.SvrNumber == car.DiscardSvrNumber && x.DateReturn == null);
                                if (stealingItem != null)
                                {
                                    message = CarDAO.GetCheckNumberStealingMessage(stealingItem," свидетельством о регистрации");
                                    return stealingItem;
                                }
                                CarConstraintRegister carConstraintItem = uw.DbSet<CarConstraintRegister>().FirstOrDefault(x => x.SvrSerie == car.DiscardSvrSerie && x.SvrNumber == car.DiscardSvrNumber && x.DateRemoval == null);
                                if (carConstraintItem != null)
                                {
                                    message = CarDAO.GetCheckNumberConstraintMessage(carConstraintItem," свидетельством о регистрации");
                                    return carConstraintItem;
                                }
                                // Same range test as for passports, restricted to the Svr document
                                // type.
                                StealingSpecialDocument specialItem = uw.DbSet<StealingSpecialDocument>().Include(x => x.Subtype).FirstOrDefault(x => x.Serie == car.DiscardSvrSerie && x.StartNumber <= car.DiscardSvrNumber && x.EndNumber >= car.DiscardSvrNumber && x.DateReturn == null && x.Subtype.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.Svr);
                                if (specialItem != null)
                                {
                                    message = CarDAO.GetCheckNumberStealingMessage(specialItem);
                                    return specialItem;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Thrown inside the try, so the catch below turns it into an error message
                    // rather than letting it escape.
                    throw new NotSupportedException(String.Format("Неизвестное наименование поля машины для проверки: {0}", propertyName));
                }
            }
            catch (Exception exc)
            {
                // ExceptionHelper.GetFullMessage supplies the exception text appended to the
                // message.
                message = String.Format("Произошла ошибка при проверке номеров. {0}", ExceptionHelper.GetFullMessage(exc));
                return null;
            }
            // Reached only when no branch returned a match.
            message = null;
            return null;
        }

        /// <summary>
        /// VIN-only variant of CheckNumbers: it checks active registered cars and skips the stolen
        /// and constraint registers. Results and error handling follow the same contract.
        /// </summary>
        public object CheckNumbersWithoutStealing(Car car, string propertyName, out string message)
        {
            try
            {
                if (propertyName == ReflectionHelper.GetPropertyName<Car>(x => x.VIN))
                {
                    using (UnitOfWork uw = new UnitOfWork(false))
                    {
                        if (car.VIN != null)
                        {
                            // Here the IsNotAggregateNumber test runs before the query, so no
                            // lookup happens for such VINs.
                            if (!Car.IsNotAggregateNumber(car.VIN))
                            {
                                var existingCar = DbSet.FirstOrDefault(x => x.VIN == car.VIN && !x.CarDeregistrationOperation.Any());
                                if (existingCar != null)
                                {
                                    using (UnitOfWork uowCarView = new UnitOfWork(false))
                                    {
                                        CarViewDAO carViewDao = new CarViewDAO(uowCarView);
                                        CarView viewItem = carViewDao.GetByCarId(existingCar.Id);
                                        message = CarDAO.GetCheckNumberMessage(viewItem, "VIN");

                                        return viewItem;
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    // Any property other than VIN is reported through message, not thrown to the
                    // caller.
                    throw new NotSupportedException(String.Format("Неизвестное наименование поля машины для проверки: {0}", propertyName));
                }
            }
            catch (Exception exc)
            {
                message = String.Format("Произошла ошибка при проверке номеров. {0}", ExceptionHelper.GetFullMessage(exc));
                return null;
            }
            message = null;
            return null;
        }

        public Mark GetMarkByCarId(long car_Id)
        {
            // SingleOrDefault gives null for an unknown id, so this method returns null instead of
            // throwing. It still throws if more than one car has the id.
            var car = DbSetView.Include(x => x.Mark).SingleOrDefault(x => x.Id == car_Id);
            if (car != null)
            {
                return car.Mark;
            }
            return null;
        }

        public void FakeUpdateCar(long car_Id)
        {
            try
            {
                // Writes Number back onto itself, so an UPDATE runs on the row without any column
                // value changing.
                _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", car_Id);
            }
            catch (Exception exc)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Ошибка при обновлении машины (FakeUpdateCar).", exc);
            }
        }
    }
}
