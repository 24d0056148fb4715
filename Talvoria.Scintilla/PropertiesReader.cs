using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;

namespace Talvoria.Scintilla
{
    /// <summary>
    /// Reads "key = value" lines from an ASCII stream into a name/value collection. The stream is
    /// closed when reading ends, even on error.
    /// </summary>
    public class PropertiesReader
    {
        private static char[] s_Spaces = new char[]{' ','\t'};

        // Contains the full text name
        private NameValueCollection m_Props = new NameValueCollection();

        private const char s_CommentSymbol = '#';
        private const char s_NextLineSymbol = '\\';
        private const char s_EqualSymbol = '=';

        //---------------------------------------------
		public PropertiesReader(Stream inStream)
        {
            // Open the stream
            StreamReader sr = new StreamReader(inStream, Encoding.ASCII);

            // Lines whose first non-blank character is '#' are comments. Every other non-empty
            // line without '=' has no value part and is skipped.
            try
            {

                // Read all lines
                while(sr.Peek() != -1)
                {
                    // Read a line
                    string line = sr.ReadLine();

                    // Trim the spaces
                    line = line.Trim(s_Spaces);

                    // if the line is empty or a comment the loop again
                    if(line.Length == 0 || line[0] == s_CommentSymbol) continue;

                    // split on first equal symbol
                    string[] keyAndValue = line.Split(new char[]{s_EqualSymbol}, 2);

                    // a line without an equal symbol has no value part, so skip it
                    if(keyAndValue.Length < 2) continue;
		
                    // if multi-line configuration loop through them
                    if(line[line.Length - 1] == s_NextLineSymbol)
                    {
                        // read the couple values
                        StringBuilder sb = new StringBuilder(keyAndValue[1].Trim(s_NextLineSymbol));

                        string continuationLine ;

                        // A trailing backslash continues the value on the following lines.
                        // Backslashes at both ends of each part are dropped and parts are joined
                        // with no separator: "k=a b \" then "c" gives "a b c". Reading stops after
                        // an empty line or a line without a trailing backslash.
                        while(sr.Peek() != -1)
                        {
                            // Read the other lines
                            continuationLine = sr.ReadLine();

                            // trim the spaces
                            continuationLine = continuationLine.Trim(s_Spaces);

                            // Read the value from the line
                            sb.Append(continuationLine.Trim(s_NextLineSymbol));

                            // if the block stop
                            if(continuationLine.Length == 0 || continuationLine[continuationLine.Length -1] !=  s_NextLineSymbol) break;
                        }

                        keyAndValue[1] = sb.ToString();
                    }

                    // Add the property to the collection
                    m_Props.Add(keyAndValue[0].TrimEnd(s_Spaces), keyAndValue[1].TrimStart(s_Spaces));
                }
            }
            finally
            {
                // Close the stream reader
                sr.Close();
            }
        }

        /// <summary>
        /// A key added more than once returns all its values joined by commas; a missing key
        /// returns null.
        /// </summary>
        public string this[string propName]
        {
            get
            {
                return m_Props[propName];
            }
        }

        /// <summary>
        /// Splits on single spaces, so repeated spaces give empty entries. A missing key gives an
        /// empty list, never null. Lowercasing applies to the whole value.
        /// </summary>
        public StringCollection GetList(string propName, bool isCaseInsensitive)
        {
            StringCollection lst = new StringCollection();

            string l = m_Props[propName];

            if(l != null)
            {
                if(isCaseInsensitive)
                {
                    l = l.ToLower();
                }

                lst.AddRange(l.Split(' '));
            }

            return lst;
        }

        /// <summary>
        /// Keys are matched by prefix, so "fold" also takes keys starting with "folding"; matching
        /// keys keep their full names.
        /// </summary>
        public NameValueCollection GetPropertiesCategory(string catName)
        {
            NameValueCollection nameColl = new NameValueCollection();

            for(int stringIdx= 0; stringIdx< m_Props.Count; stringIdx++)
            {
                if(m_Props.Keys[stringIdx].StartsWith(catName))
                {
                    nameColl.Add(m_Props.Keys[stringIdx],m_Props[stringIdx]);
                }
            }

            return nameColl;
        }
    }
}
