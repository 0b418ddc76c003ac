using System.Drawing.Drawing2D;

namespace ClassDiagramGen.Classes
{
	/// <summary>
	/// Builds the outline of a rectangle with rounded corners.
	/// </summary>
	public static class RoundedRectangle
	{
		/// <summary>
		/// Returns the closed outline of the rectangle at x, y of the given width and height, each
		/// corner rounded with the given radius.
		/// </summary>
		public static GraphicsPath Create(int x, int y, int width, int height, int radius)
		{
			int diameter = 2 * radius;
			GraphicsPath path = new GraphicsPath();

			path.AddArc(x, y, diameter, diameter, 180, 90);
			path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
			path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
			path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
			path.CloseFigure();

			return path;
		}
	}
}
