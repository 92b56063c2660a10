/*
 * Lists four mapping areas plus an unset value, with display text held in Description attributes.
 */
namespace PRIRORA.NetworkTypes.OSC
{
    public enum DbSoundscapeMappingArea
    {
        /// <summary>
        /// Invalid is the zero default, and ProtoEnum gives it a separate name in protobuf schemas.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Invalid_NotSet")]
        Invalid,
        [System.ComponentModel.Description("Area 1")]
        Area1,
        [System.ComponentModel.Description("Area 2")]
        Area2,
        [System.ComponentModel.Description("Area 3")]
        Area3,
        [System.ComponentModel.Description("Area 4")]
        Area4
    }
}
