/*
 * Parses A2L text into a tree of A2LElement objects. The static Load overloads do this on the
 * calling thread; LoadAsync does it on a BackgroundWorker, and WaitLoad, IsCompleted, Progress and
 * the callback report the result. Run scans each line character by character, cuts tokens at
 * whitespace, quotes, comments and line ends, and hands each token to ProcessToken. ProcessToken
 * and ProcessKeyWord run a state machine over the current CurrentNode and nodeStack: keywords open
 * child elements through CreateNewElement, positional values fill the current element through
 * SetProperty, and /end or a full parameter count returns to the parent. References by name are
 * queued as A2LLateBinder entries and resolved by ProcessLateBindings after the whole stream has
 * been read.
 */
using System;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;

namespace Common.A2L
{
    /// <summary>
    /// One instance holds the parse state of one load. The worker thread and the property getters
    /// both use these fields, and the getters lock on the instance.
    /// </summary>
    public class A2LLoader
    {
        /// <summary>
        /// Source stream. Run closes it through the StreamReader when parsing ends, and Progress
        /// then reports 100.
        /// </summary>
        private Stream mStream;
        private A2LFile mA2LFile;
        /// <summary>
        /// Name references collected while parsing. The list is created at the start of Run and is
        /// cleared and set to null once the references are resolved.
        /// </summary>
        private List<A2LLateBinder> A2LLateBindings;
        /// <summary>
        /// Saved CurrentNode values of the enclosing elements. CreateNewElement pushes them; they
        /// are popped on /end, or when an element opened without /begin has all its parameters.
        /// </summary>
        private Stack<CurrentNode> nodeStack = new Stack<CurrentNode>(16);
        private BackgroundWorker mBackgroundWorker;
        /// <summary>
        /// Manual-reset, so once it is set every later WaitLoad returns at once. It exists only
        /// after LoadAsync has accepted a stream.
        /// </summary>
        private EventWaitHandle mLoadCompleted;
        private LoadCompletedCallback mCallback;
        private string mProgressText;

        #region Convertion Helpers

        private static System.Globalization.CultureInfo mCulture = System.Globalization.CultureInfo.GetCultureInfo("");
        
        private static double toDouble(string s)
        {
            return Double.Parse(s, mCulture.NumberFormat);
        }

        /// <summary>
        /// Accepts decimal, or hex with a 0x or 0X prefix. Hex is parsed as a 32-bit pattern, so
        /// "0x1A" gives 26 and "0xFFFFFFFF" gives -1.
        /// </summary>
        private static int toInt(string s)
        {
            if (s.StartsWith("0x") || s.StartsWith("0X"))
            {
                return Int32.Parse(s.Substring(2), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                return Int32.Parse(s);
            }
        }

        /// <summary>
        /// Same prefix rule as toInt but unsigned, so "0xFFFFFFFF" gives 4294967295.
        /// </summary>
        private static uint toUInt(string s)
        {
            if (s.StartsWith("0x") || s.StartsWith("0X"))
            {
                return UInt32.Parse(s.Substring(2), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                return UInt32.Parse(s);
            }
        }

        /// <summary>
        /// Boolean.Parse ignores case, so the "True" that flag keywords pass parses as true.
        /// </summary>
        private static bool toBool(string s)
        {
            return Boolean.Parse(s);
        }

        #endregion

        /// <summary>
        /// Opens the file read-only and parses it synchronously. A missing directory or file
        /// returns null instead of throwing, but parse errors still propagate from Run.
        /// </summary>
        public static A2LFile Load(string fileName)
        {
            try
            {
                Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                return Load(stream);
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            return null;
        }

        /// <summary>
        /// Parses on the calling thread with a fresh loader. On failure Run disposes the partial
        /// A2LFile and rethrows, so no object is returned.
        /// </summary>
        public static A2LFile Load(Stream stream)
        {
            A2LLoader a2lLoader = new A2LLoader();
            a2lLoader.mA2LFile = new A2LFile();
            a2lLoader.mStream = stream;
            a2lLoader.Run();
            return a2lLoader.mA2LFile;
        }

        /// <summary>
        /// Returns false when the directory or file is missing; otherwise starts the background
        /// parse and returns true.
        /// </summary>
        public bool LoadAsync(string fileName, A2LLoader.LoadCompletedCallback callback)
        {
            try
            {
                Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                return LoadAsync(stream, callback);
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Resets the per-load state, creates the wait handle and the worker, and starts Run on a
        /// thread-pool thread. A null stream returns false and leaves any earlier load state
        /// unchanged.
        /// </summary>
        public bool LoadAsync(Stream stream, A2LLoader.LoadCompletedCallback callback)
        {
            if (stream == null)
            {
                return false;
            }
            mCallback = callback;
            mStream = stream;
            mA2LFile = new A2LFile();
            mLoadCompleted = new EventWaitHandle(false, EventResetMode.ManualReset);
            mBackgroundWorker = new BackgroundWorker();
            mBackgroundWorker.DoWork += new DoWorkEventHandler(mBackgroundWorker_DoWork);
            mBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mBackgroundWorker_RunWorkerCompleted);
            mBackgroundWorker.RunWorkerAsync(stream);
            return true;
        }

        /// <summary>
        /// Runs on the worker thread. Any exception is swallowed and turns the result into null.
        /// The handle is set here, so WaitLoad can return before the callback has run.
        /// </summary>
        private void mBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Run();
            }
            catch
            {
                mA2LFile = null;
            }
            mLoadCompleted.Set();
        }

        /// <summary>
        /// Passes the result, null on failure, to the callback. DoWork has already set the
        /// manual-reset handle, so setting it again changes nothing.
        /// </summary>
        private void mBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (mCallback != null)
            {
                mCallback(A2LFile);
            }
            mLoadCompleted.Set();
        }

        /// <summary>
        /// Waits without a time limit; -1 is WaitOne's infinite timeout.
        /// </summary>
        public A2LFile WaitLoad()
        {
            return WaitLoad(-1);
        }

        /// <summary>
        /// Returns null when the timeout expires first, so null means either not finished or
        /// failed. Needs an earlier successful LoadAsync, which creates mLoadCompleted.
        /// </summary>
        public A2LFile WaitLoad(int milliseconds)
        {
            if (!mLoadCompleted.WaitOne(milliseconds, false))
            {
                return null;    // WaitOne manual reset
            }
            return A2LFile;
        }

        /// <summary>
        /// Becomes true once the worker has finished, including after a failure. Needs LoadAsync to
        /// have created the worker.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return !mBackgroundWorker.IsBusy;
            }
        }

        /// <summary>
        /// The lock lets a caller on another thread read the reference set by the worker. It is
        /// null after a failed asynchronous load.
        /// </summary>
        public A2LFile A2LFile
        {
            get
            {
                lock (this)
                {
                    return mA2LFile;
                }
            }
        }

        /// <summary>
        /// Percentage of the stream read so far. It is 0 before a stream is set or when the stream
        /// is empty, and 100 once the stream has been closed. Otherwise it is Position*100/Length,
        /// e.g. 512 of 2048 bytes gives 25. StreamReader reads ahead in blocks, so this value runs
        /// ahead of the parser.
        /// </summary>
        public int Progress
        {
            get
            {
                lock (this)
                {
                    if (mStream == null)
                    {
                        return 0;
                    }
                    if (!mStream.CanRead)
                    {
                        return 100;
                    }
                    if (mStream.Length == 0)
                    {
                        return 0;
                    }
                    // Position and Length are long, so the multiplication by 100 cannot overflow
                    // int before the division.
                    return (int)(mStream.Position * 100 / mStream.Length);
                }
            }
        }

        public string ProgressText
        {
            get
            {               
                lock (this)
                {
                    return mProgressText;
                }
            }
        }

        private void SetProgressText(string text)
        {
            lock (this)
            {
                mProgressText = text;
            }
        }

        /// <summary>
        /// Parse state of one nesting level. It is copied by value onto nodeStack when a child
        /// opens and restored when the child closes. BeginEndBlock marks an element opened with
        /// /begin, which only /end closes; any other element closes once ParameterIndex reaches its
        /// class's ArgumentCount. KeyWord, KeyWordInfo and KeyWordIndex hold a keyword that is
        /// still waiting for its value tokens.
        /// </summary>
        struct CurrentNode
        {
            internal A2LClassInfo ClassInfo;
            internal A2LElement Element;

            internal string KeyWord;
            internal A2LClassInfo.KeyWordInfo KeyWordInfo;
            internal int KeyWordIndex;

            internal bool BeginEndBlock;
            internal int ParameterIndex;
        }

        /// <summary>
        /// A reference by name, kept until the whole file is parsed because the element it names
        /// may appear later in the file.
        /// </summary>
        internal class A2LLateBinder
        {
            internal readonly A2LElement Parent;
            internal readonly string Name;
            internal readonly PropertyInfo Property;

            internal A2LLateBinder(A2LElement parent, PropertyInfo property, string name)
            {
                Parent = parent;
                Property = property;
                Name = name;
            }
        }             

        /// <summary>
        /// Makes the A2LFile itself the root node and marks it as a begin/end block, so no
        /// parameter count can pop it; then scans every line. Tokens never span lines, because the
        /// end of a line flushes the pending token.
        /// </summary>
        private void Run()
        {
            A2LLateBindings = new List<A2LLateBinder>(100);

            current.Element = mA2LFile;
            current.BeginEndBlock = true;

            bool bNeedElementName;
            // The root's class info is found with no parent, type or name.
            current.ClassInfo = A2LClassInfo.Find(null, null, null, out bNeedElementName);
            reader = null;

            try
            {
                SetProgressText("Reading A2LFile");
                // Code page 1252 is Windows-1252, a single-byte Western European encoding.
                reader = new StreamReader(mStream, System.Text.Encoding.GetEncoding(1252));
                while (ReadNextLine())
                {
                    while (linePos < line.Length)
                    {
                        switch(line[linePos])
                        {
                            // Flushes any token that touches the quote, then reads the string,
                            // which may continue over several lines.
                            case '"':
                                ProcessToken(linePos);
                                ReadQuotedString();
                                continue;

                            // non significant white space
                            case ' ': 
                            case '\t': 
                                ProcessToken(linePos);
                                SkipWhiteSpaces();
                                continue;

                            // '!' breaks out to the ordinary character handling below and becomes
                            // part of a token.
                            case '!':
                                break;

                            // EOLine comment, skip rest of line
                            // block comment
                            case '/':
                                // Looks at no more than two characters, so a '/' at the end of the
                                // line is not read past.
                                switch (line.Substring(linePos, Math.Min(2, line.Length - linePos)))
                                {
                                    case "//":
                                        ProcessToken(linePos);
                                        linePos = line.Length;
                                        continue;

                                    case "/*":
                                        ProcessToken(linePos);
                                        SkipBlockComment();
                                        continue;
                                }
                                // don't know what to do with just a single division sign in the middle of nowhere.
                                linePos++;
                                // A lone '/' stays in the token, which is how /begin and /end
                                // reach ProcessToken whole. At the end of the line the token is
                                // flushed.
                                if (linePos != line.Length)
                                {
                                    continue;
                                }
                                ProcessToken(linePos);
                                continue;
                        }
                        // Any other character extends the current token, and the token is flushed
                        // when the line ends.
                        linePos++;
                        if (linePos == line.Length)
                        {
                            ProcessToken(linePos);
                        }
                    }
                }
                // References are resolved only after the whole stream is read, so targets declared
                // later in the file are found.
                ProcessLateBindings();
            }
            catch
            {
                // On any failure the partial tree is disposed and the exception is rethrown. The
                // finally block still closes the reader, and with it the stream.
                mA2LFile.Dispose();
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        private string line;
        private int linePos;
        private int startOfToken;
        private A2LLoader.CurrentNode current;

        private StreamReader reader;
        private bool bKeyWord;
        private bool bBeginToken;
        private bool bEndToken;

        /// <summary>
        /// Returns false at end of stream and leaves line unchanged. The lock keeps Progress from
        /// reading the stream position during a read. At each new line, an element opened without
        /// /begin whose parameters are all filled is closed; this is how such an element with no
        /// parameters ends.
        /// </summary>
        private bool ReadNextLine()
        {
            if (reader.EndOfStream)
            {
                return false;
            }
            startOfToken = 0;
            lock (this)
            {
                line = reader.ReadLine();
            }
            linePos = 0;

            if (!current.BeginEndBlock &&
                (current.ParameterIndex >= current.ClassInfo.mA2LAttribute.ArgumentCount))
            {
                current = nodeStack.Pop();
            }
            return true;
        }
        
        /// <summary>
        /// Skips spaces and tabs, across line ends if needed, and marks the next character as the
        /// start of a token. At end of stream it returns with linePos at the end of the last line,
        /// which ends Run's loops.
        /// </summary>
        private void SkipWhiteSpaces()
        {
            do
            {
                while (linePos < line.Length)
                {
                    char ch = line[linePos];
                    if (ch != ' ' && ch != '\t')
                    {
                        startOfToken = linePos;
                        return;
                    }
                    linePos++;
                }
            }
            while (ReadNextLine());
        }
 
        private void SkipBlockComment()
        {
            int blockCommentEnd;
            for (; ; )
            {
                blockCommentEnd = line.IndexOf("*/", linePos);
                if (blockCommentEnd != -1)
                    break;
                if (!ReadNextLine())
                    return;
            }
            linePos = blockCommentEnd + 2;
            startOfToken = linePos;
        }

        /// <summary>
        /// Collects the text between quotes and accepts both a backslash-quote and a doubled quote
        /// as an embedded quote. Line breaks inside the string are dropped and the pieces are
        /// joined directly. The result goes through ProcessToken like a bare token, even when it is
        /// empty. Example: in the seven characters "ab""c" the pair of quotes at 3 and 4 is
        /// skipped, the quote at 6 closes the string, and the token is ab"c.
        /// </summary>
        private void ReadQuotedString()
        {
            bool bEscaped = false;
            bool bDoubleQuoted = false;
            string fullString = "";
            
            // Steps past the opening quote, which ProcessToken left as the start of the token.
            startOfToken++;
            linePos++;
            for (; ; )
            {
                int quoteEnd = line.IndexOf('\"', linePos);
                // An escaped quote does not end the string; the search continues after it, and the
                // backslash is removed further on.
                if ((quoteEnd > 0) && (line[quoteEnd - 1] == '\\'))
                {
                    linePos = quoteEnd + 1;
                    bEscaped = true;
                }
                else if ((quoteEnd != -1) && (quoteEnd < line.Length-1) && (line[quoteEnd+1] == '\"'))
                {
                    linePos = quoteEnd + 2;
                    bDoubleQuoted = true;
                }
                else
                {
                    string restTheString;
                    // With no closing quote on this line, the rest of the line is kept and the
                    // next line is read.
                    if (quoteEnd != -1)
                    {
                        restTheString = line.Substring(startOfToken, quoteEnd - startOfToken);
                    }
                    else
                    {
                        restTheString = line.Substring(startOfToken);
                    }

                    if (bEscaped)
                    {
                        restTheString = restTheString.Replace("\\\"", "\"");
                        bEscaped = false;
                    }
                    if (bDoubleQuoted)
                    {
                        restTheString = restTheString.Replace("\"\"", "\"");
                        bDoubleQuoted = false;
                    }
                    fullString += restTheString;

                    if (quoteEnd != -1)
                    {
                        ProcessToken(fullString);
                        linePos = quoteEnd + 1;
                        startOfToken = linePos;
                        break;
                    }

                    // If the stream ends first, the unterminated string is dropped without
                    // producing a token.
                    if (!ReadNextLine())
                        break;
                }
            }
        }

        /// <summary>
        /// Emits the text from startOfToken up to endOfToken when it is not empty, then moves
        /// startOfToken to linePos. Callers call it before consuming the delimiter at linePos.
        /// </summary>
        private void ProcessToken(int endOfToken)
        {
            if (endOfToken != startOfToken)
            {
                ProcessToken(line.Substring(startOfToken, endOfToken-startOfToken)); 
            }
            startOfToken = linePos;
        }
        
        /// <summary>
        /// Decides a token's role from the current state, in a fixed order. First come /begin and a
        /// name awaited by a keyword, then positional parameters. Only after all parameters are
        /// filled come /end, the type name after /end, text for an unknown element, a keyword's
        /// value, or a new keyword. Because parameters come first, /end is read as a parameter
        /// value while any parameters remain.
        /// </summary>
        private void ProcessToken(string token)
        {
            if (string.Compare(token, "/begin") == 0)
            {
                bBeginToken = true;
                bKeyWord = true;
                return;
            }

            // After /begin, or when a keyword needs a name to choose its class, the next token is
            // that name and not a value.
            if (bKeyWord)
            {
                if (current.KeyWord == null)
                {
                    ProcessKeyWord(token, null);
                }
                else
                {
                    ProcessKeyWord(current.KeyWord, token);
                }
                return;
            }

            if (current.ParameterIndex < current.ClassInfo.mA2LAttribute.ArgumentCount)
            {
                A2LClassInfo.KeyWordInfo keyWordInfo = current.ClassInfo.mParameters[current.ParameterIndex];
                // A late-bound parameter equal to the class's NullString, ignoring case, is set to
                // null at once; any other name is queued for ProcessLateBindings.
                if (keyWordInfo.IsLateBinding)
                {
                    if (String.Compare(keyWordInfo.NullString, token, true) == 0)
                    {
                        keyWordInfo.Scalar.SetValue(current.Element, null, null);
                    }
                    else
                    {
                        A2LLateBindings.Add(new A2LLateBinder(current.Element, keyWordInfo.Scalar, token));
                    }
                }
                else
                {
                    SetProperty( current.Element, keyWordInfo.Scalar, token);
                }
                current.ParameterIndex++;

                // An element opened without /begin closes as soon as its last parameter is set.
                if (!current.BeginEndBlock &&
                    (current.ParameterIndex >= current.ClassInfo.mA2LAttribute.ArgumentCount))
                {
                    current = nodeStack.Pop();
                }
                return;
            }
            else
            {
                if (String.Compare(token, "/end") == 0)
                {
                    bEndToken = true;
                    return;
                }
                else if (bEndToken)
                {
                    // The token after /end is the closing type name; it is not compared with the
                    // element being closed.
                    bEndToken = false;
                    current = nodeStack.Pop();
                    return;
                }
                else if (current.Element is A2LUnknownElement)
                {
                    (current.Element as A2LUnknownElement).AddString(token);
                    return;
                }

                else if (current.KeyWord != null)
                {
                    // A keyword the parent knows takes either one value, or with Array one value
                    // for each listed property in turn. An unknown keyword's single value is
                    // stored with SetAttribute.
                    if (current.KeyWordInfo != null)
                    {
                        if (current.KeyWordInfo.Scalar != null)
                        {
                            SetProperty(current.Element, current.KeyWordInfo.Scalar, token);
                            current.KeyWord = null;
                            current.KeyWordInfo = null;
                            return;
                        }
                        else
                        {
                            SetProperty(current.Element, current.KeyWordInfo.Array[current.KeyWordIndex], token);
                            current.KeyWordIndex++;
                            if (current.KeyWordIndex == current.KeyWordInfo.Array.Length)
                            {
                                current.KeyWord = null;
                                current.KeyWordInfo = null;
                            }
                        }
                    }
                    else
                    {
                        current.Element.SetAttribute(current.KeyWord, token);
                        current.KeyWord = null;
                    }
                }
                else
                {
                    ProcessKeyWord(token, null);
                }
            }
        }

        /// <summary>
        /// Handles a keyword for the current element. It first tries to open a child of that type.
        /// If the class needs a name, the keyword is kept pending and the next token comes back
        /// here as elementName. Otherwise the keyword is looked up in the parent's table, by the
        /// upper-cased type or by type and name joined with a tab: if_data with ASAP1B_CCP gives
        /// IF_DATA, tab, ASAP1B_CCP. The match sends the child to a list or a property, or turns
        /// the keyword into an enum or flag value, a late binding, or a keyword awaiting values.
        /// </summary>
        private void ProcessKeyWord(string elementType, string elementName)
        {
            A2LClassInfo old = current.ClassInfo;
            A2LElement oldElement = current.Element;

            current.KeyWord = null;
            bool bNeedElementName;
            // Only after /begin can an unknown type become an A2LUnknownElement here; a bare word
            // is first checked against the keyword table.
            bool bNewElementCreated = CreateNewElement(ref current, elementType, elementName, bBeginToken, bBeginToken, out bNeedElementName);
            if (bNewElementCreated)
            {
                bKeyWord = false;
                bBeginToken = false;
            }
            else if (bNeedElementName)
            {
                // special dummy element named name does not exist
                current.KeyWord = elementType;
                bKeyWord = true;
                return;
            }

            A2LClassInfo.KeyWordInfo keyWordInfo;
            
            string key;
            if (String.IsNullOrEmpty(elementName))
            {
                key = elementType.ToUpper();
            }
            else
            {
                key = String.Format("{0}\t{1}", elementType.ToUpper(), elementName.ToUpper());
            }
            if ((old.mKeywords != null) && old.mKeywords.TryGetValue(key, out keyWordInfo))
            {
                PropertyInfo prop = keyWordInfo.Scalar;

                // A list whose items are A2LElements gets the child through Add on the parent's
                // existing list; a single A2LElement property is assigned. In both cases a child
                // is created, an A2LUnknownElement if no class matches.
                if ((prop != null) && prop.PropertyType.IsClass && !keyWordInfo.IsLateBinding)
                {
                    Type propType = prop.PropertyType;
                    if (propType.IsGenericType &&
                        typeof(System.Collections.IList).IsAssignableFrom(propType) &&
                        typeof(A2LElement).IsAssignableFrom(propType.GetProperty("Item").PropertyType))
                    {
                        if (!bNewElementCreated)
                        {
                            CreateNewElement(ref current, elementType, elementName, bBeginToken, true, out bNeedElementName);
                        }
                        System.Collections.IList l = (System.Collections.IList)prop.GetValue(oldElement, null);
                        l.Add(current.Element);
                        return;
                    }
                    else
                    {
                        if (typeof(A2LElement).IsAssignableFrom(propType))
                        {
                            if (!bNewElementCreated)
                            {
                                CreateNewElement(ref current, elementType, elementName, bBeginToken, true, out bNeedElementName);
                            }
                            prop.SetValue(oldElement, current.Element, null);
                            return;
                        }
                    }
                }
                // For an enum keyword the keyword itself is the value, parsed ignoring case.
                if (keyWordInfo.Attribute.KeywordsEnum != null)
                {
                    SetProperty( current.Element, keyWordInfo.Scalar, elementType);
                    return;
                }
                else if (keyWordInfo.Attribute.IsFlag)
                {
                    // A flag keyword has no value token; its presence alone sets the property to
                    // true.
                    SetProperty( current.Element, keyWordInfo.Scalar, "True");
                    return;
                }

                if (keyWordInfo.IsLateBinding)
                {
                    A2LLateBindings.Add(new A2LLateBinder(oldElement, keyWordInfo.Scalar, elementName));
                    return;
                }

                // Otherwise the following token or tokens are the keyword's values, which
                // ProcessToken assigns.
                current.KeyWord = elementType;
                current.KeyWordInfo = keyWordInfo;
                current.KeyWordIndex = 0;
                return;
            }
            // A keyword the parent does not know becomes a child element, an A2LUnknownElement if
            // no class exists. Its later tokens go to AddString once any parameters it has are
            // filled.
            if (!bNewElementCreated)
            {
                CreateNewElement(ref current, elementType, elementName, bBeginToken, true, out bNeedElementName);
                return;
            }

            return;
        }
        
        /// <summary>
        /// Finds the class for elementType under the current element's A2LType and builds it with
        /// its parameterless constructor. When allowed and no name is needed, it builds an
        /// A2LUnknownElement holding elementName instead. On success the element becomes a child
        /// and the new current node, with ParameterIndex 0. When no class applies it returns false
        /// and changes nothing, and bNeedElementName reports whether a name token is needed to
        /// choose one.
        /// </summary>
        private bool CreateNewElement(ref A2LLoader.CurrentNode node, string elementType, string elementName, bool BeginEndBlock, bool bCreateDummyElement, out bool bNeedElementName)
        {
            A2LElement e = null;
            A2LClassInfo classInfo = A2LClassInfo.Find(node.Element.A2LType, elementType, elementName, out bNeedElementName);
            if (classInfo != null)
            {
                e = (A2LElement)classInfo.mConstructor.Invoke(null);
            }
            else if (bCreateDummyElement && !bNeedElementName)
            {
                // create a dummy element
                bool bDummyNeedName;
                classInfo = A2LClassInfo.Find(null, "A2LUnknownElement", null, out bDummyNeedName);
                e = (A2LElement)classInfo.mConstructor.Invoke(null);
                if (elementName != null)
                {
                    (e as A2LUnknownElement).AddString(elementName);
                }
            }

            if (classInfo != null)
            {
                // Pushing before node changes saves the parent's state by value, to be restored by
                // the pop when the child closes.
                nodeStack.Push(node);
                node.Element.AddChild(e);
                node.Element = e;
                node.ClassInfo = classInfo;               
                node.BeginEndBlock = BeginEndBlock;
                node.ParameterIndex = 0;
            }
            return (classInfo != null);
        }

        /// <summary>
        /// Converts the token to the property's type: strings unchanged, int and uint as decimal or
        /// 0x hex, double with the invariant culture, bool through Boolean.Parse, and enums by name
        /// ignoring case. Tokens for a property of any other type are ignored, and a malformed
        /// number throws and fails the load.
        /// </summary>
        private void SetProperty(A2LElement element, PropertyInfo property, string value)
        {
            Type propType = property.PropertyType;
            if (propType == typeof(string))
            {
                property.SetValue(element, value, null);
            }
            else if (propType == typeof(int))
            {
                property.SetValue(element, toInt(value), null);
            }
            else if (propType == typeof(uint))
            {
                property.SetValue(element, toUInt(value), null);
            }
            else if (propType == typeof(double))
            {
                property.SetValue(element, toDouble(value), null);
            }
            else if (propType == typeof(bool))
            {
                property.SetValue(element, toBool(value), null);
            }
            else if (propType.IsEnum)
            {
                property.SetValue(element, System.Enum.Parse(propType, value, true), null);
            }
        }

        /// <summary>
        /// Looks up each queued name from its parent element by the property's type and assigns the
        /// match. A name with no match leaves the property unchanged.
        /// </summary>
        private void ProcessLateBindings()
        {
            SetProgressText("Resolving References");
            foreach (A2LLateBinder lb in A2LLateBindings)
            {
                object o = lb.Parent.FindElement(lb.Property.PropertyType, lb.Name);
                if (o != null)
                {
                    lb.Property.SetValue(lb.Parent, o, null);
                }
            }
            A2LLateBindings.Clear();
            A2LLateBindings = null;
        }

        /// <summary>
        /// Receives the parsed file, or null when the background load failed.
        /// </summary>
        public delegate void LoadCompletedCallback(A2LFile a2lFile);
    }
}
