/*
 * Writes a proto2 schema file in a fixed layout: the syntax line, each package declaration on its
 * own line, a blank line, then the schema body. A subclass supplies the raw schema through
 * GetProto. GenerateProtoString removes the syntax line and its blank line from that text and
 * passes the result through the subclass's replacers in order. GenerateProtoFile wraps that body
 * with the header.
 */
using System;
using System.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// Generates a proto file describing the CYREFEN Property hierarchy, for reading by C++ in other programs.
    /// </summary>
    internal abstract class ProtoBufExporter
    {
        #region Interface
        /// <summary>
        /// Also used to find and remove the same line in GetProto's output, so it must match that
        /// output exactly.
        /// </summary>
        protected const string SyntaxDeclaration = @"syntax = ""proto2"";";

        protected abstract string GetProto();
        #endregion

        private string m_filename;
        private string[] m_packageDeclarations;
        private StringReplacer[] m_customStringReplacers;

        public ProtoBufExporter(string filename, string[] packageDeclarations, StringReplacer[] customStringReplacers)
        {
            PriroraAssert.Assert(packageDeclarations != null);
            PriroraAssert.Assert(customStringReplacers != null);

            m_filename = filename;
            m_packageDeclarations = packageDeclarations;
            m_customStringReplacers = customStringReplacers;
        }

        public void GenerateProtoFile()
        {
            Console.Write("Writing proto to {0}", m_filename);
            // StreamWriter creates or overwrites the file; the lines written here end with CRLF on
            // any platform.
            using (StreamWriter writer = new StreamWriter(m_filename))
            {
                writer.Write(SyntaxDeclaration);
                writer.Write("\r\n");
                foreach (string packageDeclaration in m_packageDeclarations)
                {
                    writer.Write(packageDeclaration);
                    writer.Write("\r\n");
                }
                writer.Write("\r\n");

                string propertyTypeProto = GenerateProtoString();
                writer.Write(propertyTypeProto);

                writer.Close();
            }
        }

        public string GenerateProtoString()
        {
            // The returned string has no syntax or package lines, so callers that print it see
            // only the messages.
            string propertyTypeProto = GetProto();
            // The declaration is followed by one blank line, with the platform's line ends.
            propertyTypeProto = propertyTypeProto.Replace(SyntaxDeclaration + "\r\n\r\n", "").Replace(SyntaxDeclaration + "\n\n", "");
            // Perform any additional replacements:
            if (m_customStringReplacers != null)
            {
                foreach (StringReplacer customStringReplacer in m_customStringReplacers)
                {
                    propertyTypeProto = customStringReplacer(propertyTypeProto);
                }
            }
            return propertyTypeProto;
        }

        /// <summary>
        /// Delegate to allow multiple string replacements in protobuf output.
        /// </summary>
        internal delegate string StringReplacer(string inputString);
    }
}
