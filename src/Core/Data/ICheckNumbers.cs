namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Unit numbers of a car that must not be held by another registered or stolen car.
    /// </summary>
    public interface ICheckNumbers
    {
        long? Car_Id { get; }
        string WorkNumber { get; }
        string EngineNumber { get; }
        string TransmissionNumber { get; }
        string MainAxleNumber { get; }
        string OtherAxleNumbers { get; }
    }
}
