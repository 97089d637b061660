/*
 * Checks whether a vehicle is currently registered and reports the result as a CheckBaseResponse.
 * Which check runs depends on the argument's service code. For registration services it looks up
 * the unit numbers and the VIN. For any other service it looks up the plate number (GRZ). Both
 * lookups share one UnitOfWork, which is disposed when the method returns.
 */
using System;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Registration;
using IS.DaldeNia.Core.Data.Domain.EPGU.Arguments;
using IS.DaldeNia.Core.Data.Domain.EPGU.Web;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.Registration.Helper
{
    public static class RegistrationHelper
    {
        /// <summary>
        /// Проверка наличия ТС на учете
        /// </summary>
        public static CheckBaseResponse CheckRegistrationWithoutStealing(CheckRegistrationEPGUArgument argument)
        {
            // The same two messages serve both branches, but the status code paired with them
            // differs: the registration branch returns 3 for found and 2 for not found, while the
            // plate branch returns 2 for found and 3 for not found.
            string notFoundMsg = "Машина не найдена на учете";
            string foundMsg = "Машина найдена на учете";
            using (UnitOfWork unitOfWork = new UnitOfWork(false))
            {
                if (EPGUServiceCodeConsts.RegistrationList.Exists(x => x == argument.ServiceCode))//регистрация
                {
                    EPGUCarRegistrationStatement statement = new EPGUCarRegistrationStatement
                    {
                        WorkNumber = argument.WorkNumber,
                        EngineNumber = argument.EngineNumber,
                        TransmissionNumber = argument.TransmissionNumber,
                        MainAxleNumber = argument.MainAxleNumber,
                        OtherAxleNumbers = argument.OtherAxlenumbers

                    };
                    // Each unit number is checked separately by passing the statement property
                    // name to CheckNumbersWithoutStealing; the shared out message is overwritten
                    // on each call and is not read afterwards.
                    CarOperationDAO carOperationDAO = new CarOperationDAO(unitOfWork);
                    string checkWorknumberMsg = null;
                    var checkWorknumberResult = carOperationDAO.CheckNumbersWithoutStealing(statement, "WorkNumber", out checkWorknumberMsg);

                    var checkEngineResult = carOperationDAO.CheckNumbersWithoutStealing(statement, "EngineNumber", out checkWorknumberMsg);
                    var checkTransmissionResult = carOperationDAO.CheckNumbersWithoutStealing(statement, "TransmissionNumber", out checkWorknumberMsg);
                    var checkMainAxleResult = carOperationDAO.CheckNumbersWithoutStealing(statement, "MainAxleNumber", out checkWorknumberMsg);
                    var checkOtherAxleResult = carOperationDAO.CheckNumbersWithoutStealing(statement, "OtherAxleNumbers", out checkWorknumberMsg);
                    Car car = new Car() { VIN = argument.VIN };
                    CarDAO carDAO = new CarDAO(unitOfWork);
                    string checkCarVinMsg = null;
                    var checkCarVinResult = carDAO.CheckNumbersWithoutStealing(car, "VIN", out checkCarVinMsg);
                    // The order here sets priority: work number, engine, transmission, main axle,
                    // other axles, then VIN.
                    var checkResults = new object[] { checkWorknumberResult, checkEngineResult, checkTransmissionResult, checkMainAxleResult, checkOtherAxleResult, checkCarVinResult };
                    // The first non-null result that has no DeregistrationDate wins. Null results
                    // and deregistered cars are skipped, so a car found only with a deregistration
                    // date counts as not found.
                    foreach (var item in checkResults)
                    {
                        if (item != null)
                        {
                            if (((CarView)item).DeregistrationDate == null)
                            {
                                return new CheckBaseResponse(((CarView)item).Id, foundMsg, 3);
                            }
                        }
                    }
                    return new CheckBaseResponse(null, notFoundMsg, 2);
                }
                else
                {
                    // Spaces are stripped first, and a null or empty GRZ stays null.
                    string grz = !String.IsNullOrEmpty(argument.GRZ) ? argument.GRZ.Replace(" ", "") : null;
                    if (!string.IsNullOrEmpty(grz) && grz.IndexOf(" ") == -1)
                    {
                        // A stripped plate of 8 or 9 characters is reformatted into groups of 4, 2
                        // and the rest. For example, ABCD1234 becomes ABCD 12 34 and ABCD12345
                        // becomes ABCD 12 345. Other lengths are passed on without spaces.
                        if (grz.Length == 8 || grz.Length == 9)
                        {
                            grz = grz.Substring(0, 4) + " " + grz.Substring(4, 2) + " " + grz.Substring(6);
                        }
                    }
                    // Both the normalized plate and the raw input are handed to the lookup.
                    CarView carView = new CarOperationDAO(unitOfWork).GetCarIdByGrzAllInspectorate(grz, argument.GRZ);
                    if (carView != null)
                    {
                        // A car that is found but has a DeregistrationDate is reported as not
                        // found, with the same code as a missing car.
                        if (carView.DeregistrationDate == null)
                        {
                            return new CheckBaseResponse(carView.Id, foundMsg, 2);
                        }
                        else
                        {
                            return new CheckBaseResponse(null, notFoundMsg, 3);
                        }
                    }
                    else
                    {
                        return new CheckBaseResponse(null, notFoundMsg, 3);
                    }
                }
            }
        }
    }
}
