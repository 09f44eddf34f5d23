/*
 * Values match GDI+ image types: 0 unknown, 1 bitmap, 2 metafile.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Grouper.Sharing.Utils
{
  internal enum GdipImageTypeEnum
	{
		Unknown = 0,
		Bitmap = 1,
		Metafile = 2,
	};
}
