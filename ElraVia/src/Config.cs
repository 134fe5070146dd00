/*
 * Keeps the app's settings in static properties and saves them with Xamarin.Essentials
 * Preferences. Initialize loads them, fills in a built-in test profile on first run, creates the
 * data directory and reads the device id, and it must run before the values mean anything.
 * SetConfigSettings resets the flags, applies a pipe-separated key=value string and saves the
 * result through SaveSettings. ConnectionAddress uses the LAN address when the current Wi-Fi SSID
 * matches the stored one, and the gateway otherwise. SerializeConfig writes device details and
 * settings as newline-separated name=value lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElraVia
{
	public static class Config
	{
		/// <summary>
		/// Read once when the type is first used; every data, store and log path is built on this
		/// folder.
		/// </summary>
		static string codebase = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
		/// <summary>
		/// Relative by default; the DataPath setter replaces only this part, and the getter always
		/// combines it with codebase.
		/// </summary>
		static string datapath = "Data";

		/// <summary>
		/// These strings are the Preferences keys and also the names matched by SetConfigSettings
		/// and written by SerializeConfig.
		/// </summary>
		static string RoundKey = "RoundKey";
		static string CanSelectSalesmanKey = "CanSelectSalesmanKey";
		static string ViewAllSalesmenKey = "ViewAllSalesmenKey";
		static string ScannerOnlyKey = "ScannerOnlyKey";
		static string IpPoolKey = "IpPoolKey";
		static string CanChangeSalesmanIdKey = "CanChangeSalesmanIdKey";
		static string UseScannerKey = "UseScannerKey";
		static string SignatureKey = "SignatureKey";
		static string PrinterAvailableKey = "PrinterAvailableKey";
		static string VendorIdKey = "VendorId";
		static string VendorNameKey = "VendorName";
		static string PortKey = "Port";
		static string IPAddressGatewayKey = "IPAddressGateway";
		/// <summary>
		/// Backing field for IPAddressGateway; AssignValues reads it directly when copying the
		/// gateway into LanAddress.
		/// </summary>
		static string ipAddressGateway;
		static string LanKey = "LanKey";
		static string SSIDKey = "SSIDKey";
		static string AuthorizationFailedKey = "AuthorizationFailedKey";

		public static int Round { get; set; }
		public static bool CanSelectSalesman { get; set; }
		public static bool ViewAllSalesmen { get; set; }
		public static bool ScannerOnly { get; set; }
		public static string IpPool { get; set; }
		public static bool CanChangeSalesmanId { get; set; }
		public static bool UseScanner { get; set; }
		public static bool Signature { get; set; }
		public static bool PrinterAvailable { get; set; }
		public static int VendorId { get; set; }
		public static string VendorName { get; set; }
		public static int Port { get; set; }
		public static string IPAddressGateway
		{
			get => ipAddressGateway;
			set
			{
				// Each assignment also recomputes IsTest, which is true only when the value equals
				// the test host, ignoring case; null or empty gives false.
				ipAddressGateway = value; IsTest = string.Compare(IPAddressGateway, "testgateway.example", StringComparison.OrdinalIgnoreCase) == 0;
			}
		}
		public static string LanAddress { get; set; }
		public static string SSID { get; set; }

		/// <summary>
		/// The store paths are rebuilt on every read, so they follow later changes to DataPath.
		/// </summary>
		public static string ProductStoreFile
		{
			get { return Path.Combine(DataPath, "products.cvs"); }
		}
		public static string InventoryStoreFile
		{
			get { return Path.Combine(DataPath, "inventory.cvs"); }
		}

		public static string ClientStoreFile
		{
			get { return Path.Combine(DataPath, "clients.cvs"); }
		}

		/// <summary>
		/// Works this out again on every read, which asks the platform for the SSID and writes a
		/// log entry each time.
		/// </summary>
		public static string ConnectionAddress { get { return WhichAddressToUse(); } }

		/// <summary>
		/// For example, version "1.2" and build "34" give "1.2.34".
		/// </summary>
		public static string Version { get { return AppInfo.VersionString + "." + AppInfo.BuildString ; } }

		public static bool HasOpenInvoiceDetails { get; set; }

		public static bool IsTest { get; set; }

		public static string DeviceId { get; set; }
		public static string NewDeviceId { get; set; }

		public static string LogFile
		{
			get { return Path.Combine(DataPath, "log.txt"); }
		}

		public static string LogFilePrevious
		{
			get { return Path.Combine(DataPath, "log1.txt"); }
		}

		public static string DataPath
		{
			get
			{
				return Path.Combine(codebase, datapath);
			}
			set
			{
				datapath = value;
			}
		}

		public static string CodeBase { get { return codebase; } }

		/// <summary>
		/// An exception from either step is logged and swallowed, so the settings read before the
		/// failure stay set and DeviceId can remain null.
		/// </summary>
		public static void Initialize()
		{
			try
			{
				AssignValues();
				GetDeviceID();
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
			}
		}

		static void GetDeviceID()
		{
			// Both ids get the same value from the platform device-info service.
			NewDeviceId = DependencyService.Get<IDeviceInfo>().DeviceUniqueId();
			DeviceId = NewDeviceId;
		}


		public static bool AuthorizationFailed
		{
			// Not cached by AssignValues: each read goes to Preferences and returns true until a
			// value has been stored.
			get => Preferences.Get(AuthorizationFailedKey, true);
			set => Preferences.Set(AuthorizationFailedKey, value);
		}

		public static string CompanyEmail { get; internal set; }

		static void AssignValues()
		{
			CanSelectSalesman = Preferences.Get(CanSelectSalesmanKey, false);
			ScannerOnly = Preferences.Get(ScannerOnlyKey, false);
			IpPool = Preferences.Get(IpPoolKey, string.Empty);
			CanChangeSalesmanId = Preferences.Get(CanChangeSalesmanIdKey, false);
			PrinterAvailable = Preferences.Get(PrinterAvailableKey, false);
			VendorId = Preferences.Get(VendorIdKey, 0);
			VendorName = Preferences.Get(VendorNameKey, string.Empty);
			Port = Preferences.Get(PortKey, 0);
			IPAddressGateway = Preferences.Get(IPAddressGatewayKey, string.Empty);
			LanAddress = Preferences.Get(LanKey, string.Empty);
			SSID = Preferences.Get(SSIDKey, string.Empty);
			Signature = Preferences.Get(SignatureKey, false);
			UseScanner = Preferences.Get(UseScannerKey, false);
			// Round is the only numeric setting with a non-zero default.
			Round = Preferences.Get(RoundKey, 2);
			ViewAllSalesmen = Preferences.Get(ViewAllSalesmenKey, false);

			// With no LAN address stored, the gateway is used for both network cases.
			if (string.IsNullOrEmpty(LanAddress))
			{
				LanAddress = ipAddressGateway;
			}

			// All three empty means nothing has been configured yet, so a test profile is filled
			// in; it is held in memory only until SaveSettings runs.
			if (VendorId == 0 && string.IsNullOrEmpty(VendorName) && string.IsNullOrEmpty(IPAddressGateway))
			{
				ScannerOnly = false;
				IpPool = null;
				CanChangeSalesmanId = true;
				PrinterAvailable = true;
				VendorId = 1;
				VendorName = "Elmetro test client";
				Port = 9999;
				// Going through the property setter also recomputes IsTest for this host.
				IPAddressGateway = "app.gateway.example";
				// Copied after the gateway is assigned, so the LAN address gets the new host.
				LanAddress = ipAddressGateway;
				SSID = "";
				UseScanner = false;
				Round = 2;
			}

			// The store and log files live here, so the directory must exist before any of them is
			// written.
			if (!Directory.Exists(DataPath))
			{
				Directory.CreateDirectory(DataPath);
			}
		}

		/// <summary>
		/// Null strings are stored as empty, so after the next AssignValues a cleared IpPool reads
		/// back as an empty string rather than null.
		/// </summary>
		public static void SaveSettings()
		{
			Preferences.Set(CanSelectSalesmanKey, CanSelectSalesman);
			Preferences.Set(ScannerOnlyKey, ScannerOnly);
			Preferences.Set(IpPoolKey, IpPool ?? string.Empty);
			Preferences.Set(CanChangeSalesmanIdKey, CanChangeSalesmanId);
			Preferences.Set(PrinterAvailableKey, PrinterAvailable);
			Preferences.Set(VendorIdKey, VendorId);
			Preferences.Set(VendorNameKey, VendorName ?? string.Empty);
			Preferences.Set(PortKey, Port);
			Preferences.Set(IPAddressGatewayKey, IPAddressGateway ?? string.Empty);
			Preferences.Set(LanKey, LanAddress ?? string.Empty);
			Preferences.Set(SSIDKey, SSID ?? string.Empty);
			Preferences.Set(SignatureKey, Signature);
			Preferences.Set(UseScannerKey, UseScanner);
			Preferences.Set(RoundKey, Round);
			Preferences.Set(ViewAllSalesmenKey, ViewAllSalesmen);
		}

		/// <summary>
		/// Flags missing from the input end up at the defaults set here; CanChangeSalesmanId ends
		/// true and IpPool null. Vendor, port and gateway are never changed here, and LanAddress
		/// and SSID keep their earlier values unless given a non-empty value.
		/// </summary>
		public static void SetConfigSettings(string configSettings)
		{
			ScannerOnly = false;
			CanChangeSalesmanId = false;
			IpPool = String.Empty;
			CanChangeSalesmanId = true;
			PrinterAvailable = false;
			UseScanner = false;
			Signature = false;
			UseScanner = false;
			IpPool = null;
			CanSelectSalesman = false;
			Round = 2;
			ViewAllSalesmen = false;

			// Example: "ScannerOnlyKey=1|RoundKey=3" sets ScannerOnly true and Round 3. Keys match
			// ignoring case and unknown keys are skipped. A piece without '=' throws
			// IndexOutOfRangeException, and a non-integer flag throws FormatException; either way
			// SaveSettings is not reached, but changes already made stay in memory.
			string[] pieces = configSettings.Split('|');
			foreach (string piece in pieces)
			{
				// Splits on every '=', so only the text before a second '=' is used as the value.
				string[] values = piece.Split('=');
				if (string.Compare(values[0], CanSelectSalesmanKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					// Any integer above zero means true; "0" or a negative number means false.
					CanSelectSalesman = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], ViewAllSalesmenKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					ViewAllSalesmen = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], ScannerOnlyKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					ScannerOnly = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], IpPoolKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					IpPool = values[1];
				}
				else if (string.Compare(values[0], CanChangeSalesmanIdKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					CanChangeSalesmanId = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], UseScannerKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					UseScanner = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], SignatureKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					Signature = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], PrinterAvailableKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					PrinterAvailable = Convert.ToInt32(values[1], CultureInfo.InvariantCulture) > 0;
				}
				else if (string.Compare(values[0], LanKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					// An empty value leaves the current LAN address in place.
					if (values[1].Length > 0)
						LanAddress = values[1];
				}
				else if (string.Compare(values[0], SSIDKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					if (values[1].Length > 0)
						SSID = values[1];
				}
				else if (string.Compare(values[0], RoundKey, StringComparison.OrdinalIgnoreCase) == 0)
				{
					// Any integer is stored as given, including zero and negative numbers.
					Round = Convert.ToInt32(values[1], CultureInfo.InvariantCulture);
				}
			}

			// Writes the settings applied above to Preferences.
			SaveSettings();
		}

		public static string GetSystemProperty(string name)
		{
			return string.Empty;
		}

		/// <summary>
		/// Lines are joined with Environment.NewLine, and the last line, Round, has no trailing
		/// newline. Booleans are written as "True" or "False", not in the 0/1 form that
		/// SetConfigSettings reads.
		/// </summary>
		public static string SerializeConfig()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("OS Version");
			sb.Append("=");
			sb.Append(Device.RuntimePlatform);
			sb.Append(Environment.NewLine);

			sb.Append("Model");
			sb.Append("=");
			sb.Append(DependencyService.Get<IDeviceInfo>().Model());
			sb.Append(Environment.NewLine);

			sb.Append("Name");
			sb.Append("=");
			sb.Append(DependencyService.Get<IDeviceInfo>().DeviceName());
			sb.Append(Environment.NewLine);

			sb.Append("SystemName");
			sb.Append("=");
			sb.Append(DependencyService.Get<IDeviceInfo>().SystemName());
			sb.Append(Environment.NewLine);

			sb.Append("UserInterfaceIdiom");
			sb.Append("=");
			sb.Append(Device.Idiom.ToString());
			sb.Append(Environment.NewLine);

			sb.Append("Locale");
			sb.Append("=");
			sb.Append(CultureInfo.CurrentCulture.Name);
			sb.Append(Environment.NewLine);

			sb.Append("network");
			sb.Append("=");
			sb.Append("no avail");
			sb.Append(Environment.NewLine);

			sb.Append("IPs");
			sb.Append("=");
			sb.Append(IPAddresses());
			sb.Append(Environment.NewLine);

			sb.Append(CanSelectSalesmanKey);
			sb.Append("=");
			sb.Append(CanSelectSalesman);
			sb.Append(Environment.NewLine);

			sb.Append(ViewAllSalesmenKey);
			sb.Append("=");
			sb.Append(ViewAllSalesmen);
			sb.Append(Environment.NewLine);

			sb.Append(ScannerOnlyKey);
			sb.Append("=");
			sb.Append(ScannerOnly);
			sb.Append(Environment.NewLine);

			sb.Append(IpPoolKey);
			sb.Append("=");
			// A null IpPool adds nothing, which gives "IpPoolKey=".
			sb.Append(IpPool);
			sb.Append(Environment.NewLine);

			sb.Append(CanChangeSalesmanIdKey);
			sb.Append("=");
			sb.Append(CanChangeSalesmanId);
			sb.Append(Environment.NewLine);

			sb.Append(UseScannerKey);
			sb.Append("=");
			sb.Append(UseScanner);
			sb.Append(Environment.NewLine);

			sb.Append(SignatureKey);
			sb.Append("=");
			sb.Append(Signature);
			sb.Append(Environment.NewLine);

			sb.Append(PrinterAvailableKey);
			sb.Append("=");
			sb.Append(PrinterAvailable);
			sb.Append(Environment.NewLine);

			sb.Append(VendorIdKey);
			sb.Append("=");
			sb.Append(VendorId);
			sb.Append(Environment.NewLine);

			sb.Append(VendorNameKey);
			sb.Append("=");
			sb.Append(VendorName);
			sb.Append(Environment.NewLine);

			sb.Append(PortKey);
			sb.Append("=");
			sb.Append(Port);
			sb.Append(Environment.NewLine);

			sb.Append(IPAddressGatewayKey);
			sb.Append("=");
			sb.Append(IPAddressGateway);
			sb.Append(Environment.NewLine);

			sb.Append(LanKey);
			sb.Append("=");
			sb.Append(LanAddress);
			sb.Append(Environment.NewLine);

			sb.Append(SSIDKey);
			sb.Append("=");
			sb.Append(SSID);
			sb.Append(Environment.NewLine);

			sb.Append("Version");
			sb.Append("=");
			sb.Append(Version);
			sb.Append(Environment.NewLine);

			sb.Append("Idiom");
			sb.Append("=");
			sb.Append(Xamarin.Forms.Device.Idiom);
			sb.Append(Environment.NewLine);

			sb.Append("DeviceId");
			sb.Append("=");
			sb.Append(DeviceId);
			sb.Append(Environment.NewLine);

			sb.Append(VendorIdKey);
			sb.Append("=");
			sb.Append(VendorId);
			sb.Append(Environment.NewLine);

			sb.Append(VendorNameKey);
			sb.Append("=");
			sb.Append(VendorName);
			sb.Append(Environment.NewLine);

			sb.Append(PortKey);
			sb.Append("=");
			sb.Append(Port);
			sb.Append(Environment.NewLine);

			sb.Append(IPAddressGatewayKey);
			sb.Append("=");
			sb.Append(IPAddressGateway);
			sb.Append(Environment.NewLine);

			sb.Append(LanKey);
			sb.Append("=");
			sb.Append(LanAddress);
			sb.Append(Environment.NewLine);

			sb.Append(SSIDKey);
			sb.Append("=");
			sb.Append(SSID);
			sb.Append(Environment.NewLine);

			sb.Append(RoundKey);
			sb.Append("=");
			sb.Append(Round);

			return sb.ToString();
		}

		public static string GetSSID()
		{
			// Asks the platform service each time, with no caching.
			return DependencyService.Get<IDeviceInfo>().SSID();
		}

		static string WhichAddressToUse()
		{
			// Trimmed so that surrounding spaces do not stop a match with the stored SSID.
			string connectedId = GetSSID().Trim();
			Logger.CreateLog("SSID=[" + connectedId + "]");

			// An empty current SSID always selects the gateway. Otherwise, for example, current
			// "Shop" and stored " shop " match ignoring case, so LanAddress is returned.
			if (connectedId.Length > 0 && string.Compare(connectedId, SSID.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
				return LanAddress;
			else
				return IPAddressGateway;
		}

		public static string IPAddresses()
		{
			return string.Empty;
		}
	}
}
