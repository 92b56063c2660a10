/*
 * Carries what a client reports about itself, a connection name and a target view-model version,
 * and is filled only from received bytes.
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
    public class CyrefenPropertyClientCapabilities : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        public string ConnectionName { get; private set; }

        [ProtoMember(2)]
        public ushort TargetViewModelVersion { get; private set; }

        /// <summary>
        /// Setting this property by value is not supported: SetValue lands on this assertion and,
        /// if it returns, still raises its events with both fields unchanged.
        /// </summary>
        protected override void ApplyNewValue(Object value)
        {
            PriroraAssert.Assert(false, "PropertyClientCapabilities are one way from the client, we should never directly set values here");
        }

        public override string GetDiagValueString()
        {
            return string.Format("{0}(ConnectionName:{1} TargetViewModelVersion:{2})", GetType().Name, ConnectionName, TargetViewModelVersion);
        }

        public CyrefenPropertyClientCapabilities GetValue()
        {
            return this;
        }

        /// <summary>
        /// Unlike the value properties, this needs no delegate: it decodes a container and copies
        /// both fields into this instance, the only place they can be written since their setters
        /// are private.
        /// </summary>
        public override void DeserializeThis(MemoryStream stream)
        {
            CyrefenPropertyClientCapabilities valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenPropertyClientCapabilities>(stream);
            this.ConnectionName = valueContainer.ConnectionName;
            this.TargetViewModelVersion = valueContainer.TargetViewModelVersion;
        }
    }
}
