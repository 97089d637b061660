/*
 * Exposes the car deregistration operations register to the register base class, which takes its
 * register name, view and sort column from the three overrides.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;
using System.Data.Entity;
using IS.DaldeNia.Platform.Core.Data.Consts;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarDeregistrationOperationViewDAO : AbstractRegisterDAO<CarDeregistrationOperationView>
    {
        
        public CarDeregistrationOperationViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Register name key taken from LogReportConsts.
        /// </summary>
        protected override string registerName
        {
            get { return LogReportConsts.RegisterCarDeregistrationOperation; }
        }

        protected override string viewName
        {
            get { return "vwCarDeregistrationOperation"; }
        }

        /// <summary>
        /// Column that the base class orders the register rows by.
        /// </summary>
        protected override string orderBy
        {
            get { return "OperationDate"; }
        }
    }
}
