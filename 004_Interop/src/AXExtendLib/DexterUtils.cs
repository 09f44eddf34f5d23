using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Interop.AXExtendLib
{
    /// <summary>
    /// Helpers over DirectShow and DirectShow Editing Services: finding pins, reading a media
    /// file's streams and grabbing a frame from it, and trimming a Windows Media profile.
    /// </summary>
    public static class DexterUtils
    {
        /// <summary>
        /// Returns the index-th pin (counting from 0) of the filter that has the given direction,
        /// carries majorType (Guid.Empty for any) and, when unconnectedOnly is set, is not yet
        /// connected; null when there is no such pin.
        /// </summary>
        public static IPin FindPin(IBaseFilter filter, PinDirection direction, Guid majorType, bool unconnectedOnly, int index)
        {
            IEnumPins pins = filter.EnumPins;
            IPin pin;
            uint fetched;
            pins.Next(1, out pin, out fetched);
            while (fetched == 1 && pin != null)
            {
                if (pin.Direction == direction
                    && (!unconnectedOnly || !IsPinConnected(pin))
                    && (majorType == Guid.Empty || PinHasMediaOfType(pin, majorType)))
                {
                    if (index == 0)
                    {
                        return pin;
                    }
                    index--;
                }
                pins.Next(1, out pin, out fetched);
            }
            return null;
        }

        public static bool IsPinConnected(IPin pin)
        {
            IPin other;
            return pin.ConnectedTo(out other) >= 0 && other != null;
        }

        /// <summary>
        /// True when the pin's connection, or for an unconnected pin one of the media types it
        /// offers, has the given major type.
        /// </summary>
        public static bool PinHasMediaOfType(IPin pin, Guid majorType)
        {
            if (IsPinConnected(pin))
            {
                AMMediaType connected;
                pin.ConnectionMediaType(out connected);
                bool matches = connected != null && connected.majorType == majorType;
                FreeFormatBlock(connected);
                return matches;
            }
            IEnumMediaTypes types = pin.EnumMediaTypes;
            IntPtr[] one = new IntPtr[1];
            int fetched;
            types.Next(1, one, out fetched);
            while (fetched == 1 && one[0] != IntPtr.Zero)
            {
                AMMediaType mt = (AMMediaType)Marshal.PtrToStructure(one[0], typeof(AMMediaType));
                FreeFormatBlock(mt);
                Marshal.FreeCoTaskMem(one[0]);
                if (mt.majorType == majorType)
                {
                    return true;
                }
                types.Next(1, one, out fetched);
            }
            return false;
        }

        /// <summary>
        /// True when one of the render engine's group output pins carries the given major type.
        /// </summary>
        public static bool RenderEngineHasOutputOfType(Interop.QEditLib.IRenderEngine renderEngine, Guid majorType)
        {
            int groups = renderEngine.TimelineObject.GroupCount;
            for (int g = 0; g < groups; g++)
            {
                IPin pin = renderEngine.GetGroupOutputPin(g);
                if (pin != null && PinHasMediaOfType(pin, majorType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every stream of the given type (MEDIATYPE.Video or MEDIATYPE.Audio) from the
        /// profile.
        /// </summary>
        public static void RemoveProfileStreamsOfType(Interop.WMFSDK.IWMProfile profile, Guid streamType)
        {
            for (int i = (int)profile.StreamCount - 1; i >= 0; i--)
            {
                Interop.WMFSDK.IWMStreamConfig config = profile.GetStream((uint)i);
                if (config.StreamType == streamType)
                {
                    profile.RemoveStream(config);
                }
            }
        }

        /// <summary>
        /// Reads which streams the file has, the video frame size and bit rate, and the length in
        /// seconds (of the video stream when there is one, else of the audio). A still image is
        /// a video stream of length 0.
        /// </summary>
        public static void GetMediaInfo(string fileName, out bool hasAudio, out bool hasVideo, out Size videoSize, out int bitRate, out double duration)
        {
            hasAudio = false;
            hasVideo = false;
            videoSize = Size.Empty;
            bitRate = 0;
            duration = 0.0;
            double audioDuration = 0.0;

            Interop.QEditLib.IMediaDet det = (Interop.QEditLib.IMediaDet)new Interop.QEditLib.MediaDetClass();
            try
            {
                det.Filename = fileName;
                int streams = det.OutputStreams;
                for (int i = 0; i < streams; i++)
                {
                    det.CurrentStream = i;
                    Guid type = det.StreamType;
                    if (type == MEDIATYPE.Video && !hasVideo)
                    {
                        hasVideo = true;
                        duration = det.StreamLength;
                        AMMediaType mt = new AMMediaType();
                        det.get_StreamMediaType(mt);
                        if (mt.formatPtr != IntPtr.Zero && mt.formatSize >= Marshal.SizeOf(typeof(VIDEOINFOHEADER)))
                        {
                            VIDEOINFOHEADER vih = (VIDEOINFOHEADER)Marshal.PtrToStructure(mt.formatPtr, typeof(VIDEOINFOHEADER));
                            videoSize = new Size(vih.bmiHeader.biWidth, vih.bmiHeader.biHeight);
                            bitRate = vih.dwBitRate;
                        }
                        FreeFormatBlock(mt);
                    }
                    else if (type == MEDIATYPE.Audio && !hasAudio)
                    {
                        hasAudio = true;
                        audioDuration = det.StreamLength;
                    }
                }
                if (!hasVideo)
                {
                    duration = audioDuration;
                }
            }
            finally
            {
                if (Marshal.IsComObject(det)) Marshal.ReleaseComObject(det);
            }
        }

        /// <summary>
        /// Grabs the video frame at the given second, scaled to width x height, or null when the
        /// file has no video. A time past the end takes the middle of the video instead.
        /// </summary>
        public static Bitmap GetThumbnail(string fileName, double seconds, int width, int height)
        {
            Interop.QEditLib.IMediaDet det = (Interop.QEditLib.IMediaDet)new Interop.QEditLib.MediaDetClass();
            try
            {
                det.Filename = fileName;
                int streams = det.OutputStreams;
                int videoStream = -1;
                for (int i = 0; i < streams && videoStream < 0; i++)
                {
                    det.CurrentStream = i;
                    if (det.StreamType == MEDIATYPE.Video)
                    {
                        videoStream = i;
                    }
                }
                if (videoStream < 0)
                {
                    return null;
                }
                double length = det.StreamLength;
                if (seconds > length)
                {
                    seconds = length / 2.0;
                }

                int size = 0;
                det.GetBitmapBits(seconds, ref size, null, width, height);
                byte[] dib = new byte[size];
                det.GetBitmapBits(seconds, ref size, dib, width, height);
                return BitmapFromDib(dib, width, height);
            }
            finally
            {
                if (Marshal.IsComObject(det)) Marshal.ReleaseComObject(det);
            }
        }

        /// <summary>
        /// The buffer holds a BITMAPINFOHEADER followed by 24-bit rows, bottom row first, each
        /// padded to 4 bytes.
        /// </summary>
        static Bitmap BitmapFromDib(byte[] dib, int width, int height)
        {
            int headerSize = BitConverter.ToInt32(dib, 0);
            int dibStride = (width * 3 + 3) & ~3;
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                for (int row = 0; row < height; row++)
                {
                    int source = headerSize + (height - 1 - row) * dibStride;
                    Marshal.Copy(dib, source, new IntPtr(data.Scan0.ToInt64() + (long)row * data.Stride), width * 3);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return bmp;
        }

        static void FreeFormatBlock(AMMediaType mt)
        {
            if (mt == null)
            {
                return;
            }
            if (mt.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mt.formatPtr);
                mt.formatPtr = IntPtr.Zero;
            }
            if (mt.unkPtr != IntPtr.Zero)
            {
                Marshal.Release(mt.unkPtr);
                mt.unkPtr = IntPtr.Zero;
            }
        }
    }
}
