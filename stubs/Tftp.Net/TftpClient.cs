// Replacement for the Tftp.Net package, which is not served here: a small TFTP upload client
// (RFC 1350 write transfer) with only the members that the updater calls.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tftp.Net
{
	/// <summary>
	/// Only octet is defined in this stub, while Tftp.Net's TftpTransferMode also has netascii and
	/// mail.
	/// </summary>
	public enum TftpTransferMode
	{
		octet
	}

	public delegate void TftpEventHandler(ITftpTransfer transfer);
	public delegate void TftpProgressHandler(ITftpTransfer transfer, TftpTransferProgress progress);
	public delegate void TftpErrorHandler(ITftpTransfer transfer, TftpTransferError error);

	public class TftpTransferProgress
	{
		public long TransferredBytes { get; private set; }

		public TftpTransferProgress(long transferredBytes)
		{
			TransferredBytes = transferredBytes;
		}
	}

	public class TftpTransferError
	{
		private readonly string _message;

		public TftpTransferError(string message)
		{
			_message = message;
		}

		public override string ToString()
		{
			return _message;
		}
	}

	public class TftpErrorPacket
	{
		internal readonly byte[] Bytes;

		public TftpErrorPacket(ushort errorCode, string errorMessage)
		{
			byte[] message = Encoding.ASCII.GetBytes(errorMessage);
			Bytes = new byte[5 + message.Length];
			Bytes[1] = 5;
			Bytes[2] = (byte)(errorCode >> 8);
			Bytes[3] = (byte)errorCode;
			message.CopyTo(Bytes, 4);
		}
	}

	public interface ITftpTransfer : IDisposable
	{
		event TftpEventHandler OnStart;
		event TftpProgressHandler OnProgress;
		event TftpErrorHandler OnError;
		event TftpEventHandler OnFinished;
		event TftpEventHandler OnDisposing;

		int RetryCount { get; set; }
		TimeSpan RetryTimeout { get; set; }
		TftpTransferMode TransferMode { get; set; }
		int BlockSize { get; set; }
		long ExpectedSize { get; set; }
		object UserContext { get; set; }
		bool WasStarted { get; }

		void Start(Stream data);
		void Cancel(TftpErrorPacket reason);
	}

	public class TftpClient
	{
		private readonly IPEndPoint _server;

		public TftpClient(IPAddress ip)
		{
			_server = new IPEndPoint(ip, 69);
		}

		public ITftpTransfer Upload(string fileName)
		{
			return new UploadTransfer(_server, fileName);
		}
	}

	class UploadTransfer : ITftpTransfer
	{
		public event TftpEventHandler OnStart;
		public event TftpProgressHandler OnProgress;
		public event TftpErrorHandler OnError;
		public event TftpEventHandler OnFinished;
		public event TftpEventHandler OnDisposing;

		public int RetryCount { get; set; } = 5;
		public TimeSpan RetryTimeout { get; set; } = TimeSpan.FromSeconds(5);
		public TftpTransferMode TransferMode { get; set; } = TftpTransferMode.octet;
		public int BlockSize { get; set; } = 512;
		public long ExpectedSize { get; set; }
		public object UserContext { get; set; }
		public bool WasStarted { get { return _started; } }

		private readonly IPEndPoint _server;
		private readonly string _fileName;
		private readonly UdpClient _socket = new UdpClient(0);
		private IPEndPoint _peer;
		private Stream _data;
		private volatile bool _started;
		private int _ended;
		private int _disposed;

		public UploadTransfer(IPEndPoint server, string fileName)
		{
			_server = server;
			_fileName = fileName;
		}

		public void Start(Stream data)
		{
			_data = data;
			_started = true;
			new Thread(Run) { IsBackground = true }.Start();
		}

		public void Cancel(TftpErrorPacket reason)
		{
			if (Interlocked.Exchange(ref _ended, 1) != 0)
			{
				return;
			}
			_socket.Send(reason.Bytes, reason.Bytes.Length, _peer ?? _server);
			_socket.Close();
		}

		public void Dispose()
		{
			if (Interlocked.Exchange(ref _disposed, 1) != 0)
			{
				return;
			}
			Interlocked.Exchange(ref _ended, 1);
			_socket.Close();
			_data?.Dispose();
			OnDisposing?.Invoke(this);
		}

		private void Run()
		{
			string error = null;
			try
			{
				OnStart?.Invoke(this);

				// In this stub the write request carries only the file name and the mode, so
				// BlockSize and ExpectedSize are never offered to the server; Tftp.Net negotiates
				// them as the blksize and tsize options.
				byte[] request = Encoding.ASCII.GetBytes("\0\u0002" + _fileName + "\0" + TransferMode + "\0");
				SendAndWaitForAck(request, 0);

				byte[] block = new byte[BlockSize];
				long sent = 0;
				ushort number = 0;
				int length;
				do
				{
					length = 0;
					int read;
					while (length < BlockSize && (read = _data.Read(block, length, BlockSize - length)) > 0)
					{
						length += read;
					}
					number++;
					byte[] packet = new byte[4 + length];
					packet[1] = 3;
					packet[2] = (byte)(number >> 8);
					packet[3] = (byte)number;
					Array.Copy(block, 0, packet, 4, length);
					SendAndWaitForAck(packet, number);
					sent += length;
					OnProgress?.Invoke(this, new TftpTransferProgress(sent));
				}
				while (length == BlockSize);
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}

			// A cancelled or disposed transfer ends quietly.
			if (Interlocked.Exchange(ref _ended, 1) != 0)
			{
				return;
			}
			if (error == null)
			{
				OnFinished?.Invoke(this);
			}
			else
			{
				OnError?.Invoke(this, new TftpTransferError(error));
			}
			Dispose();
		}

		/// <summary>
		/// Sends the packet until the server acknowledges the block, RetryCount times again at
		/// most. The first acknowledgement fixes the server's port for the rest of the transfer.
		/// </summary>
		private void SendAndWaitForAck(byte[] packet, ushort number)
		{
			for (int attempt = 0; attempt <= RetryCount; attempt++)
			{
				_socket.Send(packet, packet.Length, _peer ?? _server);
				DateTime deadline = DateTime.UtcNow + RetryTimeout;
				int left;
				while ((left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds) > 0 && _socket.Client.Poll(left * 1000, SelectMode.SelectRead))
				{
					IPEndPoint from = null;
					byte[] reply = _socket.Receive(ref from);
					if (reply.Length < 4 || !from.Address.Equals(_server.Address) || (_peer != null && !from.Equals(_peer)))
					{
						continue;
					}
					int opcode = reply[0] << 8 | reply[1];
					int value = reply[2] << 8 | reply[3];
					if (opcode == 5)
					{
						throw new IOException(string.Format("TFTP error {0}: {1}", value, Encoding.ASCII.GetString(reply, 4, reply.Length - 4).TrimEnd('\0')));
					}
					if (opcode == 4 && value == number)
					{
						_peer = from;
						return;
					}
				}
			}
			throw new TimeoutException(string.Format("TFTP timeout: block {0} was not acknowledged", number));
		}
	}
}
