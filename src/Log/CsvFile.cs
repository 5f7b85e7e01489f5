/*
 * Writes or reads semicolon-separated lines through either a file whose name gets a .csv suffix or
 * a byte array. The read flag given at construction picks reader or writer, and calls meant for
 * the other mode write nothing or return a one-element array holding null.
 */
using System;
using System.IO;

namespace Brimerel.Log
{
    public class CsvFile
    {



        public const String EndOfLine = "\r\n";
        public const Char FieldSeparator = ';';
        public const Char TextQualifier = '\"';



        // Konstruktor mit Dateiname zum Schreiben
        // Write with file name
        public CsvFile(String name,bool read=false)
        {
            is_readonly = read;
            if (!read)
                sw = new StreamWriter(name + ".csv",true); //Append opening
            else
            {
                rw = new StreamReader(name + ".csv");
            }
        }



        private StreamWriter sw;
        private StreamReader rw;
        private bool is_readonly = false;
        public int Line = 1;
        public CsvFile(Byte[] b,bool read = false)
        {
            // The stream wraps the given array, so its capacity is fixed at the array's length.
            Stream s = new MemoryStream(b);
            is_readonly = read;
            if (!read)
                sw = new StreamWriter(s);
            else
            {
                rw = new StreamReader(s);
            }
        }


        // Schreibe eine Zeile des Strings
        // Write a line of the string
        public void writeFieldWithOutTextQualifier(String content)
        {
            if (!is_readonly)
            {
                sw.Write(content);
                sw.Write(FieldSeparator);
            }
        }

        // Schreibe ein quotierten Wert
        // Write a quoted value
        public void writeField(String content)
        {
            if(!is_readonly)
            {
                // Every field, quoted or not, is followed by the separator, so a row ends in ';'
                // before EndOfLine. E.g. writeField("a"), writeFieldWithOutTextQualifier("1"),
                // writeNextLine() give "a";1; plus CR LF. Quotes inside content are written
                // unchanged.
                sw.Write(TextQualifier + content + TextQualifier);
                sw.Write(FieldSeparator);
            }           
        }



        public void writeNextLine()
        {
            if (!is_readonly)
            {
                sw.Write(EndOfLine);
            }
        }

        public String[] getnextLineAsArray()
        {
            if (is_readonly)
            {
                // Line counts reads, starting from 1.
                Line++;
                // Splits on ';' without treating quotes, so the row above reads back as three
                // fields: "a" with its quotes kept, 1, and a trailing empty field.
                return rw.ReadLine().Split(FieldSeparator);
                
            }
            return new String[1];
        }



        // Close a file
        public void close()
        {
            if (!is_readonly)
            {
                sw.Flush();
                sw.Close();
            }
            else 
                rw.Close();
        }
    }
}
