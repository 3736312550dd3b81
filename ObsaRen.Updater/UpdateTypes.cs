namespace ObsaRen.Updater
{
    /// <summary>
    /// What Update.CheckForNewVersion found, returned as its int value.
    /// </summary>
    public enum UpdateRet
    {
        NewVersionAvailable,
        NoNewVersions,
        AfterAllowed,
        ReactivationNeeded
    }

    public enum UpdateProgressType
    {
        Progress,
        Error,
        Canceled,
        CompletedOK
    }

    public delegate void UpdateProgressHandler(object sender, UpdateProgressEventArgs e);
}
