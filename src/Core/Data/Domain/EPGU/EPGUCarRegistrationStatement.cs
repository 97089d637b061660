namespace IS.DaldeNia.Core.Data.Domain.EPGU.Web
{
    /// <summary>
    /// Unit numbers of a car named in a registration application of the public-services portal.
    /// </summary>
    public class EPGUCarRegistrationStatement : ICheckNumbers
    {
        public long? Car_Id { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string OtherAxleNumbers { get; set; }
    }
}
