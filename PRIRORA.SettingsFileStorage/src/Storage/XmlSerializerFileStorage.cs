/*
 * Saves a storage client registry's state to an XML file and restores it, using XmlSerializer over
 * a ClientMementoList whose extra known types come from the registry's CurrentClientMementoTypes.
 * Save asks the registry for a memento list and serializes it into memory. It then overwrites the
 * file, flushes it to disk and clears the registry's need-to-save flag. Load opens the file,
 * deserializes the list through a reader that prohibits DTDs, and hands it to the registry to
 * apply. Both methods log the attempt, and on any exception they log an error and rethrow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using PRIRORA.SettingsFileStorage.Client;
using PRIRORA.Severity;


namespace PRIRORA.SettingsFileStorage.Storage
{
    internal class XmlSerializerFileStorage : SerializerFileStorage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("XmlSerializerFileStorage",SourceLevels.Information);


        public override void Save(StorageClientRegistry clientRegistry, string filePath)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "About to write save data to " + filePath + " for " + clientRegistry.Name);
                // The need-to-save flag is cleared only after the write completes, so if the
                // write throws, the registry still reports unsaved changes.
                using (MemoryStream bufferStream = new MemoryStream())
                {
                    // The extra types let the serializer handle the concrete memento types held in
                    // the list. Load builds its serializer from the same property, so reading a
                    // file back relies on the registry reporting matching types.
                    XmlSerializer serializer = new XmlSerializer(typeof(ClientMementoList), clientRegistry.CurrentClientMementoTypes.ToArray());
                    serializer.Serialize(bufferStream, clientRegistry.GenerateMementoList());
                    // The file is opened only after Serialize has succeeded, so a serialization
                    // failure leaves any existing file untouched; Create truncates it from here
                    // on.
                    using (FileStream destinationStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 0x00010000, FileOptions.None))
                    {
                        bufferStream.WriteTo(destinationStream);
                        // Passing true flushes through to the disk, not just to the operating
                        // system's cache.
                        destinationStream.Flush(true);
                    }
                }
                clientRegistry.ResetNeedToSave();

            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to write object {0} to Stream via XmlSerializer {1}", typeof(ClientMementoList), e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        public override void Load(StorageClientRegistry clientRegistry, string filePath)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "About to load data from " + filePath + " for " + clientRegistry.Name);
                // Open throws if the file is missing, and FileShare.None makes the open fail while
                // another handle holds the file.
                using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None, 0x00010000, FileOptions.None))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ClientMementoList), clientRegistry.CurrentClientMementoTypes.ToArray());
                    // A document containing a DTD makes the reader throw, and the null resolver
                    // fetches no external resources.
                    XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(sourceStream, readerSettings))
                    {
                        ClientMementoList clientMementoList = (ClientMementoList)serializer.Deserialize(reader);
                        // The registry is only changed after the whole list has deserialized, so a
                        // parse failure leaves it as it was.
                        clientRegistry.ApplyMementoList(clientMementoList);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to read object type {0} via XmlSerializer from stream ", e);
                throw;
            }
        }
        public override int GetFileVersion(StorageClientRegistry clientRegistry, string filePath)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "GetFileVersion is not yet implemented");
            throw new NotImplementedException();
        }
    }
}
