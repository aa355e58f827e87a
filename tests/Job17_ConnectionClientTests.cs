// Job 17: LAN discovery client. The request goes to this machine (ConnectionClient.requestAddress
// set to the loopback address) instead of the broadcast address; the test answers it on UDP 11111
// and listens on TCP 11112, the ports the code names.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class Job17_ConnectionClientTests : GameTest
{
	TcpListener server = new TcpListener(IPAddress.Loopback, 11112);
	ConnectionClient client;
	object threadError;

	public Job17_ConnectionClientTests()
	{
		ConnectionClient.requestAddress = IPAddress.Loopback;
		server.Start();
		AppDomain.CurrentDomain.UnhandledException += OnThreadError;
	}

	void OnThreadError(object sender, UnhandledExceptionEventArgs e) { threadError = e.ExceptionObject; }

	// requestAddress stays on the loopback address: no later test sends to the broadcast address.
	public override void Dispose()
	{
		if (client != null) client.Disconnect();
		server.Stop();
		AppDomain.CurrentDomain.UnhandledException -= OnThreadError;
		base.Dispose();
	}

	// Binds 127.0.0.1:11111 beside the client's socket on 0.0.0.0:11111, which Mono opens with
	// SO_REUSEADDR (a datagram to 127.0.0.1 goes to the socket bound to that address); unshared,
	// the bind fails while the client's socket is open. Null when no request came in time.
	static string ReceiveRequest(bool shareAddress, int timeoutMs, out IPEndPoint from)
	{
		from = new IPEndPoint(IPAddress.Any, 0);
		using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
		{
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, shareAddress);
			socket.Bind(new IPEndPoint(IPAddress.Loopback, 11111));
			socket.ReceiveTimeout = timeoutMs;
			var buffer = new byte[256];
			EndPoint sender = from;
			try
			{
				int length = socket.ReceiveFrom(buffer, ref sender);
				from = (IPEndPoint)sender;
				return Encoding.UTF8.GetString(buffer, 0, length);
			}
			catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut) { return null; }
		}
	}

	static void Reply(IPEndPoint to, string reply)
	{
		using (var socket = new UdpClient())
		{
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			socket.Send(bytes, bytes.Length, to);
		}
	}

	// The protocol's token, read off the request the client sends ("<token>_REQUEST...").
	string token;

	IPEndPoint StartSearch()
	{
		client = new ConnectionClient();
		client.Connect();
		IPEndPoint from;
		string request = ReceiveRequest(true, 5000, out from);
		Assert.Contains("_REQUEST", request);
		token = request.Substring(0, request.IndexOf("_REQUEST"));
		Assert.Equal(11111, from.Port);
		return from;
	}

	[Fact]
	public void RequestAnsweredWithTheLoopbackAddressConnectsToIt()
	{
		IPEndPoint clientEndPoint = StartSearch();
		Reply(clientEndPoint, token + "_REPLY09127.0.0.1");

		Assert.True(server.Server.Poll(5000000, SelectMode.SelectRead), "no TCP connection on 11112");
		using (TcpClient accepted = server.AcceptTcpClient())
		{
			var watch = Stopwatch.StartNew();
			while (client.GetServerConnection() == null && watch.ElapsedMilliseconds < 5000) Thread.Sleep(10);
			TcpClient connection = client.GetServerConnection();
			Assert.True(connection != null && connection.Connected);
			Assert.Equal(accepted.Client.RemoteEndPoint, connection.Client.LocalEndPoint);
			connection.Close();
		}
	}

	// Nothing listens on 127.0.0.2:11112 (the test's server is bound to 127.0.0.1): the refused
	// connection leaves the client listening, and the next reply connects.
	[Fact]
	public void AReplyNamingAHostThatRefusesLeavesTheSearchOpen()
	{
		IPEndPoint clientEndPoint = StartSearch();
		Reply(clientEndPoint, token + "_REPLY09127.0.0.2");
		Thread.Sleep(500);
		Assert.Null(client.GetServerConnection());
		Reply(clientEndPoint, token + "_REPLY09127.0.0.1");
		Assert.True(server.Server.Poll(5000000, SelectMode.SelectRead), "no TCP connection on 11112");
		Assert.Null(threadError);
	}

	[Fact]
	public void BadRepliesAreIgnoredAndDisconnectStopsTheSearch()
	{
		IPEndPoint clientEndPoint = StartSearch();
		foreach (string reply in new[] { "_REPLX09127.0.0.1", "_REP", "_REPLY9", "_REPLYx9127.0.0.1", "_REPLY00", "_REPLY10127.0.0.1" })
			Reply(clientEndPoint, token + reply);
		Thread.Sleep(500);
		Assert.Null(client.GetServerConnection());
		Assert.False(server.Pending());

		client.Disconnect();
		IPEndPoint from;
		Assert.Null(ReceiveRequest(false, 1200, out from));
		Assert.Null(threadError);
	}
}
