/*
 * A history entry recording that a labelled value changed, keeping the old and new values as text.
 * Create fills it, raises OnLogging and, unless cancelled, lists and writes it. The file line is
 * formatted from a resource string, and the list row shows image, time, label, new value and old
 * value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MAT.Data;

namespace MAT.Document
{
  public class ValueChangedHistoryEntry : HistoryEntry
  {
    private String mLabel;
    private String mOldValue;
    private String mNewValue;

    public ValueChangedHistoryEntry(){}

    /// <summary>
    /// Returns null for a null source. The source is assigned after the other fields, which fixes
    /// Online from its connection state. The entry is returned even when an OnLogging handler
    /// cancelled it.
    /// </summary>
    public static HistoryEntry Create (IHistoryLogSource historyLogSource, String oldValue, String newValue, String label)
    {
      if (historyLogSource == null)
      {
        return null;
      }
      //Create the new entry
      ValueChangedHistoryEntry entry = new ValueChangedHistoryEntry();
      entry.Label = label;
      entry.OldValue = oldValue;
      entry.NewValue = newValue;
      entry.Time = DateTime.Now;
      entry.HistoryLogSource = historyLogSource;

      // Allow to cancel history logging to persitance storage
      System.ComponentModel.CancelEventArgs cancelArguments = entry.RaiseOnLoggingEvent();
      if (cancelArguments == null || ! cancelArguments.Cancel)
      {
        // Add entr to device instance logging if required
        entry.AddItemToListView();
        entry.WriteLogLine ();
      }
      return entry;
    }
    protected override void WriteLogLine()
    {
      // Arguments are passed as label, new value, old value, so the resource string's placeholders
      // 0, 1 and 2 take them in that order.
      String msg = String.Format(App.Properties.Resources.strValueChanged, Label, NewValue, OldValue);

      WriteToFile (msg
                  ,App.Properties.Resources.strValueChangedType
                  ,Online ? "Online" : "Offline");
    }


    public String Label
    {
      get {
        return mLabel;
      }
      set {
        lock (this )
        {
          mLabel = value;
        }
      }
    }

    public String OldValue
    {
      get {
        return mOldValue;
      }
      set {
        lock (this )
        {
          mOldValue = value;
        }
      }
    }

    public String NewValue
    {
      get {
        return mNewValue;
      }
      set {
        lock (this )
        {
          mNewValue = value;
        }
      }
    }

    /// <summary>
    /// Uses the same column walk as the message entry, but every column keeps its own width.
    /// Columns 3 and 4 show the new value and then the old one. Columns past 4 draw empty text
    /// while still advancing the rectangle.
    /// </summary>
    public override void DrawItem(ListView hvwMessages, DrawListViewSubItemEventArgs e)
    {
      StringFormat strFormat = new StringFormat(StringFormat.GenericDefault);
      strFormat.LineAlignment = StringAlignment.Center;
      strFormat.FormatFlags = StringFormatFlags.NoWrap;

      // The system highlight brush is shared, so only a SolidBrush created here is disposed at the
      // end.
      Brush br = hvwMessages.Focused && e.Item.Selected ?
                SystemBrushes.HighlightText
                :
                new SolidBrush(e.Item.ForeColor);

      Rectangle rcWalk = e.Bounds;
      String cellText = "";

      foreach (ColumnHeader column in hvwMessages.Columns)
      {
        rcWalk.Width = column.Width;
        switch (column.Index)
        {
          case 0:
            if (e.Item.ImageIndex != -1)
            {
              Point ptImage = new Point((rcWalk.Left + rcWalk.Right - e.Item.ImageList.ImageSize.Width) / 2,
                                        (e.Bounds.Top + e.Bounds.Bottom - e.Item.ImageList.ImageSize.Height) / 2);
              e.Item.ImageList.Draw(e.Graphics, ptImage, e.Item.ImageIndex);
            }
            break;
          case 1:
            cellText = this.Time.ToShortTimeString();
            break;
          case 2:
            cellText = this.Label;
            break;
          case 3:
            cellText = this.NewValue.ToString();
            break;
          case 4:
            cellText = this.OldValue.ToString();
            break;
          default:
            cellText = "";
            break;
        }
        e.Graphics.DrawString(cellText, e.Item.Font, br, rcWalk, strFormat);
        rcWalk.X = rcWalk.Right;
      }
      strFormat.Dispose();
      if (br != SystemBrushes.HighlightText)
      {
        br.Dispose();
      }
    }
  }
}
