namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary>
    /// Who can decrypt what CryptographyProvider encrypts: the same user, or anyone on the same
    /// machine.
    /// </summary>
    public enum ProtectionScope
    {
        CurrentUser,
        LocalMachine,
    }
}
