using System;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// A message that arrived from the DAW, with its value.
    /// </summary>
    public class DawInputEventArgs : EventArgs
    {
        public DawInputEventArgs(DawControlMessage dawControlMessageType, DawControlValue value)
        {
            DawControlMessageType = dawControlMessageType;
            Value = value;
        }

        public DawControlMessage DawControlMessageType { get; }

        public DawControlValue Value { get; }
    }
}
