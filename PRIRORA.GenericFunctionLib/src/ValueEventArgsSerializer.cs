/*
 * Round-trips values and collections through indented XML with DataContractSerializer. A resolver
 * writes each type's full name and assembly name in the XML, so that Read can find the type again.
 * ToXml and FromXml wrap Write and Read around a memory stream and convert with UTF-8. On reading,
 * the resolver accepts only the declared type or a type derived from ValueEventArgs; any other
 * named type is refused.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Writes values (and collections of them) as XML with each value's type named, so any value
    /// type reads back as itself without a list of known types.
    /// </summary>
    public static class ValueEventArgsSerializer
    {
        /// <summary>
        /// One settings object, with its resolver, is shared by every call; each call builds a new
        /// serializer for typeof(T).
        /// </summary>
        private static readonly DataContractSerializerSettings s_settings = new DataContractSerializerSettings { DataContractResolver = new TypeNameResolver() };

        public static void Write<T>(Stream stream, T graph)
        {
            // XmlWriter.Create leaves the caller's stream open by default, and disposing the
            // writer flushes it, so ToXml can read the bytes after Write returns.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                new DataContractSerializer(typeof(T), s_settings).WriteObject(writer, graph);
            }
        }

        public static T Read<T>(Stream stream)
        {
            // DTDs are refused and no XML resolver is set, so reading fetches no external
            // entities.
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)new DataContractSerializer(typeof(T), s_settings).ReadObject(reader);
            }
        }

        public static string ToXml<T>(T graph)
        {
            using (var stream = new MemoryStream())
            {
                Write(stream, graph);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromXml<T>(string xml)
        {
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
            {
                return Read<T>(stream);
            }
        }

        /// <summary>
        /// Names each type by its full name and assembly; reads back value types only.
        /// </summary>
        private sealed class TypeNameResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                // A type the known-type resolver can already name keeps that name.
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    return true;
                }

                var dictionary = new XmlDictionary();
                // For example BoolValueEventArgs is written as the name
                // "PRIRORA.NetworkTypes.BoolValueEventArgs", with the simple name of its assembly
                // as the namespace.
                typeName = dictionary.Add(type.FullName);
                typeNamespace = dictionary.Add(type.Assembly.GetName().Name);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                // The name and namespace are joined back into an assembly-qualified name, and
                // because throwOnError is false, an unknown type gives null.
                var type = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null) ?? Type.GetType(typeName + ", " + typeNamespace, false);
                return type == null || type == declaredType || typeof(ValueEventArgs).IsAssignableFrom(type) ? type : null;
            }
        }
    }
}
