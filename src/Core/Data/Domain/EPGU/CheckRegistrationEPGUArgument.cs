namespace IS.DaldeNia.Core.Data.Domain.EPGU.Arguments
{
    /// <summary>
    /// Request of the public-services portal to check that a car is on the register.
    /// </summary>
    public class CheckRegistrationEPGUArgument
    {
        public string ServiceCode { get; set; }
        public string WorkNumber { get; set; }
        public string EngineNumber { get; set; }
        public string TransmissionNumber { get; set; }
        public string MainAxleNumber { get; set; }
        public string OtherAxlenumbers { get; set; }
        public string VIN { get; set; }
        public string GRZ { get; set; }
    }
}
