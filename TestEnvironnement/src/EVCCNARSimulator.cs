/*
 * Drives the hardware test bench for a charging controller. It switches relays for power and
 * digital inputs, sets an analog voltage to stand for temperature, and reads controller outputs
 * through a digital-input bricklet. It also reads status and duty cycle over Modbus. All bricklets
 * share one IP connection, which is kept so a dropped power relay can be rebuilt.
 * detectOutputBehaviour samples readOutput in a tight loop to classify an output as on, off,
 * blinking at 1 Hz or invalid.
 */
using System;
using System.Threading;
using Tinkerforge;
using TestEnvironnement.Simulators;
using Modbus.Device;
using TestEnvironnement.Definitions.Modbus;
using System.IO.Ports;
using PcapDotNet.Core;
using TestEnvironnement.ResultLogging;
using TestEnvironnement.ModbusSlave.Emobility;

namespace TestEnvironnement 
{
    public class EVCCNARSimulator
    {
        private ModbusMaster modbusMaster;

        /// <summary>
        /// Fixed Modbus slave address used by every register read in this class.
        /// </summary>
        private byte modbusAddress = 40;
        

        public ElectroVehicleSimulator evSimulator;

        BrickletDualRelay PowerDownBricklet = null;
        BrickletDualRelay InputBricklet = null;
        BrickletAnalogOut AnalogOutBricklet = null;
        BrickletIndustrialDigitalIn4 DigitalInBricklet = null;
        
        IPConnection ipcon = null;

        

        public EVCCNARSimulator(ModbusMaster modbusMaster, ElectroVehicleSimulator evSimulator, IPConnection ipcon)
        {
            this.modbusMaster = modbusMaster;
            this.evSimulator = evSimulator;

            PowerDownBricklet = new BrickletDualRelay("rCj", ipcon);
            InputBricklet = new BrickletDualRelay("rCu", ipcon);
            AnalogOutBricklet = new BrickletAnalogOut("viE", ipcon);
            DigitalInBricklet = new BrickletIndustrialDigitalIn4("qwM", ipcon);

            // Only the two relay bricklets wait for acknowledgements on their setters; failed
            // relay writes then surface as exceptions.
            PowerDownBricklet.SetResponseExpectedAll(true);
            InputBricklet.SetResponseExpectedAll(true);

            // The 500 ms timeout applies to the shared connection, so it also bounds the identity
            // check in isConnected.
            ipcon.SetTimeout(500);

            this.ipcon = ipcon;
        }

        public void powerReset()
        {            
            // Relay 1 switches on for 4000 ms and then falls back by itself, giving one timed
            // power cycle without a second call.
            PowerDownBricklet.SetMonoflop(1, true, 4000);
        }

        public void powerDown()
        {
            // On relay 1 means power off, so powerUp has to set it back to false.
            PowerDownBricklet.SetSelectedState(1, true);
        }

        public void powerUp()
        {
            PowerDownBricklet.SetSelectedState(1, false);
        }

        public void simulateEvState(EvState state)
        {
            evSimulator.simulateEvState(state);
            // Waits 20 ms after the change before returning, so callers always read after that
            // delay.
            Thread.Sleep(20);
        }

        public void simulateInputST(bool enable)
        {
            // Inverted: enabling the input opens relay 1, and disabling it closes the relay.
            InputBricklet.SetSelectedState(1, !enable);
        }

        public void simulateInputEN(bool enable)
        {
            InputBricklet.SetSelectedState(2, !enable);
        }

        public void simulateTemperature(int temperature)
        {
            // The voltage is linear in temperature, and the cast truncates before the offset is
            // added. For example, 25 gives 15.6 × 25 = 390, plus 480 = 870, and -10 gives -156 +
            // 480 = 324.
            AnalogOutBricklet.SetVoltage((int)(15.6 * temperature) + 480);
        }

        public void simulateFaultCurrent(int milliseconds)
        {
            // Relay 2 of the power bricklet pulses on for the given time. The sleep blocks for the
            // same span, so the pulse has about ended when the method returns.
            PowerDownBricklet.SetMonoflop(2, true, milliseconds);
            Thread.Sleep(milliseconds);
        }

        public string readStatus()
        {
            ushort[] values = modbusMaster.ReadInputRegisters(modbusAddress, (ushort)EmobilityRegister.Iec61851_Status, 1);
            string result = Utils.ModbusArrayToString(values);
            // Only F and E are mapped to one-letter strings; any other reply is returned exactly
            // as converted.
            if (result.Equals("\0F"))// 0x0046, '\0' added by Utils.ModbusArrayToString)
                return "F";
            else if (result.Equals("\0E"))// 0x0045, '\0' added by Utils.ModbusArrayToString)
                return "E";
            else return result;
        }

        public ushort readDutyCyclePercent()
        {
            ushort[] values = modbusMaster.ReadInputRegisters(modbusAddress, (ushort)EmobilityRegister.DutyCyclePercent, 1);
            // Returns the raw register value with no scaling.
            return values[0];
        }

             /**
         * Returns true if all bricklets are connected
         */
        public bool isConnected()
        {

            // Checks the EV simulator, then the power relay, then the input relay, and returns
            // false at the first failure. Only the power relay gets one reconnect attempt.
            if (!evSimulator.isConnected())
            {
                System.Console.WriteLine("evSimulator not connected");

                return false;
            }

            if (!isConnected(PowerDownBricklet))
            {
                // Builds a new bricklet object with the same UID on the stored connection. The
                // check below then tests that new object.
                this.PowerDownBricklet = new BrickletDualRelay(this.PowerDownBricklet.UID, this.ipcon);
                this.PowerDownBricklet.SetResponseExpectedAll(true);
                
                System.Console.WriteLine("PowerDownBricklet not connected..reconnect");

                if (!isConnected(PowerDownBricklet))
                {
                    System.Console.WriteLine("PowerDownBricklet not connected");

                    return false;
                }
            }
            if (!isConnected(InputBricklet))
            {
                System.Console.WriteLine("InputBricklet not connected");

                return false;
            }
            return true;
        }

        private bool isConnected(BrickletDualRelay bricklet)
        {
            string uid = null;

            string connectedUid;
            char port;
            byte[] hardwareVersion, firmwareVersion;
            int deviceIdentifier;
#pragma warning disable

            try
            {    //may a timeout exception
                // With the 500 ms connection timeout, an absent bricklet makes this throw, which
                // is turned into false.
                bricklet.GetIdentity(out uid, out connectedUid, out port, out hardwareVersion, out firmwareVersion, out deviceIdentifier);
            }
            catch (Tinkerforge.TimeoutException)
            {
                return false;
            }
#pragma warning restore

            if (uid != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool readOutput(byte output)
        {
            // Output n is bit n of the input value, so output 2 gives mask 0x04. For n of 8 or
            // more the byte cast makes the mask 0, and the method then always returns false.
            byte bitmask = (byte)(0x01 << output);
            // Inverted reading: a set bit returns false and a clear bit returns true.
            return !((bitmask & DigitalInBricklet.GetValue()) == bitmask);         
        }

        public OutputBehaviour detectOutputBehaviour(byte i)
        {
            DateTime startTimeRisingEdge = DateTime.Now;
            DateTime startTimeFallingEdge = DateTime.Now;
            bool foundRisingEdge = false;
            bool foundFallingEdge = false;
            int tRising = 0;
            int tFalling = 0;

            // Sampling runs for at most 3 s, or less once both periods are measured.
            DateTime stopTime = DateTime.Now.AddSeconds(3);

            bool isHigh = readOutput(i);

            while (stopTime > DateTime.Now)
            {
                if (isHigh)
                {
                    if ( readOutput(i) == false)
                    {
                        Console.WriteLine("falling Edge " + DateTime.Now);
                        isHigh = false;
                        //Falling Edge detected

                        if (!foundFallingEdge)
                        {
                            foundFallingEdge = true;
                            // The first edge of each kind only starts the clock. The period is
                            // taken at the second edge of the same kind, so one period needs at
                            // least two edges.
                            startTimeFallingEdge = DateTime.Now;
                        }
                        else
                        {
                            if (tFalling == 0)
                            {
                                tFalling = (int)DateTime.Now.Subtract(startTimeFallingEdge).TotalMilliseconds;
                            }
                        }
                    }

                } else {
                    if (readOutput(i) == true)
                    {
                        Console.WriteLine("rising Edge " + DateTime.Now);
                        isHigh = true;
                        //Rising Edge detected  
                        if (!foundRisingEdge)
                        {
                            foundRisingEdge = true;
                            startTimeRisingEdge = DateTime.Now;
                        }
                        else
                        {
                            if (tRising == 0)
                            {
                                tRising = (int)DateTime.Now.Subtract(startTimeRisingEdge).TotalMilliseconds;
                            }
                        }

                    }
                }
                // Stops early once a full rising-to-rising and falling-to-falling period have both
                // been seen.
                if (tRising != 0 && tFalling != 0)
                {
                    break;
                }
            }
            Console.WriteLine("tRising " + tRising);
            Console.WriteLine("tFalling " + tFalling);

            // Both periods must lie strictly between 800 and 1200 ms for 1 Hz. A square wave
            // flipping every 500 ms gives periods of about 1000 ms and qualifies.
            if (tRising > 800 && tRising < 1200 && tFalling > 800 && tFalling < 1200)
            {
                return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ;
            }
            else if (tRising == 0 && tFalling == 0) {
                if (isHigh)
                {
                    return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_ON;
                }
                else
                {
                    return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_OFF;
                }
            }
            else
            {
                // Reached when only one period was measured or a period falls outside the 1 Hz
                // window.
                return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_INVALID;
            }


        }
    }
}
