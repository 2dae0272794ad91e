/*
 * Reads CSV text held in one string, treating the first line as the header. Lines are split on
 * Environment.NewLine, and cells are split on both commas and semicolons. GetCSVColumn and
 * GetCSVRow find cells by header name. ParseObject turns one cell into a ParsedObject, using a
 * type suffix after an underscore in the header name. ParseObjectAtCell chains the two, and
 * ParsedObject gives the value back through explicit casts or GetValue. Every call splits the
 * whole text again, and no quoting is handled, so a cell cannot contain a comma or semicolon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CSVParsing
{
    public static class CSVDataParsing
    {
        public static List<string> GetCSVColumn(this string csvData, string columnKey)
        {
            // Blank lines are removed, so row indices count only non-empty lines. Text that uses a
            // different newline sequence from the platform's stays a single line.
            var readStrList = csvData.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            List<string> readStrListColumnElements = new List<string>();

            var data = readStrList[0].Split(new char[] { ',', ';' });
            int columnKeyIndex = 0;
            bool foundColumn = false;
            // There is no break, so when the header repeats a name, the last matching column wins.
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == columnKey)
                {
                    columnKeyIndex = i;
                    foundColumn = true;
                }
            }
            // When no header matches, the error is only logged and columnKeyIndex stays 0, so the
            // first column is returned.
            if (!foundColumn)
                Debug.LogError("Could not find the specified column");

            // Starts at 1 to skip the header, so index 0 of the returned list is the first data
            // row. A row with fewer cells than the column index throws IndexOutOfRangeException.
            for (int i = 1; i < readStrList.Length; i++)
            {
                data = readStrList[i].Split(new char[] { ',', ';' });
                readStrListColumnElements.Add(data[columnKeyIndex]);
            }
            return readStrListColumnElements;
        }

        public static Dictionary<string, string> GetCSVRow(this string csvData, int index = 1)
        {
            // Index 0 only produces a warning; the call goes on and maps each header name to
            // itself.
            if (index == 0)
                Debug.Log($"index 0 should be reseverved for header values. data rows should start at 1");
            var readStrList = csvData.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            List<string> readStrListColumnElements = new List<string>();
            var data = readStrList[0].Split(new char[] { ',', ';' });
            for (int i = 0; i < data.Length; i++)
            {
                readStrListColumnElements.Add(data[i]);
            }

            data = readStrList[index].Split(new char[] { ',', ';' });
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            // Keys come from the header by position. A row longer than the header throws, a
            // shorter row yields fewer entries, and a repeated header name makes Dictionary.Add
            // throw.
            for (int i = 0; i < data.Length; i++)
            {
                dictionary.Add(readStrListColumnElements[i], data[i]);
            }
            return dictionary;
        }

        public static ParsedObject ParseObject(string headerKey, string dataValue)
        {
            // The type is the second underscore-separated piece: "score_int" gives "int", and so
            // does "a_int_x". A header without an underscore throws IndexOutOfRangeException.
            var dataType = headerKey.Split(new char[] {'_'})[1];
            if (dataType == "srt" || dataType == "str")
                dataType = "string";
            int intVal = 0;
            float floatVal = default;
            // An unparsable int becomes -1, so "abc" gives -1. An unparsable float gives 0,
            // because TryParse sets its out value to 0 on failure. Any other suffix stores the raw
            // text.
            if (dataType == "int")
                return new ParsedObject(intVal: int.TryParse(dataValue, out intVal) ? intVal : -1);
            if (dataType == "float")
                return new ParsedObject(floatVal: float.TryParse(dataValue, out floatVal) ? floatVal : floatVal);
            return new ParsedObject(dataValue);
        }

        public static ParsedObject ParseObjectAtCell(this string csvData, string header, int row)
        {
            // row indexes the data rows without the header, so row 0 is the first data row,
            // whereas in GetCSVRow the first data row is 1.
            return ParseObject(header, csvData.GetCSVColumn(header)[row]);
        }

        public static int GetTotalRowCount(this string csvData)
        {
            // The count includes the header line, so the number of data rows is this value minus
            // one.
            return csvData.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        /// <summary>
        /// ParseObject sets exactly one of the three fields; the other two stay null.
        /// </summary>
        public class ParsedObject
        {
            protected string strVal = null;
            protected int? intVal = null;
            protected float? floatVal = null;
            
            public ParsedObject(string strVal = null, int? intVal = null, float? floatVal = null)
            {
                this.strVal = strVal;
                this.intVal = intVal;
                this.floatVal = floatVal;
            }

            /// <summary>
            /// Casting to a kind that was not stored reads .Value of a null Nullable and throws
            /// InvalidOperationException. The string cast throws NullReferenceException when no
            /// string was stored.
            /// </summary>
            public static explicit operator float(ParsedObject x)
            {
                return x.floatVal.Value;
            }

            public static explicit operator int(ParsedObject x)
            {
                return x.intVal.Value;
            }

            public static explicit operator string(ParsedObject x)
            {
                return x.strVal.ToString();
            }

            /// <summary>
            /// Returns the boxed field, which is null when that kind was not stored. Any other type
            /// gets the boxed bool false.
            /// </summary>
            public object GetValue(Type type)
            {
                if (type == typeof(string))
                    return strVal;
                if (type == typeof(int))
                    return intVal;
                if (type == typeof(float))
                    return floatVal;
                return false;
            }
        }
    }
}
