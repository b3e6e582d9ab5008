using UnityEngine;
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.IO;

public class WiringTracker : MonoBehaviour {
	public bool isRunning;
	
	private static WiringTracker instance;
	private Socket socket;
	private IPEndPoint local_ep;
	private IPEndPoint remote_ep;
	private Thread receiveThread;
	
	public int localPort = 10001;
	public int remotePort = 12345;
		
	public float sensor0;
	public float sensor1;

	public static WiringTracker Instance {
		get { return instance; }
	}

	void Awake () {
		instance = this;
		socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		// Both endpoints are on the loopback address, so the feed must come from the same machine.
		local_ep = new IPEndPoint(Dns.GetHostAddresses("127.0.0.1")[0], localPort);
		remote_ep = new IPEndPoint(Dns.GetHostAddresses("127.0.0.1")[0], remotePort);
	}
	
	public void Run () {
		socket.Bind(local_ep);
		//send something to server
		var bytes = BitConverter.GetBytes(1.0f);
		socket.SendTo(bytes, remote_ep);
		// isRunning is set before the thread starts, since its loop runs only while it holds.
		isRunning = true;
		receiveThread = new Thread(ReceiveDataThread);
		receiveThread.Start();
	}

	public void Stop() {
		if(receiveThread != null) {
			if(receiveThread.IsAlive) {
				receiveThread.Abort();
			}
		}
		// The socket made in Awake is closed even when Run never started the thread.
		socket.Close();
	}

	void OnApplicationQuit() {
		Stop();
	}
	
	private void ReceiveDataThread () {
		try {
			// Each packet must be exactly 8 bytes: two floats in the machine's byte order, sensor0
			// then sensor1.
			byte[] bBuffer = new byte[8];
			EndPoint epSender = remote_ep;
			
			var stream = new MemoryStream(bBuffer);
			var reader = new BinaryReader(stream);

			while (isRunning) {
				int length = socket.ReceiveFrom (bBuffer, ref epSender);
				if(length == 8) {
					// The stream is rewound so each packet is read from the same buffer start.
					stream.Position = 0;
					sensor0 = reader.ReadSingle();
					sensor1 = reader.ReadSingle();
				}
			}
		}
		catch (Exception e) {
			Debug.Log("Exception: "+ e.Message);
			Debug.LogWarning("WiringTracker couldn't connect. No data available!");
		}
		finally {
			isRunning = false;
			// The socket is closed first: this runs on receiveThread itself, so Abort here aborts the
			// current thread and nothing after it runs.
			socket.Close();
			if(receiveThread.IsAlive) {
				receiveThread.Abort();
			}
		}
	}
}
