/*
 * Starts analysing a fixed audio file, then loads and plays it once analysis is ready. On each
 * physics step it draws the spectrum at the playback position into a texture as a bar graph. Each
 * colour owns a vertical strip, and a band's value sets how many rows of its strip are filled.
 */
using UnityEngine;
   
	public class VisuTest : MonoBehaviour {

		public string path = "Assets/Audio/test.mp3";
		public Color[] colors = { Color.red, Color.green, Color.blue, Color.magenta, Color.yellow, Color.cyan };
		public int texSize = 32;
		
		private Texture2D tex;
		private float[][] spectrum;
		private int colorWidth;
		
		void Start() {
			tex = new Texture2D(texSize, texSize);
			Debug.Log("start analyzing");
			AudioAnalyzer.Instance.Analyze(path, 0.5f);
			// The strip width is rounded up so the strips cover the texture: 32 / 6 gives 5 with
			// remainder 2, so each strip is 6 wide and the last one is 2.
			colorWidth = tex.width / colors.Length;
			if(tex.width % colors.Length != 0) {
				colorWidth++;
			}
	    }
    
		void FixedUpdate () {
			// Runs while analysis is done and the player is not yet loaded; each band is scaled to
			// 0..1 by its own peak.
			if(AudioAnalyzer.Instance.isReady && !AudioPlayer.Instance.IsReady){
				Debug.Log("try playing");
				AudioPlayer.Instance.Load(path);
				spectrum = AudioAnalyzer.Instance.Spectrum;
				for(int j = 0; j < spectrum.Length; j++) {
					float max = 0;
					for(int i = 0; i < spectrum[j].Length; i++) {
						if(spectrum[j][i] > max) {
							max = spectrum[j][i];
						}
					}
					// An all-zero band is left as it is rather than divided by zero.
					if(max == 0) {
						continue;
					}
					for(int i = 0; i < spectrum[j].Length; i++) {
						spectrum[j][i] /= max;
					}
				}
			}
			
			if(AudioPlayer.Instance.IsReady && !AudioPlayer.Instance.IsPlaying()) {
				AudioPlayer.Instance.Play();
			}
			if(AudioPlayer.Instance.IsReady && AudioPlayer.Instance.IsPlaying()) {
				int pos = AudioPlayer.Instance.GetBufferPosition();
				if(pos >= spectrum[0].Length) {
					return;
				}
				int[] intensities = new int[colors.Length];
				for(int i = 0; i < spectrum.Length; i++) {	
					// A band value of 0.5 with texSize 32 gives 16 rows.
					intensities[i] = (int)(spectrum[i][pos] * texSize);
				}

				for(int j = 0; j < tex.height; j++) {
					for(int i = 0; i < tex.width; i++) {
						int index = i / colorWidth;
						// Strips are mirrored, so the leftmost strip shows the last band and
						// colour.
						index = colors.Length - 1 - index;
						Color c;
						// Rows from texSize minus the intensity upward take the colour; an
						// intensity of 16 fills rows 16 to 31.
						if(j >= texSize - intensities[index]) {
							c = colors[index];
						} else {
							c = Color.clear;
						}
						tex.SetPixel(i, j, c);
					}
				}
				
				tex.Apply();
				renderer.sharedMaterial.mainTexture = tex;
			}
	    }
    }
