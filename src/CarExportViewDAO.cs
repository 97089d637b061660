/*
 * Reads the car export view either in full or only for rows updated after a given timestamp. In
 * both cases it runs raw SQL ordered by UpdateTimestamp ascending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;

namespace IS.DaldeNia.DAL.Registration
{
    public class CarExportViewDAO : AbstractRegisterDAO<CarExportView>
    {
        public CarExportViewDAO(UnitOfWorkBase context)
            : base(context)
        { }

        protected override string registerName
        {
            get { return LogReportConsts.RegisterCar; }
        }

        protected override string viewName
        {
            get { return "vwCarExport"; }
        }

        protected override string orderBy
        {
            get { return "UpdateTimestamp"; }
        }

        /// <summary>
        /// Replaces the base GetAll with a direct query on the view, ordered by the orderBy column.
        /// </summary>
        public override List<CarExportView> GetAll()
        {
            return _unitOfWork.ExecuteQuery<CarExportView>(String.Concat("SELECT * FROM ", this.viewName, " ORDER BY ", this.orderBy)).ToList();
        }

        public List<CarExportView> GetCurrent(long minTimestamp)
        {
            // The comparison is strict: minTimestamp 1000 returns rows with UpdateTimestamp 1001
            // and up, so passing the largest timestamp already read returns only later rows.
            return _unitOfWork.ExecuteQuery<CarExportView>(String.Concat("SELECT * FROM ", this.viewName, " WHERE UpdateTimestamp>", minTimestamp.ToString(), " ORDER BY ", this.orderBy)).ToList();
        }
    }
}
