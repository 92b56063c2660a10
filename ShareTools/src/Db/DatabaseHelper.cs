/*
 * Reads and writes a plain-text list of SQL Server connection strings, builds and tests connection
 * strings, and attaches two application databases to a named local instance. AttachDatabase is the
 * main path: it starts the instance service, tests the master connection, creates and seeds the CS
 * and HeaderCS tables in master, then attaches MainIRDB and TempIRDB from files under the given
 * folder, but only when a connection to that database fails. It then saves both database strings
 * to cnn.txt and the master string to MasterCS.txt. Every connection test first launches netsh to
 * add firewall rules. Most failures come back as ErrorResult or are swallowed, not thrown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;
using Microsoft.SqlServer.Management.Smo;

namespace ShareTools.Db
{
	public static class DatabaseHelper
	{
		public static string DefaultUserId = "sa";
		public static string DefaultPwd = "YOUR_SA_PASSWORD";

		/// <param name="cnnPath">فولدر حاوی فایل ایجاد شده توسط کانفیگ</param>
		/// <param name="cnnFile">نام فایل کانفیگ</param>
		public static ErrorResult LoadConnectionString(string cnnPath, string cnnFile = "cnn.txt")
		{
			// Body holds the non-empty lines, trimmed, in file order. A line of only spaces passes
			// the empty check and is added as an empty string.
			try
			{
				var path = Path.Combine(cnnPath, cnnFile);
				if (!File.Exists(path))
				{
					return new ErrorResult() { IsSuccess = false, ErrorMessage = "فایل کانفیگ بانک اطلاعاتی برنامه یافت نشد" };
				}

				var lines = File.ReadAllLines(path);
				var items = new List<string> { };
				foreach (var line in lines)
				{
					if (!string.IsNullOrEmpty(line))
					{
						items.Add(line.Trim());
					}
				}

				// For example, a file of two blank lines gives zero items, so the result is this
				// error rather than success.
				if (items.Count == 0)
				{
					return new ErrorResult() { IsSuccess = false, ErrorMessage = "فایل کانفیگ بانک اطلاعاتی برنامه خالی است" };
				}

				return new ErrorResult() { IsSuccess = true, Body = items };
			}
			catch (Exception)
			{
				// Any I/O exception becomes a failure whose ErrorMessage is null.
				return new ErrorResult() { IsSuccess = false };
			}
		}

		/// <param name="cnnPath">فولدر ثبت فایل کانفیگ</param>
		/// <param name="connectionStrings">آدرس همه دیتابیس بانک اطلاعاتی</param>
		/// <param name="cnnFile">نام فایل کانفیگ</param>
		public static ErrorResult SaveConnectionString(string cnnPath, List<string> connectionStrings, string cnnFile = "cnn.txt")
		{
			try
			{
				// WriteAllLines replaces the whole file, one string per line, rather than
				// appending to it.
				File.WriteAllLines(Path.Combine(cnnPath, cnnFile), connectionStrings);
				return new ErrorResult() { IsSuccess = true };
			}
			catch (Exception)
			{
				return new ErrorResult() { IsSuccess = false };
			}
		}

		/// <param name="cnnPath">فولدر ثبت فایل کانفیگ</param>
		/// <param name="connectionString">آدرس بانک اطلاعاتی</param>
		/// <param name="cnnFile">نام فایل کانفیگ</param>
		public static ErrorResult SaveConnectionString(string cnnPath, string connectionString, string cnnFile = "cnn.txt")
		{
			// Wraps the single string in a one-element list, so the file is left with exactly one
			// line.
			return SaveConnectionString(cnnPath, new List<string>() { connectionString }, cnnFile);
		}

		/// <param name="instance">ایستنس در صورت خالی بودن از شناسه اصلی استفاده میگردد</param>
		/// <param name="dbName">نام دیتابیس</param>
		/// <param name="userId">نام کاربری دستابیس</param>
		/// <param name="pwd">رمز دیتابیس</param>
		/// <param name="isLocal">آیا لوکال است</param>
		public static string GetConnectionString(string instance, string dbName, string userId, string pwd, bool isLocal)
		{
			// Same builder that CheckConnectionString uses, so a string that passes the check here
			// is built the same way.
			return BuildConnectionString(instance, dbName, userId, pwd, isLocal);
		}

		private static string BuildConnectionString(string instance, string dbName, string userId, string pwd, bool isLocal)
		{
			var builder = new SqlConnectionStringBuilder();
			if (isLocal)
			{
				// This only sets the workstation id keyword. DataSource is still decided below
				// from instance.
				builder.WorkstationID = ".";
			}
			builder.InitialCatalog = dbName ?? string.Empty;
			builder.UserID = userId ?? string.Empty;
			builder.Password = pwd ?? string.Empty;
			// When instance is null or empty, DataSource is left unset.
			if (!string.IsNullOrEmpty(instance))
			{
				// A remote host without an instance part gets the SQLSHH instance appended:
				// "server1" becomes "server1\SQLSHH". "server1\X" and any local instance are used
				// as given.
				if (!isLocal && !instance.Contains("\\"))
					instance += "\\SQLSHH";
				builder.DataSource = instance;
			}
			// A null dbName, userId or pwd becomes an empty keyword instead of being left out.
			return builder.ConnectionString;
		}

		public static void AddFirewallPort()
		{
			// Inbound TCP 1433 and UDP 1434, outbound TCP 1433 and 1434. At launch the single
			// quotes become double quotes (char 34), so each rule name containing spaces reaches
			// netsh as one argument.
			var cmds = new List<string> {
				"advfirewall firewall add rule name='A-IRANIAN SOLDALIN IN 1433' dir=in action=allow protocol=TCP localport=1433",
				"advfirewall firewall add rule name='A-IRANIAN SOLDALIN IN 1434' dir=in action=allow protocol=UDP localport=1434",

				"advfirewall firewall add rule name='A-IRANIAN SOLDALIN Port 1433' dir=out action=allow protocol=TCP localport=1433",
				"advfirewall firewall add rule name='A-IRANIAN SOLDALIN Port 1434' dir=out action=allow protocol=TCP localport=1434"
			};

			foreach (var cmd in cmds)
			{
				try
				{
					var pro = new System.Diagnostics.ProcessStartInfo("netsh", cmd.Replace("'", Convert.ToChar(34).ToString()))
					{
						// The runas verb with UseShellExecute asks for elevation. Each rule runs
						// as its own process that is not waited for, and a launch error is
						// swallowed so the remaining rules are still tried.
						Verb = "runas",
						UseShellExecute = true,
						CreateNoWindow = false,
						LoadUserProfile = true,
						WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
					};
					System.Diagnostics.Process.Start(pro);
				}
				catch
				{

				}
			}
		}

		/// <param name="instance">ایستنس در صورت خالی بودن از شناسه اصلی استفاده میگردد</param>
		/// <param name="dbName">نام دیتابیس</param>
		/// <param name="userId">نام کاربری دستابیس</param>
		/// <param name="pwd">رمز دیتابیس</param>
		/// <param name="isLocal">آیا لوکال است</param>
		public static async Task<ErrorResult> CheckConnectionString(string instance, string dbName, string userId, string pwd, bool isLocal)
		{
			var cnn = BuildConnectionString(instance, dbName, userId, pwd, isLocal);
			return await CheckConnectionString(cnn);
		}

		public static async Task<ErrorResult> CheckConnectionString(string connectionString)
		{
			// The firewall rules are launched on every check, whatever the connection string is,
			// and before the open is attempted.
			AddFirewallPort();
			try
			{
				using (SqlConnection cnn = new SqlConnection(connectionString))
				{
					// The test is just opening and closing the connection. Any failure returns the
					// exception's message.
					await cnn.OpenAsync();
					cnn.Close();
				}

				return new ErrorResult { IsSuccess = true };
			}
			catch (Exception ex)
			{
				return new ErrorResult { IsSuccess = false, ErrorMessage = ex.Message };
			}
		}

		public static async Task<ErrorResult> TestAndAttachDatabaseByDefault(string folderPath)
		{
			var load = LoadConnectionString(folderPath);

			if (load.IsSuccess && load.Body != null && load.Body.Count > 0)
			{
				// Points the first saved string at master by replacing both database names, e.g.
				// "initial catalog=MainIRDB" becomes "initial catalog=master". If loading fails or
				// finds nothing, that load result is returned unchanged.
				return await AttachDatabase(load.Body[0].Replace("MainIRDB", "master").Replace("TempIRDB", "master"), folderPath);
			}
			return load;
		}

		public static async Task<ErrorResult> TestAndAttachDatabaseByDefaultOnSetup(string folderPath)
		{
			// Fixed string to master on the local SQLSHH instance as sa, which does not depend on
			// any saved config file.
			return await AttachDatabase("workstation id=.;initial catalog=master;user id=sa;pwd=YOUR_SA_PASSWORD;data source=.\\sqlshh", folderPath);
		}

		private static void StartSqlService()
		{
			try
			{
				// The sc process starts here are fire-and-forget and not awaited; the service
				// start below is waited for before the attach connects.
				var cmd = @"sdset MSSQL$SQLSHH 'D:(A;;CCLCSWRPWPDTLOCRRC;;;SY)(A;;CCDCLCSWRPWPDTLOCRSDRCWDWO;;;BA)(A;;CCLCSWLOCRRC;;;IU)(A;;CCLCSWLOCRRC;;;SU)(A;;RPWPCR;;;«SID«)S:(AU;FA;CCDCLCSWRPWPDTLOCRSDRCWDWO;;;WD)'";
				// For each SID subkey under ProfileList, runs sc sdset on the MSSQL$SQLSHH service
				// with that SID put into the descriptor. Quotes are converted the same way as in
				// AddFirewallPort.
				const string profileListKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
				// If the key cannot be opened, the null result throws here and the outer catch
				// skips every sdset call. The service start below is still attempted.
				var sids = Registry.LocalMachine.OpenSubKey(profileListKey).GetSubKeyNames();
				foreach (var sid in sids)
				{
					var rp = cmd.Replace("«SID«", sid).Replace("'", Convert.ToChar(34).ToString());
					try
					{
						var pro = new System.Diagnostics.ProcessStartInfo
						{
							FileName = "sc",
							Arguments = rp,
							UseShellExecute = true,
							CreateNoWindow = false,
							LoadUserProfile = true,
							WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
						};
						System.Diagnostics.Process.Start(pro);
					}
					catch
					{

					}
				}
			}
			catch
			{
			}

			try
			{
				var pro = new System.Diagnostics.ProcessStartInfo
				{
					FileName = "net",
					Arguments = "start MSSQL$SQLSHH",
					UseShellExecute = true,
					CreateNoWindow = false,
					LoadUserProfile = true,
					WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
				};
				// Waits for net start to finish, so the service is running or has failed before
				// the attach connects. The ?. covers Start returning null.
				System.Diagnostics.Process.Start(pro)?.WaitForExit();
			}
			catch
			{

			}
		}

		public static async Task<ErrorResult> AttachDatabase(string masterConnectionString, string folderPath)
		{
			StartSqlService();
			var cmd = @"CREATE DATABASE <??DbName??> ON 
            (FILENAME = N'<??path??>'),
            (FILENAME = N'<??pathlog??>')
              FOR ATTACH ;";


			// Fills the attach template with .mdf and .ldf paths under the folder's MainIRDB
			// subfolder, doubling single quotes for the N'' literal. For example, folder D:\App
			// gives N'D:\App\MainIRDB\TempIRDB.mdf'.
			var irDb = cmd.Replace("<??path??>", Path.Combine(folderPath, @"MainIRDB\MainIRDB.mdf").Replace("'", "''"));
            var temp = cmd.Replace("<??path??>", Path.Combine(folderPath, @"MainIRDB\TempIRDB.mdf").Replace("'", "''"));
            irDb = irDb.Replace("<??pathlog??>", Path.Combine(folderPath, @"MainIRDB\MainIRDB_log.ldf").Replace("'", "''"));
            temp = temp.Replace("<??pathlog??>", Path.Combine(folderPath, @"MainIRDB\TempIRDB_log.ldf").Replace("'", "''"));
            irDb = irDb.Replace("<??DbName??>", "MainIRDB");
			temp = temp.Replace("<??DbName??>", "TempIRDB");

			// If master is unreachable, nothing is created or attached, and that check's error is
			// returned as it is.
			var check = await CheckConnectionString(masterConnectionString);
			if (!check.IsSuccess)
			{
				return check;
			}

			// Errors inside table creation are ignored, so the attach steps run even when the
			// tables already exist.
			await createDatabases(masterConnectionString);

            // Every occurrence of master in any of these three casings is replaced anywhere in the
            // string, e.g. "initial catalog=master" becomes "initial catalog=MainIRDB".
            var cnnDb = masterConnectionString.Replace("master", "MainIRDB").Replace("Master", "MainIRDB").Replace("MASTER", "MainIRDB");
            // The attach runs only when MainIRDB cannot be opened, so a rerun on an instance where
            // it is already attached skips the CREATE.
            check = await CheckConnectionString(cnnDb);
			if (!check.IsSuccess)
			{
				try
				{
					SqlConnection cnn = new SqlConnection(masterConnectionString);
					SqlCommand cmdSql = new SqlCommand(irDb, cnn);

					await cnn.OpenAsync();
					await cmdSql.ExecuteNonQueryAsync();
					cnn.Close();
				}
				catch (Exception ex)
				{
					return new ErrorResult() { IsSuccess = false, ErrorMessage = "خطایی اتفاق افتاد" + Environment.NewLine + ex.Message };
				}
			}

            // Same steps for TempIRDB. A failure here returns after MainIRDB may already have been
            // attached.
            var tempDb = masterConnectionString.Replace("master", "TempIRDB").Replace("Master", "TempIRDB").Replace("MASTER", "TempIRDB");
            check = await CheckConnectionString(tempDb);
			if (!check.IsSuccess)
			{
				try
				{
					SqlConnection cnn = new SqlConnection(masterConnectionString);
					SqlCommand cmdSql = new SqlCommand(temp, cnn);

					await cnn.OpenAsync();
					await cmdSql.ExecuteNonQueryAsync();
					cnn.Close();
				}
				catch (Exception ex)
				{
					return new ErrorResult() { IsSuccess = false, ErrorMessage = "خطایی اتفاق افتاد" + Environment.NewLine + ex.Message };
				}
			}


			// MainIRDB goes on the first line, which is the line TestAndAttachDatabaseByDefault
			// later reads as Body[0]. MasterCS.txt is written only if cnn.txt succeeded, with an
			// OLE DB provider prefix added.
			var save = SaveConnectionString(folderPath, new List<string>() { cnnDb, tempDb }, "cnn.txt");
			if (save.IsSuccess)
			{
				save = SaveConnectionString(folderPath, "Provider=SQLOLEDB.1;Persist Security Info=True;" + masterConnectionString, "MasterCS.txt");
			}

			return save;
        }

		private static async Task createDatabases(string masterConnectionString)
		{
			// Each statement runs on its own connection to master, so the tables are created in
			// master. On a rerun this CREATE fails because the table exists, and the failure is
			// silently skipped.
			await ExecuteCommand(@"CREATE TABLE [dbo].[CS](
		[CSID] [bigint] IDENTITY(1,1) NOT NULL,
		[UserName] [nvarchar](50) NULL,
		[PassWord] [nvarchar](50) NULL,
		[DBName] [nvarchar](50) NULL,
		[IPorCumputerName] [nvarchar](50) NULL,
		[InstaneName] [nvarchar](50) NULL,
		[OrderNo] [int] NULL,
		[Description] [nvarchar](100) NULL,
        [LinkHeaderCSID] [bigint] NULL,
	) ON [PRIMARY]", masterConnectionString);

			// Seeds two rows only while CS is empty, so reruns do not add duplicates. The current
			// machine name is written into both rows.
			await ExecuteCommand(@"
IF NOT EXISTS(SELECT TOP 1 * FROM [dbo].[CS])
BEGIN
	INSERT INTO [master].[dbo].[CS]
			   ([UserName]
			   ,[PassWord]
			   ,[DBName]
			   ,[IPorCumputerName]
			   ,[InstaneName]
			   ,[OrderNo]
			   ,[Description])
		 VALUES
			   (N'sa'
			   ,'YOUR_SA_PASSWORD'
			   ,N'MainIRDB'
			   ,N'<<machinname>>'
			   ,N'sqlshh'
			   ,1
			   ,N'بانک اولیه نصب شده ')

	INSERT INTO [master].[dbo].[CS]
			   ([UserName]
			   ,[PassWord]
			   ,[DBName]
			   ,[IPorCumputerName]
			   ,[InstaneName]
			   ,[OrderNo]
			   ,[Description])
		 VALUES
			   (N'sa'
			   ,'YOUR_SA_PASSWORD'
			   ,N'TempIRDB'
			   ,N'<<machinname>>'
			   ,N'sqlshh'
			   ,2
			   ,N'بانک خام')
END".Replace("<<machinname>>", Environment.MachineName), masterConnectionString);

			// HeaderCS is created with no seed rows.
			await ExecuteCommand(@"CREATE TABLE [dbo].[HeaderCS](
	[HeaderCSID] [bigint] IDENTITY(1,1) NOT NULL,
	[HeaderName] [nvarchar](500) NOT NULL,
	[HeaderDefualt] [bit] NULL,
	[HeaderAddress] [nvarchar](500) NULL,
	[HeaderTel] [nvarchar](500) NULL
) ON [PRIMARY]", masterConnectionString);

		}

		/// <summary>
		/// Any exception is swallowed, so callers cannot tell whether the statement ran.
		/// </summary>
		private static async Task ExecuteCommand(string cmd, string masterConnectionString)
		{
			try
			{
				SqlConnection cnn = new SqlConnection(masterConnectionString);
				SqlCommand cmdSql = new SqlCommand(cmd, cnn);
				await cnn.OpenAsync();
				await cmdSql.ExecuteNonQueryAsync();
				cnn.Close();
			}
			catch
			{
			}
		}

		public static List<string> GetLocalDataSources()
		{
			List<string> sqlInstanceNames = new List<string>();
			try
			{
				// The true argument limits the enumeration to local servers. Each InstanceName
				// gets a ".\" prefix, and an empty name yields just ".\".
				var dt = SmoApplication.EnumAvailableSqlServers(true);
				foreach (DataRow dr in dt.Rows)
				{
					sqlInstanceNames.Add(@".\" + dr["InstanceName"].ToString());
				}
			}
			catch
			{
			}

			// The registry is read only when SMO found nothing or threw.
			if (sqlInstanceNames.Count > 0)
			{
				return sqlInstanceNames;
			}

			try
			{
                // Uses the 64-bit view on a 64-bit OS, so native instance names are read even from
                // a 32-bit process. The value names under Instance Names\SQL are the instance
                // names.
                RegistryView registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
				using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
				{
					RegistryKey instanceKey = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", false);
					if (instanceKey != null)
					{
						foreach (var instanceName in instanceKey.GetValueNames())
						{
							sqlInstanceNames.Add(@".\" + instanceName);
						}
					}
				}

			}
			catch
			{
			}

			// The list is empty when both sources fail.
			return sqlInstanceNames;

		}
	}
}
