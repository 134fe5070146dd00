/*
 * Loads the app's server data into in-memory lists and keeps a local copy. DownloadData sends the
 * request over NetAccess, receives two zip archives, unpacks each with UnzipFile into a store
 * file, and LoadData parses that file. LoadData reads marker lines that choose a table and clear
 * its list. Every other line is split into columns and passed to that table's Create method, which
 * builds one object per row and logs any row it cannot parse. Initialize reloads the store files
 * at startup. The UDF helpers edit "key=value|key=value" strings, and GetReport and
 * CheckAuthorization run their own short server exchanges.
 */
namespace ElraVia
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using ICSharpCode.SharpZipLib.Zip;
	using ElraVia.Classes;
	using Xamarin.Essentials;
	using Xamarin.Forms;

	public class DataAccess
	{
		/// <summary>
		/// Column positions within a client row. Columns 7, 13, 14 and 17 through 23 are not read.
		/// </summary>
		static int ClientIdIndex = 0;
		static int ClientNameIndex = 1;
		static int ClientAddressIndex = 2;
		static int ClientPriceLevelIndex = 3;
		static int ClientCommentIndex = 4;
		static int ClientContactNameIndex = 5;
		static int ClientContactPhoneIndex = 6;
		static int ClientOriginalIdIndex = 8;
		static int ClientOpenBalanceIndex = 9;
		static int ClientCategoryIdIndex = 10;
		static int ClientOverCreditLimitIndex = 11;
		static int ClientExtraFieldsIndex = 12;
		static int ClientTaxRateIndex = 15;
		static int ClientNonVisibleExtraFieldsIndex = 16;
		static int ClientRetailPriceLevelIndex = 24; 

		const int EntitiesToReadInTestMode = 100;

		/// <summary>
		/// The three separator arrays must match the literal "|" and "=" that
		/// ImplodeExtraProperties writes, or exploded and imploded strings stop round-tripping.
		/// </summary>
		public static char[] ExtraPropertiesSeparator = new char[] { '|' };
		public static char[] DataLineSplitter = new char[] { (char)020 };
		public static char[] ExtraPropertySeparator = new char[] { '=' };

		/// <summary>
		/// Returns null on success or a short error message; connection and archive errors are
		/// thrown. Products are loaded before either transfer result is checked, so a failed
		/// customer transfer still leaves fresh product data in memory.
		/// </summary>
		public static string DownloadData()
		{
			try
			{
				Logger.CreateLog("downloading data");
				using (NetAccess net = new NetAccess())
				{
					string tempReadingCompressedFileC = Path.Combine(Config.DataPath, "reading_fileC.zip");
					string tempReadingCompressedFileP = Path.Combine(Config.DataPath, "reading_fileP.zip");

					net.OpenConnection();

					// The server expects the requests in this order: greeting, device id, the
					// "Clients" request with the vendor id, then "Products". Here the device id
					// has a fixed "=1" suffix, whereas GetReport and CheckAuthorization send the
					// vendor id after "=".
					net.WriteStringToNetwork("HELO");
					net.WriteStringToNetwork(Config.DeviceId + "=1");
					net.WriteStringToNetwork("Clients");
					net.WriteStringToNetwork(Config.VendorId.ToString(CultureInfo.InvariantCulture));
					// ReceiveFile returns 0 when the server sent no file.
					bool noClientFile = net.ReceiveFile(tempReadingCompressedFileC) == 0;

					net.WriteStringToNetwork("Products");
					bool noProductFile = net.ReceiveFile(tempReadingCompressedFileP) == 0;

					UnzipFile(tempReadingCompressedFileP, Config.ProductStoreFile);
					LoadData(Config.ProductStoreFile);
					File.Delete(tempReadingCompressedFileP);

					// The customer check comes first, so if both transfers fail the caller sees
					// only the customer message. In that case the client store file is left as it
					// was.
					if (noClientFile)
					{
						return "error downloading customers";
					}

					if (noProductFile)
					{
						return "error downloading products";
					}

					// The client store file is replaced only after both transfers have succeeded.
					UnzipFile(tempReadingCompressedFileC, Config.ClientStoreFile);
					LoadData(Config.ClientStoreFile);
					File.Delete(tempReadingCompressedFileC);
				}
			}
			catch (Exception )
			{
				throw;
			}

			return null;
		}


		/// <summary>
		/// A row needs at least eight columns. A row whose name column is empty is skipped without
		/// logging. A short or unparsable row is caught, logged with its columns and dropped, and
		/// loading continues with the next row.
		/// </summary>
		static void CreateSalesman(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				Salesman s = new Salesman()
				{
					Id = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture),
					Name = currentrow[1],
					RouteNumber = currentrow[2],
					Email = currentrow[3],
					Password = currentrow[4],
					CreatedLocally = Convert.ToInt32(currentrow[5], CultureInfo.InvariantCulture) > 0,
					InventorySiteId = Convert.ToInt32(currentrow[6], CultureInfo.InvariantCulture),
					Phone = currentrow[7],
				};

				Salesman.AddSalesman(s);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		static void CreateReason(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				Reason r = new Reason()
				{
					Id = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture),
					Description = currentrow[1],
				};

				Reason.Add(r);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// Rows need an id and a name. ParentId becomes 0 when its column is missing or does not
		/// parse, so a bad parent value still keeps the category. ExtraFields is set only when a
		/// fourth column exists.
		/// </summary>
		static void CreateReportCategory(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				ReportCategory p = new ReportCategory();
				p.ReportCategoryId = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				p.Name = currentrow[1];

				if (currentrow.Length > 2)
				{
					try
					{
						p.ParentId = Convert.ToInt32(currentrow[2], CultureInfo.InvariantCulture);
					}
					catch
					{
						p.ParentId = 0;
					}
				}
				else
					p.ParentId = 0;

				if (currentrow.Length > 3)
				{
					p.ExtraFields = currentrow[3];
				}

				ReportCategory.AddReportCategory(p);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// Only the id and name columns are read, and any further columns in a product row are
		/// ignored.
		/// </summary>
		static void CreateProducts(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				Product p = new Product();
				p.ProductId = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				p.Name = currentrow[1];

				Product.AddProduct(p);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// ParentId falls back to 0 when the third column is missing or not an integer. Only a bad
		/// id or a missing name column drops the row.
		/// </summary>
		static void CreateCategory(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				var p = new Classes.Category();
				p.CategoryId = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				p.Name = currentrow[1];

				if (currentrow.Length > 2)
				{
					try
					{
						p.ParentId = Convert.ToInt32(currentrow[2], CultureInfo.InvariantCulture);
					}
					catch
					{
						p.ParentId = 0;
					}
				}
				else
					p.ParentId = 0;

				Classes.Category.AddCategory(p);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		static void CreateClient(string[] currentrow)
		{
			try
			{
				// The row must reach at least the category column. A row of exactly
				// ClientCategoryIdIndex columns passes this check but then throws when reading that
				// column, and is logged and dropped by the catch below.
				if (currentrow.Length < ClientCategoryIdIndex) 
				{
					Logger.CreateLog("Invalid client row " + Concatenate(currentrow));
					return;
				}

				Client c = new Client();
				c.ClientId = Convert.ToInt32(currentrow[ClientIdIndex], CultureInfo.InvariantCulture);
				c.ClientName = currentrow[ClientNameIndex];
				c.ClientAddress = currentrow[ClientAddressIndex];
				c.PriceLevel = Convert.ToInt32(currentrow[ClientPriceLevelIndex], CultureInfo.InvariantCulture);
				c.Comment = currentrow[ClientCommentIndex];
				c.ContactName = currentrow[ClientContactNameIndex];
				c.ContactPhone = currentrow[ClientContactPhoneIndex];
				c.OriginalId = currentrow[ClientOriginalIdIndex];
				c.OpenBalance = Convert.ToDouble(currentrow[ClientOpenBalanceIndex], CultureInfo.InvariantCulture);
				c.CategoryId = Convert.ToInt32(currentrow[ClientCategoryIdIndex], CultureInfo.InvariantCulture);
				// When the row has no over-credit-limit column, OverCreditLimit keeps whatever
				// value Client gives it by default. A positive integer such as "1" sets it.
				if (currentrow.Length > ClientOverCreditLimitIndex)
				{
					c.OverCreditLimit = Convert.ToInt32(currentrow[ClientOverCreditLimitIndex], CultureInfo.InvariantCulture) > 0;
				}

				if (currentrow.Length > ClientExtraFieldsIndex)
				{
					c.ExtraPropertiesAsString = currentrow[ClientExtraFieldsIndex];
				}
				else
					c.ExtraPropertiesAsString = string.Empty;

				if (currentrow.Length > ClientTaxRateIndex)
				{
					// Parsed in the invariant culture, so "0.07" reads as seven hundredths on any
					// device locale.
					c.TaxRate = Convert.ToSingle(currentrow[ClientTaxRateIndex], CultureInfo.InvariantCulture);
				}
				else
					c.TaxRate = 0;

				if (currentrow.Length > ClientNonVisibleExtraFieldsIndex)
				{
					c.NonVisibleExtraPropertiesAsString = currentrow[ClientNonVisibleExtraFieldsIndex];
				}
				else
					c.NonVisibleExtraPropertiesAsString = string.Empty;

                // RetailPriceLevelId is set only when the row has at least 25 columns. Otherwise
                // it keeps its default.
                if (currentrow.Length > ClientRetailPriceLevelIndex)
                {
                    c.RetailPriceLevelId = Convert.ToInt32(currentrow[ClientRetailPriceLevelIndex], CultureInfo.InvariantCulture);
                }

                Client.AddClient(c);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// Each part is preceded by a comma, so the text starts with one: ["1","A"] gives ",1,A",
		/// and an empty array gives "". The result is used only for log lines.
		/// </summary>
		static string Concatenate(string[] parts)
		{
			StringBuilder text = new StringBuilder();
			foreach (string part in parts)
			{
				text.Append(",");
				text.Append(part);
			}

			return text.ToString();
		}

		/// <summary>
		/// Works as a small state machine. A marker line sets readingData to a table code and
		/// clears that table's list. Each following line is dispatched by the current code until
		/// the next marker arrives. A data line whose text equals a marker name is taken as a
		/// marker.
		/// </summary>
		public static void LoadData(string dataFile)
		{
			using (StreamReader reader = new StreamReader(dataFile))
			{
				string line;
				// The start value -1 and the EndOfTable value -10 match no dispatch case, so lines
				// before the first marker or after an end marker are ignored.
				int readingData = -1;

				while ((line = reader.ReadLine()) != null)
				{
					switch (line)
					{
						case "EndOfTable":
							readingData = -10;
							break;
						case "ReportCategoryReport":
							readingData = 1;
							ReportCategoryReport.Clear();
							break;
						case "ReportCategory":
							readingData = 2; 
							ReportCategory.Clear();
							break;
						case "Report":
							readingData = 3;
							Report.Clear();
							break;
						case "Client":
							readingData = 20;
							// The line after "Client" must be an integer, and it is passed to
							// Client.Clear. If it is not, Convert throws out of LoadData, and the
							// rest of the file is not read.
							Client.Clear(Convert.ToInt32(reader.ReadLine(), CultureInfo.InvariantCulture));							   
							break;
						case "Salesmen":
							Salesman.List.Clear();
							readingData = 56;
							break;
						case "Reason":
							Reason.Clear();
							readingData = 57;
							break;
						case "Category":
							Classes.Category.Clear(0);
							readingData = 58;
							// These five tables have one extra line after their marker, which is
							// read and discarded. Salesmen, Reason and the three report tables
							// have none.
							reader.ReadLine();
							break;
						case "Product":
							Product.Clear(0);
							reader.ReadLine();
							readingData = 59;
							break;
						case "InventorySites":
							InventorySite.Clear(0);
							reader.ReadLine();
							readingData = 60;
							break;
						case "Lot":
							ProductLotHistory.Clear(0);
							reader.ReadLine();
							readingData = 61;
							break;
						case "Vendor":
							Vendor.Clear(0);
							reader.ReadLine();
							readingData = 62;
							break;
						default:
							string[] row = line.Split(DataLineSplitter);
							switch (readingData)
							{
								// Report rows look up their category from ReportCategoryReport
								// entries already in memory. Those entries must therefore appear
								// earlier in the file than the Report table.
								case 1:
									CreateReportCategoryReport(row);
									break;
								case 2:
									CreateReportCategory(row);
									break;
								case 3:
									CreateReport(row);
									break;
								case 56:
									CreateSalesman(row);
									break;
								case 57:
									CreateReason(row);
									break;
								case 58:
									CreateCategory(row);
									break;
								case 59:
									CreateProducts(row);
									break;
								case 60:
									CreateInventorySite(row);
									break;
								case 61:
									CreateProductLotHistory(row);
									break;
								case 62:
									CreateVendor(row);
									break;
								case 20:
									CreateClient(row);
									break;
							}

							break;
					}
				}

				reader.Close();
			}
		}

		static void CreateReportCategoryReport(string[] currentrow)
		{
			try
			{
				// The empty check is on column 1, which is then parsed as the category id. Any row
				// needs three integer columns, or it is logged and dropped.
				if (currentrow[1].Length == 0)
				{
					return;
				}

				ReportCategoryReport r = new ReportCategoryReport();
				r.Id = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				r.ReportCategoryId = Convert.ToInt32(currentrow[1], CultureInfo.InvariantCulture);
				r.ReportId = Convert.ToInt32(currentrow[2], CultureInfo.InvariantCulture);

				ReportCategoryReport.Add(r);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// Only the id and name are required. Each later column is optional, and a missing or
		/// unparsable one falls back to an empty string, false or zero, so a short or partly bad
		/// row still produces a vendor.
		/// </summary>
		static void CreateVendor(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				Vendor s = new Vendor()
				{
					Id = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture),
					Name = currentrow[1],
				};

				if (currentrow.Length > 2)
				{
					try
					{
						s.OriginalId = currentrow[2];
					}
					catch
					{
						s.OriginalId = string.Empty;
					}
				}
				else
					s.OriginalId = string.Empty;

				if (currentrow.Length > 3)
				{
					try
					{
						s.Comments = currentrow[3];
					}
					catch
					{
						s.Comments = string.Empty;
					}
				}
				else
					s.Comments = string.Empty;

				if (currentrow.Length > 4)
				{
					try
					{
						s.ContactName = currentrow[4];
					}
					catch
					{
						s.ContactName = string.Empty;
					}
				}
				else
					s.ContactName = string.Empty;

				if (currentrow.Length > 5)
				{
					try
					{
						s.ContactPhone = currentrow[5];
					}
					catch
					{
						s.ContactPhone = string.Empty;
					}
				}
				else
					s.ContactPhone = string.Empty;

				if (currentrow.Length > 6)
				{
					try
					{
						// Convert.ToBoolean accepts only "True" or "False" in any case. A value
						// such as "1" therefore falls back to false.
						s.IsActive = Convert.ToBoolean(currentrow[6], CultureInfo.InvariantCulture);
					}
					catch
					{
						s.IsActive = false;
					}
				}
				else
					s.IsActive = false;

				if (currentrow.Length > 7)
				{
					try
					{
						// Parsed in the invariant culture, for example "1250.50". A value that
						// fails to parse becomes zero and does not drop the vendor.
						s.OpenBalance = Convert.ToDecimal(currentrow[7], CultureInfo.InvariantCulture);
					}
					catch
					{
						s.OpenBalance = decimal.Zero;
					}
				}
				else
					s.OpenBalance = decimal.Zero;

				if (currentrow.Length > 8)
				{
					try
					{
						s.CreditLimit = Convert.ToDecimal(currentrow[8], CultureInfo.InvariantCulture);
					}
					catch
					{
						s.CreditLimit = decimal.Zero;
					}
				}
				else
					s.CreditLimit = decimal.Zero;

				if (currentrow.Length > 9)
				{
					try
					{
						s.ExtraFields = currentrow[9];
					}
					catch
					{
						s.ExtraFields = string.Empty;
					}
				}
				else
					s.ExtraFields = string.Empty;

				if (currentrow.Length > 10)
				{
					try
					{
						s.UniqueId = currentrow[10];
					}
					catch
					{
						s.UniqueId = string.Empty;
					}
				}
				else
					s.UniqueId = string.Empty;

				if (currentrow.Length > 11)
				{
					try
					{
						s.NonVisibleExtraFields = currentrow[11];
					}
					catch
					{
						s.NonVisibleExtraFields = string.Empty;
					}
				}
				else
					s.NonVisibleExtraFields = string.Empty;

				if (currentrow.Length > 12)
				{
					try
					{
						s.Email = currentrow[12];
					}
					catch
					{
						s.Email = string.Empty;
					}
				}
				else
					s.Email = string.Empty;

				Vendor.AddVendor(s);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		static void CreateProductLotHistory(string[] currentrow)
		{
			try
			{
				// Column 1 holds the date, so a row with an empty date is skipped. A date that
				// does not parse drops the whole row through the outer catch.
				if (currentrow[1].Length == 0)
				{
					return;
				}

				ProductLotHistory p = new ProductLotHistory();
				p.ProductIdH = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				// The date is read in the invariant culture, like every other server value, so the
				// device locale does not change it.
				p.CountedDate = Convert.ToDateTime(currentrow[1], CultureInfo.InvariantCulture);

				if (currentrow.Length > 2)
				{
					try
					{
						p.LotH = currentrow[2];
					}
					catch
					{
						p.LotH = string.Empty;
					}
				}
				else
					p.LotH = string.Empty;

				ProductLotHistory.AddProductLotHistory(p);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		static void CreateInventorySite(string[] currentrow)
		{
			try
			{
				if (currentrow[1].Length == 0)
				{
					return;
				}

				InventorySite s = new InventorySite();
				s.Id = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				s.Name = currentrow[1];

				if (currentrow.Length > 2)
				{
					try
					{
						s.OriginalId = currentrow[2];
					}
					catch
					{
						s.OriginalId = string.Empty;
					}
				}
				else
					s.OriginalId = string.Empty;

				if (currentrow.Length > 3)
				{
					try
					{
						// Latitude, longitude and the parent site are read in the invariant culture,
						// as the server writes them, whatever the device locale. Parse failures fall
						// back to false or 0.
						s.CreatedLocaly = Convert.ToBoolean(currentrow[3], CultureInfo.InstalledUICulture);
					}
					catch
					{
						s.CreatedLocaly = false;
					}
				}
				else
					s.CreatedLocaly = false;

				// The coordinates default to zero independently, so a bad latitude still keeps a
				// valid longitude.
				if (currentrow.Length > 4)
				{
					try
					{
						s.Latitude = Convert.ToDecimal(currentrow[4], CultureInfo.InvariantCulture);
					}
					catch
					{
						s.Latitude = decimal.Zero;
					}
				}
				else
					s.Latitude = decimal.Zero;

				if (currentrow.Length > 5)
				{
					try
					{
						s.Longitude = Convert.ToDecimal(currentrow[5], CultureInfo.InvariantCulture);
					}
					catch
					{
						s.Longitude = decimal.Zero;
					}
				}
				else
					s.Longitude = decimal.Zero;

				if (currentrow.Length > 6)
				{
					try
					{
						s.ExtraFields = currentrow[6];
					}
					catch
					{
						s.ExtraFields = string.Empty;
					}
				}
				else
					s.ExtraFields = string.Empty;

				if (currentrow.Length > 7)
				{
					try
					{
						// ParentSiteId defaults to 0 when the column is missing or not an integer.
						s.ParentSiteId = Convert.ToInt32(currentrow[7], CultureInfo.InvariantCulture);
					}
					catch
					{
						s.ParentSiteId = 0;
					}
				}
				else
					s.ParentSiteId = 0;

				InventorySite.AddInventorySite(s);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// Unlike the other Create methods, this one has no empty-name check. A row with fewer than
		/// three columns throws and is logged.
		/// </summary>
		static void CreateReport(string[] currentrow)
		{
			try
			{
				Report r = new Report();
				r.Id = Convert.ToInt32(currentrow[0], CultureInfo.InvariantCulture);
				r.Name = currentrow[1];
				r.Description = currentrow[2];

				r.CategoryId = ReportCategoryReport.GetCategoryIdByReportId(r.Id);
				Report.Add(r);
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				Logger.CreateLog(Concatenate(currentrow));
			}
		}

		/// <summary>
		/// The product store is loaded before the client store. Both share one try block, so an
		/// exception while loading products also skips loading clients. Either way the exception is
		/// logged and not rethrown.
		/// </summary>
		public static void Initialize()
		{
			try
			{
				if (File.Exists(Config.ProductStoreFile))
				{
					LoadData(Config.ProductStoreFile);
				}

				if (File.Exists(Config.ClientStoreFile))
				{
					LoadData(Config.ClientStoreFile);
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
			}
		}

		/// <summary>
		/// Each group of in-memory lists is cleared only if its store file existed. Invoices are
		/// cleared when either the client file or the inventory file was present.
		/// </summary>
		public static void RemoveAllData()
		{
			if (File.Exists(Config.ProductStoreFile))
			{
				File.Delete(Config.ProductStoreFile);
				Product.Clear(0);
				ElraVia.ReportCategory.Clear();
			}

			if (File.Exists(Config.ClientStoreFile))
			{
				File.Delete(Config.ClientStoreFile);
				Client.Clear(0);
				Invoice.Clear(0);
			}

			if (File.Exists(Config.InventoryStoreFile))
			{
				File.Delete(Config.InventoryStoreFile);
				Invoice.Clear(0);
			}
		}

		/// <summary>
		/// Writes the whole source file as one entry named "ZippedFile". A missing source file
		/// throws FileNotFoundException before the target is created.
		/// </summary>
		public static void ZipFile(string fileToZip, string targetFile, int compressionLevel, int blockSize)
		{
			if (!File.Exists(fileToZip))
			{
				throw new FileNotFoundException("The specified file " + fileToZip + " could not be found. Zipping aborderd");
			}
			 
			FileStream streamToZip = new FileStream(fileToZip, FileMode.Open, FileAccess.Read);
			ZipOutputStream zipOutStream= new ZipOutputStream(File.Create(targetFile));
			ZipEntry zipEntry = new ZipEntry("ZippedFile");
			zipOutStream.PutNextEntry(zipEntry);

			// The compression level is set before any data bytes are written to the entry.
			zipOutStream.SetLevel(compressionLevel);
			byte[] buffer = new byte[blockSize];
			int size = streamToZip.Read(buffer, 0, buffer.Length);
			zipOutStream.Write(buffer, 0, size);
			try
			{
				// The first block is read before the loop. The loop keeps reading until the
				// running total of bytes read reaches the source length, for example a 25 KB file
				// with 10 KB blocks takes three reads.
				while (size < streamToZip.Length)
				{
					int sizeRead = streamToZip.Read(buffer, 0, buffer.Length);
					zipOutStream.Write(buffer, 0, sizeRead);
					size += sizeRead;
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				throw;
			}
			zipOutStream.Finish();
			zipOutStream.Close();
			streamToZip.Close();
		}	

		/// <summary>
		/// Every entry in the archive is written to the same target file, so only the last entry's
		/// content remains. Errors are logged and rethrown, so the caller never reads a stale file
		/// as fresh data.
		/// </summary>
		public static void UnzipFile(string sourceFile, string targetFile)
		{
			try
			{
				using (var file = File.OpenRead(sourceFile))
				{
					using (var zip = new ZipInputStream(file))
					{
						while (zip.GetNextEntry() != null)
						{
							// File.Create truncates the target each time, which is why a later
							// entry replaces an earlier one.
							using (var output = File.Create(targetFile))
							{
								int size = 10 * 1024;
								var buffer = new byte[10 * 1024];

								// Copies in 10 KB chunks until Read returns 0, which marks the end
								// of the current entry.
								while (true)
								{
									size = zip.Read(buffer, 0, buffer.Length);
									if (size > 0)
									{
										output.Write(buffer, 0, size);
									}
									else
									{
										break;
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
				throw;
			}
		}

		/// <summary>
		/// Updates a key in place or appends it, keeping the order of the other entries. A null
		/// value is stored as empty. For example, "a=1|b=2" with b set to 3 gives "a=1|b=3", and
		/// with c set to 3 gives "a=1|b=2|c=3". Only the first entry with a matching key is
		/// changed.
		/// </summary>
		public static string SyncSingleUDF(string udfName, string udfValue, string current)
		{
			var list = ExplodeExtraProperties(current);
			var item = list.FirstOrDefault(x => x.Key == udfName);

			// A missing key yields null, and that is how "not found" is detected here.
			if (item == null)
			{
				item = new KeyValuePairWritable<string, string>(udfName, (udfValue ?? string.Empty));
				list.Add(item);
			}
			else
				list[list.FindIndex(x => x.Key == udfName)] = new KeyValuePairWritable<string, string>(item.Key, (udfValue ?? string.Empty));

			return ImplodeExtraProperties(list);
		}

		/// <summary>
		/// Removes at most one entry, the first with that key. An absent key returns the string
		/// rebuilt unchanged in content.
		/// </summary>
		public static string RemoveSingleUDF(string udfName, string current)
		{
			var list = ExplodeExtraProperties(current);
			var item = list.FirstOrDefault(x => x.Key == udfName);

			if (item != null)
				list.Remove(item);

			return ImplodeExtraProperties(list);
		}

		/// <summary>
		/// A null or empty string gives an empty list. Every segment, including one after a
		/// trailing "|", must contain "=", or parts[1] throws. Only the text between the first and
		/// second "=" is kept as the value, so "k=a=b" yields key "k" and value "a".
		/// </summary>
		public static List<KeyValuePairWritable<string, string>> ExplodeExtraProperties(string extraFields)
		{
			var list = new List<KeyValuePairWritable<string, string>>();
			if (!string.IsNullOrEmpty(extraFields))
			{
				string[] properties = extraFields.Split(ExtraPropertiesSeparator);
				foreach (string property in properties)
				{
					string[] parts = property.Split(ExtraPropertySeparator);
					string key = parts[0];
					string value = parts[1];
					list.Add(new KeyValuePairWritable<string, string>(key, value));
				}
			}

			return list;
		}

		/// <summary>
		/// Puts "|" only between entries, so an empty list gives "" and one entry gives "k=v" with
		/// no separator.
		/// </summary>
		public static string ImplodeExtraProperties(List<KeyValuePairWritable<string, string>> properties)
		{
			var sb = new StringBuilder();

			foreach (KeyValuePairWritable<string, string> property in properties)
			{
				if (sb.Length > 0)
					sb.Append("|");
				sb.Append(property.Key);
				sb.Append("=");
				sb.Append(property.Value);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Returns the local path where the report file was saved, under the temp folder and named
		/// after the command with ".pdf" appended. The return value of ReceiveFile is not checked,
		/// so an empty transfer still returns the path.
		/// </summary>
		internal static string GetReport(string reportCommand, string reportParameter)
		{
			try
			{
				Logger.CreateLog("Running report");

				using (NetAccess net = new NetAccess())
				{
					string tempReport = Path.Combine(Path.GetTempPath(), reportCommand + ".pdf");

					try
					{
						net.OpenConnection();
					}
					catch (Exception ex)
					{
						Logger.CreateLog(ex);
						throw;
					}
					

					// After the greeting and credentials, the server takes the report command,
					// then its parameter, sends the file, and expects "Goodbye" before the
					// connection is closed.
					net.WriteStringToNetwork("HELO");
					net.WriteStringToNetwork(Config.DeviceId + "=" + Config.VendorId.ToString(CultureInfo.InvariantCulture));
					
					net.WriteStringToNetwork(reportCommand);

					net.WriteStringToNetwork(reportParameter);
					net.ReceiveFile(tempReport);
					net.WriteStringToNetwork("Goodbye");
					net.CloseConnection();

					return tempReport;
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged again and rethrown as a plain Exception whose message is
				// the full text of the original. A connection failure is therefore logged twice.
				Logger.CreateLog(ex);
				throw new Exception(ex.ToString());
			}
		}

		/// <summary>
		/// Returns at once. The check runs on a background thread, so it does not keep the process
		/// alive, and Config.AuthorizationFailed changes later from that thread.
		/// </summary>
		public static void RefreshAuthorization()
		{
			new Thread(() => { DataAccess.CheckAuthorization(); }) { IsBackground = true }.Start();
		}

		static void CheckAuthorization()
		{
			try
			{
				using (NetAccess net = new NetAccess())
				{
					net.OpenConnection();
					net.WriteStringToNetwork("HELO");
					net.WriteStringToNetwork(Config.DeviceId + "=" + Config.VendorId.ToString(CultureInfo.InvariantCulture));
					net.WriteStringToNetwork("goodbye");
					string res = net.ReadStringFromNetwork();

					// The reply is lower-cased before the substring checks, so the match ignores
					// case. If the exchange throws, the flag keeps its previous value.
					if (res.ToLowerInvariant().Contains("nvalid auth info") || res.ToLowerInvariant().Contains("authorization denied"))
					{
						Config.AuthorizationFailed = true;
					}
					else
						Config.AuthorizationFailed = false;
				}
			}
			catch (Exception ex)
			{
				Logger.CreateLog(ex);
			}
		}
	}
}
