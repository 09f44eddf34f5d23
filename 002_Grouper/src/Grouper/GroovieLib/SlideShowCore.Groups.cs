using System;
using System.Runtime.InteropServices;

using Interop.AXExtendLib;
using Interop.QEditLib;

namespace Grouper.GroovieLib
{
  /// <summary>
  /// The output formats of the timeline's video and audio groups.
  /// </summary>
  public partial class SlideShowCore
  {
    static readonly Guid sMediaSubtypeRGB24  = new Guid("E436EB7D-524F-11CE-9F53-0020AF0BA770");
    static readonly Guid sMediaSubtypeARGB32 = new Guid("773C9AC0-3274-11D0-B724-00AA006C1A01");
    static readonly Guid sFormatVideoInfo    = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");

    /// <summary>
    /// Sets the video group to uncompressed frames of width x height at the given bit depth
    /// (24 for RGB, 32 for RGB with alpha) and frame rate.
    /// </summary>
    private static void InitVideoGroup(IAMTimelineGroup group, int width, int height,
      int bitsPerPixel, double framesPerSecond)
    {
      VIDEOINFOHEADER vih = new VIDEOINFOHEADER();
      vih.AvgTimePerFrame = (long) (k100nsTicksInASecond / framesPerSecond);
      vih.bmiHeader.biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
      vih.bmiHeader.biWidth = width;
      vih.bmiHeader.biHeight = height;
      vih.bmiHeader.biPlanes = 1;
      vih.bmiHeader.biBitCount = (short) bitsPerPixel;
      vih.bmiHeader.biSizeImage = width * height * bitsPerPixel / 8;

      AMMediaType mt = new AMMediaType();
      mt.majorType = MEDIATYPE.Video;
      mt.subType = bitsPerPixel == 32 ? sMediaSubtypeARGB32 : sMediaSubtypeRGB24;
      mt.fixedSizeSamples = true;
      mt.sampleSize = vih.bmiHeader.biSizeImage;
      mt.formatType = sFormatVideoInfo;
      mt.formatSize = Marshal.SizeOf(typeof(VIDEOINFOHEADER));
      mt.formatPtr = Marshal.AllocCoTaskMem(mt.formatSize);
      try
      {
        Marshal.StructureToPtr(vih, mt.formatPtr, false);
        group.SetMediaType(mt);
        group.SetOutputFPS(framesPerSecond);
      }
      finally
      {
        Marshal.FreeCoTaskMem(mt.formatPtr);
      }
    }

    /// <summary>
    /// Sets the audio group to audio in the engine's default format.
    /// </summary>
    private static void InitAudioGroup(IAMTimelineGroup group)
    {
      AMMediaType mt = new AMMediaType();
      mt.majorType = MEDIATYPE.Audio;
      group.SetMediaType(mt);
    }
  }
}
