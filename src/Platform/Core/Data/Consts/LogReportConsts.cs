/*
 * Holds register names as string constants, each one non-empty and spelled exactly like its
 * identifier; the class has no state or methods.
 */
namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Names under which reads of the registers are logged.
    /// </summary>
    public static class LogReportConsts
    {
        public const string RegisterAggregateDocument = "RegisterAggregateDocument";
        public const string RegisterCar = "RegisterCar";
        /// <summary>
        /// Deregistration has its own name, apart from RegisterCarOperation.
        /// </summary>
        public const string RegisterCarDeregistrationOperation = "RegisterCarDeregistrationOperation";
        public const string RegisterCarOperation = "RegisterCarOperation";
        public const string RegisterCheckup = "RegisterCheckup";
        /// <summary>
        /// Checkups of another inspectorate get a name apart from RegisterCheckup.
        /// </summary>
        public const string RegisterCheckupOtherInspectorate = "RegisterCheckupOtherInspectorate";
        public const string RegisterLeasing = "RegisterLeasing";
        public const string RegisterMortgage = "RegisterMortgage";
        public const string RegisterPsm = "RegisterPsm";
        /// <summary>
        /// Shown aggregate documents are named apart from RegisterAggregateDocument.
        /// </summary>
        public const string RegisterShownAggregateDocument = "RegisterShownAggregateDocument";
        public const string RegisterSvr = "RegisterSvr";
        public const string RegisterTempRegistration = "RegisterTempRegistration";
        public const string RegisterTransit = "RegisterTransit";
    }
}
