using System;
using System.IO.Ports;
using System.Threading;
using UnityEngine;



/// <summary>
/// Plain class, not a MonoBehaviour, so Update and OnApplicationQuit run only if called from
/// outside.
/// </summary>
public class WiringReader {
	public bool IsRunning {
		get { return isRunning; }

	}
	public SerialPort port = new SerialPort();
			
	public string portName = "COM6";
	public int numSensors = 4;
	public int threshold = 10;
	public int timeout = 10;

	public int[] intValues;
				
	private bool isRunning;
	private Thread t;

	public void Start () {

		// Start must run before reads, as the thread writes into intValues sized by numSensors.
		intValues = new int[numSensors];
		Run();
	}

	public void Run() { 
		t = new Thread(RunThread);
		// Nothing calls OnApplicationQuit on this plain class, so the reading thread must not keep
		// the process alive once the application quits.
		t.IsBackground = true;
		t.Start();
	}
				
	void Update () {
		if(isRunning){
			string debugText = string.Empty;
			for(int i=0; i < intValues.Length; i++){
				debugText += "values["+i+"] : "+intValues[i]+" ";
			}
		}
	}

	void RunThread () {
		try { 
			Debug.Log("Starting Thread");
			port.PortName = portName;
			port.BaudRate = 9600;
			// ReadTimeout is in milliseconds, so ReadByte throws after 10 ms of silence, which the
			// loops rely on.
			port.ReadTimeout = timeout;
			Debug.Log("dtrEnable: "+port.DtrEnable);
			port.DtrEnable = true;

			Debug.Log("Opening port");
			//open port
			try {
				port.Open();
			} catch (Exception p) {
				Debug.Log (p);
			}
			if (!port.IsOpen) {
				Debug.Log ("failed to open port");
				return;
			}

			//read something to empty the serial buffer, which apparently contains some junk data after conneting.
			try {
				Debug.Log ("Discarding buffer");
				port.DiscardInBuffer();

				//read byte will raise exception if nothing is read after the timeout
				while (true) {
					try {
						port.ReadByte ();
						break;
					} catch (TimeoutException) {
						Thread.Sleep(10);
					}
				}

				int x = 10;
				port.Write (x.ToString());
			} catch (Exception e) {
				Debug.Log (e);
			}
			//thread loop
			using(port) {
				int j = 0;
				string str = string.Empty;
				isRunning = true;
				while (true){
					try {
						char c = (char) port.ReadByte();
						while (true) {
							// Either character of a line break ends a field, whatever the platform's
							// Environment.NewLine is.
							if ((c == ',' || c == '\n' || c == '\r') == false) {
								str += c;
							}
							else {//found the seperator, or a new line.
								if (c == ',' && str != string.Empty) {//found a seperator
									// Only a comma stores a value; the last field before a newline
									// is dropped. Values cycle through slots 0 to numSensors-1.
									intValues[j] = int.Parse(str);
									j = (j+1) % numSensors;
								}
								str = string.Empty;//need to clear it regardless to recognise the seperator.
							}
						
							c = (char) port.ReadByte();

						}
					}catch (FormatException e) {
						// A field that is no number is skipped: its slot keeps its value, and the
						// buffer starts anew so the fields after it are read again.
						Debug.Log(e);
						str = string.Empty;
						j = (j+1) % numSensors;
					}catch (Exception) {
						
					}
				Thread.Sleep (10);
				}
			}
			
		} catch (Exception e) {
			//also something went wrong.
			Debug.Log(e);
		}    
	}
	
	void OnApplicationQuit() {
		if(t != null) {
			// Abort then Join blocks until the reading thread exits.
			t.Abort();
			t.Join();
			t = null;
		}
	}

}
