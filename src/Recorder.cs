using System;
using System.IO;
using System.Windows.Controls;
using NAudio.Wave;

namespace SimPad_Audio_Editor
{
    /// <summary>
    /// Records a take from an input device into a temporary .wav and plays it back. NAudio raises
    /// RecordingStopped and PlaybackStopped on the UI thread, where the devices are made, so all
    /// of these events reach the window there.
    /// </summary>
    public class Recorder
    {
        public event EventHandler Playback_Stopped;
        public event EventHandler Playback_Start;
        public event EventHandler Playback_RecStopped;
        public event EventHandler Recording_Stopped;
        public event EventHandler Recording_Start;
        public event EventHandler Recording_Broken;
        // The sender is the status text
        public event EventHandler Label_Update;

        private WaveInEvent waveIn;
        private WaveFileWriter writer;
        // DataAvailable runs on NAudio's capture thread while the writer may be closed here
        private readonly object writerLock = new object();
        private WaveOutEvent waveOut;
        private WaveFileReader reader;
        private string recordingFile;
        private TextBox outputText;

        public Recorder(ComboBox audioInputBox)
        {
            refresh(audioInputBox);
        }

        public void refresh(ComboBox audioInputBox)
        {
            audioInputBox.Items.Clear();
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                audioInputBox.Items.Add(WaveIn.GetCapabilities(i).ProductName);
            }
            if (audioInputBox.Items.Count > 0)
            {
                audioInputBox.SelectedIndex = 0;
            }
            else
            {
                setLabel("No input device found.");
            }
        }

        /// <summary>
        /// The Record button: starts a take, or stops the one that is recording.
        /// </summary>
        public void recordToTemp(TextBox outputText, ComboBox audioInputBox)
        {
            if (waveIn != null)
            {
                // waveIn_RecordingStopped finishes the take
                waveIn.StopRecording();
                return;
            }
            if (audioInputBox.SelectedIndex < 0)
            {
                setLabel("No input device selected.");
                Recording_Broken?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The take being played is about to be overwritten
            stopPlaying();
            Playback_RecStopped?.Invoke(this, EventArgs.Empty);

            this.outputText = outputText;
            recordingFile = Path.Combine(Path.GetTempPath(), "SimPad_Audio_Editor_recording.wav");
            try
            {
                waveIn = new WaveInEvent();
                waveIn.DeviceNumber = audioInputBox.SelectedIndex;
                waveIn.WaveFormat = Converter.format;
                waveIn.DataAvailable += waveIn_DataAvailable;
                waveIn.RecordingStopped += waveIn_RecordingStopped;
                writer = new WaveFileWriter(recordingFile, waveIn.WaveFormat);
                waveIn.StartRecording();
            }
            catch (Exception ex)
            {
                closeRecording();
                setLabel("The input device could not start: " + ex.Message);
                Recording_Broken?.Invoke(this, EventArgs.Empty);
                return;
            }
            Recording_Start?.Invoke(this, EventArgs.Empty);
            setLabel("Recording... Press Stop to end the take.");
        }

        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            lock (writerLock)
            {
                if (writer != null)
                {
                    writer.Write(e.Buffer, 0, e.BytesRecorded);
                }
            }
        }

        private void waveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            closeRecording();
            if (e.Exception != null)
            {
                Recording_Broken?.Invoke(this, EventArgs.Empty);
                setLabel("Recording stopped on an error: " + e.Exception.Message);
            }
            else
            {
                Recording_Stopped?.Invoke(this, EventArgs.Empty);
                setLabel("Recording stopped. Type a file name and press Save to store it in " + outputText.Text + ".");
            }
        }

        /// <summary>
        /// Stops recording and lets go of the device and the take's file before it returns.
        /// </summary>
        public void stopRecording()
        {
            if (waveIn != null)
            {
                // The device is let go here, so the stop that it reports later is not wanted
                waveIn.RecordingStopped -= waveIn_RecordingStopped;
                waveIn.StopRecording();
                closeRecording();
                Recording_Stopped?.Invoke(this, EventArgs.Empty);
            }
        }

        private void closeRecording()
        {
            if (waveIn != null)
            {
                waveIn.Dispose();
                waveIn = null;
            }
            lock (writerLock)
            {
                if (writer != null)
                {
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// The Play button: plays the take, or pauses it.
        /// </summary>
        public void playTempWave()
        {
            if (waveOut != null && waveOut.PlaybackState == PlaybackState.Playing)
            {
                waveOut.Pause();
                Playback_Stopped?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (waveOut == null)
            {
                if (!File.Exists(recordingFile))
                {
                    setLabel("The recording was saved and is no longer here to play.");
                    return;
                }
                reader = new WaveFileReader(recordingFile);
                waveOut = new WaveOutEvent();
                waveOut.PlaybackStopped += waveOut_PlaybackStopped;
                waveOut.Init(reader);
            }
            waveOut.Play();
            Playback_Start?.Invoke(this, EventArgs.Empty);
        }

        private void waveOut_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // The end of the take
            closePlayback();
            Playback_Stopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops playback and lets go of the device and the take's file before it returns.
        /// </summary>
        public void stopPlaying()
        {
            if (waveOut != null)
            {
                waveOut.PlaybackStopped -= waveOut_PlaybackStopped;
                waveOut.Stop();
                closePlayback();
            }
        }

        private void closePlayback()
        {
            waveOut.Dispose();
            waveOut = null;
            reader.Dispose();
            reader = null;
        }

        /// <summary>
        /// The take's path once something was recorded, whether or not it was saved since.
        /// </summary>
        public string getRecordingFile()
        {
            return recordingFile ?? "No recording available";
        }

        /// <summary>
        /// The file name to save the take under, with .wav added, or null when it can't be one.
        /// </summary>
        public string startSaveFile(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                setLabel("Type a file name, without \\ / : * ? \" < > |, to save the recording.");
                return null;
            }
            return name.EndsWith(".wav", StringComparison.OrdinalIgnoreCase) ? name : name + ".wav";
        }

        private void setLabel(string text)
        {
            Label_Update?.Invoke(text, EventArgs.Empty);
        }
    }
}
