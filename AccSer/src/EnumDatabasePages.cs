/// <summary>
/// Which database connection page to show.
/// </summary>
public enum EnumDatabasePages
{
    /// <summary>
    /// نشان دادن که ایا به سرور متصل شدیم یا نه
    /// </summary>
    ShowNotConnected,

    /// <summary>
    /// اتصال به سرور اصلی
    /// </summary>
    ConnectToServer,

    /// <summary>
    /// اتصال به سرور لوکال
    /// </summary>
    ConnectToLocal,
}
