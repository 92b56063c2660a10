namespace PRIRORA.SettingsFileStorage.Client
{
    /// <summary>
    /// The settings of one client as a file keeps them; each client's memento type derives from
    /// this.
    /// </summary>
    public abstract class ClientMemento
    {
        public string ClientName { get; set; }
    }
}
