/*
 * Singleton that produces, for one song, per-buffer beat values, per-segment pan and beat-traffic
 * curves, and a band-by-buffer spectrum. Analyze picks the source. In web mode, or when saved
 * analysis files are enabled and one exists, ReadAnalysisFile parses that file, and FindBeats and
 * CalcBeatTraffic derive the beats locally. Otherwise a background thread runs the plugin's
 * analyze and copies its arrays out. Both paths end by filling beatIndices and setting isReady
 * true and isRunning false, so callers poll those flags before reading the arrays.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

public sealed class AudioAnalyzer {

    [DllImport ("AudioAnalyzerPlugin")]
    private static extern int play(string fileName);

    [DllImport ("AudioAnalyzerPlugin", EntryPoint = "aa_stop")]
    private static extern void stop();
	
	[DllImport("AudioAnalyzerPlugin", EntryPoint = "analyze", CharSet = CharSet.Ansi)]
	private static extern void analyze (float threshold, string fileName, bool useAnalysisFile);
	
	[DllImport ("AudioAnalyzerPlugin")]
	private static extern int getBeatsArray (out IntPtr pBeats);
	[DllImport ("AudioAnalyzerPlugin")]
	private static extern int getPanSlopeArray (out IntPtr pPan);
	[DllImport ("AudioAnalyzerPlugin")]
	private static extern int getBeatTrafficArray (out IntPtr pTraffic);
	[DllImport ("AudioAnalyzerPlugin")]
	private static extern int getStatus(out string activity, out float percentage);
	[DllImport ("AudioAnalyzerPlugin")]
	private static extern int getSpectrum(out IntPtr pSpectrum);	
	
	// public
	public bool useAnalysisFile = false;
	/// <summary>
	/// Segment count, which also sizes pan and beatTraffic.
	/// </summary>
	public int numOfSegments;
	public int numOfFreqBands;
	/// <summary>
	/// Number of 512-sample buffers in the song; the length of beats and of every spectrum row.
	/// </summary>
	public int lengthInBuffers;
	public bool isReady = false;
	public bool isRunning = false;
	
	// private
	private float[] beats; 
	private float[] beatTraffic; 
	private float[] pan;
	/// <summary>
	/// Band-by-buffer working copy of the file's values; FindBeats normalizes and zeroes it in
	/// place.
	/// </summary>
	private float[,] derived;
	private float[][] spectrum;
	
	/// <summary>
	/// Boxed int indices of buffers whose beat value is nonzero, in ascending order.
	/// </summary>
	private ArrayList beatIndices = null;
	
	private float _threshold;
	
    private AudioAnalyzer () {
    }
	
    private static readonly AudioAnalyzer  instance = new AudioAnalyzer();
    private static readonly string analysisSuffix = ".anal";
    private static readonly int SAMPLERATE = 44100;
    public static readonly int AUDIOBUFFER_SIZE = 512; 
    /// <summary>
    /// 44100 / 512 = 86 buffers, so a segment spans roughly one second of audio.
    /// </summary>
    public static readonly int numOfLinesInSegment = SAMPLERATE / AUDIOBUFFER_SIZE;
    private string _fileName = string.Empty;
    public static AudioAnalyzer Instance {
        get {
            return instance;
        }
    }
	
	public float[][] Spectrum { get { return spectrum; } }
	
	/// <summary>
	/// Play the specified fileName. 
	/// For native platform only!
	/// </summary>
	/// <param name='fn'>
	/// File name.
	/// </param>
	public void Play(string fn)
	{
		Debug.Log("play: " + play(fn)); 
	}
	
	public void Stop()
	{
		// The native stop is only called once Analyze has recorded a file name.
		if (_fileName != string.Empty) {
			stop ();
		}
	}
	
	public void Analyze(string fileName, float threshold)
	{
		Debug.Log("Start analyzing... : " + fileName);
		_fileName = fileName;
		_threshold = threshold;
		// The previous song's results stay unready until this song's arrays are filled.
		isReady = false;
		isRunning = true;
		
		// A fresh list is assigned here on the caller's thread, before the worker thread or the
		// file reader fills it.
		if (beatIndices != null) {
			beatIndices.Clear ();
			beatIndices = null;
		}
		beatIndices = new ArrayList ();
		
		Thread t = new Thread (new ThreadStart(AnalyzeThread));
		
		// Only the native thread path runs asynchronously. The local file path returns with
		// isReady already true, and the web path sets it when the download handler runs.
		if (AudioPlayer.Instance.IsWebMode) {
			ReadAnalysisFile(_fileName);
		} else if (useAnalysisFile && File.Exists(_fileName + analysisSuffix)) {
			ReadAnalysisFile(_fileName);
		} else {
			t.Start ();
		}
	}
	
	public float GetPanAt(int i)
	{
		return pan [i];
	}
	
    public ArrayList getBeatIndices() {
        return beatIndices;
    }
	
	public float GetBeatAt(int i)
	{
		return beats[i];
	}

	public float GetBeatTrafficAt(int i)
	{
		return beatTraffic [i];
	}
	
	public Status GetStatus()
	{
		Status status = new Status();
		if (AudioPlayer.Instance.IsWebMode)
		{
			status.name = "ReadAnalysisFile";
			status.percentage = 0.0f;
		} else
		{
			// The plugin fills in the activity name and progress while its analysis runs.
			getStatus (out status.name, out status.percentage);
		}
		return status;
	}
    	
	/// <summary>
	/// Runs on a worker thread, so these fields are written off the main thread; isReady is set
	/// last, after every array is complete.
	/// </summary>
	private void AnalyzeThread()
	{
		Debug.Log("Filename: " + _fileName);

		analyze (_threshold, _fileName, useAnalysisFile);
		
		Debug.Log ("get data");
		
		IntPtr ptr = IntPtr.Zero;
		
		// Each getter returns an element count and a pointer to native floats, which Marshal.Copy
		// moves into a managed array of that length.
		lengthInBuffers = getBeatsArray(out ptr);
		beats = new float[lengthInBuffers];
		Marshal.Copy(ptr, beats, 0, lengthInBuffers);
		
		numOfSegments = getBeatTrafficArray(out ptr);
		beatTraffic = new float[numOfSegments];
		Marshal.Copy(ptr, beatTraffic, 0, numOfSegments);

		// Its count is ignored; pan takes its length from the segment count returned for the
		// traffic array.
		getPanSlopeArray(out ptr);
		pan = new float[numOfSegments];
		Marshal.Copy(ptr, pan, 0, numOfSegments);
		
		numOfFreqBands = getSpectrum(out ptr);
		Debug.Log ("spectrum pointer: " + ptr);

		spectrum = new float[numOfFreqBands][];
		// The native spectrum is an array of numOfFreqBands pointers, each to lengthInBuffers
		// floats.
		IntPtr[] outer = new IntPtr[numOfFreqBands];
		Marshal.Copy (ptr, outer, 0, numOfFreqBands);
		
		for (int i = 0; i < outer.Length; i++)
		{
			spectrum[i] = new float[lengthInBuffers];
			Marshal.Copy(outer[i], spectrum[i], 0, lengthInBuffers);
		}
		Debug.Log("spectrum length: "+spectrum.Length);
		
		for (int i = 0; i < lengthInBuffers; i++) {
			if (GetBeatAt (i) != 0.0f) {
				beatIndices.Add (i);
			}
		}

		isReady = true;
		isRunning = false;
		Debug.Log ("...Done copying");
		
		Debug.Log ("Done analyzing");
	}
	
	public void ReadAnalysisFile(string filename)
	{
		Debug.Log ("read analysis file");
		
		filename += analysisSuffix;
		
		if (AudioPlayer.Instance.IsWebMode)
		{
			Debug.Log("opening " + filename);
			// Outside the web player (forceWebMode) the local file needs the file scheme.
			WWWLoader.Instance.Load(((!Application.isWebPlayer) ? "file://" : "") + filename);
			// In web mode the file is parsed later in the handler, so isReady stays false until
			// the download finishes. The handler is subscribed once, however often Analyze runs.
			WWWLoader.Instance.OnFinishedLoading -= HandleWWWLoaderInstanceOnFinishedLoading;
			WWWLoader.Instance.OnFinishedLoading += HandleWWWLoaderInstanceOnFinishedLoading;
		} else
		{
			using (FileStream fs = new FileStream (filename, FileMode.Open))
			{
				BinaryReader reader = new BinaryReader (fs);

				ProcessAnalysisFile(reader);
			}
		}
	}
	
	private void HandleWWWLoaderInstanceOnFinishedLoading (object sender, WWWEvent e)
	{
		Debug.Log ("download finished");
		
		if (e.www.data.Contains("Object not found"))
		{
			Debug.Log("www error: " + e.www.error + "msg: "+e.www.data);
		} else 
		{
			BinaryReader reader = new BinaryReader (new MemoryStream (e.www.bytes));
			ProcessAnalysisFile(reader);
		}
	}
		
	/// <summary>
	/// Reads, in BinaryReader's little-endian layout, an int32 buffer count and an int32 band
	/// count, then band-major floats for every band and buffer, then an int32 segment count, then
	/// that many pan floats.
	/// </summary>
	private void ProcessAnalysisFile(BinaryReader reader)
	{
		lengthInBuffers = reader.ReadInt32();
		numOfFreqBands = reader.ReadInt32();
		
		Debug.Log("position: "+reader.BaseStream.Position);
		Debug.Log("lengthInBuffers: "+lengthInBuffers);
		Debug.Log("numOfFreqBands: "+numOfFreqBands);
		
		derived = new float[numOfFreqBands, lengthInBuffers];
		// The file holds no spectrum: the visualisers colour from the band values it holds.
		spectrum = new float[numOfFreqBands][];

		for (int j = 0; j < numOfFreqBands; j++)
		{
			spectrum[j] = new float[lengthInBuffers];
			for (int i = 0; i < lengthInBuffers; i++)
			{
				derived[j, i] = reader.ReadSingle();
				// Spectrum keeps the raw values because FindBeats later overwrites derived.
				spectrum[j][i] = derived[j, i];
			}
		}
		
		numOfSegments = reader.ReadInt32 ();
		
		pan = new float[numOfSegments];
		for (int i = 0; i < pan.Length; i++)
		{
			pan[i] = reader.ReadSingle();
		}

		// FindBeats must run before CalcBeatTraffic, which counts the beats it produces.
		FindBeats ();
		CalcBeatTraffic ();
		
		beatIndices.Clear ();
		for (int i = 0; i < lengthInBuffers; i++)
		{
			if (beats[i] != 0.0f)
			{
				beatIndices.Add(i);
			}
		}
		isReady = true;
		isRunning = false;
	}
	

	/// <summary>
	/// Normalizes each band to its own maximum and keeps only local peaks at or above the
	/// threshold. It then merges the bands by taking the maximum per buffer, and normalizes and
	/// peak-picks that merged curve the same way.
	/// </summary>
	private void FindBeats()
	{
		int beatDist = 8;
		beatDist = SAMPLERATE / beatDist;
		// 44100 / 8 = 5512, then 5512 / 512 = 10 buffers, about an eighth of a second.
		beatDist = beatDist/AUDIOBUFFER_SIZE;
		
		float[] maxValues = new float[numOfFreqBands];
		for (int i = 0; i < numOfFreqBands; i++)
		{
			maxValues[i] = 0.0f;
			for (int j = 0; j < lengthInBuffers; j++)
			{
				maxValues[i] = (derived[i, j] > maxValues[i]) ? derived[i, j] : maxValues[i];
			}
		}
		
		for (int j = 0; j < numOfFreqBands; j++)
		{
			for (int i = 0; i < lengthInBuffers; i++)
			{
				derived[j, i] = derived[j, i] / maxValues[j];
			}			
		}
		
		for (int j = 0; j < numOfFreqBands; j++)
		{
			for (int i = 0; i < lengthInBuffers; i++)
			{
				// A value is dropped if it is under the threshold or the next buffer is larger, so
				// only the top of a rising run survives.
				if (derived[j,i] < _threshold || (i + 1 < lengthInBuffers && derived[j,i+1] > derived[j,i]))
				{
					derived[j,i] = 0.0f;
				} else
				{
					// After a kept peak the next nine buffers are cleared. With i-- and the loop's
					// increment, checking resumes at save + 10; for example, a peak at 20 clears
					// 21 to 29 and the next test is at 30.
					int save = i++;
					while (i < save+beatDist && i < lengthInBuffers)
					{
						derived[j,i++] = 0.0f;
					}
					i--;
				}
			}
		}
		
		beats = new float[lengthInBuffers];
		for (int i = 0; i < lengthInBuffers; i++)
		{
			beats[i] = 0.0f;
			for (int j = 0; j < numOfFreqBands; j++)
			{
				beats[i] = (derived[j, i] > beats[i]) ? derived[j, i] : beats[i];
			}
		}
		
		float beatsMax = 0.0f;
		for (int i = 0; i < lengthInBuffers; i++)
		{
			beatsMax = (beats[i] > beatsMax) ? beats[i] : beatsMax;
		}
		
		for (int i = 0; i < beats.Length; i++)
		{
			beats[i] = beats[i] / beatsMax;
		}
		
		for (int i = 0; i < lengthInBuffers; i++)
		{
			// Same peak test and ten-buffer window, now on the merged, normalized curve.
			if (beats[i] < _threshold || (i + 1 < lengthInBuffers && beats[i+1] > beats[i]))
			{
				beats[i] = 0.0f;
			} else
			{
				int save = i++;
				while (i < save+beatDist && i < lengthInBuffers) {  
					beats[i++] = 0.0f;
				}
				i--;
			}
		}
		
	}

	/// <summary>
	/// Counts the nonzero beats in each 86-buffer segment and clears the last segment. It then
	/// scales every count by the largest, so the busiest segment becomes 1.
	/// </summary>
	private void CalcBeatTraffic()
	{
		beatTraffic = new float[numOfSegments];
		
		for (int i = 0; i < numOfSegments; i++)
		{
			beatTraffic[i] = 0;
			
			int j = i * numOfLinesInSegment;
			
			// The length check stops the final, possibly shorter segment at the song's end.
			while (j < (i + 1) * numOfLinesInSegment && j < lengthInBuffers)
			{
				if (beats[j++] > 0.0f) 
				{
					beatTraffic[i]++;
				}
			}
		}
		
		beatTraffic[numOfSegments-1] = 0.0f;
		
		float tMax = 0.0f;
		for (int i = 0; i < numOfSegments; i++)
		{
			tMax = (beatTraffic[i] > tMax) ? beatTraffic[i] : tMax;
		}
		
		for (int i = 0; i < numOfSegments; i++)
		{
			beatTraffic[i] /= tMax;
		}
		
	}
}
