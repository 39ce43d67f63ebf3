/*
 * A colour as hue (0..360 degrees), saturation and brightness (both 0..255), convertible from and
 * to an RGB Color.
 */
using System;
using System.Drawing;

namespace Common.Controls
{
	public struct HSBColor
	{
		public float H;
		public float S;
		public float B;

		public static HSBColor FromColor(Color color)
		{
			float max = Math.Max(color.R, Math.Max(color.G, color.B));
			float min = Math.Min(color.R, Math.Min(color.G, color.B));
			HSBColor hsb = new HSBColor();
			hsb.B = max;
			// Saturation is the spread of the channels as a share of the largest, scaled to
			// 0..255: R=200, G=100, B=50 gives (200-50)*255/200 = 191.25.
			hsb.S = max == 0 ? 0 : (max - min) * 255f / max;
			hsb.H = color.GetHue();
			return hsb;
		}

		public Color Color
		{
			get
			{
				float v = B / 255f;
				float s = S / 255f;
				// Dividing by 60 puts the hue in one of six sectors: H=90 gives h=1.5, sector 1,
				// f=0.5.
				float h = (H % 360f) / 60f;
				int sector = (int)Math.Floor(h);
				float f = h - sector;
				float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
				float r, g, b;
				switch (sector)
				{
					case 0: r = v; g = t; b = p; break;
					case 1: r = q; g = v; b = p; break;
					case 2: r = p; g = v; b = t; break;
					case 3: r = p; g = q; b = v; break;
					case 4: r = t; g = p; b = v; break;
					// Sector 5 lands here, as does any sector outside 0..4.
					default: r = v; g = p; b = q; break;
				}
				return Color.FromArgb(Clamp(r), Clamp(g), Clamp(b));
			}
		}

		static int Clamp(float value)
		{
			// Keeps rounding error inside 0..1 before scaling to a byte.
			return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
		}
	}
}
