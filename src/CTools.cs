/*
 * Splits strings on one-character delimiters and tests whether a double holds a whole number.
 */
using System;
using System.Collections.Generic;

namespace Velnera {
  static class CTools {
    public static List<String> Split(String str, List<String> Delims) {
      List<string> parsedStr = new List<string>();
      int Last = 0;
      for (int i = 0; i < str.Length; i++) {
        if (Delims.Contains(str.Substring(i, 1))) {
          // Empty pieces are skipped: "a,,b" split on "," gives "a" and "b".
          if (i > Last) 
            parsedStr.Add(str.Substring(Last, i - Last));
          Last = i + 1;
        }
      }
      if (Last < str.Length) 
        parsedStr.Add(str.Substring(Last, str.Length - Last));
      return parsedStr;
    }
    public static Int32? IsInt(this Double d) {
      Double Rounded = Math.Round(d);
      // Double.Epsilon is the smallest positive double, so only exact whole values pass.
      if (Math.Abs(d - Rounded) <= Double.Epsilon) {
        return (Int32)Rounded;
      }
      else return null;
    }
  }
}
