/*
 * Holds an ordered collection of PList objects, kept unique by name, and reads and writes it as a
 * UTF-8 text file. Lookups by index or by name walk the linked list from its head. Lookup and edit
 * failures are reported through ErrHandler.Show with an ErrorDiscription message and answered with
 * null, false or no change. Saving writes ToString's text, which is framed by @Start and @End.
 * OpenFile reads those same markers line by line, strips comments and tabs, starts a list at each
 * '*' header, turns each data line into a Nodes record through StringLineVerify and DataVerify,
 * and adds the list at '*End'. FileName is shared state: the dialog methods and the one-argument
 * SaveFile replace it before the file is touched.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;


namespace Files
{
    public class PFile
    {
        /// <summary>
        /// Lists in file order; saving keeps this order, and an integer index is a position in this
        /// sequence.
        /// </summary>
        private LinkedList<PList> Data = new LinkedList<PList>();
        public string FileName;

        #region Index
        /// <summary>
        /// Each positional access walks from the head, since LinkedList has no random access. An
        /// index outside 0..Count-1 makes ElementAt throw; the getter reports NaNIndex and returns
        /// null, and the setter reports it and leaves the collection unchanged.
        /// </summary>
        public PList this[int index]
        {
            get {
                try
                {
                    return Data.ElementAt(index);
                }
                catch (Exception)
                {
                    ErrHandler.Show(ErrorDiscription.NaNIndex + " Name:" + FileName + "this[" + index + "]:get ");
                    return null;
                }
            }
            set {
                try
                {
                    // Replacement in place: the node holding the current element is found, the new
                    // list is linked right after it, and then the old node is unlinked, so every
                    // other list keeps its position. Example: lists A,B,C with index 1 set to D
                    // give A,D,C.
                    LinkedListNode<PList> i = Data.Find(Data.ElementAt(index));
                    Data.AddAfter(i, value);
                    Data.Remove(i);
                }
                catch (Exception)
                {
                    ErrHandler.Show(ErrorDiscription.NaNIndex + " Name:" + FileName + "this[" + index + "]:set ");
                }
            }
        }

        public PList this[string Name]
        {
            get { return Get(Name); }
            set
            {
                try
                {
                    // Uses the same insert-after-then-remove swap as the integer setter, keyed by
                    // the first list whose Name matches. A missing name is reported and nothing is
                    // replaced. The new list's own Name is not checked against the others.
                    LinkedListNode<PList> i = Data.Find(Get(Name));
                    Data.AddAfter(i, value);
                    Data.Remove(i);
                }
                catch (Exception)
                {
                    ErrHandler.Show(ErrorDiscription.NaNName + " Name:" + FileName + "(this[" + Name + "]:set)");
                }
            }
        }

        public int Count
        {
            get {
                return Data.Count;
            }
        }
        #endregion

        public PFile(string FileName)
        {
            this.FileName = FileName;
        }

        #region PubMethod
        /// <summary>
        /// Linear search that returns the first list whose Name matches exactly, with case
        /// counting; ElementAt restarts from the head on each step. If nothing matches, it reports
        /// NaNName and returns null, so callers must check the result.
        /// </summary>
        public PList Get(string ListName)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data.ElementAt(i).Name == ListName)
                {
                    return Data.ElementAt(i);
                }
            }
            ErrHandler.Show(ErrorDiscription.NaNName + " Name:" + FileName + "(Get(" + ListName + "))");
            return null;
        }

        /// <summary>
        /// Names stay unique only through this check. A duplicate is reported with RepeatedName,
        /// false is returned, and the collection is not changed.
        /// </summary>
        public bool AddList(string ListName)
        {
            if (!CheckExist(ListName))
            {
                Data.AddLast(new PList(ListName));
                return true;
            }
            ErrHandler.Show(ErrorDiscription.RepeatedName + "Name:" + FileName + "AddNodes(" + ListName + ")");
            return false;
        }

        /// <summary>
        /// Adds the given object itself at the end, under the same duplicate-name rule; OpenFile
        /// uses this overload to commit each list it has parsed.
        /// </summary>
        public bool AddList(PList List)
        {
            if (!CheckExist(List.Name))
            {
                Data.AddLast(List);
                return true;
            }
            ErrHandler.Show(ErrorDiscription.RepeatedName + "Name:" + FileName + "AddNodes(" + List.Name + ")");
            return false;
        }

        /// <summary>
        /// Returns the names in collection order as a new array; an empty collection gives an empty
        /// array.
        /// </summary>
        public string[] GetAllListName()
        {
            LinkedList<string> names = new LinkedList<string>();
            foreach (var Sector in Data)
            {
                names.AddLast(Sector.Name);
            }
            return names.ToArray();
        }

        public bool RemoveList(string Name)
        {
            try
            {
                // Walks a snapshot array of names rather than Data itself, so removing from Data
                // inside the loop does not invalidate an enumerator.
                foreach (var i in GetAllListName())
                {
                    if (i == Name)
                    {
                        Data.Remove(Get(i));
                    }
                }
                // True is returned whether or not a list with that name existed; only an exception
                // inside the loop leads to the NaNData report and false.
                return true;
            }
            catch (Exception)
            {
                ErrHandler.Show(ErrorDiscription.NaNData + " Name:" + FileName + "  Remove(" + Name + ")");
                return false;
            }
            
        }
        
        /// <summary>
        /// On an empty collection RemoveLast throws InvalidOperationException, which is caught and
        /// reported as NaNData.
        /// </summary>
        public void RemoveLastList()
        {
            try
            {
                Data.RemoveLast();
            }
            catch (Exception)
            {
                ErrHandler.Show(ErrorDiscription.NaNData + " Name:" + FileName + "  RemoveLastList()");
            }

        }

        public void Clear()
        {
            Data.Clear();
        }
        
        public bool Contain(string s)
        {
            foreach (var d in Data)
            {
                if (d.Name == s)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region File Controll
        public bool SaveFile()
        {
            return SaveFile(FileName, false);
        }

        /// <summary>
        /// The target path is changed first, so later SaveFile() and OpenFile() calls use the new
        /// path even if this write fails.
        /// </summary>
        public bool SaveFile(string NewFileName)
        {
            FileName = NewFileName;
            return SaveFile(FileName, false);
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, so only an explicit confirm counts; a cancel leaves
        /// FileName unchanged and returns false.
        /// </summary>
        public bool SaveFileDialog()
        {
            SaveFileDialog SavingController = new SaveFileDialog();
            if (SavingController.ShowDialog() == true)
            {
                FileName = SavingController.FileName;
                return SaveFile(FileName, false);
            }
            return false;
        }

        public bool SaveFile(string FileName, bool append)
        {
            FileStream Fs;
            if (append)
            {
                Fs = new FileStream(FileName, FileMode.Append);
            }
            else
            {
                Fs = new FileStream(FileName, FileMode.Create);
            }
            // Closing the writer flushes it and closes the underlying stream; on a write error
            // only the stream is closed, quietly, and false is returned.
            StreamWriter Sw = new StreamWriter(Fs, Encoding.UTF8);
            try
            {
                Sw.Write(ToString());
                Sw.Close();
                return true;
            }
            catch (Exception)
            {
                try { Fs.Close(); } catch (Exception) { }
                return false;
            }
        }
        
        public bool OpenFile(string FileName)
        {
            bool isRun = false;
            // Placeholder target, so data lines that come before any '*' header still have a list
            // to go into; such a list is added only if a '*End' line follows.
            PList tempList = new PList("NaN");
            
            if (File.Exists(FileName))
            {
                Data.Clear();
                FileStream Fs = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                StreamReader Sr = new StreamReader(Fs, Encoding.UTF8);
                string Line = "";
                try
                {
                while ((Line = Sr.ReadLine()) != null) //注释筛查
                {
                    #region comment_filter
                    string tempStrLine;
                    if (Line.Contains("//"))
                    {
                       // Keeps only the text before the first '/' character, so 'a,1//note' is
                       // read as 'a,1'.
                       tempStrLine = Line.Split('/')[0];
                    }
                    else
                    {
                        tempStrLine = Line;
                    }
                    #endregion

                    // Every tab is removed, including tabs inside quoted text, so indentation
                    // never reaches the keyword switch. Spaces are kept, so a line such as '@End '
                    // matches no keyword.
                    tempStrLine = tempStrLine.Contains("\t") ? tempStrLine.Replace("\t", "") : tempStrLine;

                    #region KeyWord
                    switch (tempStrLine)
                    {
                        // Lines before @Start fall into the default branch while isRun is false
                        // and are ignored.
                        case "@Start":
                            isRun = true;
                            break;
                        // Reading stops here, and anything after @End in the file is never read.
                        case "@End":
                            Fs.Close();
                            Sr.Close();
                            return true;
                        // Commits the list being built. A repeated name is rejected by AddList,
                        // and that list's data is not added.
                        case "*End":
                            AddList(tempList);
                            break;                            
                        case ""://如果為空行
                            break;
                        default:
                            if (isRun)
                            {
                                if (tempStrLine.First() == '*')//如果為LST開始記號，如:"*在型態3評estParameter@SendPacket"
                                {
                                    // A line starting with '*' that is not '*End' begins a new
                                    // list, named by the text after all leading asterisks. The
                                    // previous list is dropped unless its '*End' was already seen.
                                    tempList = new PList(tempStrLine.TrimStart('*'));
                                    break;
                                }
                                else
                                {
                                    // Any other line after @Start is parsed into one Nodes record
                                    // for the current list.
                                    tempList.AddNodes(StringLineVerify(tempStrLine));
                                }
                            }
                            break;
                    }
                    #endregion
                }
                }
                finally
                {
                    Sr.Close();
                }
            }
            // Reached when the file is missing or when the input ends without an @End line.
            return false;
        }



        public bool OpenFile()
        {
            return OpenFile(FileName);
        }
       
        /// <summary>
        /// Uses the same nullable-bool check as SaveFileDialog; on confirm, the chosen path becomes
        /// FileName before loading.
        /// </summary>
        public bool OpenFileDialog()
        {
            OpenFileDialog OpeningController = new OpenFileDialog();
            if (OpeningController.ShowDialog() == true)
            {
                FileName = OpeningController.FileName;
                return OpenFile(FileName);
            }
            return false;
        }

        /// <summary>
        /// Turns one data line into a Nodes record whose first value is its name and whose other
        /// values are its data. Quoted text is kept whole as string values, and everything outside
        /// quotes is split on commas and typed by DataVerify. Returns null if no value was found or
        /// if the first value's Variable is not Variable.String.
        /// </summary>
        private Nodes StringLineVerify(string StrLine)
        {
            LinkedList<Node> DataArray = new LinkedList<Node>();

            //字串是否包涵 "
            if (StrLine.Contains("\""))
            {
                // Splits on every double quote not preceded by a backslash, so the segments
                // alternate between outside and inside quotes. Example: 'speed,"fast run",3' gives
                // 'speed,', 'fast run' and ',3'.
                string[] StrLines = Regex.Split(StrLine, "(?<!\\\\)\"");
                int i = 0;
                foreach (string str in StrLines)
                {
                    if (str != "") // "[string]"
                    {
                        // A segment with no comma at either end is taken as quoted text, so commas
                        // inside it are kept. Segments outside quotes begin or end with the comma
                        // that separated them from a quote, which sends them to the comma split
                        // below.
                        if (str.First() != ',' && str.Last() != ',')
                        {
                            try
                            {
                                // Unescapes backslash-n, backslash-r and backslash-t unless the
                                // backslash is itself escaped, then turns a double backslash into
                                // one and backslash-quote into a quote. The double-backslash step
                                // runs after the letter escapes, so an escaped backslash followed
                                // by n stays a literal backslash and n.
                                string unescaped = Regex.Replace(str, @"(?<!\\)\\n", "\n");
                                unescaped = Regex.Replace(unescaped, @"(?<!\\)\\r", "\r");
                                unescaped = Regex.Replace(unescaped, @"(?<!\\)\\t", "\t");
                                unescaped = Regex.Replace(unescaped, @"\\\\", "\\");
                                unescaped = Regex.Replace(unescaped, "\\\\\"", "\"");                                
                                DataArray.AddLast(new Node(unescaped));
                            }
                            catch (Exception)
                            {}
                        }
                        else
                        {
                            // Each non-empty comma piece is typed by DataVerify, so the empty
                            // pieces next to the quotes are dropped.
                            foreach (var t in str.Split(','))
                            {
                                if (t != "")
                                {
                                    DataArray.AddLast(DataVerify(t));
                                }
                            }
                        }
                    }
                    else if(str == ""&&i<StrLines.Length-1)// ,"" ,
                    {
                        // An empty segment that is not the last one stands for an empty quoted
                        // string, as in 'name,"",2', and is kept as an empty String value.
                        DataArray.AddLast(new Node(str,Variable.String));
                        
                    }
                    i++;
                }
                
            }
            else
            {
                // Without quotes the line is a plain comma list, and empty pieces, as in 'a,,1',
                // are skipped.
                foreach (var str in StrLine.Split(','))
                {
                    if (str !="")
                    {
                        DataArray.AddLast(DataVerify(str));
                    }
                }                
            }
            
            // The first value must be tagged as a string to serve as the record name.
            if (DataArray.Count == 0 || DataArray.First().Variable != Variable.String)
            {
                return null;
            }
            
            // Example: 'speed,"fast run",3' yields a Nodes named from the first value, holding the
            // nodes for 'fast run' and 3.
            string Name = DataArray.ElementAt(0).Data;
            DataArray.RemoveFirst();
            return new Nodes(Name, DataArray.ToArray());        
        }

        /// <summary>
        /// Infers a value's type from its text, trying these rules in order: an explicit (type)
        /// cast prefix, a d/D/f/F suffix, a single decimal point, plain digits, a leading minus,
        /// the words true/false, and 0x/0b prefixes. Anything unmatched becomes a Node built from
        /// the raw text, and an empty string gives null.
        /// </summary>
        private Node DataVerify(string Data)
        {            
            char[] FloatSet = { 'f', 'd', 'D', 'F' };
            if (Data != "")
            {
                #region Noraml_Cast
                
                try
                {
                    if (Data.Contains('(') && Data.Contains(')'))
                    {
                        // Any token holding both parentheses is treated as a cast: '(int)5' trims
                        // to 'int)5' and splits into 'int' and '5'. An unknown type name keeps the
                        // whole token as text.
                        string[] tempDataLine = Data.TrimStart('(').Split(')');
                        switch (tempDataLine[0])
                        {
                                // Trailing float suffixes are trimmed first, so '(double)2.5d'
                                // gives 2.5.
                                case "double":
                                case"Double":
                                    return new Node(Convert.ToDouble(tempDataLine[1].TrimEnd(FloatSet)));

                                case "float":
                                case "Float":
                                    return new Node((float)Convert.ToDouble(tempDataLine[1].TrimEnd(FloatSet)));

                                case "byte":
                                case "Byte":
                                    return new Node(Convert.ToByte(tempDataLine[1]));

                                case "bool":
                                case "Bool":
                                case"Boolean":
                                    if (tempDataLine[1].Trim(' ').Length == 1)
                                    {
                                        // The one-character forms T/t/1 and F/f/0 are accepted
                                        // here before falling back to Convert.ToBoolean, which
                                        // takes words such as 'true' or 'False'.
                                        switch (tempDataLine[1].Trim(' '))
                                        {
                                            case "T":
                                            case "1":                                            
                                            case "t":
                                                return new Node(true);
                                            case "F":
                                            case "f":
                                            case "0":
                                                return new Node(false);
                                            default:
                                                break;
                                        }
                                    }
                                    return new Node(Convert.ToBoolean(tempDataLine[1]));
 
                                case "int32":
                                case "Int32":
                                case "Int":
                                case "int":
                                    return new Node(Convert.ToInt32(tempDataLine[1]));
                                case "int64":
                                case "Int64":
                                    return new Node(Convert.ToInt64(tempDataLine[1]));

                                case "Char":
                                case "char":
                                    return new Node(Convert.ToChar(tempDataLine[1]));

                                case "String":
                                case "string":
                                    return new Node(tempDataLine[1]);
                                default:
                                    return new Node(Data);
                            }
                    }
                }
                catch (Exception)
                {
                    // A failed conversion, such as '(byte)300', shows a message box and keeps the
                    // token as text without trying the later rules.
                    System.Windows.MessageBox.Show("Casting Verify Fail!! (" + Data + ")");
                    return new Node(Data);
                }

                #endregion

                #region Float_Verify
                try
                {
                    // A final d/D marks a double and a final f/F marks a float, so '2.5f' gives
                    // the float 2.5. If the rest does not parse, as with 'Bad' or 'self', the
                    // error is swallowed and the next rules run.
                    switch (Data.Last())
                    {
                        case 'd':
                            return new Node(Convert.ToDouble(Data.TrimEnd('d')));
                        case 'D':
                            return new Node(Convert.ToDouble(Data.TrimEnd('D')));
                        case 'f':
                            return new Node((float)Convert.ToDouble(Data.TrimEnd('f')));
                        case 'F':
                            return new Node((float)Convert.ToDouble(Data.TrimEnd('F')));
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                    
                }
                #endregion

                #region FP(float)_verify
                // Exactly one '.' with no suffix is read as a double, so '3.14' becomes 3.14,
                // while '1.2.3' skips this rule.
                if (Data.Count(f => f == '.') == 1)
                {
                    try
                    {
                        return new Node(Convert.ToDouble(Data));
                    }
                    catch (Exception)
                    {                        
                    }
                }
                #endregion

                #region Digit_Verify
                // Only unsigned digit strings reach this rule. A value beyond the Int64 range
                // makes the parse throw, and the token falls through to the later rules and ends
                // as text.
                if (Data.All(char.IsDigit))
                {
                    try
                    {
                        long TempDigit = Convert.ToInt64(Data);
                        // Values up to 65534 become int and larger ones become long, so '65534' is
                        // an int and '65535' is a long.
                        return TempDigit < 65535 ? new Node((int)TempDigit) : new Node(TempDigit);
                    }
                    catch (Exception)
                    {
                    }
                }

                // A single leading minus is accepted; values below the Int32 range become long.
                if (Data.Count(f => f == '-') == 1 && Data.First() == '-' && Data.Trim('-').All(char.IsDigit))
                {
                    try
                    {
                        long TempDigit = Convert.ToInt64(Data);
                        // Example: '-42' gives the int -42, and '-3000000000' gives a long.
                        return TempDigit >= int.MinValue ? new Node((int)TempDigit) : new Node(TempDigit);
                    }
                    catch (Exception)
                    {
                    }
                }
                #endregion

                #region Bool_verify
                // Only these four spellings count, so 'TRUE' stays text.
                switch (Data)
                {
                    case "True":
                    case "true":
                        return new Node(true);
                    case "False":
                    case "false":
                        return new Node(false);                        
                    default:
                        break;
                }
                #endregion

                #region Unit_Verify
                // Trimmed copy used only for the prefix checks; the fallback below still keeps the
                // untrimmed text.
                string DataFormat = Data.Trim(' ');                
                if (DataFormat.Length > 1 && DataFormat.ElementAt(0) == '0')
                {
                    if (DataFormat.ElementAt(1) == 'X' || DataFormat.ElementAt(1) == 'x')//十六進位
                    {
                        try
                        {
                            // Splits at the prefix letter, so the part after it holds the hex
                            // digits; '0x' with nothing after it fails the parse and remains text.
                            String[] Temp = DataFormat.Split(DataFormat.ElementAt(1));
                            // Hex is parsed as uint and then widened, so "0x1A" gives 26 tagged
                            // Hex. More than eight hex digits fails the parse, and the token stays
                            // text.
                            return new Node(uint.Parse(Temp[1], System.Globalization.NumberStyles.HexNumber), Variable.Hex);
                        }
                        catch (Exception)
                        { }
                    }                        

                    if (DataFormat.ElementAt(1) == 'b' || DataFormat.ElementAt(1) == 'B')//二進位
                    {
                        // The digit check lets '0b102' through, but Convert.ToInt64 with base 2
                        // then rejects the 2 and the token stays text. '0b101' gives 5 tagged
                        // Binary.
                        if(DataFormat.Split(DataFormat.ElementAt(1))[1].All(char.IsDigit))
                        {
                            try
                            {
                                string[] Temp = DataFormat.Split(DataFormat.ElementAt(1));
                                return new Node(Convert.ToInt64(Temp[1], 2), Variable.Binary);
                            }
                            catch
                            { }
                        }
                    }
                }
                #endregion

                // Fallback: the original, untrimmed text becomes the value.
                return new Node(Data);                                
                
            }
            else
            {
                return null;
            }
        }

        #endregion
        #region ToString
        public override string ToString()
        {
            string TempText = "@Start\r\n\r\n";
            foreach (PList List in Data)
            {
                TempText += List + "\r\n";
            }
            return TempText + "@End";
        }
        #endregion

        #region NestClass&Attribute
        /// <summary>
        /// Message texts passed to ErrHandler.Show, each starting with a short error code; callers
        /// append FileName and the call that failed.
        /// </summary>
        private static class ErrorDiscription
        {
            public static string NaNIndex = "#E(PF0) : Index Didn't Existed.";
            public static string NaNData = "#E(PF1) : Data Didn't Existed.";
            public static string NaNNode = "#E(PF2) : Old List Is Null, Denied of Data Setting.";
            public static string NaNName = "#E(PF3) : Name Didn't Existed.";
            public static string RepeatedName = "#E(PF4) : Name is Repeated.";
        }
        #endregion

        #region Private_Method
        /// <summary>
        /// Exact, case-sensitive name test used by both AddList overloads to keep names unique.
        /// </summary>
        private bool CheckExist(string Name)
        {
            foreach (PList List in Data)
            {
                if (List.Name == Name)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        
    }

    
}
