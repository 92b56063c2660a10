/*
 * Wraps a single value of any type T as a property, storing it through SetValue and forwarding
 * received values to RequestSetDelegate.
 */
using System;
using System.IO;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenProperties
{
    [ProtoContract]
    public class CyrefenProperty<T> : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        T m_value;

        public CyrefenProperty() {}

        /// <summary>
        /// Sets the starting value directly, without raising any event.
        /// </summary>
        public CyrefenProperty(T initialValue)
        { m_value = initialValue; }        

        /// <summary>
        /// The check is a type test on the boxed value with no conversion: for T of int, a boxed 5
        /// is accepted but a boxed 5L fails the assertion. A null value stores default(T), which is
        /// 0 for int and null for reference types.
        /// </summary>
        protected override void ApplyNewValue(Object value)
        {
            var temp = default(T);

            if (value != null)
            {
                if (value is T)
                {
                    temp = (T)value;
                }
                else
                { PriroraAssert.Assert(false, "Unable to cast incoming value to valid template property type."); }
            }

            m_value = temp;
        }

        public override string GetDiagValueString()
        {
            // Example: CyrefenProperty<int> holding 5 gives "CyrefenProperty`1<Int32>(5)".
            return string.Format("{0}<{1}>({2})", GetType().Name, typeof(T).Name, m_value);
        }

        public T GetValue()
        {
            return m_value;
        }

        public RequestSetValue RequestSetDelegate { get; set; }
        public delegate void RequestSetValue(T newValue);

        public override void DeserializeThis(MemoryStream stream)
        {
            if (RequestSetDelegate != null)
            {
                CyrefenProperty<T> valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenProperty<T>>(stream);
                this.RequestSetDelegate(valueContainer.GetValue());
            }
        }
    }
}
