using UnityEngine;

	public class VisuAura : MonoBehaviour {

		private float[][] spectrum;
		
		private Texture2D tex = new Texture2D (2, 2);

		void Start() {
	    }
    
		void FixedUpdate () {
			if (AudioPlayer.Instance.IsPlaying()) {
				// Normalisation runs once, in place, on the analyzer's arrays, so other
				// visualisers sharing Spectrum see the divided values too.
				if(spectrum == null) {
					spectrum = AudioAnalyzer.Instance.Spectrum;
					for(int j = 0; j < spectrum.Length; j++) {
						float max = 0;
						for(int i = 0; i < spectrum[j].Length; i++) {
							if(spectrum[j][i] > max) {
								max = spectrum[j][i];
							}
						}
						// Each band is scaled to 0..1 by its own peak; a band whose peak is 0 is
						// left as it is.
						if(max == 0) {
							continue;
						}
						for(int i = 0; i < spectrum[j].Length; i++) {
							spectrum[j][i] /= max;
						}
					}
				}

				int pos = AudioPlayer.Instance.GetBufferPosition();
				// Past the end of the analysed data the colour stays as it is.
				if(pos >= spectrum[0].Length) {
					return;
				}
				// Bands 0, 1 and 2 become red, green and blue.
				Color c = new Color(spectrum[0][pos], spectrum[1][pos], spectrum[2][pos]);

				Color[] cs = tex.GetPixels();

				for(int i = 0; i < cs.Length; i++) {
					cs[i] = c;
				}

				tex.SetPixels(cs);
				tex.Apply();
				// Accessing renderer.material gives this object its own material instance rather
				// than the shared one.
				renderer.material.mainTexture = tex;
			}
	    }
    }
