/*
 * Models a grid of named colors. PaletteColors holds the column and row counts, sets each added
 * color's Palette to itself, and finds colors by name.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Common.Controls
{
    [Editor(typeof(PaletteColorEditor), typeof(UITypeEditor))]
    public class PaletteColor
    {
        public readonly int Index;
        public readonly Color Color;
        public readonly string Name;

        public PaletteColors Palette
        { get; internal set; }

        public PaletteColor(int index, Color color, string name)
        {
            Index = index;
            Color = color;
            Name = name;
        }		
        
        public override string ToString()
        {
            return Name;
        }
    }

    public class PaletteColors : List<PaletteColor>
    {
        public readonly int ColumnCount;
        public readonly int RowCount;


        /// <summary>
        /// Presizes the list to the full grid, so 8 columns by 4 rows reserves room for 32 colors.
        /// </summary>
        public PaletteColors(int columnCount, int rowCount)
            : base(columnCount * rowCount)
        {
            ColumnCount = columnCount;
            RowCount = rowCount;
        }

        /// <summary>
        /// Hides List.Add rather than overriding it, so Palette is set only when Add is called
        /// through a PaletteColors reference.
        /// </summary>
        new public void Add(PaletteColor color)
        {
            color.Palette = this;
            base.Add(color);
        }

        /// <summary>
        /// The match ignores case, returns the first match in list order, and returns null when
        /// nothing matches.
        /// </summary>
        public PaletteColor Find(string name)
        {
            foreach (PaletteColor color in this)
                if (string.Compare(color.Name, name, true) == 0)
                    return color;

            return null;
        }
    }
}
