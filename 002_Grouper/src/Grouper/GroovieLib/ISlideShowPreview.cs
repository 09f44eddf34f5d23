/*
 * Defines a disposable slideshow preview hosted in a Windows Forms control, exposing play, pause,
 * stop, seeking, duration, mute, volume and sizing members, plus events raised when play state
 * changes or transcoding finishes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Grouper.GroovieLib
{
    public interface ISlideShowPreview : IDisposable
    {
        void Pause();
        void Play();
        void Stop();
        bool IsPlaying { get; }
        double Position { set; get; }
        double StopPosition { set; }
        double Duration { get; }
        bool HasPlayPauseSetPosControls { get; }
        bool Visible { set; }
        Control Owner { set; }
        bool Mute { get; set; }
        double VolumeZeroToOne { set; get; }
        void Resize(System.Drawing.Size newSize);
        void SetBounds(Rectangle newRect);

        event System.EventHandler PlayStateChanged;
        event EventHandler TranscodeDone;
    }
}
