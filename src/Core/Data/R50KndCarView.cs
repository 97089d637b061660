namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Export to the control-and-supervision system (KND): a car of such an owner.
    /// </summary>
    public partial class R50KndCarView
    {
        public long PersonNumber { get; set; }
        public string Mark { get; set; }
        public string CarName { get; set; }
        public string IssuedSvr { get; set; }
        public string IssuedGrz { get; set; }
    }
}
