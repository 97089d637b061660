namespace IS.DaldeNia.Platform.Common.Delegates
{
    /// <summary>
    /// Work run inside a save, before the commit.
    /// </summary>
    public delegate void BeforeSaveDelegate();
}
