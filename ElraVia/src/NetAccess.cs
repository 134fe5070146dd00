using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ElraVia
{
	/// <summary>
	/// One session with the server at Config.ConnectionAddress : Config.Port. A string is UTF-8
	/// text ending in '\n'; a file is a string holding its length in bytes, then the bytes.
	/// </summary>
	public class NetAccess : IDisposable
	{
		TcpClient client;
		NetworkStream output;
		Stream input;

		public void OpenConnection()
		{
			var address = Config.ConnectionAddress;
			try
			{
				client = new TcpClient();
				client.Connect(address, Config.Port);
				output = client.GetStream();
				input = new BufferedStream(output);
			}
			catch (Exception ex)
			{
				CloseConnection();
				throw new ConnectionException("Error connecting to the server " + address + " : " + Config.Port, ex);
			}
		}

		public void WriteStringToNetwork(string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text + "\n");
			output.Write(bytes, 0, bytes.Length);
			output.Flush();
		}

		/// <summary>
		/// The next line without its '\n', or null when the server closed the connection first.
		/// </summary>
		public string ReadStringFromNetwork()
		{
			var line = new MemoryStream();
			int b;
			while ((b = input.ReadByte()) != -1 && b != '\n')
				line.WriteByte((byte)b);

			if (b == -1 && line.Length == 0)
				return null;

			return Encoding.UTF8.GetString(line.ToArray());
		}

		/// <summary>
		/// Writes the file that follows into path and returns its length; 0 means the server sent
		/// no file, and nothing is written.
		/// </summary>
		public int ReceiveFile(string path)
		{
			var lengthLine = ReadStringFromNetwork();
			if (lengthLine == null)
				throw new IOException("The connection closed before the file length");

			var length = int.Parse(lengthLine, CultureInfo.InvariantCulture);
			if (length == 0)
				return 0;

			using (var file = File.Create(path))
			{
				var buffer = new byte[10 * 1024];
				var left = length;
				while (left > 0)
				{
					var read = input.Read(buffer, 0, Math.Min(buffer.Length, left));
					if (read == 0)
						throw new IOException("The connection closed " + left + " bytes before the end of the file");
					file.Write(buffer, 0, read);
					left -= read;
				}
			}

			return length;
		}

		public void CloseConnection()
		{
			input?.Dispose();
			output?.Dispose();
			client?.Close();
			input = null;
			output = null;
			client = null;
		}

		public void Dispose()
		{
			CloseConnection();
		}
	}
}
