using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Pledge of cars.
    /// </summary>
    public partial class MortgageOperation : DAL.Registration.Operation
    {
        public virtual ICollection<MortgageRemoval> MortgageRemoval { get; set; } = new List<MortgageRemoval>();
        public virtual ICollection<MortgagedCar> MortgagedCar { get; set; } = new List<MortgagedCar>();
    }
}
