using System;

namespace JalriTix.Web.Fetcher
{
    public static class VersionFetcher
    {
        /// <summary>
        /// True when the installed version is the released one (CurrentVersion of the model) or newer; parts left
        /// out count as 0, so "1.2.3" equals "1.2.3.0".
        /// </summary>
        public static bool IsUpToDate(VersionModel versionModel, string installedVersion)
        {
            return Normalize(installedVersion) >= Normalize(versionModel.CurrentVersion);
        }

        private static Version Normalize(string version)
        {
            var v = Version.Parse(version);
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
