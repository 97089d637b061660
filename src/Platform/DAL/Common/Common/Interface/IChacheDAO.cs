namespace IS.DaldeNia.Platform.DAL.Common.Common.Interface
{
    /// <summary>
    /// A DAO that reads from an in-memory list which Load fills.
    /// </summary>
    public interface IChacheDAO
    {
        void Load();
    }
}
