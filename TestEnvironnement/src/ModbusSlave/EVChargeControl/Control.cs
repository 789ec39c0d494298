/*
 * Sets and reads the RCM function-test coil of the EV charge control device. Each call makes one
 * single-coil request through the shared slave wrapper.
 */
using System;
using TestEnvironnement.Definitions.Modbus;

namespace TestEnvironnement.ModbusSlave.EVChargeControl
{
    public class Control
    {
        private EVChargeControlModbusSlave modbusSlave;

        public Control(EVChargeControlModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }

        public void setRCMFunctionTest(Boolean value)
        {
            modbusSlave.WriteSingleCoil(EVChargeControlRegister.RCMFunctionTest, value);
        }

        public Boolean getRCMFunctionTest()
        {
            return modbusSlave.ReadSingleCoil(EVChargeControlRegister.RCMFunctionTest);
        }
        
    }
}
