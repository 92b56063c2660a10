namespace BrabeLio
{
    /// <summary>
    /// The installer's steps; MainWindow shows the page of the current one.
    /// </summary>
    public enum CurrentPageEnum
    {
        Splash,
        ReadyToUninstall,
        CheckExistsPage,
        DeleteFiles,
        InstallPage,
        ErrorPage,
        CopyPage,
        CongPage,
        InstallSql,
        ReadyToInstall,
        ConnectionString,
    }
}
