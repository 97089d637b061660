using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// The signed-in user's context; the host sets it after sign-in.
    /// </summary>
    public static class Current
    {
        public static Inspectorate Inspectorate { get; set; }

        public static long Inspector_Id { get; set; }

        public static long Inspectorate_Id
        {
            get { return Inspectorate.Id; }
        }
    }
}
