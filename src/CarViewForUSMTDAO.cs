using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Registration
{
    /// <summary>
    /// Cars found by work number and registration certificate (SVR) for the checkup service.
    /// </summary>
    public class CarViewForUSMTDAO : AbstractDAO<CarView>
    {
        private const string OnDate = " AND ({3} IS NULL OR (RegistrationDate <= {3} AND (DeregistrationDate IS NULL OR DeregistrationDate >= {3})))";

        public CarViewForUSMTDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Registrations of the car with this work number and certificate, on the date when one is given.
        /// </summary>
        public List<CarView> GetCarByWorkNumberAndSvr(string workNumber, string certificateSeries, string certificateNumber, DateTime? inspectionDate = null)
        {
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE WorkNumber = {0} AND SvrSerie = {1} AND CAST(SvrNumber AS nvarchar(10)) = {2}" + OnDate,
                workNumber, certificateSeries, certificateNumber, inspectionDate).ToList();
        }

        /// <summary>
        /// Registrations on the date of the car with this work number or this certificate.
        /// </summary>
        public List<CarView> GetCarByWorkNumberOrSvr(string workNumber, string certificateSeries, string certificateNumber, DateTime inspectionDate)
        {
            return _unitOfWork.ExecuteQuery<CarView>("SELECT * FROM vwCar WHERE (WorkNumber = {0} OR (SvrSerie = {1} AND CAST(SvrNumber AS nvarchar(10)) = {2}))" + OnDate,
                workNumber, certificateSeries, certificateNumber, inspectionDate).ToList();
        }
    }
}
