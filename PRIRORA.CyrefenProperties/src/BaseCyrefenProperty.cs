/*
 * Defines property holders that each keep one value, turn themselves into protobuf bytes and
 * report changes. A caller sets a value through SetValue, which hands it to the subclass's
 * ApplyNewValue for type checking and storage. SetValue then raises the static ChangeNotified
 * event shared by every property instance, unless told not to, and always raises the instance's
 * PropertyChanged event. Incoming bytes go the other way: DeserializeThis decodes a fresh
 * container of the same type and passes its value to RequestSetDelegate rather than storing it, so
 * the owner decides whether to apply it. The array subclasses differ only in element type and in
 * which input shapes they accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.CyrefenProperties
{
    public abstract class BaseCyrefenProperty
    {
        private long m_id;

        public long Id { get { return m_id; } set { m_id = value; } }

        /// <summary>
        /// Static, so one subscription hears changes from every property of every subclass; the
        /// sender argument tells the handler which property changed.
        /// </summary>
        public static event EventHandler ChangeNotified;

        /// <summary>
        /// Writes this instance to a temporary stream with protobuf-net and returns the bytes; the
        /// stream is disposed only after ToArray has copied them out.
        /// </summary>
        public byte[] SerializeThis()
        {
            using (var tmp = new MemoryStream())
            {
                Serializer.Serialize(tmp, this);
                return tmp.ToArray();
            }
        }

        public abstract void DeserializeThis(MemoryStream stream);
        protected abstract void ApplyNewValue(Object value);
        public abstract string GetDiagValueString();

        /// <summary>
        /// Order matters: the value is stored before either event fires, so handlers that read
        /// GetValue see the new value. Passing false for notifyListeners skips only the shared
        /// ChangeNotified event; the per-instance PropertyChanged event is raised regardless.
        /// </summary>
        public void SetValue(object value, bool notifyListeners = true)
        {
            ApplyNewValue(value);

            if (notifyListeners)
            {
                NotifyOfChange();
            }

            OnPropertyChanged();
        }

        public event EventHandler PropertyChanged;

        protected virtual void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        private void NotifyOfChange()
        {
            ChangeNotified?.Invoke(this, EventArgs.Empty);
        }
    }

    [ProtoContract]
    public class CyrefenPropertyIntArray : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        int[] m_value;

        /// <summary>
        /// A null value clears the property to null. An int[] is stored by reference, not copied,
        /// so later changes the caller makes to that array show through GetValue. Any other type
        /// trips the assertion; if that returns, temp is still null and the stored array is
        /// cleared.
        /// </summary>
        protected override void ApplyNewValue(Object value)
        {
            int[] temp = null;

            if (value != null)
            {
                if (value is int[])
                {
                    temp = (int[])value;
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

        /// <summary>
        /// Returns the stored array itself; writing into it changes the property without going
        /// through SetValue, and so without any event.
        /// </summary>
        public int[] GetValue()
        {
            return m_value;
        }

        public RequestSetValue RequestSetDelegate { get; set; }
        public delegate void RequestSetValue(int[] newValue);

        /// <summary>
        /// Nothing is read from the stream when no delegate is set, so the stream position stays
        /// where it was. Otherwise a new instance is decoded from the stream and only its array is
        /// forwarded; this instance's own array stays unchanged unless the delegate applies the new
        /// one.
        /// </summary>
        public override void DeserializeThis(MemoryStream stream)
        {
            if (RequestSetDelegate != null)
            {
                CyrefenPropertyIntArray valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenPropertyIntArray>(stream);
                this.RequestSetDelegate(valueContainer.GetValue());
            }
        }
    }

    [ProtoContract]
    public class CyrefenPropertyStringArray : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        string[] m_value;

        /// <summary>
        /// Besides string[], accepts any IReadOnlyList&lt;string&gt;, such as a List&lt;string&gt;,
        /// which ToArray copies into a new array; a string[] is kept as the same array.
        /// </summary>
        protected override void ApplyNewValue(Object value)
        {
            string[] temp = null;

            if (value != null)
            {
                if (value is string[])
                {
                    temp = (string[])value;
                }
                else if (value is IReadOnlyList<string>)
                {
                    temp = ((IReadOnlyList<string>)value).ToArray();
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

        public string[] GetValue()
        {
            return m_value;
        }

        public RequestSetValue RequestSetDelegate { get; set; }
        public delegate void RequestSetValue(string[] newValue);

        public override void DeserializeThis(MemoryStream stream)
        {
            if (RequestSetDelegate != null)
            {
                CyrefenPropertyStringArray valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenPropertyStringArray>(stream);
                this.RequestSetDelegate(valueContainer.GetValue());
            }
        }
    }

    [ProtoContract]
    public class CyrefenPropertyRegularityArray : BaseCyrefenProperty
    {
        [ProtoMember(1)]
        AssignerRegularity[] m_value;

        protected override void ApplyNewValue(Object value)
        {
            AssignerRegularity[] temp = null;

            if (value != null)
            {
                if (value is AssignerRegularity[])
                {
                    temp = (AssignerRegularity[])value;
                }
                else
                {
                    PriroraAssert.Assert(false, "Unable to cast incoming value to valid AssignerRegularity[] property type.");
                }
            }

            m_value = temp;
        }

        public override string GetDiagValueString()
        {
            return GetType().Name + "[" + m_value.AsString(false) + "]";
        }

        public AssignerRegularity[] GetValue()
        {
            return m_value;
        }

        public RequestSetValue RequestSetDelegate { get; set; }
        public delegate void RequestSetValue(AssignerRegularity[] newValue);

        public override void DeserializeThis(MemoryStream stream)
        {
            if (RequestSetDelegate != null)
            {
                CyrefenPropertyRegularityArray valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenPropertyRegularityArray>(stream);
                this.RequestSetDelegate(valueContainer.GetValue());
            }
        }
    }

    [ProtoContract]
    public class CyrefenPropertyEnumArray<TEnum> : BaseCyrefenProperty where TEnum : struct
    {
        [ProtoMember(1)]
        TEnum[] m_value;

        /// <summary>
        /// TEnum is only constrained to struct, so arrays of any value type pass, not just enums. A
        /// List&lt;TEnum&gt; of three items becomes a new three-element array, while a TEnum[] is
        /// kept as is.
        /// </summary>
        protected override void ApplyNewValue(Object value)
        {
            TEnum[] temp = null;

            if (value != null)
            {
                if (value is TEnum[])
                {
                    temp = (TEnum[])value;
                }
                else if (value is IReadOnlyList<TEnum>)
                {
                    temp = ((IReadOnlyList<TEnum>)value).ToArray();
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

        public TEnum[] GetValue()
        {
            return m_value;
        }

        public RequestSetValue RequestSetDelegate { get; set; }
        public delegate void RequestSetValue(TEnum[] newValue);

        public override void DeserializeThis(MemoryStream stream)
        {
            if (RequestSetDelegate != null)
            {
                CyrefenPropertyEnumArray<TEnum> valueContainer = ProtoBuf.Serializer.Deserialize<CyrefenPropertyEnumArray<TEnum>>(stream);
                this.RequestSetDelegate(valueContainer.GetValue());
            }
        }
    }
}
