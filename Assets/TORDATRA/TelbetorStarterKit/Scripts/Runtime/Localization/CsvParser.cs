using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Reads the localization CSV: a header row (id, then one language code per column), then one row per string id.
    /// Fields may be quoted ("a, b", doubled quotes "" and line breaks inside quotes).
    /// </summary>
    public static class CsvParser
    {
        /// <summary>
        /// Fills output with the strings of the column whose header is languageCode, by id.
        /// </summary>
        /// <param name="clearOutput">Start from a new dictionary of the given capacity (drops the strings of the previous language)</param>
        public static void ParseLocalizationCSV(string csvText, string languageCode, ref Dictionary<int, string> output, bool clearOutput, int capacity)
        {
            if (clearOutput || output == null)
            {
                output = new Dictionary<int, string>(capacity);
            }

            List<List<string>> rows = ParseRows(csvText);
            if (rows.Count == 0)
            {
                return;
            }

            // Column 0 holds the ids, so a header match at index 0 or no match at all (-1) is
            // rejected.
            int column = rows[0].FindIndex(header => header.Trim() == languageCode);
            if (column < 1)
            {
                Debug.LogErrorFormat("Language \"{0}\" has no column in the localization CSV.", languageCode);
                return;
            }

            for (int i = 1; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                int id;
                // Rows that are too short, have a non-numeric id (blank lines included) or an
                // empty cell are skipped. When clearOutput is false, the string already stored for
                // that id is kept.
                if (row.Count > column && int.TryParse(row[0].Trim(), out id) && row[column].Length > 0)
                {
                    // With duplicate ids, the later row wins.
                    output[id] = row[column];
                }
            }
        }

        private static List<List<string>> ParseRows(string csvText)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool inQuotes = false;

            for (int i = 0; i < csvText.Length; i++)
            {
                char c = csvText[i];
                if (inQuotes)
                {
                    // Inside quotes, commas and line breaks belong to the field.
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < csvText.Length && csvText[i + 1] == '"')
                    {
                        field.Append('"');
                        // Consumes the second quote of a doubled pair, so "" inside quotes yields
                        // one quote.
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else if (c == '"')
                {
                    // A quote outside quotes only switches mode and is never stored, so ab"c"d
                    // reads as abcd.
                    inQuotes = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF counts as one break. A lone CR or LF also ends the row, and an empty
                    // line gives a row with one empty field.
                    if (c == '\r' && i + 1 < csvText.Length && csvText[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\uFEFF')
                {
                    // A byte order mark outside quotes is dropped, so a leading one does not stick
                    // to the first header.
                    field.Append(c);
                }
            }

            // Keeps a last row that has no trailing line break; a trailing break adds no extra
            // row.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }

            return rows;
        }
    }
}
