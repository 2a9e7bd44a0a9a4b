// Stand-in for Plugin.AudioRecorder (the device's microphone and speaker). The recorder writes,
// when it stops, a WAV file (16 kHz, 16-bit mono PCM, a soft 440 Hz tone) as long as the time it
// was recording, into the app's data folder. The player plays a WAV file for the length that its
// header gives, then raises FinishedPlaying on the main thread.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        const int SampleRate = 16000;
        readonly Stopwatch elapsed = new Stopwatch();
        TaskCompletionSource<string> recording;

        /// <summary>
        /// This setting is ignored here, whereas the plugin stops recording once the input stays
        /// silent for its AudioSilenceTimeout; this stub stops only on StopRecording or on the
        /// total timeout.
        /// </summary>
        public bool StopRecordingOnSilence { get; set; }
        public bool StopRecordingAfterTimeout { get; set; }
        public TimeSpan TotalAudioTimeout { get; set; }
        public bool IsRecording { get; private set; }
        public string FilePath { get; private set; }

        public event EventHandler<string> AudioInputReceived;

        public Task<Task<string>> StartRecording()
        {
            if (IsRecording)
                throw new InvalidOperationException("Already recording");
            var current = recording = new TaskCompletionSource<string>();
            IsRecording = true;
            elapsed.Restart();
            if (StopRecordingAfterTimeout)
                Task.Delay(TotalAudioTimeout).ContinueWith(t => { if (recording == current) StopRecording(); });
            return Task.FromResult(current.Task);
        }

        public Task StopRecording(bool continueProcessing = true)
        {
            TaskCompletionSource<string> done;
            lock (elapsed)
            {
                if (!IsRecording)
                    return Task.CompletedTask;
                IsRecording = false;
                elapsed.Stop();
                done = recording;
            }
            var length = elapsed.Elapsed;
            if (StopRecordingAfterTimeout && length > TotalAudioTimeout)
                length = TotalAudioTimeout;
            // The plugin lets the app set FilePath before recording, but here each recording
            // always replaces this one file in the data folder.
            FilePath = Path.Combine(Plugin.Settings.CrossSettings.DataFolder, "ARS_recording.wav");
            Directory.CreateDirectory(Plugin.Settings.CrossSettings.DataFolder);
            File.WriteAllBytes(FilePath, Wav((int)(length.TotalSeconds * SampleRate)));
            if (continueProcessing)
                AudioInputReceived?.Invoke(this, FilePath);
            done.TrySetResult(FilePath);
            return Task.CompletedTask;
        }

        public Stream GetAudioFileStream()
        {
            return FilePath != null && File.Exists(FilePath) ? File.OpenRead(FilePath) : null;
        }

        static byte[] Wav(int samples)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.ASCII))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + samples * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);                 // fmt chunk size
                writer.Write((short)1);           // PCM
                writer.Write((short)1);           // mono
                writer.Write(SampleRate);
                writer.Write(SampleRate * 2);     // byte rate
                writer.Write((short)2);           // block align
                writer.Write((short)16);          // bits per sample
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(samples * 2);
                for (int i = 0; i < samples; i++)
                    writer.Write((short)(3000 * Math.Sin(2 * Math.PI * 440 * i / SampleRate)));
            }
            return stream.ToArray();
        }
    }

    public class AudioPlayer
    {
        CancellationTokenSource playing;

        public event EventHandler FinishedPlaying;

        public void Play(string pathToAudioFile)
        {
            Pause();
            var length = Length(pathToAudioFile);
            var current = playing = new CancellationTokenSource();
            Task.Delay(length, current.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                    Device.BeginInvokeOnMainThread(() => FinishedPlaying?.Invoke(this, EventArgs.Empty));
            });
        }

        public void Pause()
        {
            playing?.Cancel();
            playing = null;
        }

        // Length of a PCM WAV file: its data chunk's size over the byte rate of its fmt chunk.
        static TimeSpan Length(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException("Not a WAV file: " + path);
                reader.ReadBytes(8);
                int byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    var size = reader.ReadInt32();
                    if (id == "data")
                        return TimeSpan.FromSeconds(byteRate == 0 ? 0 : (double)size / byteRate);
                    var chunk = reader.ReadBytes(size + (size & 1));
                    if (id == "fmt ")
                        byteRate = BitConverter.ToInt32(chunk, 8);
                }
                return TimeSpan.Zero;
            }
        }
    }
}
