/*
 * Defines byte flag sets for media volume and transport keys, and two interfaces that carry one
 * value of each to a device or to its manager.
 */
using System;

namespace PRIRORA.NorsaRo
{
    [Flags]
    public enum MediaKeysVolume : byte
    {
        None = 0,
        VolumeUp = 1 << 0,
        VolumeDown = 1 << 1,
        /// <summary>
        /// Mute sets both bits (value 3), so it equals VolumeUp | VolumeDown and HasFlag(VolumeUp)
        /// is true for it.
        /// </summary>
        Mute = (1 << 0 | 1 << 1)
    }
    
    [Flags]
    public enum MediaKeysTransport : byte
    {
        None = 0,
        /// <summary>
        /// Each transport key has its own bit (1 to 64), so several can be combined in one byte.
        /// </summary>
        PlayPause = 1 << 0,
        ScanNextTrack = 1 << 1,
        FastForward = 1 << 2,
        Rewind = 1 << 3,
        ScanPreviousTrack = 1 << 4,
        Stop = 1 << 5,
        Record = 1 << 6
    }
    
    public interface IEmulatesMediaKeys
    {
        void SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport);
    }

    public interface IManagesMediaKeysEmulator
    {
        void SendMediaKeyToDevice(MediaKeysVolume mkVolume, MediaKeysTransport mkTransport);
    }
}
