/*
 * Carries connection announcement data, made up of app version, IP address, port and machine name,
 * only in the outgoing direction. Fields are set directly through the public setters and sent with
 * SerializeThis, while ApplyNewValue and DeserializeThis both assert.
 */
using System;
using System.IO;
using System.Linq;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenProperties
{
    [ProtoContract]
    public class CyrefenPropertyConnectionAnnouncementData : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        public ushort AppVersionMajor { get; set; }

        [ProtoMember(2)]
        public ushort AppVersionMinor { get; set; }

        [ProtoMember(3)]
        public string IpAddress { get; set; }

        [ProtoMember(4)]
        public ushort Port { get; set; }

        [ProtoMember(5)]
        public string MachineName { get; set; }

        /// <summary>
        /// The public setters are the way to change these fields; going through SetValue only
        /// reaches this assertion.
        /// </summary>
        protected override void ApplyNewValue(Object value)
        {
            PriroraAssert.Assert(false, "PropertyClientCapabilities are one way from the client, we should never directly set values here");
        }

        public override string GetDiagValueString()
        {
            return string.Format("{0}(AppVersionMajor:{1} AppVersionMinor:{2} IpAddress:{3} Port:{4} MachineName:{5})", GetType().Name,
                AppVersionMajor, AppVersionMinor, IpAddress, Port, MachineName);
        }

        public CyrefenPropertyConnectionAnnouncementData GetValue()
        {
            return this;
        }

        /// <summary>
        /// Reads nothing from the stream, so the caller's stream position is left where it was.
        /// </summary>
        public override void DeserializeThis(MemoryStream stream)
        {
            PriroraAssert.Assert(false, "PropertyConnectionAnnouncementData are one way from the Core, we should never receive data to deserialize here");
        }
    }
}
