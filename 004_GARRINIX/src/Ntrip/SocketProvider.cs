/*
 * Supplies TCP sockets through the ISocketProvider and IStreamSocket interfaces. Derived classes
 * turn a caster address into raw IP address bytes. CreateStream returns a wrapper whose members
 * pass straight through to one Socket. Callers connect using those bytes and a port, then send and
 * receive byte arrays.
 */
using SELVEREN.Common.Core.IO;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GARRINIX.Ntrip
{
	public abstract class SocketProvider : ISocketProvider
	{
		public abstract byte[] GetHostAddress(string casterAddress);
		
		public IStreamSocket CreateStream()
		{
			return new StreamSocketWrapper();
		}

		public class StreamSocketWrapper : IStreamSocket
		{
			readonly Socket _internalSocket;

			public StreamSocketWrapper()
			{
				// InterNetwork limits this socket to IPv4, so Connect needs a four-byte address.
				// Sixteen bytes build an IPv6 address that this socket cannot connect to.
				_internalSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			}

			public bool Connected => _internalSocket.Connected;

			public int ReceiveTimeout
			{
				get => _internalSocket.ReceiveTimeout;
				set => _internalSocket.ReceiveTimeout = value;
			}

			public void Connect(byte[] ipAddress, int port)
			{
				_internalSocket.Connect(new IPAddress(ipAddress), port);
			}

			public Task ConnectAsync(byte[] ipAddress, int port)
			{
				return _internalSocket.ConnectAsync(new IPAddress(ipAddress), port);
			}

			/// <summary>
			/// Blocks until data arrives; a return of 0 means the peer closed the connection. If
			/// ReceiveTimeout expires first, a SocketException is thrown.
			/// </summary>
			public int Receive(byte[] buffer)
			{
				return _internalSocket.Receive(buffer);
			}

			public Task<int> ReceiveAsync(byte[] buffer)
			{
				return _internalSocket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
			}

			public int Send(byte[] buffer)
			{
				return _internalSocket.Send(buffer);
			}

			public Task<int> SendAsync(byte[] buffer)
			{
				return _internalSocket.SendAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
			}

			/// <summary>
			/// Stops both sending and receiving, but does not close or dispose the underlying
			/// Socket.
			/// </summary>
			public void Shutdown()
			{
				_internalSocket.Shutdown(SocketShutdown.Both);
			}
		}
	}
}
