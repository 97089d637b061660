namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Car pledged by a pledge operation, as registered by a car operation.
    /// </summary>
    public partial class MortgagedCar
    {
        public long Id { get; set; }
        public long? CarOperation_Id { get; set; }
        public virtual CarOperation CarOperation { get; set; }
        public virtual MortgageOperation MortgageOperation { get; set; }
    }
}
