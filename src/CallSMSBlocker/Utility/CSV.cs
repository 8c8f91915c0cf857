using System;
using System.Collections.Generic;
using System.Collections;

namespace CallSMSBlocker.Utility
{
  public class CSV
  {
    // build a row CSV formatted
    private static string QuoteString(Object inString)
    {
      // look for delimiter or quote in the string
      if (inString.ToString().IndexOf(' ') > -1 ||
        inString.ToString().IndexOf(',') > -1 ||
        inString.ToString().IndexOf('"') > -1)
      {
        // found it, so wrap it in quotes, doubling the quotes it holds
        return "\"" + inString.ToString().Replace("\"", "\"\"") + "\"";
      }
      else
      {
        // didn't find a delimiter so just 
        // return string "as is"
        return inString.ToString();
      }
    }

    // delimit the values
    public static string BuildRow(object[] values)
    {
      // Null entries become empty fields, so {1, null, "a b"} gives 1,,"a b".
      string returnValue = "";

      foreach (object s in values)
      {
        if (s != null)
        {
          returnValue += QuoteString(s);
        }
        returnValue += ",";
      }
      // Drops the trailing comma; an empty array leaves "" and this would throw.
      returnValue = returnValue.Remove(returnValue.Length - 1, 1);
      return returnValue;
    }

    // split a row into fields - based on comma delimiter
    public static string[] SplitRow(string row)
    {
      // Splits on every comma first, then rejoins pieces that belong to one quoted field.
      string[] rows = row.Split(',');
      ArrayList returnValue = new ArrayList();

      // used for multi-entry processing
      bool runningString = false;
      string runString = "";

      // look for quote bounded variables...
      for (int i = 0; i < rows.Length; i++)
      {
        // A piece ends its quoted field when it ends in an odd number of quotes, since quotes
        // inside the field are doubled; a lone '"' only opens one.
        if (!runningString && rows[i].StartsWith("\""))
        {
          if (ClosesQuote(rows[i].Substring(1)))
          {
            // single entry string
            returnValue.Add(rows[i].Substring(1, rows[i].Length - 2).Replace("\"\"", "\""));
          }
          else
          {
            // start of a multi-entry string
            runString = rows[i].Substring(1);
            runningString = true;
          }
        }
        else if (runningString)
        {
          if (ClosesQuote(rows[i]))
          {
            // The comma removed by Split is restored between joined pieces, so "a,b" comes back
            // whole.
            returnValue.Add((runString + "," +
              rows[i].Substring(0, rows[i].Length - 1)).Replace("\"\"", "\""));
            runningString = false;
          }
          else
          {
            runString += "," + rows[i];
          }
        }
        else
        {
          returnValue.Add(rows[i]);
        }
      }

      // An unterminated quoted field at the end is dropped.
      return (string[])returnValue.ToArray(typeof(string));
    }

    private static bool ClosesQuote(string piece)
    {
      int quotes = piece.Length - piece.TrimEnd(new char[] {'"'}).Length;
      return quotes % 2 == 1;
    }
  }
}
