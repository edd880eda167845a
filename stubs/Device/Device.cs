// Stand-in for the PIC device that the updater flashes: its web interface on TCP port 80 and its
// TFTP loader on UDP port 69, both on 127.0.0.1. It stores each image it receives in a folder.
// Usage: mono Device.exe FOLDER [LOGIN PASSWORD]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Pellano.Pic.DeviceStandIn
{
	public class Device
	{
		private readonly string _folder;
		private readonly string _authorization;
		private readonly HttpListener _http = new HttpListener();
		private UdpClient _tftp;

		public Device(string folder, string login, string password)
		{
			_folder = folder;
			_authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(login + ":" + password));
			_http.Prefixes.Add("http://127.0.0.1:80/");
		}

		public static void Main(string[] args)
		{
			if (args.Length != 1 && args.Length != 3)
			{
				Console.Error.WriteLine("Usage: mono Device.exe FOLDER [LOGIN PASSWORD]");
				Environment.Exit(2);
			}
			Directory.CreateDirectory(args[0]);
			new Device(args[0], args.Length == 3 ? args[1] : "admin", args.Length == 3 ? args[2] : "admin").Start();
			Console.WriteLine("Device stand-in on 127.0.0.1 (HTTP 80, TFTP 69), images in {0}", Path.GetFullPath(args[0]));
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_tftp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 69));
			_http.Start();
			new Thread(ServeHttp) { IsBackground = true }.Start();
			new Thread(ServeTftp) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_http.Close();
			_tftp.Close();
		}

		private void ServeHttp()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _http.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context.Request, context.Response);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
				}
			}
		}

		private void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string body;
			string type = "text/html";
			if (request.Headers["Authorization"] != _authorization)
			{
				response.StatusCode = 401;
				response.AddHeader("WWW-Authenticate", "Basic realm=\"device\"");
				body = "401 Unauthorized";
			}
			else if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/api/sys/reboot.bin")
			{
				body = "Rebooting into the TFTP loader";
			}
			else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/mpfsupload")
			{
				byte[] image = Store(request);
				bool signed = image.Length >= 4 && Encoding.ASCII.GetString(image, 0, 4) == "MPFS";
				body = "<html><body>" + (signed ? "MPFS Update Successful" : "MPFS Image Corrupt") + "</body></html>";
			}
			else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/fwupload")
			{
				byte[] image = Store(request);
				type = "application/json";
				body = string.Format("{{\"error\":{0}}}", image.Length > 0 ? 0 : 17);
			}
			else
			{
				response.StatusCode = 404;
				body = "404 Not Found";
			}
			Console.WriteLine("{0} {1}: {2}", request.HttpMethod, request.Url.AbsolutePath, response.StatusCode);
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			response.ContentType = type;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		/// <summary>
		/// Stores the file of the multipart field "data" under its own name and returns its bytes.
		/// </summary>
		private byte[] Store(HttpListenerRequest request)
		{
			// Latin-1 maps each byte to one character, so the image's bytes survive the round trip.
			Encoding latin1 = Encoding.GetEncoding(28591);
			string boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, latin1))
			{
				body = reader.ReadToEnd();
			}
			Match part = Regex.Match(body, "--" + Regex.Escape(boundary) + "\r\n(?<headers>(?:[^\r\n]+\r\n)*)\r\n(?<data>.*?)\r\n--" + Regex.Escape(boundary), RegexOptions.Singleline);
			while (part.Success && !Regex.IsMatch(part.Groups["headers"].Value, "name=\"?data\"?[;\r]"))
			{
				part = part.NextMatch();
			}
			if (!part.Success)
			{
				throw new InvalidDataException("no multipart field \"data\"");
			}
			string fileName = Regex.Match(part.Groups["headers"].Value, "filename=\"?([^\";\r]+)").Groups[1].Value;
			byte[] image = latin1.GetBytes(part.Groups["data"].Value);
			File.WriteAllBytes(Path.Combine(_folder, Path.GetFileName(fileName)), image);
			Console.WriteLine("stored {0}, {1} bytes", fileName, image.Length);
			return image;
		}

		private void ServeTftp()
		{
			while (true)
			{
				IPEndPoint client = null;
				byte[] request;
				try
				{
					request = _tftp.Receive(ref client);
				}
				catch (SocketException)
				{
					continue;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				// Only write requests are served.
				if (request.Length < 4 || request[1] != 2)
				{
					continue;
				}
				string[] fields = Encoding.ASCII.GetString(request, 2, request.Length - 2).Split('\0');
				IPEndPoint peer = client;
				new Thread(() => Receive(peer, fields[0], fields[1])) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// One write transfer, from a port of its own: acknowledges each block of 512 bytes and
		/// stores the file once a shorter block has come, before that block's acknowledgement.
		/// </summary>
		private void Receive(IPEndPoint client, string fileName, string mode)
		{
			using (UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			using (MemoryStream file = new MemoryStream())
			{
				socket.Client.ReceiveTimeout = 10000;
				ushort expected = 1;
				socket.Send(new byte[] { 0, 4, 0, 0 }, 4, client);
				try
				{
					while (true)
					{
						IPEndPoint from = null;
						byte[] packet = socket.Receive(ref from);
						if (packet.Length >= 4 && packet[1] == 5)
						{
							Console.WriteLine("TFTP {0}: cancelled by the client: {1}", fileName, Encoding.ASCII.GetString(packet, 4, packet.Length - 4).TrimEnd('\0'));
							return;
						}
						ushort number = (ushort)(packet[2] << 8 | packet[3]);
						if (number == expected)
						{
							file.Write(packet, 4, packet.Length - 4);
							expected++;
						}
						bool last = number == (ushort)(expected - 1) && packet.Length - 4 < 512;
						if (last)
						{
							File.WriteAllBytes(Path.Combine(_folder, Path.GetFileName(fileName)), file.ToArray());
							Console.WriteLine("TFTP stored {0} ({1}), {2} bytes", fileName, mode, file.Length);
						}
						socket.Send(new byte[] { 0, 4, packet[2], packet[3] }, 4, client);
						if (last)
						{
							return;
						}
					}
				}
				catch (SocketException ex)
				{
					Console.WriteLine("TFTP {0}: {1}", fileName, ex.Message);
				}
			}
		}
	}
}
