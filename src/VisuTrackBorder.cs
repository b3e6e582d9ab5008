/*
 * Draws the spectrum as a bar graph into a texture on an assigned material. It waits until
 * analysis is ready and normalises the spectrum once. After that, on each physics step while the
 * player plays, it redraws one strip per colour, with the rows filled according to that band's
 * value at the playback position.
 */
using UnityEngine;

	public class VisuTrackBorder : MonoBehaviour {
		public Material material;
		public Color[] colors = { Color.blue, Color.cyan, Color.green, Color.magenta, Color.magenta, Color.red };
		public int texSize = 36;

		private Texture2D tex;
		private float[][] spectrum;
		private int colorWidth;

		void Start() {
			tex = new Texture2D(texSize, texSize);
			// 36 / 6 leaves no remainder, so each strip is exactly 6 pixels wide.
			colorWidth = tex.width / colors.Length;
			if(tex.width % colors.Length != 0) {
				colorWidth++;
			}
	    }
    
		void FixedUpdate () {
			// The null check makes the in-place normalisation run only once.
			if(spectrum == null && AudioAnalyzer.Instance.isReady) {
				GetSpectrum();
			}
			if(AudioPlayer.Instance.IsReady && AudioPlayer.Instance.IsPlaying()) {
				
				int pos = AudioPlayer.Instance.GetBufferPosition();
				if(pos >= spectrum[0].Length) {
					return;
				}
				int[] intensities = new int[colors.Length];
				for(int i = 0; i < spectrum.Length; i++) {	
					// The band value in 0..1 times texSize gives the rows to fill, so 0.25 fills 9
					// of 36.
					intensities[i] = (int)(spectrum[i][pos] * texSize);
				}

				for(int j = 0; j < tex.height; j++) {
					for(int i = 0; i < tex.width; i++) {
						int index = i / colorWidth;
						// Strips are mirrored, so the leftmost strip shows the last band.
						index = colors.Length - 1 - index;
						Color c;
						if(j >= texSize - intensities[index]) {
							c = colors[index];
						} else {
							c = Color.clear;
						}
						tex.SetPixel(i, j, c);
					}
				}
				
				tex.Apply();
				material.mainTexture = tex;
			}
	    }

		void GetSpectrum() {
			// The arrays are scaled in place, so anything else holding the same arrays sees the
			// scaled values.
			spectrum = AudioAnalyzer.Instance.Spectrum;
			for(int j = 0; j < spectrum.Length; j++) {
				float max = 0;
				for(int i = 0; i < spectrum[j].Length; i++) {
					if(spectrum[j][i] > max) {
						max = spectrum[j][i];
					}
				}
				// Divides each band by its peak in place; an all-zero band is left as it is.
				if(max == 0) {
					continue;
				}
				for(int i = 0; i < spectrum[j].Length; i++) {
					spectrum[j][i] /= max;
				}
			}
		}
    }
