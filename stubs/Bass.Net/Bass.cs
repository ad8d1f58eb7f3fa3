// Plain stand-in for the BASS audio library (bass.dll) and its .NET wrapper Bass.Net: a sound device and
// renderer, not rebuilt here. It has the members QPlayer calls. A stream is a handle on a file whose length and
// audio properties come from TagLibSharp; playing advances its position with the clock and nothing is heard.
// One default device, which initialises. A URL stream opens when the URL answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Un4seen.Bass.AddOn.Tags;

namespace Un4seen.Bass
{
    /// <summary>
    /// Streams sit in one static handle table numbered upward from 1, and most calls set a single
    /// static error code through Ok or Fail, which BASS_ErrorGetCode then returns. Real BASS keeps
    /// the last error per thread, but here every thread shares this one code. Channels here only
    /// keep time.
    /// </summary>
    public enum BASSError
    {
        BASS_ERROR_UNKNOWN = -1,
        BASS_OK = 0,
        BASS_ERROR_DRIVER = 3,
        BASS_ERROR_HANDLE = 5,
        BASS_ERROR_INIT = 8,
        BASS_ERROR_DEVICE = 23,
        BASS_ERROR_NOTAVAIL = 37,
        BASS_ERROR_FILEFORM = 41
    }

    [Flags]
    public enum BASSFlag
    {
    }

    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED = 0,
        BASS_ACTIVE_PLAYING = 1,
        BASS_ACTIVE_PAUSED = 3
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_VOL = 2
    }

    public enum BASSInit
    {
        BASS_DEFAULT = 0
    }

    public enum BASSConfig
    {
        BASS_CONFIG_BUFFER = 0,
        BASS_CONFIG_NET_PREBUF = 15
    }

    public enum BASSStreamFilePosition
    {
        BASS_FILEPOS_CURRENT = 0,
        BASS_FILEPOS_DOWNLOAD = 1,
        BASS_FILEPOS_END = 2,
        BASS_FILEPOS_WMA_BUFFER = 1000
    }

    public enum BASSChannelType
    {
        BASS_CTYPE_UNKNOWN = 0,
        BASS_CTYPE_STREAM_OGG = 0x10002,
        BASS_CTYPE_STREAM_MP1 = 0x10003,
        BASS_CTYPE_STREAM_MP2 = 0x10004,
        BASS_CTYPE_STREAM_MP3 = 0x10005,
        BASS_CTYPE_STREAM_AIFF = 0x10006,
        BASS_CTYPE_STREAM_WMA = 0x10300,
        BASS_CTYPE_STREAM_FLAC = 0x10900,
        BASS_CTYPE_STREAM_WAV = 0x40000
    }

    public delegate void DOWNLOADPROC(IntPtr buffer, int length, IntPtr user);

    public class BASS_DEVICEINFO
    {
        private readonly string name;

        internal BASS_DEVICEINFO(string name, bool isDefault, bool isInitialized)
        {
            this.name = name;
            IsDefault = isDefault;
            IsInitialized = isInitialized;
        }

        public bool IsDefault { get; private set; }
        public bool IsInitialized { get; private set; }

        public override string ToString()
        {
            return name;
        }
    }

    public class BASS_CHANNELINFO
    {
        public string filename;
        public int freq;
        public int chans;
        public BASSChannelType ctype;
    }

    public static class BassNet
    {
        /// <summary>The wrapper's registration; the stand-in shows no splash screen, so there is nothing to register.</summary>
        public static void Registration(string email, string key)
        {
        }
    }

    public static class Utils
    {
        public static bool Is64Bit
        {
            get { return Environment.Is64BitProcess; }
        }

        public static string BASSChannelTypeToString(BASSChannelType ctype)
        {
            return ctype.ToString().Replace("BASS_CTYPE_STREAM_", string.Empty).Replace("BASS_CTYPE_", string.Empty);
        }
    }

    public static class Bass
    {
        private const string DeviceName = "Default";

        private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private static int lastHandle;
        private static bool initialized;
        private static BASSError error;

        /// <summary>
        /// Bass.Net loads bass.dll from the given folder. This only reports whether that folder
        /// exists and loads nothing.
        /// </summary>
        public static bool LoadMe(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// No plugin is loaded, so every format rests on the file and tag checks below and on an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<int, string> BASS_PluginLoadDirectory(string dir)
        {
            return new Dictionary<int, string>();
        }

        /// <summary>
        /// The option and value are ignored and it always succeeds. Real BASS applies the setting.
        /// </summary>
        public static bool BASS_SetConfig(BASSConfig option, int value)
        {
            return Ok();
        }

        /// <summary>
        /// freq, flags and win are ignored. Real BASS treats device 0 as the no-sound device and -1
        /// as the default; here 0 and -1 both initialise the one default device.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            if (device != 0 && device != -1)
                return Fail(BASSError.BASS_ERROR_DEVICE);
            initialized = true;
            return Ok();
        }

        public static bool BASS_Free()
        {
            channels.Clear();
            initialized = false;
            return Ok();
        }

        public static bool BASS_GetInfo()
        {
            return initialized ? Ok() : Fail(BASSError.BASS_ERROR_INIT);
        }

        public static BASS_DEVICEINFO BASS_GetDeviceInfo(int device)
        {
            if (device != 0)
            {
                Fail(BASSError.BASS_ERROR_DEVICE);
                return null;
            }
            return new BASS_DEVICEINFO(DeviceName, true, initialized);
        }

        public static BASS_DEVICEINFO[] BASS_GetDeviceInfos()
        {
            return new[] { BASS_GetDeviceInfo(0) };
        }

        public static int BASS_GetDevice()
        {
            if (!initialized)
            {
                Fail(BASSError.BASS_ERROR_INIT);
                return -1;
            }
            return 0;
        }

        public static bool BASS_SetDevice(int device)
        {
            if (!initialized)
                return Fail(BASSError.BASS_ERROR_INIT);
            return device == 0 ? Ok() : Fail(BASSError.BASS_ERROR_DEVICE);
        }

        public static bool BASS_ChannelSetDevice(int handle, int device)
        {
            if (Get(handle) == null)
                return false;
            return device == 0 ? Ok() : Fail(BASSError.BASS_ERROR_DEVICE);
        }

        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            if (!initialized)
                return FailHandle(BASSError.BASS_ERROR_INIT);
            if (!File.Exists(file))
                return FailHandle(BASSError.BASS_ERROR_FILEFORM);
            return Add(new Channel(file, BassTags.BASS_TAG_GetFromFile(file, false, false)));
        }

        /// <summary>
        /// The offset, flags, proc and user arguments are ignored, so proc is never called, unlike
        /// BASS, which passes downloaded data to it. The URL is only probed with a five-second
        /// request, whose response is closed at once.
        /// </summary>
        public static int BASS_StreamCreateURL(string url, int offset, BASSFlag flags, DOWNLOADPROC proc, IntPtr user)
        {
            if (!initialized)
                return FailHandle(BASSError.BASS_ERROR_INIT);
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 5000;
                request.GetResponse().Close();
            }
            catch (Exception)
            {
                return FailHandle(BASSError.BASS_ERROR_FILEFORM);
            }
            return Add(new Channel(url, null) { Readable = true, IsUrl = true });
        }

        public static bool BASS_StreamFree(int handle)
        {
            return channels.Remove(handle) ? Ok() : Fail(BASSError.BASS_ERROR_HANDLE);
        }

        public static long BASS_StreamGetFilePosition(int handle, BASSStreamFilePosition mode)
        {
            Channel channel = Get(handle);
            if (channel == null || channel.IsUrl || mode == BASSStreamFilePosition.BASS_FILEPOS_WMA_BUFFER)
                return -1;
            long size = new FileInfo(channel.File).Length;
            return mode == BASSStreamFilePosition.BASS_FILEPOS_CURRENT && channel.Duration > 0 ? (long)(size * channel.Position / channel.Duration) : size;
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            Channel channel = Get(handle);
            return channel == null ? BASSActive.BASS_ACTIVE_STOPPED : channel.State;
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            Channel channel = Get(handle);
            if (channel == null)
                return false;
            if (!initialized)
                return Fail(BASSError.BASS_ERROR_INIT);
            if (!channel.Readable)
                return Fail(BASSError.BASS_ERROR_FILEFORM);
            channel.Play(restart);
            return Ok();
        }

        public static bool BASS_ChannelPause(int handle)
        {
            Channel channel = Get(handle);
            if (channel == null || channel.State != BASSActive.BASS_ACTIVE_PLAYING)
                return false;
            channel.Pause();
            return Ok();
        }

        /// <summary>
        /// Any attribute, not only volume, is stored as Volume with no range check, and it has no
        /// audible effect.
        /// </summary>
        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            Channel channel = Get(handle);
            if (channel == null)
                return false;
            channel.Volume = value;
            return Ok();
        }

        public static BASS_CHANNELINFO BASS_ChannelGetInfo(int handle)
        {
            Channel channel = Get(handle);
            if (channel == null)
                return null;
            Ok();
            BASS_CHANNELINFO info = channel.Info.channelinfo;
            return new BASS_CHANNELINFO { filename = channel.File, freq = info.freq, chans = info.chans, ctype = info.ctype };
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            Channel channel = Get(handle);
            return channel == null ? -1 : (long)(channel.Duration * channel.BytesPerSecond);
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            Channel channel = Get(handle);
            return channel == null ? -1 : (long)(channel.Position * channel.BytesPerSecond);
        }

        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            Channel channel = Get(handle);
            if (channel == null)
                return false;
            channel.Seek(seconds);
            return Ok();
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            Channel channel = Get(handle);
            return channel == null || pos < 0 ? -1 : (double)pos / channel.BytesPerSecond;
        }

        /// <summary>
        /// One static field serves all threads, so a call on another thread can overwrite the code
        /// before it is read.
        /// </summary>
        public static BASSError BASS_ErrorGetCode()
        {
            return error;
        }

        private static Channel Get(int handle)
        {
            Channel channel;
            if (channels.TryGetValue(handle, out channel))
                return channel;
            Fail(BASSError.BASS_ERROR_HANDLE);
            return null;
        }

        private static int Add(Channel channel)
        {
            channels[++lastHandle] = channel;
            Ok();
            return lastHandle;
        }

        private static bool Ok()
        {
            error = BASSError.BASS_OK;
            return true;
        }

        private static bool Fail(BASSError code)
        {
            error = code;
            return false;
        }

        private static int FailHandle(BASSError code)
        {
            error = code;
            return 0;
        }

        /// <summary>A stream: its file, what TagLibSharp read of it, and a position that moves with the clock while it plays.</summary>
        private sealed class Channel
        {
            public readonly string File;
            public readonly TAG_INFO Info;
            public bool Readable;
            public bool IsUrl;
            public float Volume = 1f;
            private BASSActive state;
            private double position;
            private DateTime playedAt;

            public Channel(string file, TAG_INFO info)
            {
                File = file;
                Readable = info != null;
                Info = info ?? new TAG_INFO { channelinfo = new BASS_CHANNELINFO { freq = 44100, chans = 2 } };
            }

            public double Duration
            {
                get { return Info.duration; }
            }

            public double BytesPerSecond
            {
                get { return Math.Max(1, Info.channelinfo.freq * Info.channelinfo.chans * 2); }
            }

            public double Position
            {
                get
                {
                    double now = state == BASSActive.BASS_ACTIVE_PLAYING ? position + (DateTime.Now - playedAt).TotalSeconds : position;
                    return IsUrl ? now : Math.Min(now, Duration);
                }
            }

            public BASSActive State
            {
                get
                {
                    if (state == BASSActive.BASS_ACTIVE_PLAYING && !IsUrl && Position >= Duration)
                    {
                        position = Duration;
                        state = BASSActive.BASS_ACTIVE_STOPPED;
                    }
                    return state;
                }
            }

            public void Play(bool restart)
            {
                position = restart ? 0 : Position;
                playedAt = DateTime.Now;
                state = BASSActive.BASS_ACTIVE_PLAYING;
            }

            public void Pause()
            {
                position = Position;
                state = BASSActive.BASS_ACTIVE_PAUSED;
            }

            public void Seek(double seconds)
            {
                position = Math.Max(0, IsUrl ? seconds : Math.Min(seconds, Duration));
                playedAt = DateTime.Now;
            }
        }
    }
}
