// Stand-in for the Tinkerforge binding members used by this project: IPConnection (Connect,
// SetTimeout, Disconnect) and Tinkerforge.TimeoutException. It speaks a simple text protocol to
// the bench's brick daemon, not the maker's binary one: each request is a line
// "<seq> <uid> <call> [<arg> ...]" and each reply a line "<seq> <result ...>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Tinkerforge
{
    /// <summary>
    /// Thrown when the brick daemon does not answer a call within the connection timeout.
    /// </summary>
    public class TimeoutException : Exception
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// One TCP connection to the brick daemon, shared by any number of bricklets. A background
    /// reader hands each reply to the call waiting for its sequence number; other replies are
    /// dropped.
    /// </summary>
    public class IPConnection
    {
        private readonly object sync = new object();
        private readonly Dictionary<int, TaskCompletionSource<string>> pending = new Dictionary<int, TaskCompletionSource<string>>();
        private TcpClient client;
        private StreamWriter writer;
        private int sequence;
        private int timeout = 2500;

        public void Connect(string host, int port)
        {
            client = new TcpClient(host, port);
            client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(stream);
            new Thread(() => readReplies(reader)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sets how long a call waits for its reply, in milliseconds.
        /// </summary>
        public void SetTimeout(int timeout)
        {
            this.timeout = timeout;
        }

        public void Disconnect()
        {
            client?.Close();
        }

        /// <summary>
        /// Sends one call; when wait is set, returns the reply without its sequence number.
        /// </summary>
        internal string Call(string uid, string call, bool wait, params object[] args)
        {
            string line = uid + " " + call;
            foreach (object arg in args)
            {
                line += " " + (arg is bool b ? (b ? "1" : "0") : Convert.ToString(arg, CultureInfo.InvariantCulture));
            }
            TaskCompletionSource<string> reply = null;
            int seq;
            lock (sync)
            {
                seq = ++sequence;
                if (wait)
                {
                    reply = new TaskCompletionSource<string>();
                    pending[seq] = reply;
                }
                writer.WriteLine(seq + " " + line);
            }
            if (!wait)
            {
                return null;
            }
            bool answered = reply.Task.Wait(timeout);
            lock (sync)
            {
                pending.Remove(seq);
            }
            if (!answered)
            {
                throw new TimeoutException("No reply from " + uid + " to " + call + " within " + timeout + " ms");
            }
            return reply.Task.Result;
        }

        private void readReplies(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Trim().Split(' ', 2);
                    TaskCompletionSource<string> reply;
                    lock (sync)
                    {
                        if (!int.TryParse(parts[0], out int seq) || !pending.Remove(seq, out reply))
                        {
                            continue;
                        }
                    }
                    reply.TrySetResult(parts.Length > 1 ? parts[1] : "");
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
