namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// The plate (GRZ), machine passport (PSM) and registration certificate (SVR) documents of a car.
    /// </summary>
    public class CarSpecialProduction
    {
        public OperationSpecialDocument Grz { get; set; }
        public OperationSpecialDocument Psm { get; set; }
        public OperationSpecialDocument Svr { get; set; }
    }
}
