using System.Collections.Generic;
using System.Text.RegularExpressions;
using App.Properties;
using Common;
using MAT.Data;
using MAT.Document;
using System.Diagnostics;
using System.Windows.Forms;
using System;
using System.IO;

namespace MAT.Recording
{
  public static class RecordingManager
  {
    /// <summary>
    /// Holds recorders between their Started and Stopped events; only Recorder_Started adds to it
    /// and only Recorder_Stopped removes from it.
    /// </summary>
    static SmartList<IRecorder> ActiveRecorders = new SmartList<IRecorder>();

    /// <summary>
    /// Both events are raised with the recorder itself as sender.
    /// </summary>
    public static event EventHandler RecorderStarted;
    public static event EventHandler RecorderStopped;

    //--------------------------------------------------------------------
    public static bool CanStartRecorder(IDataProvider dataProvider)
    {
      // A null provider or one that is not an IRecordingProvider fails the cast and gives false.
      var odp = dataProvider as IRecordingProvider;
      if (odp == null)
        return false;

      if (odp.Connection == null)
        return false;

      return true;
    }

    public static IRecorder StartRecorder(IDataProvider dataProvider, IRecordingSetup recordingSetup, string url)
    {
      // An empty URL and a refused provider both return null without any log entry, unlike the
      // later failure paths.
      if (string.IsNullOrEmpty(url))
        return null;

      if (!CanStartRecorder(dataProvider))
        return null;

      url = GenerateFilename(url, dataProvider, recordingSetup);

      if (url.StartsWith("file://", System.StringComparison.InvariantCultureIgnoreCase))
      {
        var filename = url.Substring(7);

        // Datei existiert? Nachfragen
        if (File.Exists(filename))
        {
          // Button2 (No) is the default, so pressing Enter declines the overwrite and the start is
          // abandoned.
          DialogResult result = MessageBox.Show(
            string.Format(Resources.msgRecorderOverwriteFile, filename),
            Resources.msgRecorderStartCaption,
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question,
            MessageBoxDefaultButton.Button2);
          if (result != DialogResult.Yes)
          {
            LogEntry.Create(LogEntry.eLogKind.Error, LogEntry.ePriority.Debug, dataProvider.Name, string.Format(Resources.strRecordingStartFailed, recordingSetup.Text));
            return null;
          }
        }

        // Test OpenFile
        try
        {
          // create directory if not existed
          Directory.CreateDirectory(Path.GetDirectoryName(filename));

          // FileMode.Create with FileShare.None checks for an exclusive, writable open. The
          // deletion that follows also removes any existing file the user agreed to overwrite.
          // Errors from creating the directory, opening or deleting all end in the catch.
          using (var fs = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
          {
            fs.Close();
          }
          File.Delete(filename);
        }
        catch (Exception exc)
        {
          LogEntry.Create(LogEntry.eLogKind.Error, LogEntry.ePriority.Debug, dataProvider.Name, string.Format(Resources.strRecordingStartFailed, recordingSetup.Text));
          LogEntry.Create(LogEntry.eLogKind.Event, LogEntry.ePriority.Debug, dataProvider.Name, string.Format("  {0}", exc.Message));
          return null;
        }
      }


      // This cast cannot be null here because CanStartRecorder already required it.
      var odp = dataProvider as IRecordingProvider;

      IRecorder recorder = null;
      // Exceptions from the constructor or from Start are swallowed; the finally block decides the
      // outcome. A recorder that exists but is not running is stopped and dropped, so the caller
      // gets null and an error is logged.
      try
      {
        recorder = new Recorder(odp, recordingSetup, url);
        recorder.Started += new EventHandler(Recorder_Started);
        recorder.Stopping += new EventHandler(Recorder_Stopping);
        recorder.Stopped += new EventHandler(Recorder_Stopped);

        recorder.Start();
      }
      catch (Exception)
      {
      }
      finally
      {
        if (recorder != null && !recorder.IsRunning)
        {
          recorder.Stop();
          recorder = null;
        }
      }

      if (recorder == null)
      {
        LogEntry.Create(LogEntry.eLogKind.Error, LogEntry.ePriority.Debug, dataProvider.Name, string.Format(Resources.strRecordingStartFailed, recordingSetup.Text));
      }
      return recorder;
    }

    public static string GenerateFilename(string template, IDataProvider dataProvider, IRecordingSetup ms)
    {
      if (string.IsNullOrEmpty(template))
        return string.Empty;

      var filename = template;

      // general stuff
      filename = Regex.Replace(filename, "{year}", string.Format("{0:D4}", DateTime.Now.Year), RegexOptions.IgnoreCase);
      // D2 pads to two digits, so month 3 becomes "03". Each field reads DateTime.Now separately.
      filename = Regex.Replace(filename, "{month}", string.Format("{0:D2}", DateTime.Now.Month), RegexOptions.IgnoreCase);
      filename = Regex.Replace(filename, "{day}", string.Format("{0:D2}", DateTime.Now.Day), RegexOptions.IgnoreCase);
      filename = Regex.Replace(filename, "{hour}", string.Format("{0:D2}", DateTime.Now.Hour), RegexOptions.IgnoreCase);
      filename = Regex.Replace(filename, "{minute}", string.Format("{0:D2}", DateTime.Now.Minute), RegexOptions.IgnoreCase);
      filename = Regex.Replace(filename, "{second}", string.Format("{0:D2}", DateTime.Now.Second), RegexOptions.IgnoreCase);

      // signal source stuff
      var matDataProvider = dataProvider as MATDataProvider;
      if (matDataProvider != null)
      {
        // An empty serial number falls back to the same fixed text "#012345" used when there is no
        // MATDataProvider.
        filename = Regex.Replace(filename, "{name}", matDataProvider.DeviceInstance.Name, RegexOptions.IgnoreCase);
        if (!string.IsNullOrEmpty(matDataProvider.DeviceInstance.SerialNo))
          filename = Regex.Replace(filename, "{serialnumber}", matDataProvider.DeviceInstance.SerialNo, RegexOptions.IgnoreCase);
        else
          filename = Regex.Replace(filename, "{serialnumber}", "#012345", RegexOptions.IgnoreCase);
        filename = Regex.Replace(filename, "{deviceclass}", matDataProvider.DeviceInstance.DeviceClass.Name, RegexOptions.IgnoreCase);
        filename = Regex.Replace(filename, "{firmware}", matDataProvider.DeviceInstance.Firmware.Name, RegexOptions.IgnoreCase);
      }
      else
      {
        // Without a MATDataProvider, fixed sample words are inserted, so a null provider yields a
        // preview of the pattern.
        filename = Regex.Replace(filename, "{name}", "DeviceName", RegexOptions.IgnoreCase);
        filename = Regex.Replace(filename, "{serialnumber}", "#012345", RegexOptions.IgnoreCase);
        filename = Regex.Replace(filename, "{deviceclass}", "DeviceClassName", RegexOptions.IgnoreCase);
        filename = Regex.Replace(filename, "{firmware}", "FirmwareName", RegexOptions.IgnoreCase);
      }

      // configname
      if (ms != null)
      {
        // With a null setup, "{configname}" is left in the name as written.
        filename = Regex.Replace(filename, "{configname}", ms.Text, RegexOptions.IgnoreCase);
      }

      // Filecounter implementieren
      // ---------------------------------------------------------------------
      int nFileCounter = 0;
      if (filename.StartsWith("file://", System.StringComparison.CurrentCultureIgnoreCase) && filename.Length >= 8)
      {

        // wenn letztes nicht .bin ist, füge an
        if (!filename.EndsWith(".bin", System.StringComparison.CurrentCultureIgnoreCase))
          filename = filename + ".bin";

        // Get fileCounter
        // -------------------------------------
        // 1. file:// entfernen
        var filePath = filename.Substring(7);
        nFileCounter = 0;
        try
        {
          // 2. Check folder
          string dir = Regex.Replace(Path.GetDirectoryName(filePath), "{filecounter}", "", RegexOptions.IgnoreCase);
          if (Directory.Exists(dir))
          {
            string searchPattern = Regex.Replace(Path.GetFileName(filePath), "{filecounter}", "*", RegexOptions.IgnoreCase);
            string[] files = Directory.GetFiles(dir, searchPattern);
            // The file name with "{filecounter}" turned into "*" serves first as the GetFiles
            // wildcard. It is then escaped and "\*" becomes "(\d*)" so the digits are captured:
            // run_3.bin and run_12.bin give 12.
            searchPattern = Regex.Escape(searchPattern).Replace(@"\*", @"(\d*)");
            // foreach file find the counter number
            foreach (string fileName in files)
            {
              // A name without digits in the counter position fails TryParse and is skipped.
              // Without a counter placeholder there is no group, so nothing is counted.
              var matches = Regex.Match(fileName, searchPattern);
              int result = 0;
              if (matches.Groups.Count == 2 && matches.Groups[1].Captures.Count == 1 && int.TryParse(matches.Groups[1].Captures[0].Value, out result))
              {
                if (nFileCounter < result)
                  nFileCounter = result;
              }
            }
          }
        }
        catch
        {
        }
        // The next number is the highest found plus one. A missing folder gives 1; an error during
        // the scan keeps the highest value seen so far.
        nFileCounter = nFileCounter + 1;
        // Ersetzen
        filename = Regex.Replace(filename, "{filecounter}", nFileCounter.ToString(), RegexOptions.IgnoreCase);
      }
      else
      {
        // Non-file URLs simply drop the placeholder.
        filename = Regex.Replace(filename, "{filecounter}", "", RegexOptions.IgnoreCase);
      }
      // ---------------------------------------------------------------------

      return filename;
    }

    /// <summary>
    /// The order is add, log, raise RecorderStarted, then notify the device instance that
    /// "RecordingToUrl" changed.
    /// </summary>
    static void Recorder_Started(object sender, EventArgs e)
    {
      // add new recorder to active recorders
      var recorder = sender as IRecorder;
      ActiveRecorders.Add(recorder);

      LogEntry.Create(LogEntry.eLogKind.Event, LogEntry.ePriority.Debug, recorder.DataProvider.Name, string.Format(Resources.strRecordingStarted, recorder.URL));

      if (RecorderStarted != null)
        RecorderStarted(recorder, EventArgs.Empty);

      recorder.DataProvider.DeviceInstance.OnComPropertyChanged("RecordingToUrl");
    }

    /// <summary>
    /// One shared field: the dialog is created in Recorder_Stopping and closed in Recorder_Stopped.
    /// </summary>
    static RecordingStoppedDialog sRecordingStoppedDialog;
    static void Recorder_Stopping(object sender, System.EventArgs e)
    {
      var recorder = sender as IRecorder;
      LogEntry.Create(LogEntry.eLogKind.Event, LogEntry.ePriority.Debug, recorder.DataProvider.Name, string.Format(Resources.strRecordingStopping, recorder.URL));

      recorder.DataProvider.DeviceInstance.OnComPropertyChanged("RecordingToUrl");

      sRecordingStoppedDialog = new RecordingStoppedDialog();
      sRecordingStoppedDialog.Owner = MATPlugin.PlugIn.MainView.Form;
      // Show is modeless; DoEvents processes pending window messages, such as the dialog's
      // painting, before this handler returns.
      sRecordingStoppedDialog.Show();
      Application.DoEvents();
    }

    static void Recorder_Stopped(object sender, EventArgs e)
    {
      // The guard makes a Stopped without a shown dialog skip the close.
      if (sRecordingStoppedDialog != null)
      {
        sRecordingStoppedDialog.Close();
        sRecordingStoppedDialog.Dispose();
        sRecordingStoppedDialog = null;
      }

      // -= with a new delegate still removes the earlier subscription, because delegates for the
      // same static method compare equal.
      var recorder = sender as IRecorder;
      // detach from deleteion
      recorder.Started -= new EventHandler(Recorder_Started);
      recorder.Stopping -= new EventHandler(Recorder_Stopping);
      recorder.Stopped -= new EventHandler(Recorder_Stopped);

      ActiveRecorders.Remove(recorder);

      LogEntry.Create(LogEntry.eLogKind.Event, LogEntry.ePriority.Debug, recorder.DataProvider.Name, string.Format(Resources.strRecordingStopped, recorder.URL));

      // RecorderStopped is raised last, after the recorder has left ActiveRecorders and lost its
      // subscriptions.
      if (RecorderStopped != null)
        RecorderStopped(recorder, EventArgs.Empty);


    }
  }
}
