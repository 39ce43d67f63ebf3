/*
 * Enums for the marker division style, the marker kind and the scale orientation used by the
 * scalers.
 */
namespace Common.Controls
{
  public enum MarkerDivisionStyleKind
  {
    None,
    Normal,
    Quarter,
    Full,
    UserDefine,
  }
  
  public enum ScaleMarkerTypeKind
  {
    Primary,
    Secondary,
    Temporary,
    Tertiary
  }
  
  public enum OrientationKind
  {
    HorizontalTop,
    HorizontalBottom,
    VerticalLeft,
    VerticalRight,
  }
}
