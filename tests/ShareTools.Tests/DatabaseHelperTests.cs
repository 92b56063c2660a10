/*
 * Tests the connection-string helpers against files in a fresh temporary folder, which Dispose
 * deletes along with its contents. Loading reads cnn.txt unless another name is given, trims each
 * line and drops blank ones, and fails with a message when the file is missing or holds only blank
 * lines. Saving and then loading a named file gives back the same lines. Building a connection
 * string adds an instance name only to a bare remote host.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using ShareTools.Db;
using Xunit;

namespace ShareTools.Tests
{
    public class DatabaseHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        private readonly string m_folder = Directory.CreateTempSubdirectory("sharetools").FullName;

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void LoadConnectionString_MissingFile_Fails()
        {
            // Nothing has been written, so the default file is missing.
            var result = DatabaseHelper.LoadConnectionString(m_folder);

            Assert.False(result.IsSuccess);
            Assert.NotNull(result.ErrorMessage);
        }

        [Fact]
        public void LoadConnectionString_OnlyBlankLines_Fails()
        {
            File.WriteAllLines(Path.Combine(m_folder, "cnn.txt"), new[] { "", "", "" });

            var result = DatabaseHelper.LoadConnectionString(m_folder);

            Assert.False(result.IsSuccess);
            Assert.NotNull(result.ErrorMessage);
        }

        [Fact]
        public void LoadConnectionString_GoodFile_ReturnsTrimmedLinesWithoutBlanks()
        {
            // Example: "  first  ", "", "second" loads as "first" and "second".
            File.WriteAllLines(Path.Combine(m_folder, "cnn.txt"), new[] { "  first  ", "", "second" });

            var result = DatabaseHelper.LoadConnectionString(m_folder);

            Assert.True(result.IsSuccess);
            Assert.Equal(new[] { "first", "second" }, result.Body);
        }

        [Fact]
        public void SaveConnectionString_ThenLoad_ReturnsTheStrings()
        {
            var save = DatabaseHelper.SaveConnectionString(m_folder, new List<string> { "a=1", "b=2" }, "MasterCS.txt");
            var result = DatabaseHelper.LoadConnectionString(m_folder, "MasterCS.txt");

            Assert.True(save.IsSuccess);
            Assert.Equal(new[] { "a=1", "b=2" }, result.Body);
        }

        [Theory]
        [InlineData("host", false, "host\\SQLSHH")]
        [InlineData("host\\OTHER", false, "host\\OTHER")]
        [InlineData("host", true, "host")]
        public void GetConnectionString_AddsInstanceOnlyToBareRemoteHost(string instance, bool isLocal, string dataSource)
        {
            // Parsed back with SqlConnectionStringBuilder, so the test compares fields rather than
            // the string's exact layout. A remote "host" becomes host\SQLSHH, a host that already
            // names an instance is kept as it is, and a local host is left bare.
            var cnn = new SqlConnectionStringBuilder(DatabaseHelper.GetConnectionString(instance, "master", "sa", "pwd", isLocal));

            Assert.Equal(dataSource, cnn.DataSource);
            Assert.Equal("master", cnn.InitialCatalog);
            Assert.Equal("sa", cnn.UserID);
        }
    }
}
