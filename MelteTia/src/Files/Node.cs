/*
 * Wraps one typed value: a Node keeps the value as an object plus a Variable tag, and the tag
 * decides how the value is cast on every read and write. The constructors either take the tag from
 * the caller or infer it from the value's runtime type in NewData. Both routes then store through
 * the Data setter, which converts to the tagged type. Reads cast back by the same tag and yield
 * null when the cast fails. ToString renders the value as literal text whose form follows the tag:
 * a suffix, quotes with escapes, or a 0x/0b prefix.
 */
using System;
using System.Linq;
using System.Windows;

namespace Files
{
	/// <summary>
	/// 结点类，用于节点集合
	/// </summary>
	public class Node
	{
		/// <summary>
		/// Boxed value of the CLR type chosen by V_t when stored through Data; null for NaN or
		/// before any successful store.
		/// </summary>
		private object _Value;
		/// <summary>
		/// 定义结点关联变量的类型
		/// </summary>
		private Variable V_t;
		/// <summary>
		/// Message texts shown in message boxes when type inference or a store fails.
		/// </summary>
		private static class ErrorDiscription
		{
			public static string E_N0 = "#E(N0) : Node Variable Type Verify Error";
			public static string E_N1 = "#E(N1) : Node Value Setting Error, Because of Difference Variable Type";
			public static string E_N2 = "#E(N2) : Node's Variable Type Is Null, Denied of Value Setting ";
		}
		/// <summary>
		/// 使用自动类型识别数据的构造函数
		/// </summary>
		/// <param name="Data">要关联变量对象</param>
		public Node(object Data)
		{
			NewData(Data);
		}
		/// <summary>
		/// 使用指定的数据类型构造的构造函数
		/// </summary>
		/// <param name="Data">装载的变量</param>
		/// <param name="Variable">指定的变量类型</param>
		public Node(long Data, Variable Variable)
		{
			// The tag is set before Data so the setter converts by the chosen tag; e.g. Node(255,
			// Variable.Hex) stores the long 255 and prints as 0xff.
			this.V_t = Variable;
			this.Data = Data;
		}
		/// <summary>
		/// 使用指定的数据类型构造的构造函数
		/// </summary>
		/// <param name="Data">装载的变量</param>
		/// <param name="Variable">指定的变量类型</param>
		public Node(object Data, Variable Variable)
		{
			// Each case unboxes Data to one exact type, so the boxed value must already be that
			// type: a boxed int passed with Variable.Long throws InvalidCastException out of the
			// constructor. Char, Byte and NaN have no case and fall to NewData, which infers the
			// tag from the value and ignores the one passed.
			switch (Variable)
			{
				case Variable.Boolean:
					this.V_t = Variable;
					this.Data = (bool)Data;
					break;
				case Variable.Double:
					this.V_t = Variable;
					this.Data = (double)Data;
					break;
				case Variable.Float:
					this.V_t = Variable;
					this.Data = (float)Data;
					break;
				case Variable.String:
					this.V_t = Variable;
					this.Data = (string)Data;
					break;
				case Variable.Int:
					this.V_t = Variable;
					this.Data = (int)Data;
					break;
				case Variable.Long:
					this.V_t = Variable;
					this.Data = (long)Data;
					break;
				case Variable.Hex:
					this.V_t = Variable;
					this.Data = (long)Data;
					break;
				// Binary is unboxed as long, but the setter narrows it to int, which is what the
				// getter and ToString read back.
				case Variable.Binary:
					this.V_t = Variable;
					this.Data = (long)Data;
					break;
				default:
					NewData(Data);
					break;
			}
		}
		/// <summary>
		/// 获取结点关联变量类型
		/// </summary>
		/// <returns>类型</returns>
		public Variable Variable
		{

			get
			{
				return V_t;
			}
		}
		/// <summary>
		/// 获取/设置结点变量值
		/// </summary>
		/// <returns>变量值</returns>
		public dynamic Data
		{
			get
			{
				try
				{
					// Binary shares the int path and Hex the long path, the same grouping the
					// setter uses when storing.
					switch (V_t)
					{
						case Variable.Double:
							return (double)_Value;
						case Variable.Float:
							return (float)_Value;
						case Variable.Int:
						case Variable.Binary:
							return (int)_Value;
						case Variable.String:
							return (string)_Value;
						case Variable.Char:
							return (char)_Value;
						case Variable.Byte:
							return (byte)_Value;
						case Variable.Boolean:
							return (bool)_Value;
						case Variable.Long:
						case Variable.Hex:
							return (long)_Value;
						default:
							return null;
					}
				}
				catch (Exception e)
				{
					// A failed cast, such as a null _Value under a value-type tag, yields null
					// instead of throwing.
					return null;
				}
			}
			set
			{
				try
				{
					// value is dynamic, so each cast is a runtime conversion: an int 2 assigned to
					// a Double node is stored as the double 2, and a long assigned to a Binary
					// node is narrowed to int.
					switch (V_t)
					{
						case Variable.Double:
							_Value = (double)value;
							break;
						case Variable.Float:
							_Value = (float)value;
							break;
						case Variable.Int:
						case Variable.Binary:
							_Value = (int)value;
							break;
						case Variable.String:
							_Value = (string)value;
							break;
						case Variable.Char:
							_Value = (char)value;
							break;
						case Variable.Byte:
							_Value = (byte)value;
							break;
						case Variable.Boolean:
							_Value = (bool)value;
							break;
						case Variable.Long:
						case Variable.Hex:
							_Value = (long)value;
							break;
						// NaN discards whatever is assigned and stores null; NewData relies on
						// this both for null input and for types it cannot classify.
						case Variable.NaN:
							_Value = null;
							break;
						default:
							// Here, and on a failed conversion below, _Value keeps its previous
							// value; only a message box reports it.
							MessageBox.Show(ErrorDiscription.E_N2 + "(" + V_t + ")");
							break;
					}
				}
				catch (Exception e)
				{
					MessageBox.Show(ErrorDiscription.E_N1);
				}
			}
		}
		protected void NewData(object Data)
		{
			// Null input gets the NaN tag, so the node holds null and ToString prints an empty
			// string.
			if (Data == null)
			{
				V_t = Files.Variable.NaN;
				this.Data = null;
			}
			else
			{
				// Matching is by the short type name. Int16 is widened into an Int node. Any other
				// unlisted type, unsigned ones included, gets NaN after a message box, so its
				// value is dropped and not stored.
				switch (Data.GetType().Name)
				{
					case "Double":
						V_t = Variable.Double;
						break;
					case "Single":
						V_t = Variable.Float;
						break;
					case "Int32":
						V_t = Variable.Int;
						break;
					case "Int16":
						V_t = Variable.Int;
						break;
					case "String":
						V_t = Variable.String;
						break;
					case "Char":
						V_t = Variable.Char;
						break;
					case "Byte":
						V_t = Variable.Byte;
						break;
					case "Boolean":
						V_t = Variable.Boolean;
						break;
					case "Int64":
						V_t = Variable.Long;
						break;
					default:
						MessageBox.Show(ErrorDiscription.E_N0 + "(" + Data.GetType().Name + ")");
						V_t = Variable.NaN;
						break;
				}
				// Stored through the setter so the value is converted to the inferred tag; under
				// NaN this leaves null.
				this.Data = Data;
			}
		}
		/// <summary>
		/// 输出单节点变量值
		/// </summary>
		/// <returns>变量值</returns>
		public override string ToString()
		{
			switch (this.Variable)
			{
				case Variable.Boolean:
					// Boolean text comes from bool.ToString, giving True or False.
					return _Value.ToString();
				case Variable.Double:
					// Double and Float get a d or f suffix after text formatted in the current
					// culture: 1.5 gives 1.5d.
					return _Value + "d";
				case Variable.Float:
					return _Value + "f";
				case Variable.String:
					// A null string prints as two quotes. Backslashes are doubled first so the
					// backslashes added by the later escapes are not doubled again: the text a"b
					// prints as "a\"b".
					string s = (string)_Value ?? "";
					if (s.Contains('\\'))
					{
						s = s.Replace("\\", "\\\\");
					}
					if (s.Contains('\n'))
					{
						s = s.Replace("\n", "\\n");
					}
					if (s.Contains('\r'))
					{
						s = s.Replace("\r", "\\r");
					}
					if (s.Contains('\t'))
					{
						s = s.Replace("\t", "\\t");
					}
					if (s.Contains('\"'))
					{
						s = s.Replace("\"", "\\\"");
					}
					return "\"" + s + "\"";
				case Variable.Int:
					return _Value.ToString();
				case Variable.Long:
					return _Value.ToString();
				case Variable.Hex:
					// Values below 16 get a leading zero so they show two digits: 10 gives 0x0a,
					// 255 gives 0xff.
					if ((long)_Value < 16)
					{
						return "0x0" + Convert.ToString((long)_Value, 16);
					}
					else
					{
						return "0x" + Convert.ToString((long)_Value, 16);
					}
				case Variable.Binary:
					string b = Convert.ToString((int)_Value, 2);
					// Left-pads with zeros to at least eight digits: 5 gives 0b00000101, while
					// longer values keep all their digits.
					for (; b.Length < 8; b = "0" + b) ;
					return "0b" + b;
				default:
					// Char, Byte and NaN land here; a value prints with its tag in brackets, e.g.
					// (Char)x, and a null value prints as nothing.
					if (_Value != null)
					{
						return "("+Variable.ToString()+")"+_Value.ToString();
					}
					else
					{
						return "";
					}
			}
		}
	}
}
