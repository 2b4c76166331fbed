namespace Agilent.N5467A.FrameworkApi.Framework
{
    /// <summary>
    /// Version information of a scope, as the framework describes it.
    /// </summary>
    public class ScopeVersionContainer
    {
        private readonly string mVersionInfo;

        /// <summary>
        /// No version information: the framework cannot tell.
        /// </summary>
        public ScopeVersionContainer()
            : this(string.Empty)
        {
        }

        public ScopeVersionContainer(string versionInfo)
        {
            // Null becomes empty, so VersionInfo is never null and callers only need to test for
            // empty.
            mVersionInfo = versionInfo ?? string.Empty;
        }

        /// <summary>
        /// The framework's version-info text; empty when unknown.
        /// </summary>
        public string VersionInfo
        {
            get { return mVersionInfo; }
        }
    }
}
