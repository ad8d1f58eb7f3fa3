// Plain stand-in for the BASS add-ons (tags and WMA) of Bass.Net; see Bass.cs. Tags and audio properties are
// read with TagLibSharp.
using System;
using System.IO;

namespace Un4seen.Bass.AddOn.Tags
{
    public class TAG_INFO
    {
        public int bitrate;
        public BASS_CHANNELINFO channelinfo;
        public double duration;
    }

    public static class BassTags
    {
        /// <summary>The audio properties of a file, or null when it is not audio that TagLibSharp can read.</summary>
        public static TAG_INFO BASS_TAG_GetFromFile(string file, bool setDefaultTitle, bool prescan)
        {
            try
            {
                using (TagLib.File media = TagLib.File.Create(file))
                {
                    TagLib.Properties properties = media.Properties;
                    if (properties == null || properties.AudioSampleRate == 0)
                        return null;
                    BASSChannelType ctype;
                    Enum.TryParse("BASS_CTYPE_STREAM_" + Path.GetExtension(file).TrimStart('.').ToUpperInvariant(), out ctype);
                    return new TAG_INFO
                    {
                        bitrate = properties.AudioBitrate,
                        duration = properties.Duration.TotalSeconds,
                        channelinfo = new BASS_CHANNELINFO { filename = file, freq = properties.AudioSampleRate, chans = properties.AudioChannels, ctype = ctype }
                    };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

namespace Un4seen.Bass.AddOn.Wma
{
    public static class BassWma
    {
        /// <summary>
        /// This stub hands the file to the plain stream call, unlike the BASS WMA add-on, which
        /// decodes WMA itself.
        /// </summary>
        public static int BASS_WMA_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            return Bass.BASS_StreamCreateFile(file, offset, length, flags);
        }
    }
}
