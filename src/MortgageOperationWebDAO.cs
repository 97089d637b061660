/*
 * Builds paged car lists for mortgage screens from the cars that CarViewDAO returns for one person
 * number. Each method first narrows that list, then materializes it and applies WhereDynamic with
 * searchBy/searchByType and OrderDynamic with sortBy/defaultSortBy in memory. It reports the
 * filtered total through count and then returns one page. GetCarsForAddEPGUCheckup can also append
 * cars built from checkup records of other inspectorates before filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using System.Collections;

namespace IS.DaldeNia.DAL.Registration
{
    public class MortgageOperationWebDAO : MortgageOperationDAO
    {
        public MortgageOperationWebDAO(UnitOfWorkBase context) : base(context) 
        {
                    
        }

        /// <summary>
        /// Машины, находящиеся в залоге
        /// </summary>
        public List<CarView> GetMortgagedCarView(MortgageOperation mortgage, long personNumber, int page, int limit, string sortBy, string defaultSortBy
            , IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, out int count)
        {
            var list = new CarViewDAO(_unitOfWork).Get(personNumber).Where(x => mortgage.MortgagedCar.Any(y => y.CarOperation.Car_Id == x.Car_Id)).ToList()
                .WhereDynamic(searchBy, searchByType)
                .OrderDynamic(sortBy, defaultSortBy)
                .ToList();
            // The total is taken before paging, so it counts every filtered match, not only the
            // page.
            count = list.Count();
            // Pages are 1-based: page 2 with limit 10 skips 10 and takes 10; a page of 0 or less
            // gives a non-positive skip, which Skip treats as skipping nothing.
            list = list.Skip((page - 1) * limit).Take(limit).ToList();

            return list;
        }

        /// <summary>
        /// Добавление машин в залог
        /// </summary>
        public List<CarView> GetCarsForAddMortgage(List<CarView> listCar, long personNumber, int page, int limit, string sortBy, string defaultSortBy
            , IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, out int count)
        {
            // Excludes cars already in listCar (null entries there are tolerated by ?.) and cars
            // whose IsInStealing is true; null or false IsInStealing stays in.
            var list = new CarViewDAO(_unitOfWork).Get(personNumber).Where(x => !listCar.Any(y => y?.Car_Id == x.Car_Id) && !(x.IsInStealing == true)).ToList()
                .WhereDynamic(searchBy, searchByType)
                .OrderDynamic(sortBy, defaultSortBy)
                .ToList();
            count = list.Count();
            list = list.Skip((page - 1) * limit).Take(limit).ToList();

            return list;
        }

        /// <summary>
        /// Добавление машин из производств ТО ОР ДР. ИНСП.
        /// </summary>
        public List<CarView> GetCarsForAddEPGUCheckup(List<CarView> listCar, long personNumber, bool? UseCheckupOtherInspectorateInAddingCars, int? selectTypeValue, int page, int limit, string sortBy, string defaultSortBy
            , IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType, out int count)
        {
            // The second argument is true only when selectTypeValue is exactly 2, so null or any
            // other value passes false.
            var list = new CarViewDAO(_unitOfWork).Get(personNumber, selectTypeValue == 2).Where(x => !listCar.Any(y => y?.Car_Id == x.Car_Id) && !(x.IsInStealing == true)).ToList();

            // Включен чек-бокс "Использовать данные из построечных операций ТО, ОР ДР. ИНСП. при добавлении ТС"
            if (UseCheckupOtherInspectorateInAddingCars == true)
            {
                // Checkup records are matched to listCar by registration number (GRZNumber against
                // IssuedGrz), not by car id.
                var listTemp = new CheckupOtherInspectorateViewDAO(_unitOfWork).GetByPersonNumber(personNumber).Where(x => !listCar.Any(y => y?.IssuedGrz == x.GRZNumber)).ToList();

                foreach (var item in listTemp)
                {
                    // Car_Id is left unset, so these entries carry the checkup record's Id and
                    // cannot match listCar by car id on a later call.
                    var temp = new CarView
                    {
                        Id = item.Id,
                        IssuedGrz = item.GRZNumber,
                        Mark = item.Mark,
                        CarName = item.CarName,
                        WorkNumber = item.WorkNumber,
                        EngineNumber = item.EngineNumber,
                        TransmissionNumber = item.TransmissionNumber,
                        MainAxleNumber = item.MainAxleNumber,
                        OtherAxleNumbers = item.OtherAxleNumber,
                        Color = item.Color,
                        DiscardSvrIssued = item.DiscardSvrIssued,
                        DiscardSvrIssueDate = item.DiscardSvrIssueDate,
                        DiscardSvrNumber = item.DiscardSvrNumber,
                        DiscardSvrSerie = item.DiscardSvrSerie,
                        Note = item.Note + " (ИЗ РАЗДЕЛА ТО ДР. ИНСП.)"
                    };

                    // The appended cars go through the same search, sort and paging as the ones
                    // from CarViewDAO.
                    list.Add(temp);
                }                
            }

            var filteredList = list
                .WhereDynamic(searchBy, searchByType)
                .OrderDynamic(sortBy, defaultSortBy)
                .ToList();
            
            count = filteredList.Count();
            filteredList = filteredList.Skip((page - 1) * limit).Take(limit).ToList();

            return filteredList;
        }
    }
}
