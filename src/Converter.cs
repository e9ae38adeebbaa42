using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace SimPad_Audio_Editor
{
    public class Converter
    {
        /// <summary>
        /// SimPad's .raw is this PCM without a header, LLEAP's .wav is a WAV file of it, and the
        /// recorder records in it.
        /// </summary>
        public static readonly WaveFormat format = new WaveFormat(16000, 16, 1);

        // Results go back to this window through its Dispatcher
        private MainWindow window;

        public Converter(MainWindow window)
        {
            this.window = window;
        }

        /// <summary>
        /// Converts source to target, each read or written by its extension: .raw, .wav or .wma
        /// (Windows only) in, .raw or .wav out.
        /// </summary>
        public static void convertFile(string source, string target)
        {
            using (WaveStream reader = openSource(source))
            {
                IWaveProvider pcm = reader;
                if (!reader.WaveFormat.Equals(format))
                {
                    // Managed providers, because MediaFoundationResampler and ACM are Windows only
                    ISampleProvider samples = reader.ToSampleProvider();
                    if (samples.WaveFormat.Channels == 2)
                    {
                        samples = samples.ToMono();
                    }
                    if (samples.WaveFormat.SampleRate != format.SampleRate)
                    {
                        samples = new WdlResamplingSampleProvider(samples, format.SampleRate);
                    }
                    pcm = samples.ToWaveProvider16();
                }

                switch (Path.GetExtension(target).ToLowerInvariant())
                {
                    case ".wav":
                        WaveFileWriter.CreateWaveFile(target, pcm);
                        break;
                    case ".raw":
                        writeRaw(target, pcm);
                        break;
                    default:
                        throw new NotSupportedException("Cannot write " + Path.GetExtension(target) + " files.");
                }
            }
        }

        private static WaveStream openSource(string source)
        {
            switch (Path.GetExtension(source).ToLowerInvariant())
            {
                case ".raw":
                    return new RawSourceWaveStream(File.OpenRead(source), format);
                case ".wav":
                    return new WaveFileReader(source);
                case ".wma":
                    return new MediaFoundationReader(source);
                default:
                    throw new NotSupportedException("Cannot read " + Path.GetExtension(source) + " files.");
            }
        }

        private static void writeRaw(string target, IWaveProvider pcm)
        {
            using (FileStream output = File.Create(target))
            {
                byte[] buffer = new byte[format.AverageBytesPerSecond];
                int read;
                while ((read = pcm.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                }
            }
        }

        /// <summary>
        /// Runs on the thread that Convert_Click starts. param is the file list, the output
        /// folder, the window and true for LLEAP mode.
        /// </summary>
        public void convertList(object param)
        {
            object[] args = (object[])param;
            List<conversionItem> items = (List<conversionItem>)args[0];
            string outputFolder = (string)args[1];
            MainWindow mainWindow = (MainWindow)args[2];
            string extension = (bool)args[3] ? ".wav" : ".raw";
            int converted = 0;

            try
            {
                for (int i = 0; i < items.Count; i++)
                {
                    conversionItem item = items[i];
                    item.status = "Converting";
                    mainWindow.Dispatcher.Invoke(() => mainWindow.converterSetStatus(item));
                    try
                    {
                        convertFile(item.file, Path.Combine(outputFolder, item.name + extension));
                        item.status = "Done";
                        converted++;
                    }
                    catch (Exception ex)
                    {
                        // One broken file does not stop the rest
                        item.status = "Failed: " + ex.Message;
                    }
                    mainWindow.Dispatcher.Invoke(() => mainWindow.converterSetStatus(item));
                }
            }
            finally
            {
                // Convert_Click left the buttons disabled until this
                string status = string.Format("{0} of {1} files converted to {2}", converted, items.Count, outputFolder);
                mainWindow.Dispatcher.Invoke(() => mainWindow.converterSetButton(status));
            }
        }

        /// <summary>
        /// Runs on the thread that save_Click starts in SimPad mode. param is the recording, then
        /// the .raw target path.
        /// </summary>
        public void convertRecording(object param)
        {
            object[] args = (object[])param;
            string recording = (string)args[0];
            string status;

            try
            {
                convertFile(recording, (string)args[1]);
                status = "Ready to Record to .raw format.\nPlayback disabled because there is no recording.\nFile saved to Output folder.";
                // save_Click takes a missing recording to mean that it was saved. As in the LLEAP
                // branch, a failed delete is ignored.
                try
                {
                    File.Delete(recording);
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                status = "Recording not saved: " + ex.Message;
            }
            window.Dispatcher.Invoke(() => window.converterSetButton(status));
        }

        /// <summary>
        /// The folder of a file's path; a folder's path stays as it is.
        /// </summary>
        public string pathWithoutFile(string path)
        {
            return Directory.Exists(path) ? path : Path.GetDirectoryName(path);
        }
    }
}
