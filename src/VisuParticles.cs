/*
 * On each physics step while audio plays, eases the particle animator's colours toward colours
 * built from the analysed spectrum at the playback position. Three consecutive bands become red,
 * green and blue, and the spectrum is fetched once and used without normalising.
 */
using UnityEngine;

	public class VisuParticles : MonoBehaviour {
		
		public float reactiveness = 1;
		
		private ParticleAnimator animator;
		private float[][] spectrum;
		
		void Start() {
			animator = GetComponent<ParticleAnimator>();
	    }
    
		void FixedUpdate () {
			if (AudioPlayer.Instance.IsPlaying()) {
				if(spectrum == null) {
					spectrum = AudioAnalyzer.Instance.Spectrum; 
				}

				int pos = AudioPlayer.Instance.GetBufferPosition();
				// Past the end of the analysed data the colours stay as they are.
				if(pos >= spectrum[0].Length) {
					return;
				}
				Color[] colors = new Color[5];
				// Each step moves a colour deltaTime times reactiveness of the way to its target;
				// a 0.02 s step with reactiveness 1 moves it 2%.
				colors[0] = Color.Lerp(animator.colorAnimation[0], new Color(spectrum[0][pos], spectrum[1][pos], spectrum[2][pos]), Time.deltaTime * reactiveness);
				colors[1] = Color.Lerp(animator.colorAnimation[1], new Color(spectrum[1][pos], spectrum[2][pos], spectrum[3][pos]), Time.deltaTime * reactiveness);
				// Bands up to index 4 are read, so the spectrum needs at least five bands.
				colors[2] = Color.Lerp(animator.colorAnimation[2], new Color(spectrum[2][pos], spectrum[3][pos], spectrum[4][pos]), Time.deltaTime * reactiveness);
				colors[3] = Color.Lerp(animator.colorAnimation[3], new Color(spectrum[0][pos], spectrum[1][pos], spectrum[2][pos]), Time.deltaTime * reactiveness);
				animator.colorAnimation = colors;
			}
	    }
    }
