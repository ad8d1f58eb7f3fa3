/*
 * Parses a timed lyrics file into a list of entries with start and end times in seconds, and
 * answers which entry is showing at a playback time. LoadLyricsToFile finds the file beside a
 * media file and calls LoadLyrics. LoadLyrics parses the rows and then runs CalculateEndTimes.
 * GetLyricDataToTime reads the list through a cursor that the caller keeps between calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace QPlayer
{
    public class Lyrics
    {
        private const double MAX_SHOWING_TIME = 8.0;

        private ArrayList lyricData;
        /// <summary>
        /// Seconds added to every row parsed after a #V line, e.g. #V25 gives 2.5.
        /// </summary>
        public double delay;

        public Lyrics()
        {
            lyricData = new ArrayList();
        }

        public bool LoadLyricsToFile(string mediaFile)
        {
            string mediaFolder = Path.GetDirectoryName(mediaFile);
            string mediaFileWithoutEx = Path.GetFileNameWithoutExtension(mediaFile);

            // Uses the same folder and base name as the media file, e.g. song.mp3 gives song.qlr.
            string lyricFile = Path.Combine(mediaFolder, mediaFileWithoutEx + ".qlr");

            if (File.Exists(lyricFile))
            {
                LoadLyrics(lyricFile);
                return true;
            }
            return false;
        }

        public void LoadLyrics(string path)
        {
            delay = 0;
            lyricData.Clear();

            // Counts every line, including skipped ; comment lines and blank lines, so error
            // messages match the file.
            int lineNumber = 0;
            using (StreamReader reader = new StreamReader(path, Encoding.UTF8, true))
            {
                while (reader.Peek() > -1)
                {
                    lineNumber++;
                    string row = reader.ReadLine();
                    if (!row.StartsWith(";") && row.Trim().Length > 0)
                    {
                        if (row.StartsWith("#V"))
                        {
                            string microseconds = row.Substring(2);
                            if (!double.TryParse(microseconds, out delay))
                            {
                                delay = 0;
                            }
                            else
                            {
                                delay /= 10;
                            }

                        }
                        else
                        {
                            try
                            {
                                double dmillisec = 0;
                                string lyricRow = string.Empty;

                                int check = 0;
                                // Five leading digits mean four digits of seconds then a tenths
                                // digit, e.g. 01235Hi gives 123.5 plus delay, with text Hi.
                                if (int.TryParse(row.Substring(0, 5), out check))
                                {
                                    int seconds = Convert.ToInt32(row.Substring(0, 4));
                                    int microsec = Convert.ToInt32(row.Substring(4, 1));

                                    dmillisec = seconds + (microsec / 10.0) + delay;
                                    lyricRow = row.Substring("00000".Length);
                                }
                                else
                                {
                                    // Otherwise the row is read as mm?ss?t with the separator
                                    // characters ignored, e.g. 01:23.4Hi gives 83.4 plus delay.
                                    int mins = Convert.ToInt32(row.Substring(0, 2));

                                    int seconds = Convert.ToInt32(row.Substring(3, 2));
                                    int microsec = Convert.ToInt32(row.Substring(6, 1));

                                    dmillisec = mins * 60 + seconds + (microsec / 10.0) + delay;
                                    lyricRow = row.Substring("00:00:0".Length);
                                }

                                lyricData.Add(new LyricData(dmillisec, lyricRow.Replace("#P", string.Empty)));
                            }
                            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException)
                            {

                                // Short rows or non-numeric time fields become a FormatException
                                // naming the row and line; entries added before it stay in the
                                // list.
                                throw new FormatException("Invalid lyric row:" + row + " at line: " + lineNumber);
                            }
                        }

                    }
                }
            }

            CalculateEndTimes();
        }

        private void CalculateEndTimes()
        {
            double sTime = double.MaxValue;
            double eTime = double.MaxValue;

            // Walks backwards so each entry ends at the earlier of its start plus 8 and the next
            // entry's start. E.g. starts 10 and 12 end the first at 12, and starts 10 and 30 end
            // it at 18; rows are taken in file order.
            for (int i = lyricData.Count - 1; i >= 0; i--)
            {
                LyricData ld = (LyricData)lyricData[i];

                sTime = ld.lyricTime + MAX_SHOWING_TIME;

                ld.lyricEndTime = (eTime > sTime ? sTime : eTime);

                eTime = ld.lyricTime;
            }
        }


        /// <summary>
        /// Scans forward from position: it returns null if time is before the current entry, skips
        /// entries that have ended, and on a hit stores the index in position. Running past the end
        /// sets position to Count, so seeking backwards needs the caller to reset position.
        /// </summary>
        public LyricData GetLyricDataToTime(double time, ref int position)
        {
            for (int i = position; i < lyricData.Count; i++)
            {
                LyricData ld = (LyricData)lyricData[i];

                if (time < ld.lyricTime)
                {
                    return null;
                }

                if (time >= ld.lyricTime && time < ld.lyricEndTime)
                {
                    position = i;
                    return ld;
                }
            }
            position = lyricData.Count;

            return null;
        }

        public class LyricData
        {
            public double lyricTime;
            public double lyricEndTime;
            public string lyricData;

            public LyricData(double time, string data)
            {
                lyricTime = time;
                lyricData = data;
            }
        }
    }
}
