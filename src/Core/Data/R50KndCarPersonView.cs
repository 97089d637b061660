namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Export to the control-and-supervision system (KND): an owner that is a legal entity or an individual entrepreneur.
    /// </summary>
    public partial class R50KndCarPersonView
    {
        public long Number { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Inn { get; set; }
        public string Ogrn { get; set; }
    }
}
