// Stand-in for the PcapDotNet members used by this project: LivePacketDevice, PacketCommunicator,
// PacketDumpFile and Packet. It hands the capture on to SharpPcap over the system's libpcap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LinkLayers = PacketDotNet.LinkLayers;
using PcapDotNet.Packets;
using SharpPcap;
using SharpPcap.LibPcap;

namespace PcapDotNet.Packets
{
    /// <summary>
    /// One captured frame: its bytes as captured and the time it was seen.
    /// </summary>
    public class Packet
    {
        public Packet(byte[] buffer, DateTime timestamp)
        {
            Buffer = buffer;
            Timestamp = timestamp;
        }

        public byte[] Buffer { get; }

        public DateTime Timestamp { get; }
    }
}

namespace PcapDotNet.Core
{
    public delegate void HandlePacket(Packet packet);

    [Flags]
    public enum PacketDeviceOpenAttributes
    {
        Promiscuous = 1,
    }

    /// <summary>
    /// A network interface of this machine that libpcap can capture on.
    /// </summary>
    public class LivePacketDevice
    {
        private readonly LibPcapLiveDevice device;

        private LivePacketDevice(LibPcapLiveDevice device)
        {
            this.device = device;
        }

        public static IList<LivePacketDevice> AllLocalMachine
        {
            get { return LibPcapLiveDeviceList.New().Select(d => new LivePacketDevice(d)).ToList(); }
        }

        /// <summary>
        /// libpcap's description, else the interface alias (/sys/class/net/NAME/ifalias), else
        /// the interface name.
        /// </summary>
        public string Description
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(device.Description))
                {
                    return device.Description;
                }
                string aliasFile = "/sys/class/net/" + device.Name + "/ifalias";
                string alias = File.Exists(aliasFile) ? File.ReadAllText(aliasFile).Trim() : "";
                return alias != "" ? alias : device.Name;
            }
        }

        public PacketCommunicator Open(int snapshotLength, PacketDeviceOpenAttributes attributes, int readTimeout)
        {
            device.Open(new DeviceConfiguration
            {
                Snaplen = snapshotLength,
                Mode = attributes.HasFlag(PacketDeviceOpenAttributes.Promiscuous) ? DeviceModes.Promiscuous : DeviceModes.None,
                ReadTimeout = readTimeout,
            });
            return new PacketCommunicator(device, snapshotLength);
        }
    }

    /// <summary>
    /// An open capture on one device.
    /// </summary>
    public class PacketCommunicator
    {
        private readonly LibPcapLiveDevice device;
        private readonly int snapshotLength;
        private volatile bool breakRequested;

        internal PacketCommunicator(LibPcapLiveDevice device, int snapshotLength)
        {
            this.device = device;
            this.snapshotLength = snapshotLength;
        }

        /// <summary>
        /// Creates (or overwrites) a pcap file for packets of this device's link type.
        /// </summary>
        public PacketDumpFile OpenDump(string fileName)
        {
            return new PacketDumpFile(fileName, device.LinkType, snapshotLength);
        }

        /// <summary>
        /// Hands each captured packet to callback until count packets are seen (0: no limit) or
        /// Break is called. A Break made before the call ends the next call at once, as in libpcap.
        /// </summary>
        public void ReceivePackets(int count, HandlePacket callback)
        {
            int received = 0;
            while (!breakRequested && (count == 0 || received < count))
            {
                GetPacketStatus status = device.GetNextPacket(out PacketCapture capture);
                if (status == GetPacketStatus.PacketRead)
                {
                    RawCapture raw = capture.GetPacket();
                    callback(new Packet(raw.Data, raw.Timeval.Date));
                    received++;
                }
                else if (status == GetPacketStatus.Error)
                {
                    throw new InvalidOperationException("Capture on " + device.Name + " failed: " + device.LastError);
                }
            }
            breakRequested = false;
        }

        /// <summary>
        /// Makes ReceivePackets return within one read timeout.
        /// </summary>
        public void Break()
        {
            breakRequested = true;
        }
    }

    /// <summary>
    /// A pcap file being written; disposing it more than once is harmless.
    /// </summary>
    public class PacketDumpFile : IDisposable
    {
        private readonly LinkLayers linkType;
        private CaptureFileWriterDevice writer;

        internal PacketDumpFile(string fileName, LinkLayers linkType, int snapshotLength)
        {
            this.linkType = linkType;
            writer = new CaptureFileWriterDevice(fileName, FileMode.Create);
            writer.Open(new DeviceConfiguration { LinkLayerType = linkType, Snaplen = snapshotLength });
        }

        public void Dump(Packet packet)
        {
            writer.Write(new RawCapture(linkType, new PosixTimeval(packet.Timestamp), packet.Buffer));
        }

        public void Dispose()
        {
            writer?.Close();
            writer = null;
        }
    }
}
