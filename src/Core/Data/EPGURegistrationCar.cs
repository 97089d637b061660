namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Car registration application from the public-services portal (EPGU), with the operation made from it.
    /// </summary>
    public partial class EPGURegistrationCar
    {
        public long Id { get; set; }
        public long? Operation_Id { get; set; }
    }
}
