using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Alrodor.Common.Search
{
    /// <summary>
    /// Translates a client-side search string into a SQL statement where conditions that mimic the original search terms.
    /// </summary>
    public sealed class SearchTermProcessing
    {
        const string c_fieldPlaceholder = "###FIELD###";
        const char c_multipleWildcard = '*';
        const char c_singleWildcard = '?';
        const char c_singleWildcardSQL = '_';
        const char c_multiWildcardSQL = '%';
        const string c_booleanAND = "and";
        const string c_booleanOR = "or";
        const string c_booleanNOT = "not";
        const string c_leftParen = "(";
        const string c_rightParen = ")";
        const string c_singleQuote = "'";
        const string c_doubleQuote = "\"";
        const string c_leftParenSpaced = " ( ";
        const string c_rightParenSpaced = " ) ";
        const string c_singleQuoteDoubled = "''";

        private SearchTermProcessing() { }

        /// <summary>
        /// SearchTermsParser::FieldPlaceholder Property
        /// Used to identify placement of search field name, should never end up in output.
        /// </summary>
        public static string FieldPlaceholder
        {
            get
            {
                return c_fieldPlaceholder;
            }
        }

        /// <summary>
        /// Multiple wildcard substitution character for user input.
        /// </summary>
        public static char MultipleWildcard
        {
            get
            {
                return c_multipleWildcard;
            }
        }

        /// <summary>
        /// Single wildcard substitution character for user input.
        /// </summary>
        public static char SingleWildcard
        {
            get
            {
                return c_singleWildcard;
            }
        }

        /// <summary>
        /// Processes a string of terms and return an SQL Where clause with LIKE clauses representing each.
        /// </summary>
        public static string Process(string searchTerms, bool matchWholeWord)
        {
            //  Replace some reserved search chars 
            string cleanTerms = Clean(searchTerms);

            //  Breaks input into an array list.
            ArrayList phrasesList = Parse(cleanTerms);

            //  If no boolean operators exist.
            phrasesList = EnforceBooleanOperators(phrasesList);

            //  Convert phrase list to SQL.
            string ret = TranslateToSQL(phrasesList, matchWholeWord);

            return ret;
        }

        /// <summary>
        /// Cleans the input string removing unwanted char patterns.
        /// </summary>
        private static string Clean(string searchString)
        {
            string sanitizedString = searchString;

            //  Replace global characters with SQL global chatacters.
            sanitizedString = sanitizedString.Replace(c_singleWildcard, c_singleWildcardSQL);
            sanitizedString = sanitizedString.Replace(c_multipleWildcard, c_multiWildcardSQL);

            //  Space Parenthesis.
            sanitizedString = sanitizedString.Replace(c_leftParen, c_leftParenSpaced);
            sanitizedString = sanitizedString.Replace(c_rightParen, c_rightParenSpaced);

            //  Double single quotes for SQL excaping.
            sanitizedString = sanitizedString.Replace(c_singleQuote, c_singleQuoteDoubled);

            return sanitizedString;
        }

        /// <summary>
        /// Make sure we have the right boolean logic applied in the phrase list.
        /// Enforce OR operator on single word searches.
        /// </summary>
        /// <param name="phraseList">List of phrases from input.</param>
        private static ArrayList EnforceBooleanOperators(ArrayList phraseList)
        {
            //  If no boolean operator is present anywhere, insert OR statements.
            if (!phraseList.Contains(c_booleanAND) && !phraseList.Contains(c_booleanOR) && !phraseList.Contains(c_booleanNOT))
            {
                int phraseCount = phraseList.Count;
                int firstOpIndex = 1;
                for (int i = 1; i < phraseCount; i++)
                {
                    phraseList.Insert(firstOpIndex, c_booleanOR);
                    firstOpIndex += 2;
                }
            }

            return phraseList;
        }

        /// <summary>
        /// Parses a clean input string into an array list of phrases (words or enclosed with "" or parenthesis).
        /// </summary>
        /// <param name="cleanString">Sanitized user input</param>
        private static ArrayList Parse(string cleanString)
        {
            ArrayList phraseList = new ArrayList();

            //  Strip the input string into characters.
            byte[] characters = System.Text.Encoding.ASCII.GetBytes(cleanString);

            //  Build a single charachter array list for grabbing complete words.
            ArrayList charList = new ArrayList();

            bool isQuoted = false;
            bool addPhrase = false;
            int parenCount = 0;
            bool quotePhrase = false;

            //  build phrases by breaking input with spaces unless enclosed in quotes or parenthesis.
            //  Grab each character from input.
            foreach (byte c in characters)
            {
                //  Check text delimiters (space, parenthesis and quotes).
                if (c == 32)
                {
                    //  If not quoted signal new phrase.
                    if (!isQuoted)
                    {
                        //  Break here at space.
                        addPhrase = true;
                    }
                    else
                    {
                        charList.Add(c);
                    }
                }
                else if (c == 34)
                {
                    //  A closing quote ends the quoted phrase.
                    if (isQuoted)
                    {
                        isQuoted = false;
                        addPhrase = true;
                        quotePhrase = true;
                    }
                    else
                    {
                        isQuoted = true;
                    }
                }
                else if (c == 40)
                {
                    parenCount++;
                    charList.Add(c);
                }
                else if (c == 41)
                {
                    parenCount--;
                    charList.Add(c);
                }
                else
                {
                    //  Else add wit preceding char.
                    charList.Add(c);
                }

                if (addPhrase)
                {
                    //  Add quotes back in for phrases.
                    addPhrase = false;
                    if (charList.Count > 0)
                    {
                        byte[] chars = (byte[])charList.ToArray(typeof(byte));
                        string phrase = String.Empty;
                        if (quotePhrase)
                        {
                            phrase = "\"" + System.Text.Encoding.ASCII.GetString(chars).ToLower(CultureInfo.CurrentCulture) + "\"";
                        }
                        else
                        {
                            phrase = System.Text.Encoding.ASCII.GetString(chars).ToLower(CultureInfo.CurrentCulture);
                        }
                        phraseList.Add(phrase);
                        charList.Clear();
                        quotePhrase = false;
                    }
                }

                //  paren parity check.
                if (parenCount < 0)
                {
                    throw new SearchTermsException("Parenthesis count mismatch.");
                }
            }

            //  Add phrase.
            if (charList.Count > 0)
            {
                byte[] chars = (byte[])charList.ToArray(typeof(byte));
                string phrase = String.Empty;
                if (quotePhrase)
                {
                    phrase = "\"" + System.Text.Encoding.ASCII.GetString(chars).ToLower(CultureInfo.CurrentCulture) + "\"";
                }
                else
                {
                    phrase = System.Text.Encoding.ASCII.GetString(chars).ToLower(CultureInfo.CurrentCulture);
                }
                phraseList.Add(phrase);
                charList.Clear();
                quotePhrase = false;
            }

            // paren parity check.
            if (parenCount > 0)
            {
                throw new SearchTermsException("Parenthesis count mismatch: More opened parenthesis than closed.");
            }
            if (parenCount < 0)
            {
                throw new SearchTermsException("Parenthesis count mismatch: More closed parenthesis than opened.");
            }

            //  Return the phrase list.
            return phraseList;
        }

        /// <summary>
        /// Translates a list of phrase into a SQL search condition.
        /// </summary>
        /// <returns>SQL Search condition from input terms.</returns>
        private static string TranslateToSQL(ArrayList phraseList, bool matchWholeWord)
        {
            ArrayList sqlParts = new ArrayList();
            //  Build condition phrase.
            string conditionStatement = string.Empty;
            string phraseStatement = string.Empty;
            foreach (string phrase in phraseList)
            {
                conditionStatement = string.Empty;
                switch (phrase)
                {
                    case c_leftParen:
                    case c_rightParen:
                    case c_booleanAND:
                    case c_booleanOR:
                    case c_booleanNOT:
                        {
                            break;
                        }
                    default:
                        {

                            //  Strip quotes.
                            if (phrase.StartsWith(c_doubleQuote))
                            {
                                phraseStatement = phrase.Replace(c_doubleQuote, string.Empty);
                            }
                            else
                            {
                                phraseStatement = phrase;
                            }

                            bool contains = phraseStatement.IndexOf(c_multiWildcardSQL) == -1;
                            bool startsWith = phraseStatement.StartsWith(c_multiWildcardSQL.ToString());
                            bool endsWith = phraseStatement.EndsWith(c_multiWildcardSQL.ToString());

                            if (contains)
                            {
                                if (matchWholeWord)
                                {
                                    //  Expand boudaries to include it's own word.
                                    conditionStatement = string.Format(CultureInfo.CurrentCulture,
    "(({0} LIKE '{1}{3}{2}') OR ({0} LIKE '{3}{2}') OR ({0} LIKE '{1}{3}') OR ({0} LIKE '{3}'))",
                                        c_fieldPlaceholder,
                                        "%[^a-z]",
                                        "[^a-z]%",
                                        phraseStatement);
                                }
                                else
                                {
                                    //  Let the hits fall where they may.
                                    conditionStatement = string.Format(CultureInfo.CurrentCulture,
                                        "{0} LIKE '%{1}%'",
                                        c_fieldPlaceholder,
                                        phraseStatement);
                                }
                            }
                            else
                            {
                                if (startsWith & endsWith != false)
                                {
                                    conditionStatement = string.Format(CultureInfo.CurrentCulture,
                                        "({0} LIKE '{1}')",
                                        c_fieldPlaceholder,
                                        phraseStatement);
                                }
                                else if (startsWith)
                                {
                                    conditionStatement = string.Format(CultureInfo.CurrentCulture,
                                        "(({0} LIKE '{1}{2}') OR ({0} LIKE '{1}'))",
                                        c_fieldPlaceholder,
                                        phraseStatement,
                                        "[^a-z]%");
                                }
                                else if (endsWith)
                                {
                                    conditionStatement = string.Format(CultureInfo.CurrentCulture,
                                        "(({0} LIKE '{2}{1}') OR ({0} LIKE '{1}'))",
                                        c_fieldPlaceholder,
                                        phraseStatement,
                                        "%[^a-z]");
                                }
                            }
                        }
                        break;
                }
                if (conditionStatement.Trim().Length > 0)
                {
                    sqlParts.Add(conditionStatement);
                }
                else
                {
                    sqlParts.Add(phrase);
                }
            }

            StringBuilder whereCondition = new StringBuilder();
            if (sqlParts.Count > 0)
            {
                whereCondition.Append("(");
                foreach (string part in sqlParts)
                {
                    whereCondition.Append(part);
                    whereCondition.Append(' ');
                }
                whereCondition.Append(")");
            }

            return whereCondition.ToString().Trim();
        }
    }
}
