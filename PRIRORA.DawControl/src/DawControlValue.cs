namespace PRIRORA.DawControl
{
    /// <summary>
    /// The value carried with a DawControlMessage in either direction; each kind of message takes
    /// one of the subclasses.
    /// </summary>
    public abstract class DawControlValue
    {
    }
}
