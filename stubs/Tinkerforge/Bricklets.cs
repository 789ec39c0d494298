// Stand-in for the Tinkerforge bricklet classes used by this project (dual relay, industrial
// quad relay, analog out, industrial digital in 4): only the members the library calls. The
// relay state lives in the brick daemon; these classes only send the calls over IPConnection.
using System;

namespace Tinkerforge
{
    /// <summary>
    /// What every bricklet shares: its UID, the connection, response-expected and GetIdentity.
    /// </summary>
    public abstract class Device
    {
        private readonly IPConnection ipcon;
        private bool responseExpected;

        protected Device(string uid, IPConnection ipcon)
        {
            UID = uid;
            this.ipcon = ipcon;
        }

        public string UID { get; }

        /// <summary>
        /// When set, every setter waits for the daemon's acknowledgement (or times out).
        /// </summary>
        public void SetResponseExpectedAll(bool responseExpected)
        {
            this.responseExpected = responseExpected;
        }

        public void GetIdentity(out string uid, out string connectedUid, out char position, out byte[] hardwareVersion, out byte[] firmwareVersion, out int deviceIdentifier)
        {
            string[] parts = ipcon.Call(UID, "GetIdentity", true).Split(' ');
            uid = parts[0];
            connectedUid = parts[1];
            position = parts[2][0];
            hardwareVersion = Array.ConvertAll(parts[3].Split('.'), byte.Parse);
            firmwareVersion = Array.ConvertAll(parts[4].Split('.'), byte.Parse);
            deviceIdentifier = int.Parse(parts[5]);
        }

        protected void Set(string call, params object[] args)
        {
            ipcon.Call(UID, call, responseExpected, args);
        }

        protected int GetInt(string call)
        {
            return int.Parse(ipcon.Call(UID, call, true));
        }
    }

    public class BrickletDualRelay : Device
    {
        public BrickletDualRelay(string uid, IPConnection ipcon) : base(uid, ipcon)
        {
        }

        public void SetState(bool relay1, bool relay2)
        {
            Set("SetState", relay1, relay2);
        }

        public void SetSelectedState(byte relay, bool state)
        {
            Set("SetSelectedState", relay, state);
        }

        /// <summary>
        /// Sets the relay to state for time milliseconds; the daemon then flips it back.
        /// </summary>
        public void SetMonoflop(byte relay, bool state, long time)
        {
            Set("SetMonoflop", relay, state, time);
        }
    }

    public class BrickletIndustrialQuadRelay : Device
    {
        public BrickletIndustrialQuadRelay(string uid, IPConnection ipcon) : base(uid, ipcon)
        {
        }

        public void SetValue(int valueMask)
        {
            Set("SetValue", valueMask);
        }

        public int GetValue()
        {
            return GetInt("GetValue");
        }

        /// <summary>
        /// Changes only the relays in selectionMask, to their bits in valueMask.
        /// </summary>
        public void SetSelectedValues(int selectionMask, int valueMask)
        {
            Set("SetSelectedValues", selectionMask, valueMask);
        }
    }

    public class BrickletAnalogOut : Device
    {
        public BrickletAnalogOut(string uid, IPConnection ipcon) : base(uid, ipcon)
        {
        }

        /// <summary>
        /// Output voltage in millivolts.
        /// </summary>
        public void SetVoltage(int voltage)
        {
            Set("SetVoltage", voltage);
        }
    }

    public class BrickletIndustrialDigitalIn4 : Device
    {
        public BrickletIndustrialDigitalIn4(string uid, IPConnection ipcon) : base(uid, ipcon)
        {
        }

        public int GetValue()
        {
            return GetInt("GetValue");
        }
    }
}
