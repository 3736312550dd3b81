namespace ObsaRen.Updater
{
    /// <summary>
    /// Where the update files are served from, and the application type the licensing service is
    /// asked about. There is one server and one channel: the server index and the beta switch
    /// pick the same address and type.
    /// </summary>
    public static class UpdateRepositoryUrl
    {
        private const string httpRootPath = "https://updates.example/posodobitev/";

        public static string GetUrl(int serverIndex, bool useBetaChannel)
        {
            return httpRootPath;
        }

        /// <summary>
        /// 0 for the SQL Server Compact program, as update.exe sends for a v.txt without #SQL.
        /// </summary>
        public static int GetApplicationType(bool useBetaChannel)
        {
            return 0;
        }
    }
}
