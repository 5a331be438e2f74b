/*
 * Keeps a first-in, first-out queue of pending commands, each holding a target byte, baud rate
 * mode, command mode, a value and a wait time. The AddMisson overloads enqueue entries and fill in
 * BaudRate_t.Default when no baud rate is passed. Dequeue removes the oldest entry and copies its
 * wait time into CommmadWaitTime, so the list always reports the delay of the command last taken.
 * Check IsContainMisson before calling Dequeue, because Queue.Dequeue throws
 * InvalidOperationException when the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using static MelteTia.Models.TerminalCore;

namespace MelteTia.Models
{
    public class CMDFlagList
    {
        /// <summary>
        /// Starts at 200, then takes the CommandWaitTime of each dequeued entry; AddMisson never
        /// changes it.
        /// </summary>
        public int CommmadWaitTime = 200;
        Queue<CmdFlag_t> flags;
        /// <summary>
        /// True only while at least one entry is still queued.
        /// </summary>
        public Boolean IsContainMisson
        {
            get {
                if (flags.Count > 0) {
                    return true;   
                }
                else
                {
                    return false;
                }
            }
        }
        public CMDFlagList()
        {
            flags = new Queue<CmdFlag_t>();
        }
        /// <summary>
        /// Entries made without a wait time keep the CmdFlag_t default of 200.
        /// </summary>
        public void AddMisson(Byte target, CommandMode_t CMD, Object Value)
        {
            flags.Enqueue(new CmdFlag_t(target, BaudRate_t.Default, CMD, Value));
        }
        public void AddMisson(Byte target, CommandMode_t CMD, Object Value,int commandwaittime)
        {
            flags.Enqueue(new CmdFlag_t(target, BaudRate_t.Default, CMD, Value, commandwaittime));
        }
        public void AddMisson(Byte target, BaudRate_t baudRate, CommandMode_t CMD, Object Value)
        {
            flags.Enqueue(new CmdFlag_t(target, baudRate, CMD, Value));
        }
        public void AddMisson(Byte target, BaudRate_t baudRate, CommandMode_t CMD, Object Value,int commandwaittime)
        {
            flags.Enqueue(new CmdFlag_t(target, baudRate, CMD, Value, commandwaittime));
        }
        public CmdFlag_t Dequeue()
        {
            CmdFlag_t flag = flags.Dequeue();
            // Copied before returning so later readers of the list see this entry's delay.
            CommmadWaitTime = flag.CommandWaitTime;
            return flag;
        }
    }
    public class CmdFlag_t
    {
        /// <summary>
        /// Only the five-argument constructor overrides this 200 default.
        /// </summary>
        public int CommandWaitTime = 200;
        public Byte Target;
        public BaudRate_t BaudRate;
        public CommandMode_t CMD;
        public Object Value;
        public CmdFlag_t(Byte target, BaudRate_t baudRate, CommandMode_t CMD, Object Value)
        {
            this.Target = target;
            this.BaudRate = baudRate;
            this.CMD = CMD;
            this.Value = Value;
        }
        public CmdFlag_t(Byte target, BaudRate_t baudRate, CommandMode_t CMD, Object Value,int CommandWaitTime)
        {
            this.Target = target;
            this.BaudRate = baudRate;
            this.CMD = CMD;
            this.Value = Value;
            this.CommandWaitTime = CommandWaitTime;
        }
    }
}
