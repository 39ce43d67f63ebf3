/*
 * Edits a PaletteColor in the property grid: a drop-down shows the colour's palette as a grid of
 * ColumnCount by RowCount swatches, and a click picks one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Common.Controls
{
    public class PaletteColorEditor : UITypeEditor
    {
        const int SwatchSize = 16;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the grid show an arrow button that calls EditValue.
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            PaletteColor color = value as PaletteColor;
            IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without a palette or the editor service there is nothing to show, so the value comes
            // back unchanged.
            if (color == null || color.Palette == null || service == null)
                return value;

            PaletteColors palette = color.Palette;
            // Stays the original colour unless a swatch is clicked, so closing the drop-down any
            // other way keeps the value.
            PaletteColor result = color;
            Panel panel = new Panel();
            panel.Size = new Size(palette.ColumnCount * SwatchSize, palette.RowCount * SwatchSize);
            foreach (PaletteColor entry in palette)
            {
                int position = palette.IndexOf(entry);
                Label swatch = new Label();
                swatch.BackColor = entry.Color;
                // The current colour gets a 3D border to set it apart.
                swatch.BorderStyle = entry == color ? BorderStyle.Fixed3D : BorderStyle.FixedSingle;
                // With 8 columns, index 11 is column 11 % 8 = 3 and row 11 / 8 = 1, so its swatch
                // sits at (48, 16).
                swatch.Bounds = new Rectangle((position % palette.ColumnCount) * SwatchSize, (position / palette.ColumnCount) * SwatchSize, SwatchSize, SwatchSize);
                new ToolTip().SetToolTip(swatch, entry.Name);
                // The click records the entry and closes the drop-down, which ends the
                // DropDownControl call below.
                swatch.Click += delegate
                {
                    result = entry;
                    service.CloseDropDown();
                };
                panel.Controls.Add(swatch);
            }
            // Blocks until the drop-down closes, so result holds the pick by the time it is
            // returned.
            service.DropDownControl(panel);
            panel.Dispose();
            return result;
        }
    }
}
