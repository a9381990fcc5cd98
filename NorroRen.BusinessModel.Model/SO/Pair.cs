namespace NorroRen.BusinessModel.Model.SO
{
    /// <summary>
    /// A submitter security together with its security.
    /// </summary>
    public class Pair<T1, T2>
    {
        public readonly T1 submitterSecurity;
        public readonly T2 security;

        public Pair(T1 submitterSecurity, T2 security)
        {
            this.submitterSecurity = submitterSecurity;
            this.security = security;
        }
    }
}
