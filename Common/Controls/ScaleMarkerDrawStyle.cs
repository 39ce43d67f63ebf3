/*
 * Holds the drawing settings of a scale: widths, lengths and colors for the main axis and for each
 * marker kind, plus text and cursor colors. Drawing code reads the public fields directly, and
 * they can be changed at any time. Clone gives an independent copy, since every field is a float
 * or a Color value.
 */
using System.Drawing;

namespace Common.Controls
{
  public class ScaleMarkerDrawStyle
  {
    public float MainAxisWidth;
    public float PrimaryMarkerWidth;
    public float SecondaryMarkerWidth;
    public float TemporaryMarkerWidth;
    public float TertiaryMarkerWidth;
    //Lengths
    public float PrimaryMarkerLength;
    public float SecondaryMarkerLength;
    public float TemporaryMarkerLength;
    public float TertiaryMarkerLength;
    //Colors
    public Color MainAxisColor;
    public Color PrimaryMarkerColor;
    public Color SecondaryMarkerColor;
    public Color TemporaryMarkerColor;
    public Color TertiaryMarkerColor;
    //Text Color
    public Color TextColor;
    public Color CursorBackground;
    public Color CursorTextColor;

    /// <summary>
    /// Default look: blue main marks, gray sub marks, a white axis and system colors for text and
    /// cursor; Primary and Secondary are 8 long, Temporary 6 and Tertiary 4.
    /// </summary>
    public ScaleMarkerDrawStyle()
    {
      MainAxisWidth = 1f;
      PrimaryMarkerWidth = 1f;
      SecondaryMarkerWidth = 1f;
      TemporaryMarkerWidth = 1f;
      TertiaryMarkerWidth = 1f;

      MainAxisColor = Color.White;
      PrimaryMarkerColor = Color.Blue;
      SecondaryMarkerColor = Color.Blue;
      TemporaryMarkerColor = Color.LightGray;
      TertiaryMarkerColor = Color.Gray;
      TextColor = SystemColors.ControlText;
      CursorBackground = SystemColors.Control;
      CursorTextColor = SystemColors.HighlightText;

      PrimaryMarkerLength = 8f;
      SecondaryMarkerLength = 8f;
      TemporaryMarkerLength = 6f;
      TertiaryMarkerLength = 4f;
    }

    /// <summary>
    /// Single-color look: everything uses stylecolor except CursorBackground, and lengths fall 10,
    /// 6, 4, 2 from Primary to Tertiary, so marker kinds differ by length alone.
    /// </summary>
    public ScaleMarkerDrawStyle(Color stylecolor)
    {
      MainAxisWidth = 1f;
      PrimaryMarkerWidth = 1f;
      SecondaryMarkerWidth = 1f;
      TemporaryMarkerWidth = 1f;
      TertiaryMarkerWidth = 1f;

      MainAxisColor = stylecolor;
      PrimaryMarkerColor = stylecolor;
      SecondaryMarkerColor = stylecolor;
      TemporaryMarkerColor = stylecolor;
      TertiaryMarkerColor = stylecolor;
      TextColor = stylecolor;
      CursorBackground = SystemColors.Control;
      CursorTextColor = stylecolor;

      PrimaryMarkerLength = 10f;
      SecondaryMarkerLength = 6f;
      TemporaryMarkerLength = 4f;
      TertiaryMarkerLength = 2f;
    }

    /// <summary>
    /// Starts from the default constructor and then overwrites every field, so none of the defaults
    /// remain in the copy.
    /// </summary>
    public ScaleMarkerDrawStyle Clone()
    {
      ScaleMarkerDrawStyle sms = new ScaleMarkerDrawStyle();
      sms.MainAxisWidth = MainAxisWidth;
      sms.PrimaryMarkerWidth = PrimaryMarkerWidth;
      sms.SecondaryMarkerWidth = SecondaryMarkerWidth;
      sms.TemporaryMarkerWidth = TemporaryMarkerWidth;
      sms.TertiaryMarkerWidth = TertiaryMarkerWidth;

      sms.MainAxisColor = MainAxisColor;
      sms.PrimaryMarkerColor = PrimaryMarkerColor;
      sms.SecondaryMarkerColor = SecondaryMarkerColor;
      sms.TemporaryMarkerColor = TemporaryMarkerColor;
      sms.TertiaryMarkerColor = TertiaryMarkerColor;
      sms.TextColor = TextColor;
      sms.CursorBackground = CursorBackground;
      sms.CursorTextColor = CursorTextColor;
      sms.PrimaryMarkerLength = PrimaryMarkerLength;
      sms.SecondaryMarkerLength = SecondaryMarkerLength;
      sms.TemporaryMarkerLength = TemporaryMarkerLength;
      sms.TertiaryMarkerLength = TertiaryMarkerLength;

      return sms;
    }
  }
}
