/*
 * Runs the device's request/response exchanges with the server and loads what comes back. Each
 * command opens a NetAccess connection and sends "HELO", a device identifier with a suffix, the
 * command name and its arguments. It then reads a string or receives a file, sends "Goodbye" and
 * closes; reads and writes must keep this order to stay in step with the server. Report commands
 * catch their errors and signal failure through the return value, while the employee and salesman
 * downloads log and rethrow. Private helpers parse downloaded text files into Employee and convert
 * report parameters to and from pipe-separated strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xamarin.Forms;

namespace ElraVia
{
	public static class Commands
	{
		/// <summary>
		/// Returns true only when the connection, the report data exchange and the settings save
		/// all finish without throwing. Reports are cleared first, so a failed call keeps none of
		/// the previous call's reports.
		/// </summary>
		public static bool ExecuteAvailableReportsCommand(int employeeId)
		{
			bool success = true;
			Report.Clear();

			try
			{
				using (var networkAccess = new NetAccess())
				{
					networkAccess.OpenConnection();
					networkAccess.WriteStringToNetwork("HELO");

					var deviceInfo = DependencyService.Get<IDeviceInfo>();
					var deviceId = deviceInfo.DeviceUniqueId();

					networkAccess.WriteStringToNetwork(Config.DeviceId + "=1");

					var zipFile = Path.GetTempFileName();

					try
					{
						networkAccess.WriteStringToNetwork("AvailableReportsCommand");
						networkAccess.WriteStringToNetwork(employeeId.ToString());

						// The server sends the zipped report data first and the view-all-salesmen
						// flag after it, so the flag is read only once the file has been received
						// and loaded.
						networkAccess.ReceiveFile(zipFile);

						DataAccess.LoadData(zipFile);
						var viewAllSalesmen = networkAccess.ReadStringFromNetwork();
						Config.ViewAllSalesmen = viewAllSalesmen == "1";
						Config.SaveSettings();
					}
					catch (Exception ex)
					{
						Logger.CreateLog("getting AvailableReportsCommand");
						Logger.CreateLog(ex);
						success = false;
					}
					finally
					{
						// The temporary zip is deleted whether or not loading succeeded.
						File.Delete(zipFile);
					}

					// Goodbye is still sent after an inner failure so the session ends in protocol
					// order; errors from here on reach the outer catch.
					networkAccess.WriteStringToNetwork("Goodbye");
					networkAccess.CloseConnection();
				}
			}
			catch (Exception)
			{
				success = false;
			}

			return success;
		}

		/// <summary>
		/// Returns the report's parameters as (name, type, value) tuples, or an empty list when any
		/// step throws.
		/// </summary>
		public static List<Tuple<string, Type, string>> ExecuteReportParametersCommand(int reportId)
		{
			var returnTuple = new List<Tuple<string, Type, string>>();

			try
			{
				using (var networkAccess = new NetAccess())
				{
					networkAccess.OpenConnection();
					networkAccess.WriteStringToNetwork("HELO");

					var deviceInfo = DependencyService.Get<IDeviceInfo>();
					var deviceId = deviceInfo.DeviceUniqueId();

					networkAccess.WriteStringToNetwork(deviceId + "=0");

					try
					{
						networkAccess.WriteStringToNetwork("ReportParametersCommand");
						networkAccess.WriteStringToNetwork(reportId.ToString());

						var parameterString = networkAccess.ReadStringFromNetwork();
						returnTuple = DeserializeParams(parameterString);
					}
					catch (Exception ex)
					{
						Logger.CreateLog("getting ReportParametersCommand");
						Logger.CreateLog(ex);
					}

					networkAccess.WriteStringToNetwork("Goodbye");
					networkAccess.CloseConnection();
					return returnTuple;
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				return returnTuple;
			}
		}

		/// <summary>
		/// Returns the path of the downloaded PDF, or an empty string when ReceiveFile returns 0 or
		/// any step throws.
		/// </summary>
		public static string ExecuteGetPdfReportCommand(int reportId, List<Tuple<string, object>> values)
		{
			try
			{
				using (var networkAccess = new NetAccess())
				{
					networkAccess.OpenConnection();
					networkAccess.WriteStringToNetwork("HELO");

					var deviceInfo = DependencyService.Get<IDeviceInfo>();
					var deviceId = deviceInfo.DeviceUniqueId();

					networkAccess.WriteStringToNetwork(deviceId + "=0");

					string pdfFile;

					try
					{
						networkAccess.WriteStringToNetwork("ExecuteReportCommand");

						// send the report id
						networkAccess.WriteStringToNetwork(reportId.ToString());

						var serializedValues = SerializeValues(values);

						// send the parameters
						networkAccess.WriteStringToNetwork(serializedValues);

						// GetTempFileName creates an empty file, deleted here. The ".pdf" name built
						// from it is a different path, used as the download target.
						var tempFile = Path.GetTempFileName();
						pdfFile = tempFile + ".pdf";
						File.Delete(tempFile);
						// A result of 0 from ReceiveFile is treated as no file received.
						if (networkAccess.ReceiveFile(pdfFile) == 0)
						{
							pdfFile = string.Empty;
						}
					}
					catch (Exception ex)
					{
						pdfFile = string.Empty;
						Logger.CreateLog("getting ExecuteReportCommand");
						Logger.CreateLog(ex);
					}

					networkAccess.WriteStringToNetwork("Goodbye");
					networkAccess.CloseConnection();
					return pdfFile;
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog("getting ExecuteReportCommand");
				Logger.CreateLog(ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Downloads the employee list to a file under Config.DataPath, replaces Employee.Employees
		/// with its contents and logs the elapsed seconds. Connection and parse failures are logged
		/// and rethrown. A 0 result from ReceiveFile does not throw, and the employee list is then
		/// left as it was.
		/// </summary>
		public static void ExecuteEmployeesCommand()
		{
			var filePath = Path.Combine(Config.DataPath, "reading_fileEmployee.zip");
			StringBuilder errors = new StringBuilder();
			var begin = DateTime.Now;

			try
			{
				Logger.CreateLog("Downloading employees");
				using (NetAccess networkAccess = new NetAccess())
				{
					try
					{
						networkAccess.OpenConnection();
					}
					catch (Exception e)
					{
						Logger.CreateLog(e);
						errors.Append(string.Format("Error connecting to the server {0} : {1}", Config.ConnectionAddress, Config.Port));
						throw;
					}

					networkAccess.WriteStringToNetwork("HELO");
					networkAccess.WriteStringToNetwork(Config.DeviceId + "=1");

					networkAccess.WriteStringToNetwork("Employees");
					var result = networkAccess.ReceiveFile(filePath);
					var failed = (result == 0);

					// The session is ended before parsing, so the file is read after the
					// connection has been closed.
					networkAccess.WriteStringToNetwork("Goodbye");
					networkAccess.CloseConnection();
					if (failed)
					{
						if (errors.Length > 0)
						{
							errors.Append(Environment.NewLine);
							Logger.CreateLog("Error downloading Employee List");
						}
						errors.Append("No Employee file received");
					}
					else
					{
						LoadEmployees(filePath);
						Logger.CreateLog("Loaded Employee List");
					}
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				if (File.Exists(filePath))
					File.Delete(filePath);

				throw ex;
			}
			finally
			{
				// The downloaded file is removed whether the call succeeds or fails.
				if (File.Exists(filePath))
					File.Delete(filePath);
			}

			var totalTime = DateTime.Now.Subtract(begin);
			Logger.CreateLog("Total time downloading employees : " + totalTime.TotalSeconds);
		}

		/// <summary>
		/// Follows the same flow as ExecuteEmployeesCommand, but requests the active salesmen and
		/// fills Employee.Employees through LoadSalesmen.
		/// </summary>
		public static void ExecuteGetSalesmenListCommand()
		{
			var filePath = Path.Combine(Config.DataPath, "reading_fileSalesmen.zip");
			StringBuilder errors = new StringBuilder();
			var begin = DateTime.Now;

			try
			{
				Logger.CreateLog("Downloading Salesmen");
				using (NetAccess networkAccess = new NetAccess())
				{
					try
					{
						networkAccess.OpenConnection();
					}
					catch (Exception e)
					{
						Logger.CreateLog(e);
						errors.Append(string.Format("Error connecting to the server {0} : {1}", Config.ConnectionAddress, Config.Port));
						throw;
					}

					networkAccess.WriteStringToNetwork("HELO");
					networkAccess.WriteStringToNetwork(Config.DeviceId + "=1");

					networkAccess.WriteStringToNetwork("GetActiveSalesmenCommand");
					var result = networkAccess.ReceiveFile(filePath);
					var failed = (result == 0);

					networkAccess.WriteStringToNetwork("Goodbye");
					networkAccess.CloseConnection();
					if (failed)
					{
						if (errors.Length > 0)
						{
							errors.Append(Environment.NewLine);
							Logger.CreateLog("Error downloading Salesmen List");
						}
						errors.Append("No Salesmen file received");
					}
					else
					{
						LoadSalesmen(filePath);
						Logger.CreateLog("Loaded Salesmen List");
					}
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				if (File.Exists(filePath))
					File.Delete(filePath);

				throw ex;
			}
			finally
			{
				if (File.Exists(filePath))
					File.Delete(filePath);
			}

			var totalTime = DateTime.Now.Subtract(begin);
			Logger.CreateLog("Total time downloading Salesmen : " + totalTime.TotalSeconds);
		}

		/// <summary>
		/// Replaces the shared employee list with one Employee per line. Each line needs an id, a
		/// name and a password; a fourth field sets Username and a fifth sets ExtraFields. A line
		/// with fewer than three fields or a non-numeric id throws, leaving the list partly filled.
		/// </summary>
		static void LoadSalesmen(string salesmenFile)
		{
			Employee.Employees.Clear();

			using (StreamReader reader = new StreamReader(salesmenFile))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var strs = line.Split(DataAccess.DataLineSplitter);

					var salesmanId = Convert.ToInt32(strs[0], CultureInfo.InvariantCulture);
					var name = strs[1];
					var password = strs[2];
					var username = string.Empty;
					var extraFields = string.Empty;

					if (strs.Length > 3)
					{
						username = strs[3];
					}

					if (strs.Length > 4)
					{
						extraFields = strs[4];
					}

					Employee.Add(new Employee() { Id = salesmanId, Name = name, Password = password, Username = username, ExtraFields = extraFields });
				}
			}
		}

		/// <summary>
		/// Works like LoadSalesmen, but each line must have four fields, the fourth being the
		/// integer Roles, and no username or extra fields are read.
		/// </summary>
		static void LoadEmployees(string employeesFile)
		{
			Employee.Employees.Clear();
			using (StreamReader reader = new StreamReader(employeesFile))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var strs = line.Split(DataAccess.DataLineSplitter);

					var salesmanId = Convert.ToInt32(strs[0], CultureInfo.InvariantCulture);
					var name = strs[1];
					var password = strs[2];
					var roles = Convert.ToInt32(strs[3], CultureInfo.InvariantCulture);

					var e = new Employee() { Id = salesmanId, Name = name, Password = password, Roles = roles };

					Employee.Employees.Add(e);
				}
			}
		}


		private static void DeserializeReports(string reportsString)
		{

		}

		/// <summary>
		/// Splits on '|' and then ',', keeping only entries that have exactly three fields and a
		/// known type name. E.g. "From,DateTime,0|Flag,Bool|X,Money,1" yields one tuple, since Flag
		/// has two fields and Money is not a known type. A value that contains a comma makes its
		/// entry drop out.
		/// </summary>
		private static List<Tuple<string, Type, string>> DeserializeParams(string paramsString)
		{
			string[] paramsArr = paramsString.Split('|');
			var returnList = new List<Tuple<string, Type, string>>();

			foreach (var p in paramsArr)
			{
				var r = p.Split(',');
				// the format of the parameters received is : name1,datatype,value|name2,datatype,value|name3,datatype
				if (r.Length == 3)
				{
					var t = GetType(r[1]);
					if (t != null)
						returnList.Add(new Tuple<string, Type, string>(r[0], t, r[2]));
				}
			}
			return returnList;
		}

		/// <summary>
		/// Uses an exact, case-sensitive match on the type names the server sends; any other name
		/// returns null, so that parameter is skipped.
		/// </summary>
		private static Type GetType(string v)
		{
			if (v == "Bool")
				return typeof(bool);

			if (v == "DateTime")
				return typeof(DateTime);

			if (v == "Int")
				return typeof(int);

			if (v == "Double")
				return typeof(double);

			if (v == "Float")
				return typeof(float);

			if (v == "String")
				return typeof(string);

			return null;
		}

		/// <summary>
		/// Builds "name=value" pairs joined by '|': bools become 1 or 0, DateTimes become their
		/// tick count, and other values use their string form. E.g. [("Active", true), ("Count",
		/// 5)] gives "Active=1|Count=5", and a null value gives "name=".
		/// </summary>
		private static string SerializeValues(List<Tuple<string, object>> values)
		{
			var returnStr = string.Empty;

			foreach (var tuple in values)
			{
				var str = string.Empty;

				if (tuple.Item2 is bool)
				{
					var val = Convert.ToBoolean(tuple.Item2);
					str = tuple.Item1 + "=" + (val ? "1" : "0");
				}
				else if (tuple.Item2 is DateTime)
				{
					var val = Convert.ToDateTime(tuple.Item2);
					str = tuple.Item1 + "=" + val.Ticks;
				}
				else
				{
					// other types are sent just like string
					str = tuple.Item1 + "=" + tuple.Item2;
				}

				if (returnStr.Length > 0)
					returnStr += "|";

				returnStr += str;
			}

			return returnStr;

		}
	}
}
