// Stands in for the DShowNET DirectShow interop library: the filter graph's class id, the value types and
// the graph interfaces, with the members the application calls. HRESULTs as DirectShow gives them: 0
// (S_OK) or more for success, negative for failure. Times are in 100-nanosecond units.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DShowNET
{
    /// <summary>
    /// An optional 64-bit value (a media time), passed by reference where it may be left out (null).
    /// </summary>
    public class DsOptInt64
    {
        public DsOptInt64(long value)
        {
            Value = value;
        }

        public long Value { get; private set; }
    }

    /// <summary>
    /// How a position given to IMediaSeeking.SetPositions is used.
    /// </summary>
    [Flags]
    public enum SeekingFlags
    {
        NoPositioning = 0,
        AbsolutePositioning = 1
    }

    /// <summary>
    /// Graph event codes.
    /// </summary>
    public enum DsEvCode
    {
        /// <summary>
        /// The stream has played to its end.
        /// </summary>
        Complete = 0x01
    }

    /// <summary>
    /// The automation booleans of the video window.
    /// </summary>
    public enum OABool
    {
        False = 0,
        True = -1
    }

    /// <summary>
    /// Class ids of DirectShow objects.
    /// </summary>
    public static class Clsid
    {
        /// <summary>
        /// The filter graph. Type.GetTypeFromCLSID gives the stand-in's graph class for it.
        /// </summary>
        public static readonly Guid FilterGraph = typeof(FilterGraph).GUID;

        /// <summary>
        /// Mono answers Type.GetTypeFromCLSID with a COM wrapper type that it cannot create (the process
        /// aborts), after first looking in its own table of class ids already asked for. The graph class is
        /// put in that table, so that the application's GetTypeFromCLSID and Activator.CreateInstance
        /// create it. On a runtime without that table nothing is done.
        /// </summary>
        static Clsid()
        {
            Type runtimeType = typeof(Type).Assembly.GetType("System.RuntimeType");
            FieldInfo table = runtimeType == null ? null : runtimeType.GetField("clsid_types", BindingFlags.Static | BindingFlags.NonPublic);
            if (table == null || table.FieldType != typeof(Dictionary<Guid, Type>))
            {
                return;
            }
            Dictionary<Guid, Type> types = (Dictionary<Guid, Type>)table.GetValue(null);
            if (types == null)
            {
                types = new Dictionary<Guid, Type>();
                table.SetValue(null, types);
            }
            lock (types)
            {
                types[FilterGraph] = typeof(FilterGraph);
            }
        }
    }

    /// <summary>
    /// Builds the graph that plays a file.
    /// </summary>
    public interface IGraphBuilder
    {
        /// <summary>
        /// Builds the graph for a file; playList is unused and passed as null.
        /// </summary>
        int RenderFile(string file, string playList);
    }

    /// <summary>
    /// Runs, pauses and stops the graph.
    /// </summary>
    public interface IMediaControl
    {
        int Run();

        int Pause();

        int Stop();

        /// <summary>
        /// Stops once the graph has paused (at once for this graph).
        /// </summary>
        int StopWhenReady();
    }

    /// <summary>
    /// The graph's events.
    /// </summary>
    public interface IMediaEventEx
    {
        /// <summary>
        /// The window to notify of events, with the message to post.
        /// </summary>
        int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData);

        /// <summary>
        /// The next waiting event; a negative result when none is waiting.
        /// </summary>
        int GetEvent(out DsEvCode code, out int param1, out int param2, int timeoutMs);

        int FreeEventParams(DsEvCode code, int param1, int param2);
    }

    /// <summary>
    /// Positions in the stream, in 100-nanosecond units.
    /// </summary>
    public interface IMediaSeeking
    {
        int SetPositions(DsOptInt64 current, SeekingFlags currentFlags, DsOptInt64 stop, SeekingFlags stopFlags);

        int GetDuration(out long duration);

        int GetCurrentPosition(out long position);
    }

    /// <summary>
    /// Play rate.
    /// </summary>
    public interface IMediaPosition
    {
        int put_Rate(double rate);
    }

    /// <summary>
    /// The video window; every call fails when the file has no video.
    /// </summary>
    public interface IVideoWindow
    {
        int put_Owner(IntPtr owner);

        int put_WindowStyle(int windowStyle);

        int put_Visible(int visible);

        int get_Visible(out int visible);

        int put_MessageDrain(IntPtr drain);

        int get_MessageDrain(out IntPtr drain);

        /// <summary>
        /// OABool.True or OABool.False, as int.
        /// </summary>
        int get_FullScreenMode(out int fullScreenMode);

        int put_FullScreenMode(int fullScreenMode);

        int SetWindowPosition(int left, int top, int width, int height);
    }

    /// <summary>
    /// The video's own picture size.
    /// </summary>
    public interface IBasicVideo2
    {
        int GetVideoSize(out int width, out int height);
    }

    /// <summary>
    /// Frame stepping.
    /// </summary>
    public interface IVideoFrameStep
    {
        /// <summary>
        /// 0 when the graph can step frames.
        /// </summary>
        int CanStep(int multiple, object stepObject);
    }

    /// <summary>
    /// Sound volume, from -10000 (silent) to 0 (full), in hundredths of a decibel.
    /// </summary>
    public interface IBasicAudio
    {
        int get_Volume(out int volume);

        int put_Volume(int volume);
    }
}
