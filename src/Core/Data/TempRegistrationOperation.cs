namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Temporary registration of a car.
    /// </summary>
    public partial class TempRegistrationOperation : DAL.Registration.Operation
    {
    }
}
