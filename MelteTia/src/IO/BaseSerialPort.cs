/*
 * Wraps a SerialPort whose incoming bytes are collected by an asynchronous read loop into a shared
 * queue. Open starts Listen, which arms a read on the port stream. Each completion copies the
 * bytes into RxBuffer under lockObject, raises DataRecieved, and arms the next read while the port
 * stays open. Consumers drain the queue through BytesRecieved, or through ReadExisting and
 * StringRecieved, which decode the drained bytes as ASCII. Settings must be applied before
 * opening; Initial does both, and static helpers list port names and, through WMI, device
 * captions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;

namespace IO
{
	/// <summary>
	/// 基础串口操控
	/// </summary>
	public class BaseSerialPort
	{
		/// <summary>
		/// Guards RxBuffer between the read callback, which enqueues, and BytesRecieved, which
		/// drains; BytesToRead and RecievedFlag read the count without it.
		/// </summary>
		private object lockObject = new object();
		private SerialPort Port = new SerialPort();
		/// <summary>
		/// Public, so callers can reach the queue directly without taking lockObject.
		/// </summary>
		public Queue<byte> RxBuffer = new Queue<byte>();
		private byte[] _dataReceived;
		/// <summary>
		/// 串行端口数据流
		/// </summary>
		public Stream BaseStream
		{
			get { return Port.BaseStream; }
		}
		/// <summary>
		/// 获取/设串行端口的名称
		/// </summary>
		public string PortName
		{
			get { return Port.PortName; }
			set
			{
				// The event fires only on an actual change, with the new name as sender.
				// SerialPort throws InvalidOperationException when the name is set while the port
				// is open, and that is not caught here.
				if (Port.PortName != value)
				{
					Port.PortName = value;
					PortNameChanged?.Invoke(Port.PortName, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// 端口名称变化事件
		/// </summary>
		public event System.EventHandler PortNameChanged;
		/// <summary>
		/// 获取可用的串行端口名称数组
		/// </summary>
		public static string[] GetPortNames
		{
			get { return SerialPort.GetPortNames(); }
		}
		/// <summary>
		/// 获取串口是否被打开状态
		/// </summary>
		public bool IsOpen
		{
			get { return Port.IsOpen; }
		}
		/// <summary>
		/// 读取字符串
		/// </summary>
		public string ReadExisting
		{
			get
			{
				// Decodes every queued byte as ASCII and empties the queue, so bytes above 127
				// come out as '?' and the same text cannot be read twice.
				if (RxBuffer.Count > 0)
					return Encoding.ASCII.GetString(BytesRecieved);
				return string.Empty;
			}
		}
		/// <summary>
		/// 可读取数量
		/// </summary>
		public int BytesToRead
		{
			// Read without the lock, so the count can grow right after it is taken as the read
			// callback adds bytes.
			get { return RxBuffer.Count(); }
		}
		/// <summary>
		/// 读取无符号8号字节数组
		/// </summary>
		public byte[] BytesRecieved
		{
			get
			{
				lock (lockObject)
				{
					// Copy and clear happen under one lock, so bytes the read callback enqueues
					// meanwhile are neither lost nor returned twice.
					byte[] BytesRecieved = RxBuffer.ToArray();
					RxBuffer.Clear();
					if (BytesRecieved.Length != 0)
						return BytesRecieved;
					return new byte[0];
				}
			}
		}
		/// <summary>
		/// 读取符串
		/// </summary>
		public string StringRecieved
		{
			get { return Encoding.ASCII.GetString(BytesRecieved); }
		}
		/// <summary>
		/// 接收标志
		/// </summary>
		public bool RecievedFlag
		{
			get
			{
				if (RxBuffer.Count != 0)
					return true;
				return false;
			}
		}
		/// <summary>
		/// 获取／设置串行波特率
		/// </summary>
		public int BaudRate
		{
			get { return Port.BaudRate; }
			set
			{
				// Zero or negative rates are ignored. An exception from the SerialPort setter is
				// swallowed and BaudRateChanged is not raised; the event's sender is the new rate
				// as a boxed int.
				if (value <= 0)
					return;
				try
				{
					Port.BaudRate = value;
					BaudRateChanged?.Invoke(value, EventArgs.Empty);
				}
				catch (Exception) { }
			}
		}
		/// <summary>
		/// 波特率改变事件
		/// </summary>
		public event EventHandler BaudRateChanged;

		/// <summary>
		///返回数据
		/// </summary>
		public event EventHandler DataRecieved;
		/// <summary>
		/// 数据返回事件
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDataRecieved(EventArgs e)
		{
			// Handlers run on a thread-pool thread without being awaited; BeginInvoke takes a
			// single handler, so each one is started on its own.
			foreach (EventHandler handler in DataRecieved?.GetInvocationList() ?? new Delegate[0])
				handler.BeginInvoke(this, e, null, null);
		}
		/// <summary>
		/// 清除事件
		/// </summary>
		public void ClearEvents()
		{
			// Removes only DataRecieved handlers; BaudRateChanged and PortNameChanged subscribers
			// stay.
			DataRecieved = null;
		}

		/// <summary>
		/// Size in bytes of each read buffer; Listen reads it afresh on every cycle, so a change
		/// applies from the next read.
		/// </summary>
		public int BufferLimit = 200;// 缓冲字节上线		
		/// <summary>
		/// Port.BaudRate is assigned its own value, keeping the SerialPort default, and the port
		/// name also stays at its default; set PortName or use Initial before Open.
		/// </summary>
		public BaseSerialPort()
		{
			//串口配置
			Port.BaudRate = this.BaudRate;
			Port.DataBits = 8;
			Port.Parity = Parity.None;
			Port.DtrEnable = true;
			Port.Handshake = Handshake.None;
			// Timeouts are in milliseconds: 200 for reads and 50 for writes; a write that exceeds
			// 50 ms throws TimeoutException, which Write swallows.
			Port.ReadTimeout = 200;
			Port.RtsEnable = true;
			Port.StopBits = StopBits.One;
			Port.WriteTimeout = 50;
			Port.ReceivedBytesThreshold = 1;
			Port.RtsEnable = true;
		}
		/// <summary>
		/// Same settings as the parameterless constructor plus the given name and rate; the port is
		/// not opened. Unlike the BaudRate property, a non-positive rate here reaches SerialPort
		/// directly and throws.
		/// </summary>
		public BaseSerialPort(string ComPortName, int BaudRate)
		{
			Port.BaudRate = BaudRate;
			Port.BaudRate = Port.BaudRate;
			//串口配置
			Port.DataBits = 8;
			Port.Parity = Parity.None;
			Port.DtrEnable = true;
			Port.Handshake = Handshake.None;
			Port.PortName = ComPortName;
			Port.ReadTimeout = 200;
			Port.RtsEnable = true;
			Port.StopBits = StopBits.One;
			Port.WriteTimeout = 50;
			Port.ReceivedBytesThreshold = 1;
			Port.RtsEnable = true;
		}
		public static string[] getUnOpenedPortsName()
		{
			// Opens each listed port in turn and keeps only the names that opened, so ports held
			// by another process are left out; each one is closed again right after.
			string[] ports = System.IO.Ports.SerialPort.GetPortNames();
			SerialPort sp = new SerialPort();
			LinkedList<string> list = new LinkedList<string>();
			foreach (string name in ports)
			{
				try
				{
					sp.PortName = name;
					sp.Open();
					list.AddLast(name);
					sp.Close();
				}
				catch (Exception) { }
			}
			return list.ToArray();
		}
		/// <summary>
		/// 获取当前端口信息
		/// </summary>
		/// <returns></returns>
		public static KeyValuePair<string, string>[] GetPortsInfomation()
		{
			LinkedList<KeyValuePair<string, string>> result = new LinkedList<KeyValuePair<string, string>>();
			// WMI query for plug-and-play devices whose caption contains (COM; each caption is
			// paired with the port name taken from it.
			using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'"))
			{
				string[] PortNames = SerialPort.GetPortNames();
				foreach (string caption in (from p in mos.Get().Cast<ManagementBaseObject>().ToList()
									  select p["Caption"].ToString()).ToList())
				{
					string[] ss = caption.Split('(');
					// Key is the full caption, value the text after its last '(' with the closing
					// bracket trimmed: "USB Serial Device (COM3)" gives COM3.
					result.AddLast(new KeyValuePair<string, string>(caption, ss[ss.Length - 1].TrimEnd(')')));
				}
			}
			return result.ToArray();
		}
		/// <summary>
		/// 获取当前端口功能名称
		/// </summary>
		/// <returns></returns>
		public static string[] GetPortsCaption()
		{
			// Only the captions, in the order WMI yields them.
			string[] ports;
			using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'"))
			{
				string[] PortNames = SerialPort.GetPortNames();
				ports = (from p in mos.Get().Cast<ManagementBaseObject>().ToList()
						 select p["Caption"].ToString()).ToArray();
			}
			return ports;
		}
		/// <summary>
		/// 初始化端口基本设置
		/// </summary>
		/// <param name="ComPortName">端口名</param>
		/// <param name="BaudRate">波特率</param>
		/// <param name="Parity">校验位</param>
		/// <param name="DataBits">数据位</param>
		/// <param name="StopBits">停止位</param>
		/// <returns></returns>
		public bool Initial(string ComPortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
		{
			// Goes through the BaudRate property, so a non-positive rate keeps the current one and
			// a rejected rate is dropped without notice. Call only while the port is closed:
			// assigning PortName to an open SerialPort throws InvalidOperationException, which
			// Initial does not catch.
			this.BaudRate = BaudRate;
			//串口配置
			Port.DataBits = DataBits;
			Port.Parity = Parity;
			Port.DtrEnable = true;
			Port.Handshake = Handshake.None;
			Port.PortName = ComPortName;
			Port.ReadTimeout = 200;
			Port.RtsEnable = true;
			Port.StopBits = StopBits;
			Port.WriteTimeout = 50;
			Port.ReceivedBytesThreshold = 1;
			Port.RtsEnable = true;
			return Open();
		}
		/// <summary>
		/// 初始化端口基本设置
		/// </summary>
		/// <param name="ComPortName">端口名</param>
		/// <returns>是否成功初始化</returns> 
		public bool Initial(string ComPortName)
		{
			// Keeps the current baud rate and applies 8 data bits, no parity and one stop bit.
			return
				Initial(ComPortName, Port.BaudRate, Parity.None, 8, StopBits.One);
		}
		/// <summary>
		/// 初始化端口基本设置
		/// </summary>
		/// <param name="ComPortName">端口名</param>
		/// <param name="baudrate">波特率</param>
		/// <returns>是否成功初始化</returns> 
		public bool Initial(string ComPortName, int baudrate)
		{
			return
				Initial(ComPortName, baudrate, Parity.None, 8, StopBits.One);
		}
		/// <summary>
		/// 数据接收监听设置
		/// </summary>
		private void Listen()
		{
			// A fresh buffer each cycle; the received part is copied out before the next read is
			// armed.
			byte[] buffer = new byte[BufferLimit];
			Port.BaseStream.BeginRead(buffer, 0, buffer.Length, (ar) =>
			{
				try
				{
					if (this.Port.IsOpen)
					{
						// EndRead returns how many bytes arrived, at most BufferLimit; only that
						// many are copied and queued.
						int len = this.Port.BaseStream.EndRead(ar);
						byte[] _data = new byte[len];
						Buffer.BlockCopy(buffer, 0, _data, 0, len);
						this._dataReceived = _data;
						lock (lockObject)
							foreach (var c in this._dataReceived)
								this.RxBuffer.Enqueue(c);
						// Raised after the bytes are queued, so handlers find them in RxBuffer.
						OnDataRecieved(EventArgs.Empty);
						// The next read is armed only here, so the loop ends once the port is
						// closed or any step above throws, since the catch swallows the error and
						// does not re-arm.
						Listen();//循环监听
					}
				}
				catch (Exception) { }
			}, null);
		}

		/// <summary>
		/// Applies the same settings as Initial without opening the port.
		/// </summary>
		private void SetPara(string ComPortName, int BaudRate, Parity Parity, int DataBits, StopBits StopBits)
		{
			this.BaudRate = BaudRate;
			//串口配置
			Port.DataBits = DataBits;
			Port.Parity = Parity;
			Port.DtrEnable = true;
			Port.Handshake = Handshake.None;
			Port.PortName = ComPortName;
			Port.ReadTimeout = 200;
			Port.RtsEnable = true;
			Port.StopBits = StopBits;
			Port.WriteTimeout = 50;
			Port.ReceivedBytesThreshold = 1;
			Port.RtsEnable = true;
		}
		/// <summary>
		/// 打开和设备的通讯端口
		/// </summary>
		/// <returns>处理结果</returns>
		public bool Open()
		{
			// An open port already has its read loop.
			if (Port.IsOpen)
				return true;
			try
			{
				// A failure to open, such as a missing or busy port, is swallowed; the IsOpen
				// check below decides the result.
				Port.Open();
			}
			catch (Exception) { }
			if (Port.IsOpen)
			{
				// The read loop starts only after a successful open.
				Listen();
				return true;
			}
			else
			{
				if (Port.IsOpen)
				{
					Port.Close();
				}
				return false;
			}
		}
		/// <summary>
		/// 关闭通讯端口
		/// </summary>
		/// <returns>处理结果</returns>
		public bool Close()
		{
			// Returns false if the port was already closed. Closing ends the read loop, because
			// the pending read's callback then fails or finds IsOpen false and does not re-arm.
			if (Port.IsOpen)
			{
				Port.Close();
				return true;
			}
			return false;
		}
		/// <summary>
		/// 重置实例
		/// </summary>
		public void Dispose()
		{
			// Port is null afterwards, so any later call to a member that touches Port throws
			// NullReferenceException and the instance cannot be reopened.
			if (Port != null)
			{
				Port.Close();
				Port.Dispose();
				Port = null;
			}
		}
		/// <summary>
		/// 发送Byte类型数据
		/// </summary>
		/// <param name="Cmd">Byte类型数据</param>
		public void Write(byte[] Cmd)
		{
			try
			{
				// Any exception, such as a closed port or a write timeout, is swallowed, so the
				// caller cannot tell whether the bytes were sent.
				Port.BaseStream.Write(Cmd, 0, Cmd.Length);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// 发送String类型数据
		/// </summary>
		/// <param name="CommandString">String类型数据</param>
		public void Write(string CommandString)
		{
			// Characters outside ASCII are encoded as '?' before sending.
			byte[] buffer = Encoding.ASCII.GetBytes(CommandString);
			try
			{
				Port.BaseStream.Write(buffer, 0, buffer.Length);
			}
			catch (Exception e) { }
		}

		public byte[] Read(int offset, int Count)
		{
			// The array is offset + Count long and only positions from offset onward are filled,
			// so the leading offset bytes stay zero. Stream.Read may return fewer than Count bytes
			// and that count is not passed back, so unfilled trailing bytes also read as zero.
			// Exceptions, including a read timeout, propagate to the caller.
			byte[] buf = new byte[offset + Count];
			Port.BaseStream.Read(buf, offset, Count);
			return buf;
		}
	}
}
