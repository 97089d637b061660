namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Operation types that the tax-service reports tell apart.
    /// </summary>
    public enum OperationsType : long
    {
        /// <summary>The deregistration: the car has been taken off the register.</summary>
        IsRegistered = 14
    }
}
