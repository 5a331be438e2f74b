/*
 * Keeps an ordered list of Node values under a fixed Name, and the first node also serves as the
 * collection's main value. Each index-based member walks the linked list with ElementAt and then
 * uses Find or Remove with that Node to reach its list entry, so cost grows with the position.
 * Failures from bad indexes or empty lists are caught, passed to ErrHandler.Show in most members,
 * and turned into null or false. ToString writes the name and each node's literal text as one
 * comma-separated line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Files
{
	/// <summary>
	/// 结点集：结点关键名称 + 结点类 + Null：结点类集相当于一个字典
	/// 基于双向链表
	/// </summary>
	public class Nodes
	{
		/// <summary>
		/// Key written first by ToString; assigned only in the constructors.
		/// </summary>
		public readonly string Name;
		private static class ErrorDiscription
		{
			public static string NaNIndex = "#E(NS0) : Node Index Didn't Existed.";
			public static string NaNData = "#E(NS1) : Node Dara didn't Existed.";
			public static string NaNNode = "#E(NS2) : Old Node Is Null, Denied of Data Setting.";
		}
		/// <summary>
		/// Nodes in order; the first entry is the one that Value, GetValue and SetValue read and
		/// write.
		/// </summary>
		private LinkedList<Node> _Data = new LinkedList<Node>();
		/// <summary>
		/// 构造为NodeData
		/// </summary>
		/// <param name="Name">结点名称</param>
		public Nodes(string Name)
		{
			this.Name = Name;
		}
		/// <summary>
		/// 构造为NodeData,设置参数并且关联到结果至List_Data
		/// </summary>
		/// <param name="Name">结点名称</param>
		/// <param name="nodes">结点集合</param>
		public Nodes(string Name, Node[] nodes)
		{
			// Copies the array's nodes in order into a new list; the Node objects themselves are
			// shared with the caller. A null array throws ArgumentNullException.
			_Data = new LinkedList<Node>(nodes);
			this.Name = Name;
		}
		/// <summary>
		/// 获取/设置 索引结点
		/// </summary>
		/// <param name="index">索引结点<i>结点</i></param>
		/// <returns>索引结点<i>结点</i></returns>
		public Node this[int index] //索引器
		{
			get
			{
				try
				{
					// An index outside 0..Count-1 makes ElementAt throw; the error is reported and
					// the result is null.
					return _Data.ElementAt(index);
				}
				catch (Exception e)
				{
					ErrHandler.Show(ErrorDiscription.NaNIndex + " " + "Name:" + Name + "(this[" + index + "]:get)");
					return null;
				}
			}
			set
			{
				try
				{
					// Find matches by reference and returns the first entry holding that Node. The
					// new node goes in after that entry and the entry is then removed, so value
					// takes the same position. If the same Node object also appears earlier in the
					// list, the earlier entry is the one replaced.
					var lnode = _Data.Find(_Data.ElementAt(index));
					_Data.AddAfter(lnode, value);
					_Data.Remove(lnode);
				}
				catch (Exception e)
				{
					ErrHandler.Show(ErrorDiscription.NaNIndex + " " + "Name:" + Name + "(this[" + index + "]:set)");
				}
			}
		}
		/// <summary>
		/// 获取/设置 首节点的数据
		/// </summary>
		/// <returns>首节点的数据</returns>
		public dynamic Value
		{
			get
			{
				try
				{
					// Reads the first node through its Data getter, so the result has that node's
					// tag type; an empty list is reported and yields null.
					return _Data.ElementAt(0).Data;
				}
				catch (Exception e)
				{
					ErrHandler.Show(ErrorDiscription.NaNData + " " + "Name:" + Name + "(Value:get)");
					return null;
				}

			}
			set
			{
				// An empty list gets a new first node whose tag is inferred from value. Otherwise
				// the first node keeps its tag and value is converted to it; e.g. assigning 3 to a
				// String node fails inside the Node setter and leaves the old value.
				if (_Data.Count == 0)
				{
					_Data.AddFirst(new Node(value));
				}
				else
				{
					_Data.ElementAt(0).Data = value;
				}
			}
		}
		/// <summary>
		/// 获取数据
		/// </summary>
		/// <typeparam name="T">数据类型</typeparam>
		/// <returns>数据</returns>
		public T GetValue<T>()
		{
			try
			{
				// The dynamic result is converted to T at runtime; an empty list or a failed
				// conversion returns default(T) without any message.
				return (T)_Data.ElementAt(0).Data;
			}
			catch (Exception e)
			{
				return default(T);
			}
		}
		public void SetValue<T>(T value)
		{
			if (_Data.Count == 0)
			{
				// Same path as the Value setter: on an empty list the new node's tag comes from
				// the runtime type of value.
				_Data.AddFirst(new Node(value));
			}
			else
			{
				_Data.ElementAt(0).Data = value;
			}
		}
		/// <summary>
		/// 获取结点数量
		/// </summary>
		public int Count
		{
			get
			{
				return _Data.Count;
			}
		}
		/// <summary>
		/// 首增结点
		/// </summary>
		/// <param name="node">新节点</param>
		public void AddFirst(Node node)
		{
			_Data.AddFirst(node);
		}
		/// <summary>
		/// 首增结点
		/// </summary>
		/// <param name="Data">新节点数据</param>
		public void AddFirst(object Data)
		{
			_Data.AddFirst(new Node(Data));
		}
		//末增结点
		/// <summary>
		/// 末增结点
		/// </summary>
		/// <param name="node">新节点</param>
		public void AddLast(Node node)
		{
			_Data.AddLast(node);
		}
		/// <summary>
		/// 末增结点
		/// </summary>
		/// <param name="Data">新节点数据</param>
		public void AddLast(object Data)
		{
			_Data.AddLast(new Node(Data));
		}
		/// <summary>
		/// 在索引处后面插入结点
		/// </summary>
		/// <param name="index">索引点</param>
		/// <param name="NewNode">新节点</param>
		/// <returns>success/failed</returns>
		public bool AddAfter(int index, Node NewNode)
		{
			try
			{
				// Inserts right after the entry found for the node at index, so the new node takes
				// position index + 1; an invalid index is reported and returns false.
				_Data.AddAfter(_Data.Find(_Data.ElementAt(index)), NewNode);
				return true;
			}
			catch (Exception e)
			{
				ErrHandler.Show(ErrorDiscription.NaNData + " " + "AddAfter(Index:" + index + ")");
				return false;
			}
		}
		/// <summary>
		/// 在索引处后面插入结点
		/// </summary>
		/// <param name="index">索引点</param>
		/// <param name="Data">新节点数据</param>
		/// <returns>success/failed</returns>
		public bool AddAfter(int index, object Data)
		{
			try
			{
				// Unlike the Node overload, a failure here returns false without any message.
				_Data.AddAfter(_Data.Find(_Data.ElementAt(index)), new Node(Data));
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// 在索引点替换结点
		/// </summary>
		/// <param name="index">索引点</param>
		/// <param name="NewNode">新节点</param>
		/// <returns>success/failed</returns>
		public bool Replaced(int index, Node NewNode)
		{
			try
			{
				// The new node is inserted after the old one first, so ElementAt(index) still
				// yields the old node for the Remove: A,B,C with index 1 becomes A,B,X,C and then
				// A,X,C.
				_Data.AddAfter(_Data.Find(_Data.ElementAt(index)), NewNode);
				_Data.Remove(_Data.ElementAt(index));
				return true;
			}
			catch (Exception e)
			{
				ErrHandler.Show(ErrorDiscription.NaNData + " " + "Name:" + Name + "  " + "Replaced(Index:" + index + ")");
				return false;
			}
		}
		/// <summary>
		/// 在索引点替换结点
		/// </summary>
		/// <param name="index">索引点</param>
		/// <param name="Data">新节点数据</param>
		/// <returns>success/failed</returns>
		public bool Replaced(int index, object Data)
		{
			try
			{
				// Same insert-then-remove order as the Node overload, with the new node's tag
				// inferred from Data.
				_Data.AddAfter(_Data.Find(_Data.ElementAt(index)), new Node(Data));
				_Data.Remove(_Data.ElementAt(index));
				return true;
			}
			catch (Exception e)
			{
				ErrHandler.Show(ErrorDiscription.NaNData + " " + "Name:" + Name + "  " + "Replaced(Index:" + index + ")");
				return false;
			}
		}
		/// <summary>
		/// 移除结点
		/// </summary>
		/// <param name="index">索引点</param>
		/// <returns>success/failed</returns>
		public bool Remove(int index)
		{
			try
			{
				// Remove by value drops the first entry holding that Node object.
				_Data.Remove(_Data.ElementAt(index));
				return true;
			}
			catch(Exception e)
			{
				ErrHandler.Show(ErrorDiscription.NaNData + " " + "Name:" + Name + "  " + "Remove(Index:" + index + ")");
				return false;
			}
		}
		/// <summary>
		/// 移除首结点
		/// </summary>
		/// <returns>success/failed</returns>
		public bool RemoveFirst()
		{
			try
			{
				// On an empty list LinkedList throws InvalidOperationException; this is reported
				// and returns false.
				_Data.RemoveFirst();
				return true;
			}
			catch(Exception e)
			{
				ErrHandler.Show(ErrorDiscription.NaNData + " " + "Name:" + Name + " " + "(RemoveFirst)");
				return false;
			}
		}
		/// <summary>
		/// 移除末结点
		/// </summary>
		/// <returns>success/failed</returns>
		public bool RemoveLast()
		{
			try
			{
				_Data.RemoveLast();
				return true;
			}
			catch(Exception e)
			{
				ErrHandler.Show(ErrorDiscription.NaNData + " " + "Name:" + Name + " " + "(RemoveLast)");
				return false;
			}
		}
		/// <summary>
		/// 获取所有结点
		/// </summary>
		/// <returns>结点</returns>
		public LinkedList<Node> GetAllData()
		{
			// Returns a new list, so adding to or removing from it leaves this collection
			// unchanged. It holds the same Node objects, though, so changing their Data does
			// change this collection.
			LinkedList<Node> nodes = new LinkedList<Node>();
			foreach (Node i in _Data)
			{
				nodes.AddLast(i);
			}
			return nodes;
		}
		/// <summary>
		/// 输出键值对所有大小
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// An Int 3 and a String a under the name key give key,3,"a"; an empty collection
			// yields just the name and a comma. Each ElementAt call walks from the head of the
			// list.
			string result=Name+",";
			for (int i = 0; i < _Data.Count; i++)
			{
				result += _Data.ElementAt(i).ToString();
				if (i < _Data.Count - 1)
				{
					result += ",";
				}
			}
			return result;
		}
	}
}
