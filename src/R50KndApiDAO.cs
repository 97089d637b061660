/*
 * Returns owners and cars from vwCarForSearch. A shared SQL core keeps non-archived cars whose
 * person is in group 2 or the group named 'ИП'. Two methods wrap that core in DISTINCT projections
 * and run them through the unit of work, rethrowing any failure as an ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.Registration
{
    public class R50KndApiDAO : AbstractDAO
    {
        #region CRUD
        public R50KndApiDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
        #endregion

        /// <summary>
        /// Each car is joined to its person record, then by that person's Number to the one
        /// PersonSet row ranked first by IsActive and then by the highest Version. This keeps an
        /// owner with several versions to a single row per car.
        /// </summary>
        private const string baseCarSql = @"
	SELECT
        c.Mark,
        c.CarName,
        c.IssuedSvr,
        c.IssuedGrz,
        p.Number AS PersonNumber,
        p.Name AS PersonName,
        p.Address AS PersonAddress,
        p.Inn AS PersonInn,
        p.Ogrn AS PersonOgrn
    FROM vwCarForSearch c(NOLOCK)
    JOIN PersonSet numperson(NOLOCK) ON numperson.Id = c.Person_Id
    JOIN vwPersonCommon p(NOLOCK) ON p.Id = (
        SELECT TOP(1) Id FROM PersonSet
        WHERE Number = numperson.Number
        ORDER BY IsActive DESC, [Version] DESC)
    WHERE c.IsArchive = 0 AND(p.PersonGroup_Id = 2 OR p.PersonGroupName = 'ИП')";

        public List<R50KndCarPersonView> GetCarPerson()
        {
            try
            {
                // DISTINCT collapses an owner with several cars into one row. The aliases match
                // the R50KndCarPersonView fields.
                return _unitOfWork.ExecuteQuery<R50KndCarPersonView>(@" SELECT DISTINCT
    PersonNumber AS Number,
    PersonName AS Name,
    PersonAddress AS Address,
    PersonInn AS Inn,
    PersonOgrn AS Ogrn
FROM( " + baseCarSql + @" ) c
 ORDER BY PersonNumber").ToList();
            }
            catch (Exception exc)
            {
                // The current method name tags the error, and the original exception is kept as
                // the inner exception.
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }

        public List<R50KndCarView> GetCar()
        {
            try
            {
                // Ordering by PersonNumber then IssuedGrz keeps each owner's cars together.
                return _unitOfWork.ExecuteQuery<R50KndCarView>(@" SELECT DISTINCT
	PersonNumber,
    Mark,
    CarName,
    IssuedSvr,
    IssuedGrz
FROM( " + baseCarSql + @" ) c
 ORDER BY PersonNumber, IssuedGrz").ToList();
            }
            catch (Exception exc)
            {
                throw new ApplicationException(ExceptionHelper.GetCurrentMethodName(), exc);
            }
        }
    }
}
