/*
 * AudioAnalyzerPlugin: the game's native library. It analyses a song (band spectrum and beats per
 * 512-frame buffer, beat traffic and stereo pan per segment of 86 buffers, optionally saved as
 * "<song>.anal") and plays a loaded song as a clock, since there is no sound device.
 */

#include <fftw3.h>
#include <math.h>
#include <pthread.h>
#include <sndfile.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define BUFFER_SIZE 512
#define NUM_BANDS 6
#define SEGMENT_LENGTH (44100 / BUFFER_SIZE)	/* AudioAnalyzer.numOfLinesInSegment: 86 */
#define BEAT_DIST ((44100 / 8) / BUFFER_SIZE)	/* minimum beat spacing in buffers: 10 */
#define TEXT_SIZE 4200

/*
 * Logarithmic band edges over the 257 bins of a 512-point FFT, DC bin 0 left out:
 * [1,2) [2,4) [4,8) [8,16) [16,32) [32,257).
 */
static const int band_edges[NUM_BANDS + 1] = { 1, 2, 4, 8, 16, 32, 257 };

/* Analysis results, owned here until the next analyze. */
static int length_in_buffers;
static int num_segments;
static float *beats;
static float *beat_traffic;
static float *pan;
static float *spectrum[NUM_BANDS];
static float none;	/* handed out for empty results, so no pointer is null */

/* Status, read by the main thread while analyze runs on a worker thread. */
static pthread_mutex_t status_lock = PTHREAD_MUTEX_INITIALIZER;
static char status_name[TEXT_SIZE] = "Idle";
static float status_percentage;

/* Playback clock. */
static double song_frames;
static double sample_rate;
static double position;
static double last_time;
static int playing;
static int paused;
static float speed = 1.0f;
static float volume = 1.0f;

static void set_status(const char *name, float percentage)
{
	pthread_mutex_lock(&status_lock);
	snprintf(status_name, sizeof status_name, "%s", name);
	status_percentage = percentage;
	pthread_mutex_unlock(&status_lock);
}

static void free_results(void)
{
	int b;

	free(beats);
	free(beat_traffic);
	free(pan);
	beats = beat_traffic = pan = NULL;
	for (b = 0; b < NUM_BANDS; b++) {
		free(spectrum[b]);
		spectrum[b] = NULL;
	}
	length_in_buffers = num_segments = 0;
}

/*
 * Keeps a value that reaches the threshold and is not below the next one, and zeroes the
 * BEAT_DIST - 1 values after it; every other value becomes 0 (as AudioAnalyzer.FindBeats).
 */
static void pick_peaks(float *v, int n, float threshold)
{
	int i, save;

	for (i = 0; i < n; i++) {
		if (v[i] < threshold || (i + 1 < n && v[i + 1] > v[i])) {
			v[i] = 0.0f;
		} else {
			save = i++;
			while (i < save + BEAT_DIST && i < n)
				v[i++] = 0.0f;
			i--;
		}
	}
}

/* Divides a series by its maximum. */
static void normalize(float *row, int n)
{
	float max = 0.0f;
	int i;

	for (i = 0; i < n; i++)
		max = (row[i] > max) ? row[i] : max;
	for (i = 0; i < n; i++)
		row[i] = row[i] / max;
}

/* Beats from the derived bands (band-major, overwritten), by AudioAnalyzer.FindBeats' rule. */
static void find_beats(float *derived, float threshold)
{
	int n = length_in_buffers;
	int b, i;

	for (b = 0; b < NUM_BANDS; b++) {
		normalize(derived + (size_t)b * n, n);
		pick_peaks(derived + (size_t)b * n, n, threshold);
	}

	for (i = 0; i < n; i++) {
		beats[i] = 0.0f;
		for (b = 0; b < NUM_BANDS; b++)
			beats[i] = (derived[(size_t)b * n + i] > beats[i]) ? derived[(size_t)b * n + i] : beats[i];
	}
	normalize(beats, n);
	pick_peaks(beats, n, threshold);
}

/* Beats per segment, last segment 0, scaled so the busiest is 1 (as AudioAnalyzer.CalcBeatTraffic). */
static void calc_beat_traffic(void)
{
	int s, i;

	for (s = 0; s < num_segments; s++) {
		beat_traffic[s] = 0.0f;
		for (i = s * SEGMENT_LENGTH; i < (s + 1) * SEGMENT_LENGTH && i < length_in_buffers; i++)
			if (beats[i] > 0.0f)
				beat_traffic[s]++;
	}
	beat_traffic[num_segments - 1] = 0.0f;
	normalize(beat_traffic, num_segments);
}

/* Writes "<fileName>.anal" in the layout AudioAnalyzer.ProcessAnalysisFile reads. */
static int write_analysis(const char *fileName, const float *derived)
{
	char path[TEXT_SIZE];
	int32_t v;
	FILE *f;

	snprintf(path, sizeof path, "%s.anal", fileName);
	f = fopen(path, "wb");
	if (!f)
		return 0;
	v = length_in_buffers;
	fwrite(&v, sizeof v, 1, f);
	v = NUM_BANDS;
	fwrite(&v, sizeof v, 1, f);
	fwrite(derived, sizeof *derived, (size_t)NUM_BANDS * length_in_buffers, f);
	v = num_segments;
	fwrite(&v, sizeof v, 1, f);
	fwrite(pan, sizeof *pan, num_segments, f);
	fclose(f);
	return 1;
}

void analyze(float threshold, const char *fileName, int useAnalysisFile)
{
	char text[TEXT_SIZE];
	SF_INFO info;
	SNDFILE *sf;
	float *frame, *mono, *derived, *work, *in;
	double *left, *right;
	fftwf_complex *out;
	fftwf_plan plan;
	sf_count_t got, k;
	int n, i, b, c, s, ch;

	free_results();
	set_status("Decoding", 0.0f);
	memset(&info, 0, sizeof info);
	sf = sf_open(fileName, SFM_READ, &info);
	if (!sf) {
		snprintf(text, sizeof text, "Error: cannot open %s", fileName);
		set_status(text, 0.0f);
		return;
	}

	/* Decoding: the mono mix, zero-padded to whole buffers, and each channel's energy per segment. */
	n = length_in_buffers = (int)(info.frames / BUFFER_SIZE + 1);
	num_segments = n / SEGMENT_LENGTH + 1;
	ch = info.channels;
	frame = malloc(sizeof *frame * BUFFER_SIZE * ch);
	mono = calloc((size_t)n * BUFFER_SIZE, sizeof *mono);
	left = calloc(num_segments, sizeof *left);
	right = calloc(num_segments, sizeof *right);
	for (i = 0; i < n; i++) {
		got = sf_readf_float(sf, frame, BUFFER_SIZE);
		s = i / SEGMENT_LENGTH;
		for (k = 0; k < got; k++) {
			float sum = 0.0f;

			for (c = 0; c < ch; c++)
				sum += frame[k * ch + c];
			mono[(size_t)i * BUFFER_SIZE + k] = sum / ch;
			if (ch > 1) {
				left[s] += (double)frame[k * ch] * frame[k * ch];
				right[s] += (double)frame[k * ch + 1] * frame[k * ch + 1];
			}
		}
		if (i % 256 == 0)
			set_status("Decoding", (float)i / n);
	}
	sf_close(sf);
	free(frame);

	/* Analyzing: band magnitudes per buffer, their rises (derived), pan, beats and traffic. */
	set_status("Analyzing", 0.0f);
	in = fftwf_alloc_real(BUFFER_SIZE);
	out = fftwf_alloc_complex(BUFFER_SIZE / 2 + 1);
	plan = fftwf_plan_dft_r2c_1d(BUFFER_SIZE, in, out, FFTW_ESTIMATE);
	for (b = 0; b < NUM_BANDS; b++)
		spectrum[b] = malloc(sizeof(float) * n);
	for (i = 0; i < n; i++) {
		memcpy(in, mono + (size_t)i * BUFFER_SIZE, sizeof(float) * BUFFER_SIZE);
		fftwf_execute(plan);
		for (b = 0; b < NUM_BANDS; b++) {
			float sum = 0.0f;

			for (c = band_edges[b]; c < band_edges[b + 1]; c++)
				sum += sqrtf(out[c][0] * out[c][0] + out[c][1] * out[c][1]);
			spectrum[b][i] = sum;
		}
		if (i % 256 == 0)
			set_status("Analyzing", (float)i / n);
	}
	fftwf_destroy_plan(plan);
	fftwf_free(in);
	fftwf_free(out);
	free(mono);

	derived = malloc(sizeof(float) * NUM_BANDS * n);
	for (b = 0; b < NUM_BANDS; b++) {
		for (i = 0; i < n; i++) {
			float d = spectrum[b][i] - (i > 0 ? spectrum[b][i - 1] : 0.0f);

			derived[(size_t)b * n + i] = d > 0.0f ? d : 0.0f;
		}
	}

	pan = malloc(sizeof(float) * num_segments);
	for (s = 0; s < num_segments; s++)
		pan[s] = (left[s] + right[s] > 0.0) ? (float)((right[s] - left[s]) / (right[s] + left[s])) : 0.0f;
	free(left);
	free(right);

	/* The beat picking normalises in place, so it works on a copy and derived stays for the file. */
	work = malloc(sizeof(float) * NUM_BANDS * n);
	memcpy(work, derived, sizeof(float) * NUM_BANDS * n);
	beats = malloc(sizeof(float) * n);
	beat_traffic = malloc(sizeof(float) * num_segments);
	find_beats(work, threshold);
	calc_beat_traffic();
	free(work);

	if (useAnalysisFile) {
		set_status("Writing analysis file", 0.0f);
		if (!write_analysis(fileName, derived)) {
			snprintf(text, sizeof text, "Error: cannot write %s.anal", fileName);
			set_status(text, 0.0f);
			free(derived);
			return;
		}
	}
	free(derived);
	set_status("Done", 1.0f);
}

int getBeatsArray(float **p)
{
	*p = beats ? beats : &none;
	return length_in_buffers;
}

int getBeatTrafficArray(float **p)
{
	*p = beat_traffic ? beat_traffic : &none;
	return num_segments;
}

int getPanSlopeArray(float **p)
{
	*p = pan ? pan : &none;
	return num_segments;
}

int getSpectrum(float ***p)
{
	static float *rows[NUM_BANDS];
	int b;

	for (b = 0; b < NUM_BANDS; b++)
		rows[b] = spectrum[b] ? spectrum[b] : &none;
	*p = rows;
	return NUM_BANDS;
}

int getStatus(char **activity, float *percentage)
{
	pthread_mutex_lock(&status_lock);
	*activity = strdup(status_name);
	*percentage = status_percentage;
	pthread_mutex_unlock(&status_lock);
	return 0;
}

static double now(void)
{
	struct timespec ts;

	clock_gettime(CLOCK_MONOTONIC, &ts);
	return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* Moves the position on by the time since the last call while the song runs, up to its end. */
static void advance(void)
{
	double t = now();

	if (playing && !paused) {
		position += (t - last_time) * sample_rate * speed;
		if (position > song_frames)
			position = song_frames;
	}
	last_time = t;
}

void loadSong(const char *name)
{
	SF_INFO info;
	SNDFILE *sf;

	memset(&info, 0, sizeof info);
	sf = sf_open(name, SFM_READ, &info);
	song_frames = sf ? (double)info.frames : 0.0;
	sample_rate = sf ? (double)info.samplerate : 0.0;
	if (sf)
		sf_close(sf);
	position = 0.0;
	playing = 0;
	paused = 0;
	last_time = now();
}

int play(void)
{
	advance();
	playing = 1;
	paused = 0;
	return 0;
}

void aa_stop(void)
{
	advance();
	playing = 0;
	paused = 0;
	position = 0.0;
}

void aa_pause(void)
{
	advance();
	paused = !paused;
}

void reset(void)
{
	advance();
	position = 0.0;
}

int isPlaying(void)
{
	advance();
	return playing && !paused && position < song_frames;
}

int getPosition(void)
{
	advance();
	return (int)position;
}

void setSpeed(float s)
{
	advance();
	speed = s;
}

void setVolume(float v)
{
	volume = v;
}
