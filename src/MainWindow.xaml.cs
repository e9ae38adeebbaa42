/*
 * Lets the user build a list of audio files and convert them on a worker thread between two
 * formats, chosen by the ModeSelector tab: LLEAP mode takes .raw and .wma files and produces .wav,
 * and SimPad mode takes .wav and .wma files and produces .raw. The file picker, drag and drop,
 * Remove and Clear all keep conversionList.Items and listViewCopy in step. Convert_Click hands a
 * copy of that list to converter.convertList, which reports back through converterSetStatus and
 * converterSetButton. A Recorder records to a temp file that save_Click copies or converts into
 * the output folder, and its events switch the button icons and the status label.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO;
using Microsoft.Win32;
using NAudio.Wave;
using Zalrevel.Events.Models.Enums;
using Zalrevel.Events.Models;
using Lleap.Ui.Base.Bases.Windows;
using Lleap.EventHub.Handler.Services;
using Zalrevel.Events.Models.Common;

namespace SimPad_Audio_Editor
{
    public partial class MainWindow : LleapSimpleBaseWindow

    {
        //Files and folders and lists
        private OpenFileDialog fileBrowser;
        private System.Windows.Forms.FolderBrowserDialog folderBrowser;
        /// <summary>
        /// Built with this window, so its conversion methods can call back into converterSetStatus
        /// and converterSetButton.
        /// </summary>
        private Converter converter;
        /// <summary>
        /// Mirrors conversionList.Items. Every add, remove and clear updates both, and the
        /// conversion thread reads a copy of this list rather than the ListView.
        /// </summary>
        private List<conversionItem> listViewCopy;

        // Recorder;
        private Recorder recorder;

        /// <summary>
        /// Builds the dialogs, the converter and the recorder, then subscribes to the recorder's
        /// events. The recorder takes audioInputBox, so InitializeComponent must run first.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            fileBrowser = new OpenFileDialog();
            fileBrowser.Multiselect = true;
            converter = new Converter(this);
            listViewCopy = new List<conversionItem>();

            // Audio Recorder
            recorder = new Recorder(audioInputBox);

            // Audio Recorder event handlers
            recorder.Playback_Stopped += Playback_Stopped;
            recorder.Playback_Start += Playback_Start;
            recorder.Playback_RecStopped += Playback_RecStopped;
            recorder.Recording_Stopped += Recording_Stopped;
            recorder.Recording_Start += Recording_Start;
            recorder.Recording_Broken += Recording_Broken;
            recorder.Label_Update += Label_Update;

            //Mode selector
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                if (args[1].ToLower().Contains("lleap"))
                {
                    ModeSelector.SelectedItem = LleapMode;
                }
            }
            if (args.Length > 1)
            {
                if (args[1].ToLower().Contains("simpad"))
                {
                    ModeSelector.SelectedItem = SimPadMode;
                }
            }
        }
        
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e); 

            int bytes;
            string fileSize;
            // Only replaced when a file is actually added. If every chosen file is already listed,
            // the next dialog's start folder comes from this default path.
            string newPath = "C:\\Users\\Public\\Music";

            // The filter is rebuilt on each click, so a mode change takes effect the next time the
            // dialog opens.
            if (ModeSelector.SelectedItem == LleapMode)
            {
                fileBrowser.Filter = "Sound files (*.raw and *.wma)|*.raw; *.wma";
            }
            else
            {
                fileBrowser.Filter = "Sound files (*.wav and *.wma)|*.wav; *.wma";
            }

            if (fileBrowser.ShowDialog() == true)
            {
                foreach (string item in fileBrowser.FileNames)
                {
                    // Duplicates are found by exact, case-sensitive comparison of the full path,
                    // so the same file chosen twice adds only one row.
                    if (itemExists(item) == false)
                    {
                        FileInfo info = new FileInfo(item);
                        bytes = (int)info.Length;
                        // The row shows the size as text formatted by FileSizeFormatProvider's
                        // "fs" format. The byte count is first cast from long to int.
                        fileSize = string.Format(new FileSizeFormatProvider(), "{0:fs}", bytes);

                        // Fill in the list
                        conversionItem newEntry = new conversionItem(Path.GetFileNameWithoutExtension(item), fileSize, Path.GetExtension(item), "Ready", item);
                        // Added to both lists in the same order, so listViewCopy keeps matching
                        // the rows the user sees.
                        listViewCopy.Add(newEntry);
                        conversionList.Items.Add(newEntry);
                        newPath = item;
                    }
                }
                // Make sure next File Browser opens at location of last selected file
                fileBrowser.InitialDirectory = converter.pathWithoutFile(newPath);
            }
        }

        /// <summary>
        /// Does nothing when no row is selected.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);

            if (conversionList.SelectedItems.Count > 0)
            {
                // Removing a row from Items also drops it from SelectedItems. The loop therefore
                // walks a snapshot of the selection, so it never changes the collection it is
                // enumerating.
                foreach (conversionItem item in new ArrayList(conversionList.SelectedItems))
                {
                    conversionList.Items.Remove(item);
                    listViewCopy.Remove(item);
                }
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);
            conversionList.Items.Clear();
            listViewCopy.Clear();
        }

        private void Convert_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);

            // The TextBox is read here on the UI thread, because the worker thread cannot touch
            // WPF controls.
            var path = outputText.Text;

            // Buttons stay disabled until the converter calls converterSetButton once the whole
            // list is done.
            ButtonsReady(false);

            Thread conversionThread = new Thread(new ParameterizedThreadStart(converter.convertList));
            // The order of this array is what convertList receives: file list, output folder,
            // window, and true for LLEAP mode. The thread gets a copy, because a drop can still
            // add to listViewCopy while it converts.
            var param = new object[] { new List<conversionItem>(listViewCopy), path, this, ModeSelector.SelectedItem == LleapMode };
            conversionThread.Start(param);
        }

        private void Directory_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                outputText.Text = folderBrowser.SelectedPath;
            }
        }

        /// <summary>
        /// Only the welcome text and status label change, and the mode event is sent. Rows already
        /// in the list stay, even if their extension no longer fits the new mode.
        /// </summary>
        private void ModeSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (ModeSelector.SelectedItem == LleapMode)
            {
                SendModeInteractionEvent("LleapMode");
                // LLEAPMode, record .wav only
                WelcomeText.Content = "Convert *.raw and *.wma files to LLEAP's *.wav format.";
                // Recordings status label
                labelStatus.Content = "Ready to Record to .wav format.\nPlayback disabled because there is no recording.";
            }
            else
            {
                SendModeInteractionEvent("SimPadMode");
                // SimPadMode, record .raw
                WelcomeText.Content = "Convert *.wav and *.wma files to SimPad's *.raw format.";
                // Recordings status label
                labelStatus.Content = "Ready to Record to .raw format.\nPlayback disabled because there is no recording.";
            }
        }

        private static void SendModeInteractionEvent(string mode)
        {
            // The returned task is discarded, so the UI never waits on the event hub and any
            // failure there is not observed here.
            _ = Lleap.EventHub.Handler.Services.LleapEventHubHandler.LleapEventHubHandlerService.Instance().SendUserInteractionEventAsync(new UserInteraction
            {
                PageContext = "SimPad_Audio_Editor.MainWindow",
                PageElementName = "TabControl",
                TransitionData = new UserInteractionTransitionData
                {
                    InteractionType = InteractionType.Tap,
                    Value = "Name:ModeSelector;Tag:" + mode
                }
            });
        }

        /// <summary>
        /// Disables the buttons and also detaches their Click handlers, so a click cannot start a
        /// second conversion or save while one runs. Enabling reattaches each handler once. The
        /// play button is not covered.
        /// </summary>
        private void ButtonsReady(bool value)
        {
            Add.IsEnabled = Remove.IsEnabled = Clear.IsEnabled = Convert.IsEnabled = Directory.IsEnabled = value;
            record.IsEnabled = refresh.IsEnabled = audioInputBox.IsEnabled = save.IsEnabled = fileText.IsEnabled = value;
            if (value == true)
            {
                Add.Click += Add_Click;
                Remove.Click += Remove_Click;
                Convert.Click += Convert_Click;
                Clear.Click += Clear_Click;
                Directory.Click += Directory_Click;
                record.Click += record_Click;
                refresh.Click += refresh_Click;
                save.Click += save_Click;
            }
            else
            {
                Add.Click -= Add_Click;
                Remove.Click -= Remove_Click;
                Convert.Click -= Convert_Click;
                Clear.Click -= Clear_Click;
                Directory.Click -= Directory_Click;
                record.Click -= record_Click;
                refresh.Click -= refresh_Click;
                save.Click -= save_Click;
            }
        }

        /// <summary>
        /// A linear scan of listViewCopy by full path. An empty list returns false.
        /// </summary>
        private Boolean itemExists(string path)
        {
            if (listViewCopy.Count > 0)
            {
                foreach (conversionItem item in listViewCopy)
                {
                    if (item.file == path) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the status onto every row with the same file path. Refresh redraws the ListView
        /// so the new status text appears.
        /// </summary>
        public void converterSetStatus(conversionItem item)
        {
            foreach (conversionItem otherItem in conversionList.Items)
            {
                if (otherItem.file == item.file)
                {
                    otherItem.status = item.status;
                }
            }
            conversionList.Items.Refresh();
        }

        public void converterSetButton()
        {
            ButtonsReady(true);
        }
        /// <summary>
        /// Also shows the given status text in labelStatus before the buttons come back.
        /// </summary>
        public void converterSetButton(string status)
        {
            labelStatus.Content = status;
            ButtonsReady(true);
        }

        //Recorder(buttons)
        private void record_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);

            // Passes the output folder box and the chosen input device to the recorder.
            recorder.recordToTemp(outputText, audioInputBox);
        }

        private void play_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);

            recorder.playTempWave();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);

            recorder.refresh(audioInputBox);
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            LocalClickEventHandler(sender, e);

            // Get target filename and associated filenames
            string filename = recorder.startSaveFile(fileText.Text);
            string recording = recorder.getRecordingFile();

            // "No recording available" is the text getRecordingFile returns when there is nothing
            // to save. A null filename from startSaveFile also skips the save without a message.
            if (filename != null && recording != "No recording available")
            {
                // For example, an output folder "D:\Out" and filename "take1.wav" give
                // "D:\Out\take1.wav". In SimPad mode this becomes "D:\Out\take1.raw".
                string path = string.Format("{0}\\{1}", outputText.Text, filename);

                // SimPad mode saves the take converted to .raw
                if (ModeSelector.SelectedItem != LleapMode)
                {
                    path = Path.ChangeExtension(path, ".raw");
                }

                // The existence check uses the final path with its extension already set, so an
                // existing .raw blocks a SimPad save even if no .wav of that name exists.
                if (File.Exists(path))
                {
                    sendMessage("Filename rejected", "Filename already exists.", "Warning");
                    return;
                }

                // A successful save deletes the temp recording, so a second save of the same take
                // lands here.
                if (!File.Exists(recording))
                {
                    sendMessage("Redundancy", "Previous recording already saved.", "Information");
                    return;
                }

                // Recording and playback are stopped before the temp file is copied or converted.
                // The play button is disabled because the recording is about to be saved.
                ButtonsReady(false); // Reset later
                // Stop any playback or recording
                recorder.stopPlaying();
                recorder.stopRecording();
                play.Content = FindResource("Play");
                play.IsEnabled = false;

                if (ModeSelector.SelectedItem == LleapMode)
                {
                    // No need to convert if no .raw set. A failed copy, such as to a missing
                    // folder, is reported as convertRecording does.
                    try
                    {
                        // File.Copy without overwrite. Together with the File.Exists check above,
                        // it never replaces a file already in the output folder.
                        File.Copy(recording, path);
                    }
                    catch (Exception ex)
                    {
                        // The temp recording is kept on failure, so the user can fix the folder
                        // and save again.
                        labelStatus.Content = "Recording not saved: " + ex.Message;
                        ButtonsReady(true);
                        return;
                    }
                    labelStatus.Content = "Ready to Record to .wav format.\nPlayback disabled because there is no recording.\nFile saved to Output folder.";
                    try
                    {
                        // A failed delete is ignored. The file is already saved, and the temp file
                        // then remains for a later save.
                        File.Delete(recording);
                    }
                    catch (Exception) { }
                    ButtonsReady(true);
                }

                else
                {
                    // convert if .raw set
                    Thread conversionThread = new Thread(new ParameterizedThreadStart(converter.convertRecording));
                    // convertRecording receives the recording path, then the .raw target path.
                    var param = new object[] { recording, path };
                    // The recording path is captured into the array before the thread starts.
                    conversionThread.Start(param);
                }
            }
        }

        // Recorder Event handlers
        private void Playback_Stopped(object sender, EventArgs e)
        {
            // Main thread event handler
            play.Content = FindResource("Play");
        }
        private void Playback_Start(object sender, EventArgs e)
        {
            // Main thread event handler
            play.Content = FindResource("Pause");
        }
        private void Playback_RecStopped(object sender, EventArgs e)
        {
            // Main thread event handler
            play.Content = FindResource("Play");
            // Play stays disabled until Recording_Stopped enables it again after a new take.
            play.IsEnabled = false;
        }
        private void Recording_Stopped(object sender, EventArgs e)
        {
            // Main thread event handler
            record.Content = FindResource("Record");
            play.IsEnabled = true;
        }
        private void Recording_Start(object sender, EventArgs e)
        {
            // Main thread event handler
            record.Content = FindResource("Stop");
        }
        private void Recording_Broken(object sender, EventArgs e)
        {
            // Main thread event handler
            record.Content = FindResource("Record");
        }

        /// <summary>
        /// The status text arrives as the sender object and is set as the label's content as it is.
        /// </summary>
        private void Label_Update(object sender, EventArgs e)
        {
            // Main thread event handler; the sender is the status text
            labelStatus.Content = sender;
        }
        /// <summary>
        /// Any type other than "Error", "Warning" or "Information" shows the box with no icon.
        /// </summary>
        private void sendMessage(string headline, string message, string type)
        {
            MessageBoxImage image;
            switch (type)
            {
                case "Error":
                    image = MessageBoxImage.Error;
                    break;

                case "Warning":
                    image = MessageBoxImage.Warning;
                    break;

                case "Information":
                    image = MessageBoxImage.Information;
                    break;

                default:
                    image = MessageBoxImage.None;
                    break;
            }
            MessageBox.Show(message, headline, MessageBoxButton.OK, image);
        }
        /// <summary>
        /// A refused drag gets no effect and is marked handled. Otherwise the effects are left
        /// unchanged and the drop is allowed.
        /// </summary>
        private void conversionList_DragOver(object sender, DragEventArgs e)
        {
            // Remove load functionality if no suitable files, or no files at all, since the drop
            // handler expects a file list
            bool refuseDrop = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                // As Add_Click's filter: .raw in LLEAP mode, .wav in SimPad mode, and .wma in both
                string modeExtension = ModeSelector.SelectedItem == LleapMode ? ".raw" : ".wav";
                foreach (string file in files)
                {
                    // Only lower-case extensions match. One matching file is enough to allow the
                    // drop.
                    if (Path.GetExtension(file) == modeExtension || Path.GetExtension(file) == ".wma")
                    {
                        // Files are allowed to be dragged here.
                        refuseDrop = false;
                        break;
                    }
                }
            }

            if (refuseDrop)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Filters the dropped files again one by one, because DragOver allows the whole drop as
        /// soon as a single file matches. In the "a.wav" plus "b.mp3" example, only "a.wav" is
        /// added.
        /// </summary>
        private void conversionList_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Adding processed files from drag and drop
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            string modeExtension = ModeSelector.SelectedItem == LleapMode ? ".raw" : ".wav";
            int bytes;
            string fileSize;
            foreach (string file in files)
            {
                if (Path.GetExtension(file) == modeExtension || Path.GetExtension(file) == ".wma")
                {
                    // Uses the same duplicate check and row building as Add_Click, but leaves the
                    // file dialog's start folder unchanged.
                    if (itemExists(file) == false)
                    {
                        FileInfo info = new FileInfo(file);
                        bytes = (int)info.Length;
                        fileSize = string.Format(new FileSizeFormatProvider(), "{0:fs}", bytes);

                        // Fill in the list
                        conversionItem newEntry = new conversionItem(Path.GetFileNameWithoutExtension(file), fileSize, Path.GetExtension(file), "Ready", file);
                        listViewCopy.Add(newEntry);
                        conversionList.Items.Add(newEntry);
                    }
                }
            }
        }
        /// <summary>
        /// Stops the recorder's playback and recording when the window closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Close the audio streams before closing window
            recorder.stopPlaying();
            recorder.stopRecording();
        }
    }
}
