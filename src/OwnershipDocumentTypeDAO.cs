/*
 * Keeps ownership document types in memory. Load reads them all and sorts them by Order, then
 * Name. Every read through DbSetView, GetByName included, uses that list, so Load must run first.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;
using System.Linq;

namespace IS.DaldeNia.DAL.Registration
{
  public class OwnershipDocumentTypeDAO : AbstractDAO<OwnershipDocumentType>, IChacheDAO
  {
    public OwnershipDocumentTypeDAO(UnitOfWorkBase context)
      : base(context)
    {
    }

    public void Load()
    {
      _list = DbSet
          .ToList()
          .OrderBy(x => x.Order)
          .ThenBy(x => x.Name)
          .ToList();
    }

    protected override IQueryable<OwnershipDocumentType> DbSetView => _list.AsQueryable();

    public OwnershipDocumentType GetByName(string name)
    {
      // The match runs in memory with ordinal, case-sensitive string equality. It returns null
      // when no type has that name.
      return DbSetView.FirstOrDefault(x => x.Name == name);
    }
  }
}
