/*
 * Checks the protobuf schema text the program produces for its two exporters, how VmPath builds
 * and hashes a dotted path, and how VersionMapper follows old paths to new hashes. The schema
 * tests drive the shared program through the console command and read the .proto file it writes
 * into the log folder. The mapper test puts its own mappings file in the config folder and deletes
 * it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PRIRORA.PropertyNotification;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib.Hashing;
using Xunit;

namespace PRIRORA.ControlRoomCore.Tests
{
    public class PropertyNotificationTests
    {
        [Fact]
        public void GenerateProtoFile360WritesAProto2SchemaOfTheCyrefenProperties()
        {
            // Writes the 360 schema into the log folder, and the printed output is expected to
            // name the written file.
            var output = ProgramFixture.Run("ProtoBufManager GenerateProtoFile 360");
            var path = Path.Combine(SystemFilePaths.BaseLogFileDir, "PropertyTypes.proto");
            var schema = File.ReadAllText(path);

            Assert.Contains(path, output);
            // The CRLF line endings are part of the expected header, and the syntax line must
            // appear only once in the file.
            Assert.StartsWith("syntax = \"proto2\";\r\npackage PRIRORA.CyrefenProperties;\r\n", schema);
            Assert.Equal(1, Regex.Matches(schema, "syntax = ").Count);
            Assert.Contains("message Prirora360ProtoBufExporter {", schema);
            Assert.Contains("optional CyrefenProperty_MeterPluginRtaPeakHold CyrefenPropertyMeterPluginRtaPeakHold = 51;", schema);
            Assert.Contains("optional MeterPluginRtaPeakHold m_value = 1 [default = MeterPluginRtaPeakHold_PeakHold_Off];", schema);
        }

        [Fact]
        public void GenerateProtoFilePluginListsTheSchemaOfThePluginContracts()
        {
            // With -l the schema is printed rather than read back from a file, and the printed
            // text carries no syntax header.
            var output = ProgramFixture.Run("ProtoBufManager GenerateProtoFile Plugin -l");

            Assert.DoesNotContain("syntax", output);
            Assert.Contains("message PluginProtoBufExporter {", output);
            Assert.Contains("optional PluginPrepareEventArgs PluginPrepareEventArgs = 1;", output);
            Assert.Contains("optional ChanStripsWidthMode ChanStripsWidthMode = 53 [default = ChanStrips_WidthFull];", output);
            Assert.Contains("ChanStrips_WidthFull = 0;", output);
        }

        [Theory]
        [InlineData("360", "PropertyTypes.proto")]
        [InlineData("Plugin", "AssignerArgsTypes.proto")]
        public void GeneratedSchemaHasUniqueEnumValueNamesAndDefaultsThatExist(string product, string file)
        {
            ProgramFixture.Run("ProtoBufManager GenerateProtoFile " + product);
            var schema = File.ReadAllText(Path.Combine(SystemFilePaths.BaseLogFileDir, file));
            // Maps each top-level enum name to its value names. Multiline lets ^ match at line
            // starts, so the lazy body stops at the first closing brace in column zero, and
            // Singleline lets the body span lines. For example, "enum E {\n A = 0;\n B = -1;\n}"
            // gives E -> [A, B].
            var enums = Regex.Matches(schema, @"^enum (\w+) \{(.*?)^\}", RegexOptions.Multiline | RegexOptions.Singleline).ToDictionary(
                e => e.Groups[1].Value, e => Regex.Matches(e.Groups[2].Value, @"(\w+) = -?\d+;").Select(v => v.Groups[1].Value).ToList());
            var names = enums.Values.SelectMany(v => v).ToList();

            Assert.NotEmpty(names);
            // Names are grouped over the flattened list, so a value name must be unique across all
            // enums, not only within its own.
            Assert.Empty(names.GroupBy(n => n).Where(g => g.Count() > 1).Select(g => g.Key));
            // Matches fields shaped like "Type name = N [default = V]". The space before the
            // bracket is optional.
            foreach (Match field in Regex.Matches(schema, @"(\w+) \w+ = \d+ ?\[default = (\w+)\]"))
            {
                // Defaults on fields whose type is not one of the parsed enums are not checked.
                if (enums.TryGetValue(field.Groups[1].Value, out var values))
                {
                    Assert.Contains(field.Groups[2].Value, values);
                }
            }
        }

        [Fact]
        public void VmPathHashesTheDottedPathAsJuceDoes()
        {
            // Extend joins the parts with a dot, which gives "Mixer.Gain".
            var path = new VmPath("Mixer").Extend("Gain");

            Assert.Equal("Mixer.Gain", path.Path);
            Assert.Equal(-6869980790169602634L, path.GetHash());
        }

        [Fact]
        public void VersionMapperMapsAnOldPathThroughItsChainToTheNewHash()
        {
            // Initialises the shared program first, so the config folder is used only after the
            // home variable has been set.
            _ = ProgramFixture.Instance;
            Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            var mappingFile = Path.Combine(SystemFilePaths.ConfigFileDir, "VersionMappings.xml");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Config", "VersionMappings.xml"), mappingFile, true);
            // With the shipped mappings copied in (overwriting any existing file), a path that has
            // no mapping is expected to hash as itself.
            Assert.Equal("Any.Path".GetJuceHash(), new VersionMapper().MapPathToHash("Any.Path"));

            // The two entries chain Old.Gain to Mid.Gain to Mixer.Gain, so mapping must follow the
            // chain to its end rather than stop after one step.
            File.WriteAllText(mappingFile, "<ArrayOfLookupEntry>" +
                "<LookupEntry><Key>Old.Gain</Key><Value>Mid.Gain</Value></LookupEntry>" +
                "<LookupEntry><Key>Mid.Gain</Key><Value>Mixer.Gain</Value></LookupEntry></ArrayOfLookupEntry>");
            try
            {
                // Created after the rewrite so that it reads the two-entry file.
                var mapper = new VersionMapper();

                Assert.Equal("Mixer.Gain".GetJuceHash(), mapper.MapPathToHash("Old.Gain"));
                Assert.Equal("Mixer.Gain".GetJuceHash(), mapper.OldHashToNewHash("Old.Gain".GetJuceHash()));
            }
            finally
            {
                // Removing the file leaves these test mappings out of later tests that share this
                // home.
                File.Delete(mappingFile);
            }
        }
    }
}
