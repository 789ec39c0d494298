// Stand-in for the Tinkerforge brick daemon and its bricklets (dual relay, industrial quad relay,
// analog out, industrial digital in 4): one int value per UID that the setters change and the
// getters read, over the text-line protocol of this project's Tinkerforge replacement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Bench
{
    class BrickDaemon : Server
    {
        /// <summary>Device identifiers of the bricklets that are not industrial quad relays (225).</summary>
        static readonly Dictionary<string, int> DeviceIdentifiers = new Dictionary<string, int>
        {
            { "ryu", 26 }, { "rCj", 26 }, { "rCu", 26 }, { "viE", 220 }, { "qwM", 223 },
        };

        readonly Dictionary<string, int> values = new Dictionary<string, int>();
        /// <summary>Changes per relay bit: a monoflop switches back only if the bit did not change since.</summary>
        readonly Dictionary<(string, int), int> generations = new Dictionary<(string, int), int>();
        readonly TraceServer trace;

        public BrickDaemon(IPAddress address, int port, IEnumerable<string> uids, TraceServer trace)
        {
            foreach (var uid in uids)
            {
                values[uid] = 0;
            }
            this.trace = trace;
            Listen(address, port, Serve);
        }

        public int GetValue(string uid)
        {
            lock (values)
            {
                return values[uid];
            }
        }

        void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] t = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (t.Length < 3)
                {
                    continue;
                }
                string reply = Call(t[1], t[2], t.Skip(3).Select(int.Parse).ToArray());
                string call = string.Join(' ', t.Skip(1));
                if (reply == null)
                {
                    Console.WriteLine(call + " -> no answer");
                    continue;
                }
                BenchStandIn.Log(trace, call + " -> " + reply);
                writer.WriteLine(t[0] + " " + reply);
            }
        }

        /// <summary>Runs one call; the reply without its sequence number, or null for no answer.</summary>
        string Call(string uid, string call, int[] a)
        {
            lock (values)
            {
                if (!values.TryGetValue(uid, out int value))
                {
                    return null;
                }
                switch (call)
                {
                    case "SetState":
                        SetBit(uid, 1, a[0] != 0);
                        SetBit(uid, 2, a[1] != 0);
                        return "ok";
                    case "SetSelectedState":
                        SetBit(uid, a[0], a[1] != 0);
                        return "ok";
                    case "SetMonoflop":
                        int generation = SetBit(uid, a[0], a[1] != 0);
                        // A thread of its own, so that a busy thread pool does not delay the switch back.
                        BenchStandIn.Background(() =>
                        {
                            Thread.Sleep(a[2]);
                            MonoflopDone(uid, a[0], a[1] == 0, generation);
                        });
                        return "ok";
                    case "SetValue":
                    case "SetVoltage":
                        values[uid] = a[0];
                        return "ok";
                    case "SetSelectedValues":
                        values[uid] = (value & ~a[0]) | (a[1] & a[0]);
                        return "ok";
                    case "GetValue":
                        return value.ToString();
                    case "GetIdentity":
                        return uid + " 0 a 1.0.0 2.0.0 " + (DeviceIdentifiers.TryGetValue(uid, out int device) ? device : 225);
                    default:
                        return null;
                }
            }
        }

        /// <summary>Sets relay bit (relay 1 = bit 0); returns the bit's new change count.</summary>
        int SetBit(string uid, int relay, bool state)
        {
            int mask = 1 << (relay - 1);
            values[uid] = state ? values[uid] | mask : values[uid] & ~mask;
            generations.TryGetValue((uid, relay), out int generation);
            return generations[(uid, relay)] = generation + 1;
        }

        void MonoflopDone(string uid, int relay, bool state, int generation)
        {
            lock (values)
            {
                if (generations[(uid, relay)] != generation)
                {
                    return;
                }
                SetBit(uid, relay, state);
                BenchStandIn.Log(trace, uid + " monoflop relay " + relay + " back to " + (state ? 1 : 0) + " -> " + values[uid]);
            }
        }
    }
}
