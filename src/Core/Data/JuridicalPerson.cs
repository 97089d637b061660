namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// Juridical person (organisation).
    /// </summary>
    public partial class JuridicalPerson : Person
    {
        public string FullEmpoweredName { get; set; }
    }
}
