using System.Collections.Generic;

namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Codes of the public-services portal (EPGU) services.
    /// </summary>
    public static class EPGUServiceCodeConsts
    {
        /// <summary>
        /// The registration services: their requests are checked by unit numbers and VIN.
        /// </summary>
        public static readonly List<string> RegistrationList = new List<string> { "10000000001", "10000000002" };
    }
}
