using System;
using System.ComponentModel;

namespace PRIRORA.NetworkTypes.TimecodeLib
{

    /// <summary>
    /// An enumeration to describe the various timecode framerates available to the transport engine.
    /// </summary>
    [Flags]
    public enum eFrameRate
    {
      /// <summary>
      /// None is zero, the value when no flag is set; each rate takes its own bit, so values such
      /// as FPS25 | FPS30 can be formed. With no Description, a name such as FPS30df would show
      /// only as its code name.
      /// </summary>
      [Description("Unknown")]
      None = 0,
      /// <summary>
      ///  A custom frame rate 24 fps.
      /// </summary>
      [Description("24fps")]
      FPS24 = 0x00000001, 
      /// <summary>
      /// A custom frame rate 25 fps used mainly in PAL
      /// TV broadcasting, but now adopted as companies moved to digital workstations.
      /// </summary>
      [Description("PAL")]
      FPS25 = 0x00000002,
      /// <summary>
      /// A custom frame rate - 30 fps for NTSC production.
      /// </summary>
      [Description( "NTSC NDF")]
      FPS30 = 0x00000004,
      /// <summary>
      /// Drop frame timecode ( NOT TESTED ) 24 fps.
      /// </summary>
      [Description("24fps DF")]
      FPS24df = 0x00000008,
      /// <summary>
      /// Drop frame timecode ( NOT TESTED ) 25 fps used mainly in PAL
      /// TV broadcasting, but now adopted as companies moved to digital workstations.
      /// </summary>
      [Description("PAL DF")]
      FPS25df = 0x00000010,
      /// <summary>
      /// Drop frame timecode ( NOT TESTED ) 30 fps for NTSC production.
      /// </summary>
      [Description("NTSC DF")]
      FPS30df = 0x00000020
    };
}
