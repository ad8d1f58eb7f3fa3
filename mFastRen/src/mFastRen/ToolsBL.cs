/*
 * Holds the string logic behind renaming. DoTaskOperation applies one ListBoxOperationRow to a
 * single name by dispatching on its Type, either to string methods or to private helpers such as
 * ReplaceString, ProperCase and FixMp3Naming. FixMp3Naming chains RemoveNumberBarricades,
 * FixSongNumber and FixLineSpaces, in that order, to turn forms like '(01)-Track' into '01 -
 * Track'. FindMostCommonWords and the GetSimilarFileName methods look for text shared between file
 * names after RemoveSongNumber strips leading track numbers. All methods are static and share no
 * state; the GetSimilar methods also read file lists from a directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace mFastRen
{
    public class ToolsBL
    {
        /// <summary>
        /// Returns the transformed line; a type with no case returns the line unchanged. Replace
        /// goes through ReplaceString and ignores case. ReplaceCaseSensitive uses string.Replace,
        /// which throws on an empty search string, hence the IsNullOrEmpty guard.
        /// </summary>
        public static string DoTaskOperation(ListBoxOperationRow item, string line)
        {
            switch (item.Type)
            {
                case ListBoxOperationRow.OperationItemType.Replace:
                    return ReplaceString(line, item.StringValue1, item.StringValue2);
                case ListBoxOperationRow.OperationItemType.ReplaceCaseSensitive:
                    return string.IsNullOrEmpty(item.StringValue1) ? line : line.Replace(item.StringValue1, item.StringValue2);
                case ListBoxOperationRow.OperationItemType.ReplaceUnderscoresWithSpaces:
                    return line.Replace("_", " ");
                case ListBoxOperationRow.OperationItemType.Trim:
                    return line.Trim();
                case ListBoxOperationRow.OperationItemType.UpperCase:
                    // ToUpper and ToLower apply the current culture's casing rules.
                    return line.ToUpper();
                case ListBoxOperationRow.OperationItemType.LowerCase:
                    return line.ToLower();
                case ListBoxOperationRow.OperationItemType.ProperCase:
                    return ProperCase(line);
                case ListBoxOperationRow.OperationItemType.FixMp3Naming:
                    return FixMp3Naming(line);
                case ListBoxOperationRow.OperationItemType.RemoveDoubleSpaces:
                    return RemoveDoubleSpaces(line);
                case ListBoxOperationRow.OperationItemType.RemoveSpecialChars:
                    return RemoveSpecialChars(line);
                    

                default:
                    return line;
            }
        }

        /// <summary>
        /// Looks only at the first two names. It returns nothing for fewer than two names or for a
        /// name under three characters without its extension. If the two stripped names are equal
        /// it returns that name; otherwise it returns each run of more than three characters that
        /// is equal at the same positions in both. Example: '01 - Artist - Song' and '02 - Artist -
        /// Other' become ' Artist - Song' and ' Artist - Other'; the first ten characters match, so
        /// ' Artist - ' is returned.
        /// </summary>
        public static string[] FindMostCommonWords(string[] filenames)
        {
            if (filenames.Length < 2)
                return new string[0];

            string file1 = Path.GetFileNameWithoutExtension(filenames[0]);
            string file2 = Path.GetFileNameWithoutExtension(filenames[1]);
            // This check also keeps RemoveSongNumber within bounds, since it can inspect up to the
            // third character.
            if (file1.Length < 3 || file2.Length < 3)
                return new string[0];

            file1 = RemoveSongNumber(file1);
            file2 = RemoveSongNumber(file2);
            
            List<string> wordList = new List<string>();
            if (file1 == file2)
            {
                wordList.Add(file1);
                return wordList.ToArray();
            }

            
            // Comparison stops at the end of the shorter name.
            int maxIndex = file1.Length > file2.Length ? file2.Length : file1.Length;
            int length = 0;
            for (int i = 0; i < maxIndex; i++)
            {
                if (file1[i] == file2[i])
                {
                    length++;
                    continue;
                }
                
                // A run ends at the first mismatch and started length characters before i.
                if (length > 3)
                {
                    wordList.Add(file1.Substring(i - length, length));
                }
                length = 0;

            }
            // A run still open when the loop ends reaches the last compared index, so it starts at
            // maxIndex - length.
            if (length > 3)
            {
                wordList.Add(file1.Substring(maxIndex - length, length));
            }

            return wordList.ToArray();
        }


        /// <summary>
        /// Names shorter than three characters are returned unchanged. Example: '(1)Track' becomes
        /// '1Track', then '01 - Track'. The loop below finds ' - ' after the first two characters
        /// and turns it into one dash, giving '01-Track', which FixLineSpaces turns back into '01 -
        /// Track'.
        /// </summary>
        private static string FixMp3Naming(string file)
        {
            
            if (file.Length < 3) 
                return file;

            // '(01)data' --> '01 - data';
            file = RemoveNumberBarricades(file);

          
            file =  FixSongNumber(file);

            //'01 -data' --> '01 - data'
            char[] endChars = new char[] {'.', '-', ' ', ',', ')', ']', '}', '_'};
            // Starts after the first two characters, which are kept whatever they contain; the run
            // of listed separator characters right after them becomes a single dash.
            int i = 2;
            for (; i < file.Length && file.Substring(i, 1).IndexOfAny(endChars) > -1; i++)
            { }
            if (i > 2)
            {
                file = file.Substring(0, 2) + "-" + file.Substring(i);
            }

            return  FixLineSpaces(file);
        }

        /// <summary>
        /// Trims the name, then removes an opening bracket at the start and a closing bracket at
        /// position 2 or 3 when they enclose one or two characters. Example: '[12] data' -&gt; '12
        /// data'.
        /// </summary>
        private static string RemoveNumberBarricades(string file)
        {
            //trim
            file = file.Trim();
            char[] startBarricades = new char[] { '[', '{', '(' };
            char[] endBarricades = new char[] { ']', '}', ')' };

            //  '(1) data' -> '1 data'
            if (file.Length < 2) 
                return file;
            if (file.Substring(0, 1).IndexOfAny(startBarricades) > -1)
            {
                if (file.Length > 2 && file.Substring(2, 1).IndexOfAny(endBarricades) > -1)
                {
                    file = file.Length > 2 ? file.Substring(1, 1) + file.Substring(3) : file.Substring(1, 1);
                }
                else if (file.Length > 3 && file.Substring(3, 1).IndexOfAny(endBarricades) > -1)
                {
                    file = file.Length > 3 ? file.Substring(1, 2) + file.Substring(4) : file.Substring(1, 2);
                }
            }
            return file;
        }

        /// <summary>
        /// Repeats until no pair is left, because one Replace pass turns four spaces into two
        /// rather than one.
        /// </summary>
        private static string RemoveDoubleSpaces(string line)
        {
            //remove double spaces
            while (line.IndexOf("  ") > -1)
                line = line.Replace("  ", " ");

            return line;
        }

        /// <summary>
        /// Deletes a fixed set of symbols, but turns the acute accent into an apostrophe instead of
        /// removing it.
        /// </summary>
        private static string RemoveSpecialChars(string line)
        {
            line = line.Replace("#", "");
            line = line.Replace("%", "");
            line = line.Replace("=", "");
            line = line.Replace("!", "");
            line = line.Replace("^", "");
            line = line.Replace("~", "");
            line = line.Replace("´", "'");
            line = line.Replace("£", "");
            return line;
        }

        /// <summary>
        /// Normalizes dashes: strips spaces on either side, collapses runs of dashes, puts exactly
        /// one space on each side, then removes leading spaces and dashes. Example: '01 -- data'
        /// -&gt; '01 --data' -&gt; '01--data' -&gt; '01-data' -&gt; '01 - data'. A trailing dash
        /// keeps its trailing space, so 'data-' becomes 'data - '.
        /// </summary>
        private static string FixLineSpaces(string file)
        {
            //remove spaces after dashes
            while (file.IndexOf("- ") > -1)
                file = file.Replace("- ", "-");

            //remove spaces before dashes
            while (file.IndexOf(" -") > -1)
                file = file.Replace(" -", "-");

            //replace multipledashes -> 'data------5'.
            while (file.IndexOf("--") > -1)
                file = file.Replace("--", "-");

            //add spaces
            file = file.Replace("-", " - ");

            //remove leading spaces and dashes
            while (file.StartsWith(" ") || file.StartsWith("-"))
               file = file.Substring(1);

            return file;
         }
        
        /// <summary>
        /// Letters and apostrophes continue a word, and any other character starts a new one; the
        /// first letter of each word is upper-cased and the rest lower-cased. Example: 'TEST data'
        /// -&gt; 'Test Data', and because the apostrophe does not break the word, 'IT'S' -&gt;
        /// 'It's'. Each change swaps one character for one, so the length and i stay valid.
        /// </summary>
        private static string ProperCase(string line)
         {
             bool setUpper = true;
             for (int i = 0; i < line.Length; i++)
             {
                 if (!Char.IsLetter(line, i) && line.Substring(i, 1) != "'")
                 {
                     setUpper = true;
                 }
                 else
                 {
                     char curChar = Convert.ToChar(line.Substring(i, 1));
                     if (setUpper)
                     {
                         line = line.Substring(0, i) + Char.ToUpper(curChar) + line.Substring(i + 1);
                         setUpper = false;
                     }
                     else
                     {
                         line = line.Substring(0, i) + Char.ToLower(curChar) + line.Substring(i + 1);
                     }
                 }
             }
            return line;
         }


        /// <summary>
        /// Replaces every occurrence of oldValue, ignoring case. Each match is first swapped for a
        /// marker, and only at the end is the marker replaced with newValue, so newValue is never
        /// searched again; replacing 'a' with 'A' directly would keep matching its own output. A
        /// null or empty oldValue returns str unchanged.
        /// </summary>
        private static string ReplaceString(string str, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(oldValue))
                return str;

            //remove case sensitive
            oldValue = oldValue.ToLower();
            int index = str.ToLower().IndexOf(oldValue);
            while (index > -1)
            {
                
                if (index > 0)
                    str = str.Substring(0, index) + "■■■■" + str.Substring(index + oldValue.Length);
                else
                    str = "■■■■" + str.Substring(index + oldValue.Length);

                index = str.ToLower().IndexOf(oldValue);
            }

            return str.Replace("■■■■", newValue);

        }

        /// <summary>
        /// Looks for a common starting text among all names in path that match searchPattern, after
        /// lower-casing them and removing track numbers. Every pair of files is compared, including
        /// each file with itself, which never yields a difference. A pair's prefix is kept only if
        /// the pair shares at least four leading characters and the prefix is shorter than the one
        /// found so far. While fileName1 extends past i, the prefix must also end in a space, dash
        /// or dot. Example: 'abc - one' and 'abc - two' first differ at i = 7, character 5 is a
        /// space, so 'abc - ' is taken.
        /// </summary>
        private static string GetSimilarFileNamePartAfterSongNumber(string path, string searchPattern)
        {
            string similarString = string.Empty;

            foreach (string fileNameFull in Directory.GetFiles(path, searchPattern))
            {
                string fileName1 = Path.GetFileName(fileNameFull).ToLower();
                fileName1 = RemoveSongNumber(fileName1);
                foreach (string fileNameFull2 in Directory.GetFiles(path, searchPattern))
                {
                    
                    string fileName2 = Path.GetFileName(fileNameFull2).ToLower();
                    fileName2 = RemoveSongNumber(fileName2);
                    int maxLoop = (fileName2.Length < fileName1.Length) ? fileName2.Length : fileName1.Length;
                    for (int i = 0; i < maxLoop +1; i++)
                    {
                        if (fileName1.Substring(0, i) != fileName2.Substring(0, i))
                        {
                            if (i <= 4 || (similarString.Length <= i && similarString != ""))
                                break;

                            if (fileName1.Length > i)
                            {
                                string ending = fileName1.Substring(i - 2, 1);
                                if (ending != " " && ending != "-" && ending != ".")
                                    break;

                                similarString = fileName1.Substring(0, i -1);
                                break;
                            }
                            similarString = fileName1.Substring(0, i -1);
                            break;
                        }
                    }
                }
            }


            // A result of 'the', 'on' or 'no', once trimmed, counts as no match.
            switch (similarString.Trim())
            { 
                case "the":
                    return string.Empty;
                case "on":
                    return string.Empty;
                case "no":
                    return string.Empty;
            
            }

            // The prefix must be longer than two characters and appear, ignoring case, anywhere in
            // the names of more than two files, extensions included.
            if (similarString != "" && similarString.Length > 2)
            {
                int fileCount = 0;
                foreach (string fileNameFull in Directory.GetFiles(path, searchPattern))
                {
                    if (Path.GetFileName(fileNameFull).ToLower().IndexOf(similarString.ToLower()) > -1)
                        fileCount++;

                }
                if (fileCount > 2)
                {
                    return similarString; 

                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Runs the same pairwise search as the prefix method, but on the ends of names without
        /// their extension and without removing track numbers. A suffix is kept only if fileName1
        /// has more than two characters before the differing position and the suffix is shorter
        /// than the one found so far. It must also start with a space, dash or dot, and the final
        /// result must be at least three characters long. Example: 'track one - live' and 'song two
        /// - live' first differ eight characters from the end, so ' - live' is taken.
        /// </summary>
        private static string GetSimilarFileNameEndingPart(string path, string searchPattern)
        {
            string similarString = string.Empty;

            foreach (string fileNameFull in Directory.GetFiles(path, searchPattern))
            {
                string fileName1 = Path.GetFileNameWithoutExtension(fileNameFull).ToLower();

                foreach (string fileNameFull2 in Directory.GetFiles(path, searchPattern))
                {
                    string fileName2 = Path.GetFileNameWithoutExtension(fileNameFull2).ToLower();
                    int maxLoop = (fileName2.Length < fileName1.Length) ? fileName2.Length : fileName1.Length;
                    for (int i = 0; i < maxLoop; i++)
                    {
                        
                        if (fileName1.Substring(fileName1.Length - i, i) != fileName2.Substring(fileName2.Length - i, i))
                        {
                            if (fileName1.Length - i <= 2 || (similarString.Length <= i && similarString != ""))
                                break;

                            if (i - 1 > 0)
                            {
                                string ending = fileName1.Substring(fileName1.Length - i +1, 1);
                                if (ending != " " && ending != "-" && ending != ".")
                                    break;

                                similarString = fileName1.Substring(fileName1.Length - i +1, i -1);
                                break;
                            }
                            similarString = fileName1.Substring(fileName1.Length - i +1, i -1);
                            break;
                        }
                    }
                }
            }



            if (similarString.Length < 3)
                return string.Empty;


            return similarString;
        }

        /// <summary>
        /// Puts a leading number of one to three digits into the form 'N - ', and gives a single
        /// digit a leading zero. When the number is followed by ' -' or '. ' (after two digits also
        /// ' - '), those next two characters are dropped before ' - ' is inserted. Example: '5.
        /// Song' -&gt; '05 - Song'. Any extra spaces or dashes left over are merged later by
        /// FixLineSpaces.
        /// </summary>
        private static string FixSongNumber(string file)
        {
            
            //01 - data
            if (char.IsNumber(file, 0) && char.IsNumber(file, 1) && char.IsNumber(file, 2))
                file = file.Substring(3).StartsWith(" -", StringComparison.Ordinal) || file.Substring(3).StartsWith(". ", StringComparison.Ordinal) ? file.Substring(0, 3) + " - " + file.Substring(5) : file.Substring(0, 3) + " - " + file.Substring(3);
            else if (char.IsNumber(file, 0) && char.IsNumber(file, 1))
                file = file.Substring(2).StartsWith(" - ", StringComparison.Ordinal) || file.Substring(2).StartsWith(" -", StringComparison.Ordinal) || file.Substring(2).StartsWith(". ", StringComparison.Ordinal) ? file.Substring(0, 2) + " - " + file.Substring(4) : file.Substring(0, 2) + " - " + file.Substring(2);
            else if (char.IsNumber(file, 0))
                file = file.Substring(1).StartsWith(" -", StringComparison.Ordinal) || file.Substring(1).StartsWith(". ", StringComparison.Ordinal) ? "0" + file.Substring(0, 1) +  " - " + file.Substring(3) : "0" + file.Substring(0, 1) +  " - "+ file.Substring(1);

            return file;

            
           
        }

        /// <summary>
        /// Returns the leading one to three digits only when the character after them is
        /// punctuation or a separator such as a space, trying three digits first. Example: '07
        /// Song' -&gt; '07', while '07Song' -&gt; ''.
        /// </summary>
        private static string GetSongNumber(string file)
        {
            if (char.IsNumber(file, 0) && char.IsNumber(file, 1) && char.IsNumber(file, 2))
            {
                if (char.IsPunctuation(file, 3) || char.IsSeparator(file, 3))
                    return file.Substring(0, 3);
            }
            
            if (char.IsNumber(file, 0) && char.IsNumber(file, 1))
            {
                if (char.IsPunctuation(file, 2) || char.IsSeparator(file, 2))
                    return file.Substring(0, 2);
            }

            if (char.IsNumber(file, 0) )
            {
                if (char.IsPunctuation(file, 1) || char.IsSeparator(file, 1))
                    return file.Substring(0, 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Removes a leading number of one to three digits, plus the two characters after it when
        /// they form one of the same patterns FixSongNumber recognizes. Example: '05. Song' -&gt;
        /// 'Song', while '01 - Song' -&gt; ' Song' because only ' -' is removed.
        /// </summary>
        private static string RemoveSongNumber(string file)
        {
            if (char.IsNumber(file, 0) && char.IsNumber(file, 1) && char.IsNumber(file, 2))
                file = file.Substring(3).StartsWith(" -", StringComparison.Ordinal) || file.Substring(3).StartsWith(". ", StringComparison.Ordinal) ? file.Substring(5) : file.Substring(3);
            else if (char.IsNumber(file, 0) && char.IsNumber(file, 1))
                file = file.Substring(2).StartsWith(" - ", StringComparison.Ordinal) || file.Substring(2).StartsWith(" -", StringComparison.Ordinal) || file.Substring(2).StartsWith(". ", StringComparison.Ordinal) ? file.Substring(4) : file.Substring(2);
            else if (char.IsNumber(file, 0))
                file = file.Substring(1).StartsWith(" -", StringComparison.Ordinal) || file.Substring(1).StartsWith(". ", StringComparison.Ordinal) ? file.Substring(3) : file.Substring(1);

            return file;
        }
    }
}
