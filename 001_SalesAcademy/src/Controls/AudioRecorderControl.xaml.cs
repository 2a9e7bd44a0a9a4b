/*
 * Records a spoken answer, plays back either that recording or a file given by path or absolute
 * URL, and passes the recording's stream to a bound upload command. The bindable properties copy
 * the file path and the upload permission into private fields. Every handler then calls showButton
 * with a RecorderStatus, and that method alone decides which buttons are shown or enabled. A
 * single Timer field is reused to count up while recording and down while playing, and stopTimer
 * disposes it and resets both button labels. A remote file is downloaded first and then played
 * from its saved local path.
 */
using System;
using System.Timers;
using Plugin.AudioRecorder;
using SalesAcademy.Helpers;
using SalesAcademy.Services;
using Xamarin.Forms;

namespace SalesAcademy.Controls
{
    public partial class AudioRecorderControl : ContentView
    {
        #region Private Variables

        /// <summary>
        /// Set up in the constructor to stop by itself after the maximum length; its FilePath is
        /// what isNewRecording compares against.
        /// </summary>
        private AudioRecorderService recorder;
        private AudioPlayer player;
        /// <summary>
        /// Holds the local path or absolute URL of the audio on show; it is set from
        /// RecordedFilePath or from the recorder, and replaced by the local path once a download is
        /// saved.
        /// </summary>
        private string audioFilePath;
        /// <summary>
        /// Takes the value of audioFilePath just before a new recording starts.
        /// </summary>
        private string originalAudioFilePath;
        /// <summary>
        /// Copy of CanUploadAnswer that showButton reads; it gates the Record and Upload buttons.
        /// </summary>
        private bool canUploadAnswer;
        private IMediaManager mediaManager;
        /// <summary>
        /// Shared by the recording and playback counters; each start method stops and disposes the
        /// previous instance before creating a new one.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// 300 seconds, so a recording is capped at five minutes (05:00 on the label).
        /// </summary>
        private const int MAX_AUDIO_LENGTH_IN_SECONDS = 300;

        #endregion

        #region Bindable Components

        public static BindableProperty RecordedFilePathProperty = BindableProperty.Create(
            nameof(RecordedFilePath), typeof(string), typeof(AudioRecorderControl), string.Empty, BindingMode.TwoWay, propertyChanged: RecordedFilePathPropertyChanged);

        public static BindableProperty CanUploadAnswerProperty = BindableProperty.Create(
            nameof(CanUploadAnswer), typeof(bool), typeof(AudioRecorderControl), false, BindingMode.TwoWay, propertyChanged: CanUploadAnswerPropertyChanged);

        public static readonly BindableProperty UploadFileCommandProperty = BindableProperty.Create(
            nameof(UploadFileCommand), typeof(System.Windows.Input.ICommand), typeof(AudioRecorderControl), null, BindingMode.OneWay);

        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(
            nameof(CloseCommand), typeof(System.Windows.Input.ICommand), typeof(AudioRecorderControl), null, BindingMode.OneWay);

        /// <summary>
        /// Picks Waiting when uploads are allowed, otherwise Uploaded; e.g. with canUploadAnswer
        /// false, a new path enables Play but leaves Record and Upload disabled.
        /// </summary>
        static void RecordedFilePathPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AudioRecorderControl)bindable;
            control.audioFilePath = newValue?.ToString();
            control.showButton(control.canUploadAnswer ? RecorderStatus.Waiting : RecorderStatus.Uploaded);
        }

        /// <summary>
        /// Uses the same status choice as the path callback, so toggling permission relays out the
        /// buttons at once.
        /// </summary>
        static void CanUploadAnswerPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (AudioRecorderControl)bindable;
            control.canUploadAnswer = (bool)newValue;
            control.showButton(control.canUploadAnswer ? RecorderStatus.Waiting : RecorderStatus.Uploaded);
        }

        public string RecordedFilePath
        {
            get { return GetValue(RecordedFilePathProperty)?.ToString(); }
            set { SetValue(RecordedFilePathProperty, value); }
        }

        public bool CanUploadAnswer
        {
            get { return (bool)(GetValue(CanUploadAnswerProperty)); }
            set { SetValue(CanUploadAnswerProperty, value); }
        }

        /// <summary>
        /// Executed in UploadButton_Clicked with the recorder's audio stream as its parameter.
        /// </summary>
        public Command<System.IO.Stream> UploadFileCommand
        {
            get { return (Command<System.IO.Stream>)GetValue(UploadFileCommandProperty); }
            set { SetValue(UploadFileCommandProperty, value); }
        }

        /// <summary>
        /// Executed with null from Close_Clicked, after any recording and playback have been
        /// halted.
        /// </summary>
        public Command CloseCommand
        {
            get { return (Command)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        #endregion

        public AudioRecorderControl()
        {
            InitializeComponent();
            this.mediaManager = DependencyService.Get<IMediaManager>();
            // Silence does not end a recording; only the timeout, the stop button or another
            // control that stops it does.
            this.recorder = new AudioRecorderService()
            {
                StopRecordingOnSilence = false,
                StopRecordingAfterTimeout = true,
                TotalAudioTimeout = new TimeSpan(0, 0, MAX_AUDIO_LENGTH_IN_SECONDS)
            };
            // Makes the recorder's file the current audio, which is what lets isNewRecording, and
            // so Upload, become true.
            this.recorder.AudioInputReceived += (s, args) =>
            {
                audioFilePath = this.recorder.FilePath;
                stopTimer();
            };
            this.player = new AudioPlayer();
            player.FinishedPlaying += new EventHandler((sender, e) =>
            {
                // Once playback ends, the layout goes back to Waiting if no path is bound,
                // otherwise to Uploaded.
                showButton(string.IsNullOrEmpty(this.RecordedFilePath) ? RecorderStatus.Waiting : RecorderStatus.Uploaded);
                stopTimer();
            });
            // Initial layout before any bound value arrives.
            showButton(RecorderStatus.Waiting);
        }

        // Only the recorder's own file can be uploaded: its stream is what Upload sends.
        bool isNewRecording => recorder.FilePath != null && audioFilePath == recorder.FilePath;

        /// <summary>
        /// Each case sets the whole button set for one state. Only Waiting, Uploading and Uploaded
        /// touch grdWaitCursor, so Playing and Recording keep its previous visibility. In Waiting,
        /// Upload also requires that the path is not an absolute URL; a downloaded or bound file
        /// can be played but not uploaded.
        /// </summary>
        void showButton(RecorderStatus status)
        {
            switch (status)
            {
                case RecorderStatus.Waiting:
                    grdWaitCursor.IsVisible = false;
                    RecordButton.IsVisible = true;
                    RecordButton.IsEnabled = canUploadAnswer;
                    PlayButton.IsVisible = true;
                    PlayButton.IsEnabled = !string.IsNullOrEmpty(audioFilePath);
                    UploadButton.IsEnabled = !Uri.IsWellFormedUriString(audioFilePath, UriKind.Absolute) && !string.IsNullOrEmpty(audioFilePath) && canUploadAnswer && isNewRecording;
                    StopRecordButton.IsVisible = false;
                    StopPlayButton.IsVisible = false;
                    CloseButton.IsEnabled = true;
                    break;
                case RecorderStatus.Playing:
                    RecordButton.IsVisible = true;
                    RecordButton.IsEnabled = canUploadAnswer;
                    PlayButton.IsVisible = false;
                    UploadButton.IsEnabled = canUploadAnswer && isNewRecording;
                    StopRecordButton.IsVisible = false;
                    StopPlayButton.IsVisible = true;
                    CloseButton.IsEnabled = true;
                    break;
                case RecorderStatus.Recording:
                    RecordButton.IsVisible = false;
                    PlayButton.IsVisible = true;
                    PlayButton.IsEnabled = false;
                    UploadButton.IsEnabled = false;
                    StopRecordButton.IsVisible = true;
                    StopPlayButton.IsVisible = false;
                    CloseButton.IsEnabled = false;
                    break;
                case RecorderStatus.Uploading:
                    grdWaitCursor.IsVisible = true;
                    RecordButton.IsVisible = true;
                    RecordButton.IsEnabled = false;
                    PlayButton.IsVisible = true;
                    PlayButton.IsEnabled = false;
                    UploadButton.IsEnabled = false;
                    StopRecordButton.IsVisible = false;
                    StopPlayButton.IsVisible = false;
                    CloseButton.IsEnabled = false;
                    break;
                case RecorderStatus.Uploaded:
                    grdWaitCursor.IsVisible = false;
                    RecordButton.IsVisible = true;
                    RecordButton.IsEnabled = canUploadAnswer;
                    PlayButton.IsVisible = true;
                    PlayButton.IsEnabled = !string.IsNullOrEmpty(audioFilePath);
                    UploadButton.IsEnabled = !string.IsNullOrEmpty(audioFilePath) && canUploadAnswer && isNewRecording;
                    StopRecordButton.IsVisible = false;
                    StopPlayButton.IsVisible = false;
                    CloseButton.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Stops recording and playback before closing, and runs CloseCommand only when it is bound
        /// and CanExecute(null) allows it.
        /// </summary>
        private async void Close_Clicked(object sender, EventArgs e)
        {
            if (recorder.IsRecording)
            {
                await recorder.StopRecording(true);
            }
            player.Pause();
            stopTimer();
            if (this.CloseCommand != null && this.CloseCommand.CanExecute(null))
            {
                this.CloseCommand.Execute(null);
            }
            showButton(RecorderStatus.Waiting);
        }

        async void RecordButton_Clicked(object sender, EventArgs e)
        {
            // Switches to Recording before the start call, so Record is hidden right away; if
            // StartRecording throws, the layout returns to Waiting.
            showButton(RecorderStatus.Recording);
            try
            {
                player.Pause();
                originalAudioFilePath = audioFilePath;
                // The counter starts before the await, so the label begins ticking even while the
                // recorder is still starting.
                startRecordingTimer();
                await this.recorder.StartRecording();
            }
            catch (Exception)
            {
                showButton(RecorderStatus.Waiting);
            }
        }

        async void PlayButton_Clicked(object sender, EventArgs args)
        {
            showButton(RecorderStatus.Playing);
            try
            {
                // An active recording is stopped first; an exception from stopping or playing
                // drops back to Waiting.
                if (recorder.IsRecording)
                {
                    await recorder.StopRecording(true);
                }
                stopTimer();
                play();
            }
            catch (Exception)
            {
                showButton(RecorderStatus.Waiting);
            }
        }

        /// <summary>
        /// For an absolute URL the file is downloaded and played from the saved path; if FileSaved
        /// is false nothing plays and the layout stays in Playing. A local path is played directly,
        /// and its countdown starts from the length mediaManager reports.
        /// </summary>
        void play()
        {
            try
            {
                if (Uri.IsWellFormedUriString(audioFilePath, UriKind.Absolute))
                {
                    var downloader = DependencyService.Get<IDownloader>();
                    EventHandler<DownloadEventArgs> onFileDownloaded = null;
                    onFileDownloaded = (sender, e) =>
                    {
                        // Unsubscribes itself first, so a later download does not trigger this
                        // playback again.
                        downloader.OnFileDownloaded -= onFileDownloaded;
                        if (e.FileSaved)
                        {
                            audioFilePath = e.FilePath;
                            startPlayingTimer(mediaManager.GetDuration(audioFilePath));
                            player.Play(audioFilePath);
                        }
                    };
                    downloader.OnFileDownloaded += onFileDownloaded;
                    downloader.DownloadFile(audioFilePath, "audio");
                }
                else
                {
                    player.Play(audioFilePath);
                    startPlayingTimer(mediaManager.GetDuration(audioFilePath));
                }
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
                showButton(RecorderStatus.Waiting);
            }
        }

        /// <summary>
        /// Ticks once a second on a timer thread and marshals label changes to the main thread.
        /// With the 300-second timeout, the check seconds &gt; TotalAudioTimeout first passes on
        /// tick 301. The recording is then stopped without awaiting, the timer is disposed, and the
        /// layout returns to Waiting.
        /// </summary>
        void startRecordingTimer()
        {
            TimeSpan seconds = new TimeSpan();
            timer?.Stop();
            timer?.Dispose();
            timer = new Timer(1000);
            timer.Elapsed += (s, e) =>
            {
                seconds = seconds.Add(TimeSpan.FromSeconds(1));
                Device.BeginInvokeOnMainThread(() =>
                {
                    StopRecordButton.Text = seconds.ToString(@"mm\:ss");
                });
                if (this.recorder.StopRecordingAfterTimeout && seconds > this.recorder.TotalAudioTimeout)
                {
                    recorder.StopRecording(true);
                    stopTimer();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        showButton(RecorderStatus.Waiting);
                    });
                }
            };
            timer.Enabled = true;
        }

        /// <summary>
        /// Resets both labels on the main thread; e.g. if GetDuration returns 75, StopPlayButton
        /// shows "01:15", and it shows "00:00" when no path is set.
        /// </summary>
        void stopTimer()
        {
            timer?.Stop();
            timer?.Dispose();
            Device.BeginInvokeOnMainThread(() =>
            {
                StopPlayButton.Text = (!string.IsNullOrEmpty(audioFilePath) ? new TimeSpan(0, 0, mediaManager.GetDuration(audioFilePath)).ToString(@"mm\:ss") : "00:00");
                StopRecordButton.Text = "00:00";
            });
        }

        /// <summary>
        /// Counts down from totalSeconds; e.g. 75 gives "01:14" after the first tick. The counter
        /// itself never halts; it is stopped by stopTimer, which runs from FinishedPlaying, the
        /// stop button, or the start of a new timer.
        /// </summary>
        void startPlayingTimer(int totalSeconds)
        {
            TimeSpan seconds = new TimeSpan(0, 0, totalSeconds);
            timer?.Stop();
            timer?.Dispose();
            timer = new Timer(1000);
            timer.Elapsed += (s, e) =>
            {
                seconds = seconds.Subtract(TimeSpan.FromSeconds(1));
                Device.BeginInvokeOnMainThread(() =>
                {
                    StopPlayButton.Text = seconds.ToString(@"mm\:ss");
                });
            };
            timer.Enabled = true;
        }

        /// <summary>
        /// Stops only a recording that is active; the timer and layout are reset in either case.
        /// </summary>
        async void StopRecordButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (recorder.IsRecording)
                {
                    await recorder.StopRecording(true);
                }
                stopTimer();
                showButton(RecorderStatus.Waiting);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
                showButton(RecorderStatus.Waiting);
            }
        }

        void StopPlayButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Pauses rather than stops, then resets the countdown label to the full duration
                // through stopTimer.
                player.Pause();
                stopTimer();
                showButton(RecorderStatus.Waiting);
            }
            catch (Exception ex)
            {
                MessagingCenter.Send(MessageBroadcaster.Instance, "error", ex.Message);
                showButton(RecorderStatus.Waiting);
            }
        }

        /// <summary>
        /// Halts recording and playback, then shows the Uploading layout. The stream always comes
        /// from the recorder, not from audioFilePath. That layout stays until another showButton
        /// call, such as a property change, replaces it. Without an executable command the control
        /// returns to Waiting.
        /// </summary>
        async void UploadButton_Clicked(object sender, EventArgs e)
        {
            if (recorder.IsRecording)
            {
                await recorder.StopRecording(true);
            }
            player.Pause();
            stopTimer();
            showButton(RecorderStatus.Uploading);
            if (this.UploadFileCommand != null && this.UploadFileCommand.CanExecute(null))
            {
                this.UploadFileCommand.Execute(recorder.GetAudioFileStream());
            }
            else
            {
                showButton(RecorderStatus.Waiting);
            }
        }
    }
}
