// Stand-in for the test bench hardware that this project drives: the Tinkerforge brick daemon with
// its bricklets (127.0.0.1:4223), the charge controller and the simulator board as Modbus slaves
// (RTU on the stand-in's end of the COM11 pair, TCP on port 502), and the two trace servers
// (port 50500: a line per bricklet call served; port 50501: a line per Modbus request served).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Bench
{
    /// <summary>Where the stand-in listens and which bricklets it holds.</summary>
    public class BenchOptions
    {
        /// <summary>Every bricklet UID the library names.</summary>
        public static readonly string[] DefaultUids =
        {
            "rnY", "ro7", "rnH", "rox", "rou", "rnN", "rq9", "rpJ", "rpF", "rpy", "rp5", "rpU",
            "ubG", "u8L", "ubh", "u75", "ubN", "u8b", "ubj", "u7m", "u8G", "u8h", "uaw", "u6J",
            "u6U", "u8A", "u7d", "ubC", "u83", "uaG", "ryu", "rnM", "rCj", "rCu", "viE", "qwM",
        };

        public IList<string> Uids { get; set; } = DefaultUids;
        /// <summary>Serial port of the RTU slaves (the stand-in's end of the COM11 pair), or null.</summary>
        public string RtuPort { get; set; }
        public int ModbusPort { get; set; } = 502;
        public int BrickPort { get; set; } = 4223;
        public int MonitorTracePort { get; set; } = 50500;
        public int DeviceTracePort { get; set; } = 50501;
        /// <summary>Largest firmware image a unit takes, in bytes.</summary>
        public int FlashSize { get; set; } = 1 << 20;
        public string BindAddress { get; set; } = "127.0.0.1";
    }

    /// <summary>The whole bench: listens on background threads until disposed.</summary>
    public class BenchStandIn : IDisposable
    {
        readonly List<IDisposable> parts = new List<IDisposable>();
        readonly BrickDaemon brick;
        readonly ModbusBench modbus;

        public BenchStandIn(BenchOptions options)
        {
            try
            {
                IPAddress address = IPAddress.Parse(options.BindAddress);
                var monitorTrace = Add(new TraceServer(address, options.MonitorTracePort));
                var deviceTrace = Add(new TraceServer(address, options.DeviceTracePort));
                brick = Add(new BrickDaemon(address, options.BrickPort, options.Uids, monitorTrace));
                modbus = Add(new ModbusBench(address, options.ModbusPort, options.RtuPort, options.FlashSize, deviceTrace));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        T Add<T>(T part) where T : IDisposable
        {
            parts.Add(part);
            return part;
        }

        /// <summary>The value (relay bits, output value or voltage) a bricklet holds.</summary>
        public int BrickValue(string uid) => brick.GetValue(uid);

        /// <summary>Register and bit space of a Modbus unit, shared by RTU and TCP.</summary>
        public ushort[] Registers(byte unit) => modbus.Unit(unit).Registers;
        public bool[] Bits(byte unit) => modbus.Unit(unit).Bits;

        /// <summary>The last image completed by function 107, or null.</summary>
        public byte[] LastImage => modbus.LastImage;

        public void Dispose()
        {
            parts.Reverse();
            parts.ForEach(part => part.Dispose());
            parts.Clear();
        }

        /// <summary>Prints a served call and sends it with a time stamp to the trace clients.</summary>
        internal static void Log(TraceServer trace, string line)
        {
            Console.WriteLine(line);
            trace.Send(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
        }

        internal static void Background(ThreadStart work) => new Thread(work) { IsBackground = true }.Start();
    }

    /// <summary>A TCP server that keeps its clients and serves each (if serve is given) on its own thread.</summary>
    class Server : IDisposable
    {
        protected readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;

        protected void Listen(IPAddress address, int port, Action<TcpClient> serve)
        {
            listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            BenchStandIn.Background(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        client.NoDelay = true;
                        lock (clients)
                        {
                            clients.Add(client);
                        }
                        if (serve != null)
                        {
                            BenchStandIn.Background(() => Serve(client, serve));
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        void Serve(TcpClient client, Action<TcpClient> serve)
        {
            try
            {
                serve(client);
            }
            catch (Exception)
            {
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Close();
        }

        public virtual void Dispose()
        {
            listener?.Stop();
            lock (clients)
            {
                clients.ForEach(client => client.Close());
                clients.Clear();
            }
        }
    }

    /// <summary>A trace server: sends every client a line per event; dead clients are dropped.</summary>
    class TraceServer : Server
    {
        public TraceServer(IPAddress address, int port)
        {
            Listen(address, port, null);
        }

        public void Send(string line)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(line + "\n");
            lock (clients)
            {
                foreach (var client in clients.ToArray())
                {
                    try
                    {
                        client.GetStream().Write(bytes);
                    }
                    catch (Exception)
                    {
                        clients.Remove(client);
                        client.Close();
                    }
                }
            }
        }
    }
}
