/*
 * Describes one rename operation: which transformation to apply, up to two strings it needs, and
 * the text shown for it. ToolsBL.DoTaskOperation reads Type to choose the transformation. For the
 * two replace operations it uses StringValue1 as the text to find and StringValue2 as its
 * replacement; other types ignore both strings.
 */
using System;

namespace mFastRen
{
    public class ListBoxOperationRow
    {
        public enum OperationItemType
        {
            Replace                     = 0,
            ReplaceCaseSensitive        = 1,
            ReplaceUnderscoresWithSpaces= 2,
            Trim                        = 3,
            LowerCase                   = 4,
            UpperCase                   = 5,
            ProperCase                  = 6,
            FixMp3Naming                = 7,
            RemoveDoubleSpaces          = 8,
            RemoveSpecialChars          = 9,
            
        }


        public OperationItemType Type;
        public string StringValue1;
        public string StringValue2;

        public ListBoxOperationRow(OperationItemType type)
        {
            Type = type;
        }

        public override string ToString()
        {
            switch (Type)
            { 
                case OperationItemType.Replace:
                    // Shows just "Replace" only when both strings are null or empty; if either one
                    // is set, both are shown quoted, e.g. Replace 'a' -> 'b'.
                    if (!string.IsNullOrEmpty(StringValue1) || !string.IsNullOrEmpty(StringValue2))
                        return String.Format("Replace '{0}' -> '{1}'", StringValue1, StringValue2);
                    return "Replace";
                case OperationItemType.ReplaceCaseSensitive:
                    // Unlike Replace, this case always shows the quoted pair, even when both
                    // strings are empty.
                    return String.Format("Replace (cs)'{0}' -> '{1}'", StringValue1, StringValue2);
                case OperationItemType.ReplaceUnderscoresWithSpaces:
                    return "Replace '_' -> ' '";
                case OperationItemType.RemoveSpecialChars:
                    return "Remove Special Chars like '#%=!^~£'.";
                case OperationItemType.Trim:
                    return "Trim leading and ending spaces ' data ' -> 'data'.";
                case OperationItemType.UpperCase:
                    return "Change case 'data' -> 'DATA'.";
                case OperationItemType.LowerCase:
                    return "Change case 'DATA' -> 'data'.";
                case OperationItemType.ProperCase:
                    return "Change case 'TEST data' -> 'Test Data'.";
                case OperationItemType.RemoveDoubleSpaces:
                    return "Remove double spaces '  ' -> ' '";
                case OperationItemType.FixMp3Naming:
                    return "Try to fix mp3 naming like '(01)-Track' -> '01 - Track'.";
                default:
                    // Every named member has its own case, so this branch only runs for a value
                    // cast from an integer outside 0 to 9, which prints as that number.
                    return Type.ToString();
                
            }

        }


    }
}
