using System;
using System.Collections.Generic;
using System.Linq;

namespace Files
{
    /// <summary>
    /// 結點集列表：名稱 + 有序的結點集，PFile 中的一節
    /// </summary>
    public class PList
    {
        public readonly string Name;
        private static class ErrorDiscription
        {
            public static string NaNIndex = "#E(PL0) : Nodes Index Didn't Existed.";
            public static string NaNName = "#E(PL1) : Nodes Name Didn't Existed.";
        }
        private LinkedList<Nodes> Data = new LinkedList<Nodes>();

        public PList(string Name)
        {
            this.Name = Name;
        }

        /// <summary>
        /// An index out of range shows an error and returns null.
        /// </summary>
        public Nodes this[int index]
        {
            get
            {
                try
                {
                    return Data.ElementAt(index);
                }
                catch (Exception)
                {
                    ErrHandler.Show(ErrorDiscription.NaNIndex + " Name:" + Name + "(this[" + index + "]:get)");
                    return null;
                }
            }
        }

        /// <summary>
        /// The first Nodes with a matching name wins. A missing name shows an error and returns null.
        /// </summary>
        public Nodes this[string NodesName]
        {
            get
            {
                foreach (Nodes nodes in Data)
                {
                    if (nodes.Name == NodesName)
                    {
                        return nodes;
                    }
                }
                ErrHandler.Show(ErrorDiscription.NaNName + " Name:" + Name + "(this[" + NodesName + "]:get)");
                return null;
            }
        }

        public int Count
        {
            get
            {
                return Data.Count;
            }
        }

        /// <summary>
        /// A null Nodes (a line PFile could not read) is skipped.
        /// </summary>
        public void AddNodes(Nodes nodes)
        {
            if (nodes != null)
            {
                Data.AddLast(nodes);
            }
        }

        public void AddData(string Key, object Value)
        {
            Nodes nodes = new Nodes(Key);
            nodes.AddLast(new Node(Value));
            Data.AddLast(nodes);
        }

        public void AddData(string Key, object Value, Variable Variable)
        {
            Nodes nodes = new Nodes(Key);
            nodes.AddLast(new Node(Value, Variable));
            Data.AddLast(nodes);
        }

        public string[] GetAllNodesName()
        {
            LinkedList<string> names = new LinkedList<string>();
            foreach (var nodes in Data)
            {
                names.AddLast(nodes.Name);
            }
            return names.ToArray();
        }

        /// <summary>
        /// "*Name", one Nodes per line, then "*End": the layout PFile.OpenFile reads back.
        /// </summary>
        public override string ToString()
        {
            string TempText = "*" + Name + "\r\n";
            foreach (Nodes nodes in Data)
            {
                TempText += nodes + "\r\n";
            }
            return TempText + "*End";
        }
    }
}
