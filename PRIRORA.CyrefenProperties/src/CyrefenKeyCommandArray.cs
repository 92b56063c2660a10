/*
 * Holds an array of KeyCommand values as a property that follows the same set, serialize and
 * forward-on-receive pattern as the other array properties.
 */
using System;
using System.IO;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenProperties
{
    [ProtoContract]
    public class CyrefenKeyCommandArray : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        KeyCommand[] m_value;
        
        /// <summary>
        /// Starts with an empty array rather than null, so GetValue and GetDiagValueString have an
        /// array to work on before any set; a later SetValue(null) still stores null.
        /// </summary>
        public CyrefenKeyCommandArray() : base() { m_value = new KeyCommand[0]; }

        protected override void ApplyNewValue(Object value)
        {
            KeyCommand[] temp = null;

            if (value != null)
            {
                if (value is KeyCommand[])
                {
                    temp = (KeyCommand[])value;
                }
                else
                { PriroraAssert.Assert(false, "Unable to cast incoming value to valid template property type"); }
            }

            m_value = temp;
        }

        public override string GetDiagValueString()
        {
            return GetType().Name + "[" + m_value.AsString(false) + "]";
        }

        public KeyCommand[] GetValue()
        {
            return m_value;
        }
        
        public RequestSetValue RequestSetDelegate { get; set; }
        public delegate void RequestSetValue(KeyCommand[] newValue);

        /// <summary>
        /// Decodes a separate container and hands its array to RequestSetDelegate; with no delegate
        /// set, the stream is not read.
        /// </summary>
        public override void DeserializeThis(MemoryStream stream)
        {
            if (RequestSetDelegate != null)
            {
                CyrefenKeyCommandArray valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenKeyCommandArray>(stream);
                this.RequestSetDelegate(valueContainer.GetValue());
            }
        }
    }
}
