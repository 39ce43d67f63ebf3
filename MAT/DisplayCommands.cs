/*
 * Shows a display by creating a workbook for it when it has none, registering it with the desktop
 * section, then selecting it.
 */
namespace MAT
{
    public static class DisplayCommands
    {
        public static void Show(MAT.Document.Display display)
        {
            if (display.DisplayWorkbook == null)
            {
                DisplayWorkbook workbook = new DisplayWorkbook();
                MAT.Document.DesktopSection.Instance.Workbooks.Add(workbook);
                workbook.Display = display;
            }
            // Selection runs whether or not a workbook was just created.
            display.DisplayWorkbook.Select();
        }
    }
}
