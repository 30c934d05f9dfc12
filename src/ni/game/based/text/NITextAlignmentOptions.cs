/*
 * Wraps TextMeshPro's TextAlignmentOptions with nine shared instances and a list of names for
 * choosing among them. The names in that list use "Middle" where TextMeshPro uses "Midline", and
 * fromString translates them before parsing.
 */
using System;

namespace ni.game.based.text
{
    public class NITextAlignmentOptions
    {
        private static NITextAlignmentOptions left = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.Left);
        private static NITextAlignmentOptions justified = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.Justified);
        private static NITextAlignmentOptions bottom = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.Bottom);
        private static NITextAlignmentOptions top = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.Top);
        private static NITextAlignmentOptions topLeft = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.TopLeft);
        private static NITextAlignmentOptions right = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.Right);
        private static NITextAlignmentOptions center = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.Center);
        private static NITextAlignmentOptions middleJustified = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.MidlineJustified);
        private static NITextAlignmentOptions middleLeft = new NITextAlignmentOptions(TMPro.TextAlignmentOptions.MidlineLeft);

        private TMPro.TextAlignmentOptions myValue;

        private NITextAlignmentOptions(TMPro.TextAlignmentOptions value)
        {
            myValue = value;
        }

        public static string[] getAlignments()
        {
            // Returns a fresh array on each call, in the same order as the static fields. These
            // strings are what fromString accepts.
            return new[]
            {
                "Left", "Justified", "Bottom", "Top", "TopLeft", "Right", "Center", "MiddleJustified", "MiddleLeft"
            };
        }

        public override string ToString()
        {
            // Returns the TextMeshPro name, for example "MidlineLeft" for MiddleLeft. fromString
            // also accepts that name, since it contains no "Middle".
            return myValue.ToString();
        }

        public static NITextAlignmentOptions Left
        {
            get { return left; }
        }

        public static NITextAlignmentOptions Justified
        {
            get { return justified; }
        }

        public static NITextAlignmentOptions MiddleJustified
        {
            get { return middleJustified; }
        }

        public static NITextAlignmentOptions MiddleLeft
        {
            get { return middleLeft; }
        }
        

        public static NITextAlignmentOptions Bottom
        {
            get { return bottom; }
        }

        public static NITextAlignmentOptions Top
        {
            get { return top; }
        }

        public static NITextAlignmentOptions TopLeft
        {
            get { return topLeft; }
        }

        public static NITextAlignmentOptions Right
        {
            get { return right; }
        }

        public static NITextAlignmentOptions Center
        {
            get { return center; }
        }

        public static NITextAlignmentOptions fromString(string alignment)
        {
            // Replaces "Middle" with "Midline", so "MiddleJustified" parses as MidlineJustified.
            // Enum.Parse here is case-sensitive and throws for unknown names, and a null string
            // throws on Replace. The result is a new instance, not one of the shared ones, and
            // there is no Equals override, so compare Value rather than references.
            alignment = alignment.Replace("Middle", "Midline");
            return new NITextAlignmentOptions((TMPro.TextAlignmentOptions) Enum.Parse(typeof(TMPro.TextAlignmentOptions), alignment));
        }

        public TMPro.TextAlignmentOptions Value
        {
            get { return myValue; }
        }
    }
}
