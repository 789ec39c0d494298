/*
 * Drives a charge controller under test in two ways: over Modbus, and through the vehicle
 * simulator. Inputs are set by writing 1 or 0 to single registers at unit address 40. Outputs are
 * read as analog input registers and turned into booleans by a fixed threshold. Vehicle state and
 * proximity-plug changes go to ElectroVehicleSimulator, and each is followed by a 20 ms pause.
 * detectOutputBehaviour builds on the boolean reads: it polls one output for up to three seconds
 * and classifies it as steady on, steady off, blinking at about 1 Hz, or invalid.
 */
using System;
using Modbus.Device;
using TestEnvironnement.Definitions.Modbus;

namespace TestEnvironnement
{
    public class EVCCBasicSimulator
    {
        /// <summary>
        /// Shared by every read and write below. It is assigned only in the constructor.
        /// </summary>
        private ModbusMaster modbusMaster;
        public Simulators.ElectroVehicleSimulator evSimulator;
        public Simulators.RCMSimulator rcmSimulator;

        public EVCCBasicSimulator(ModbusMaster modbusMaster, Simulators.ElectroVehicleSimulator evSimulator, Simulators.RCMSimulator rcmSimulator)
        {
            this.modbusMaster = modbusMaster;
            this.evSimulator = evSimulator;
            this.rcmSimulator = rcmSimulator;
        }

        public void simulateEvState(EvState state){
            evSimulator.simulateEvState(state);
            // The 20 ms wait comes after the relay change, so callers get a short delay before
            // their next step without adding one themselves.
            System.Threading.Thread.Sleep(20);
        }

        public void setProximityPlug(ProxPlugState proxPlug){
            evSimulator.setProximityPlug(proxPlug);
            System.Threading.Thread.Sleep(20);
        }

        /// <summary>
        /// Modbus unit address for every request from this class. It is declared after the methods
        /// above, but field initialisers run before the constructor body, so it is set before any
        /// of them can run.
        /// </summary>
        private byte modbusAddress = 40;

        public void simulateInputEN(Boolean enable)
        {
            _simulateInput(EmobilityRegister.SetDigitalOutput0, enable);
        }

        public void simulateInputXR(Boolean enable)
        {
            _simulateInput(EmobilityRegister.SetDigitalOutput1, enable);
        }

        public void simulateInputML(Boolean enable)
        {
            _simulateInput(EmobilityRegister.SetDigitalOutput2, enable);
        }

        public void simulateInputCCCR(Boolean enable)
        {
            _simulateInput(EmobilityRegister.SetDigitalOutput3, enable);
        }

        /// <summary>
        /// Targets the register i places above AnalogOutput1Setting. For example, i = 2 writes
        /// register AnalogOutput1Setting + 2. The caller must pass an offset the device accepts.
        /// </summary>
        public void simulateInput(UInt16 i, Boolean enable)
        {
            _simulateInput((EmobilityRegister) ((UInt16) EmobilityRegister.AnalogOutput1Setting + i), enable);
        }

        /// <summary>
        /// Maps the flag to 1 for true and 0 for false and sends it as one single-register write.
        /// The four named simulateInput methods above differ only in the register they pass.
        /// </summary>
        private void _simulateInput(EmobilityRegister register, Boolean enable)
        {
            UInt16 value = 0;
            if (enable)
            {
                value = 1;
            }

            modbusMaster.WriteSingleRegister(modbusAddress, (ushort) register, value);
        }
        public Boolean readOutputCON() {
            return readOutput(EmobilityRegister.HalOutputConAnalogVoltageRead);
        }

        public Boolean readOutputCHR()
        {
            return readOutput(EmobilityRegister.HalOutputChrAnalogVoltageRead);
        }


        public Boolean readOutputERR()
        {
            return readOutput(EmobilityRegister.HalOutputErrAnalogVoltageRead);
        }

        public Boolean readOutputOUT()
        {
            return readOutput(EmobilityRegister.HalOutputOutAnalogVoltageRead);
        }

        public Boolean readChargeRelais()
        {
            return readOutput(EmobilityRegister.HalAnalogVoltageInputRead);
        }

        /// <summary>
        /// Reads one input register, logs its raw value to the console, and reports true only above
        /// 6000: a reading of 6000 gives false, and 6001 gives true.
        /// </summary>
        private Boolean readOutput(EmobilityRegister register)
        {
            UInt16[] readVal = modbusMaster.ReadInputRegisters(modbusAddress, (ushort)register, 1);

            Console.WriteLine("Analog Value for " +register.ToString() + ": " + readVal[0]);

            if (readVal[0] > 6000)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public enum Output : ushort {
            OUT=0,
            ERR=1,
            CHR=2,
            CON=3
        }

        /// <summary>
        /// Dispatches to the named readers. A value outside the four members, such as (Output)4,
        /// falls to default and reads as false without any Modbus request.
        /// </summary>
        public Boolean readOutput(Output output)
        {
            switch (output)
            {
                case Output.OUT:
                    return readOutputOUT();
                case Output.ERR:
                    return readOutputERR();
                case Output.CHR:
                    return readOutputCHR();
                case Output.CON:
                    return readOutputCON();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts the one state register with Utils.ModbusArrayToString. A result equal to a NUL
        /// followed by F or E is reduced to the bare letter; every other result is returned as
        /// converted.
        /// </summary>
        public string readStatus()
        {
            UInt16[] readVal = modbusMaster.ReadInputRegisters(modbusAddress, (ushort)EmobilityRegister.HalLastStateMachineState, 1);

            string Stateresult = Utils.ModbusArrayToString(readVal);

            if (Stateresult.Equals("\0F"))
            {
                return "F";
            }
            else if (Stateresult.Equals("\0E"))
            {
                return "E";
            }
            else
            {
                return Stateresult;
            }
            
        }

        /// <summary>
        /// Returns the raw register value unchanged, with no scaling.
        /// </summary>
        public UInt16 readDutyCyclePercent()
        {

            UInt16[] readVal = modbusMaster.ReadInputRegisters(modbusAddress, (ushort)EmobilityRegister.HalDutyCyclePercent, 1);

            
            return readVal[0];

        }

        

        /// <summary>
        /// outputIndex is cast straight to Output, so 0 is OUT, 1 ERR, 2 CHR and 3 CON. Any other
        /// value makes every read false, which ends as OFF.
        /// </summary>
        public OutputBehaviour detectOutputBehaviour(byte outputIndex)
        {

            DateTime firstRising = DateTime.Now;
            DateTime firstFalling = DateTime.Now;

            Boolean hadFirstRising = false;
            Boolean hadFirstFalling = false;

            Output opin = (Output)outputIndex;

            Int32 tRising = 0;
            Int32 tFalling = 0;

            // The sampling window is three seconds. Each poll is a full Modbus read plus a console
            // line, so edge times are only as fine as that round trip.
            DateTime breakAt = DateTime.Now.AddSeconds(3);

            Boolean haveOutputHigh = readOutput(opin);


            // tRising is the time from the first rising edge to the second, and tFalling likewise
            // for falling edges. Each is therefore one full period of the signal, not a pulse
            // width.
            while (breakAt > DateTime.Now)
            {
                
                if (haveOutputHigh)
                {
                    
                    if (!readOutput(opin))
                    {
                        Console.WriteLine("falling Edge " + DateTime.Now);
                        haveOutputHigh = false;
                        if (!hadFirstFalling)
                        {
                            hadFirstFalling = true;
                            firstFalling = DateTime.Now;
                        }
                        else if (tFalling == 0)
                        {
                            tFalling = (Int32)DateTime.Now.Subtract(firstFalling).TotalMilliseconds;
                        }
                    }
                }
                else
                {
                    if (readOutput(opin))
                    {
                        Console.WriteLine("rising Edge " + DateTime.Now);
                        haveOutputHigh = true;
                        if (!hadFirstRising)
                        {
                            hadFirstRising = true;
                            firstRising = DateTime.Now;
                        }
                        else if (tRising == 0)
                        {
                            tRising = (Int32)DateTime.Now.Subtract(firstRising).TotalMilliseconds;
                        }
                    }
                }

                // Once both periods are known, the rest of the window is skipped.
                if (tRising != 0 && tFalling != 0)
                {
                    break;
                }



            }

            Console.WriteLine("tRising " + tRising);
            Console.WriteLine("tFalling " + tFalling);

            // Both periods must lie strictly between 800 and 1200 ms. Example: rising edges at 0
            // and 1000 ms and falling edges at 500 and 1500 ms give tRising = tFalling = 1000,
            // hence 1 Hz. A 400 ms period, or a completed rising period with no completed falling
            // one, gives INVALID.
            if (tRising > 800 && tRising < 1200 && tFalling > 800 && tFalling < 1200)
            {
                return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ;
            }
            else if (tRising == 0 && tFalling == 0)
            {
                if (haveOutputHigh)
                {
                    return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_ON;
                }
                else
                {
                    return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_OFF;
                }
            }
            else {
                return OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_INVALID;
            }
        }

        public void Dispose()
        {
        }
    }
}
