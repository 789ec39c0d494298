/*
 * Finds a local capture device by a substring of its description and opens it for live capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Core;
using PcapDotNet.Packets;

namespace TestEnvironnement.ResultLogging
{
    public class PcapWrapper
    {

        /// <summary>
        /// Returns the first device, in enumeration order, whose description contains device
        /// (case-sensitive). It opens with a 65536-byte snapshot length, promiscuous mode and a 100
        /// ms read timeout. It returns null when none matches, so callers must check.
        /// </summary>
        static public PacketCommunicator openCommunicator(string device) {
            IList<LivePacketDevice> allDevices = LivePacketDevice.AllLocalMachine;

            foreach (LivePacketDevice lDevice in allDevices)
            {
                string deviceName = lDevice.Description;
                if (deviceName.Contains(device))
                {
                    return lDevice.Open(65536, PacketDeviceOpenAttributes.Promiscuous, 100);
                }
            }
            return null;
        }
    }
}
