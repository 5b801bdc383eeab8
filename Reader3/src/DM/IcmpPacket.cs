/*
 * Plain data holder for one ICMP-style message: type and code bytes, checksum, identifier,
 * sequence number and payload.
 */
using System;
using System.Net.Sockets;

namespace Reader3.DM
{
	public class IcmpPacket
	{
		public byte   Type;
		public byte   SubCode;
		public ushort CheckSum;
		public ushort Identifier;
		public ushort SequenceNumber;
		public byte[] Data;

		public IcmpPacket()
		{
		}
	}
}
