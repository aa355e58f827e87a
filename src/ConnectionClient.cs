/*
 * Finds a server on the local network over UDP, then opens a TCP connection to it. Connect starts
 * two threads that share one UDP socket on port 11111. Connection broadcasts a request carrying
 * this machine's IPv4 address every 500 ms until _connected is set. ReceiveBroadcastReply waits
 * for a reply naming the server's address, connects to it on TCP port 11112 and sets that flag.
 * GetServerConnection returns the TcpClient, which stays null until a reply has been handled.
 */
using UnityEngine;


using System.Net; 
using System.Net.Sockets;
using System.Threading;
using System.Text;


public  class ConnectionClient 
{
	TcpClient _tcpClient;
	
	UdpClient _udpBroadcast;


	Thread _receiveBroadcastReply;
	Thread _connectionThread;

	bool _connected;

	// where the request is sent: the broadcast address unless set
	public static IPAddress requestAddress = IPAddress.Broadcast;

	public ConnectionClient()
	{	
		Debug.Log ("ConnectionClient created");
		// Binding throws a SocketException if the port is already held; the same socket both sends
		// requests and receives replies.
		_udpBroadcast=new UdpClient(11111);
		_udpBroadcast.EnableBroadcast=true;

	}

	public void Connect ()
	{
		_receiveBroadcastReply = new Thread (new ThreadStart(ReceiveBroadcastReply));
		_receiveBroadcastReply.Start ();
		_connectionThread = new Thread (new ThreadStart(Connection));
		_connectionThread.Start ();
	}

	public void Connection () 
	{
		while (!_connected) 
		{
			string start = "LEAPOFFATE_REQUEST";
			string myIp = GetMyIPAddress ();
			string ip = start + myIp.Length.ToString ("00") + GetMyIPAddress ();
			Debug.Log ("message sent :" + ip);
			byte[] message = Encoding.UTF8.GetBytes (ip);
			_udpBroadcast.Send (message, message.Length, new IPEndPoint (requestAddress, 11111));
			System.Threading.Thread.Sleep (500);

		}

	}

	public void Disconnect()
	{
		_receiveBroadcastReply.Abort ();
		_connectionThread.Abort();
		_udpBroadcast.Close ();
	}
	
	public TcpClient GetServerConnection()
	{
		return _tcpClient;
	}
	
	public void ReceiveBroadcastReply() 
	{

		string start = "LEAPOFFATE_REPLY";

		while (true) 
		{
			int messageIndex = 0;
			IPEndPoint endPoint = new IPEndPoint (IPAddress.Any, 11111);
			byte[] receivedBytes =_udpBroadcast.Receive(ref endPoint);
			Debug.Log("Broadcast Received");


			// The header is plain ASCII, so this is 16. A request that comes back to this socket
			// fails the comparison below, because its first 16 characters differ from the reply
			// header.
			int replySize=System.Text.Encoding.UTF8.GetBytes(start).Length;

			if (receivedBytes == null || receivedBytes.Length < replySize)
			{
				continue;
			}
			
			char[] receivedChars=new char[replySize];
			
			Decoder utf8Decode = Encoding.UTF8.GetDecoder();
			int charCount=utf8Decode.GetChars(receivedBytes,messageIndex,replySize,receivedChars,0);
			
			string replyReceived=new string(receivedChars);
			
			messageIndex+=replySize;
			
			Debug.Log("Security Code : " +replyReceived);

			if (replyReceived == start)
			{

				if (receivedBytes.Length - messageIndex < 2)
				{
					continue;
				}

				char[] ipSizeChar=new char[2];
				charCount=utf8Decode.GetChars(receivedBytes,messageIndex,2,ipSizeChar,0);
				int ipSize;
				if (!int.TryParse(new string(ipSizeChar, 0, charCount), out ipSize) || ipSize <= 0)
				{
					continue;
				}
				
				messageIndex+=2;

				if (receivedBytes.Length - messageIndex < ipSize)
				{
					continue;
				}
				
				char[] ipReceivedChar=new char[ipSize];
				
				charCount=utf8Decode.GetChars(receivedBytes,messageIndex,ipSize,ipReceivedChar,0);
				
				string ipReceived=new string(ipReceivedChar, 0, charCount);
				
				messageIndex+=ipSize;
				
				Debug.Log("ip received : " +ipReceived);
				if (!_connected)
				{
				try
				{
				// This constructor connects before returning; on failure the loop keeps listening,
				// so a later reply can still succeed.
				_tcpClient= new TcpClient(ipReceived,11112);
				}
				catch (SocketException e)
				{
				Debug.LogWarning("Connection failed : " + e.Message);
				continue;
				}
				_connected=true;
				return;
				}
			}
		}
	}

	byte[] GetSubArray (byte[] array , int begin, int lenght)
	{
		byte[] subArray=new byte[lenght];

		for (int i= 0;i<lenght;i++)
		{
			subArray[i]=array[i+begin];
		}

		return subArray;
	}

	string GetMyIPAddress()
	{
		// Uses the first IPv4 entry of the host's own DNS record, so with several adapters their
		// order decides which address is sent.
		IPHostEntry host = Dns.GetHostEntry (Dns.GetHostName ());
		if (host.AddressList.Length >1)
		{Debug.LogWarning("Atention! il y a plus d'un adresse OP ");}
		   foreach (IPAddress ip in host.AddressList) 
		   {
					 if (ip.AddressFamily == AddressFamily.InterNetwork) 
					 {
					 return ip.ToString ();
					 }
			}
		return "?";
	}
}
