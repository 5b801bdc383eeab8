using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Reader3.DM
{
	/// <summary>
	/// ICMP echo (ping) over a raw socket, with which ReaderProxy checks that a proxy server
	/// answers. A raw socket needs administrator rights (on Linux root or CAP_NET_RAW); without
	/// them the result tells the error and holds no "Reply".
	/// </summary>
	public class Ping
	{
		private const byte ICMP_ECHO = 8;
		private const byte ICMP_ECHOREPLY = 0;
		private const int DATA_SIZE = 32;
		private const int TIMEOUT = 1000;
		private static ushort sequence = 0;

		public Ping()
		{
		}

		/// <summary>
		/// Sends one echo request to host and waits up to a second for its reply.
		/// </summary>
		/// <param name="host">host name or IPv4 address</param>
		/// <param name="ms">round trip in milliseconds, 0 without a reply</param>
		/// <returns>"Reply from ..." when the host answered, else the reason it did not</returns>
		public String PingHost(String host, out float ms)
		{
			ms = 0;
			Socket socket = null;
			try {
				IPAddress address = ResolveHost(host);
				if (address == null) {
					return "Unknown host " + host;
				}
				IcmpPacket packet = new IcmpPacket();
				packet.Type = ICMP_ECHO;
				packet.SubCode = 0;
				packet.CheckSum = 0;
				packet.Identifier = (ushort)(Process.GetCurrentProcess().Id & 0xffff);
				packet.SequenceNumber = ++sequence;
				packet.Data = new byte[DATA_SIZE];
				for (int i = 0; i < DATA_SIZE; i++) {
					packet.Data[i] = (byte)('a' + i % 23);
				}
				packet.CheckSum = CheckSum(Serialize(packet));
				byte[] sendBuffer = Serialize(packet);

				socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);
				socket.ReceiveTimeout = TIMEOUT;
				Stopwatch watch = Stopwatch.StartNew();
				socket.SendTo(sendBuffer, new IPEndPoint(address, 0));
				byte[] receiveBuffer = new byte[1024];
				while (watch.ElapsedMilliseconds < TIMEOUT) {
					EndPoint from = new IPEndPoint(IPAddress.Any, 0);
					int length = socket.ReceiveFrom(receiveBuffer, ref from);
					// A raw socket hands over the IP header too; its length is in the low nibble.
					int offset = (receiveBuffer[0] & 0x0f) * 4;
					// Other ICMP traffic (on loopback our own request too) is passed over.
					if (length >= offset + 8 && receiveBuffer[offset] == ICMP_ECHOREPLY
						&& ReadUShort(receiveBuffer, offset + 4) == packet.Identifier
						&& ReadUShort(receiveBuffer, offset + 6) == packet.SequenceNumber) {
						ms = (float)watch.Elapsed.TotalMilliseconds;
						return "Reply from " + ((IPEndPoint)from).Address + ": bytes=" + (length - offset - 8) + " time=" + ms.ToString("0.0") + "ms";
					}
				}
				return "Request timed out.";
			}
			catch (SocketException e) {
				if (e.SocketErrorCode == SocketError.TimedOut) {
					return "Request timed out.";
				}
				return e.Message;
			}
			catch (Exception e) {
				return e.Message;
			}
			finally {
				if (socket != null) {
					socket.Close();
				}
			}
		}

		private IPAddress ResolveHost(String host)
		{
			IPAddress address;
			if (IPAddress.TryParse(host, out address)) {
				return address;
			}
			foreach (IPAddress candidate in Dns.GetHostEntry(host).AddressList) {
				if (candidate.AddressFamily == AddressFamily.InterNetwork) {
					return candidate;
				}
			}
			return null;
		}

		/// <summary>
		/// The packet as it goes on the wire: an 8-byte header in network byte order, then the data.
		/// </summary>
		private byte[] Serialize(IcmpPacket packet)
		{
			byte[] buffer = new byte[8 + packet.Data.Length];
			buffer[0] = packet.Type;
			buffer[1] = packet.SubCode;
			WriteUShort(buffer, 2, packet.CheckSum);
			WriteUShort(buffer, 4, packet.Identifier);
			WriteUShort(buffer, 6, packet.SequenceNumber);
			Array.Copy(packet.Data, 0, buffer, 8, packet.Data.Length);
			return buffer;
		}

		/// <summary>
		/// The Internet checksum: the one's complement of the one's complement sum of 16-bit words.
		/// </summary>
		private ushort CheckSum(byte[] buffer)
		{
			int sum = 0;
			for (int i = 0; i < buffer.Length; i += 2) {
				sum += (buffer[i] << 8) + (i + 1 < buffer.Length ? buffer[i + 1] : 0);
			}
			while ((sum >> 16) != 0) {
				sum = (sum & 0xffff) + (sum >> 16);
			}
			return (ushort)~sum;
		}

		private static void WriteUShort(byte[] buffer, int offset, ushort value)
		{
			buffer[offset] = (byte)(value >> 8);
			buffer[offset + 1] = (byte)value;
		}

		private static ushort ReadUShort(byte[] buffer, int offset)
		{
			return (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
		}
	}
}
