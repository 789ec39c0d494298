/*
 * Reads status values of the EV charge control device through the shared slave wrapper, one
 * request per call.
 */
using System;
using TestEnvironnement.Definitions.Modbus;

namespace TestEnvironnement.ModbusSlave.EVChargeControl
{
    public class Status
    {
        private EVChargeControlModbusSlave modbusSlave;

        public Status(EVChargeControlModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }

        /// <summary>
        /// i is an offset from DigitalIn0, so i = 3 reads the discrete input three above it.
        /// </summary>
        public Boolean getDigitalIn(UInt16 i) {
            return modbusSlave.ReadDiscreteInput((EVChargeControlRegister) ((UInt16)EVChargeControlRegister.DigitalIn0 + i));
        }

        /// <summary>
        /// Only the low byte of the register is used, as one character. A value of 0x0041 gives
        /// "A", and the high byte is ignored.
        /// </summary>
        public string getEVStatus()
        {
            UInt16[] readVal = modbusSlave.ReadInputRegisters(EVChargeControlRegister.EVStatus, 1);

            return ((char) (readVal[0] & 0xFF)).ToString();
        }


    }
}
