/*
 * Generic base for a Modbus slave whose registers are named by a type parameter. A subclass
 * supplies toUshort to turn a register name into its address. Every read and write wrapper then
 * sends that address, together with the stored slave address, to the shared master. The two string
 * helpers pack ASCII text into 16-bit words with the high byte first, and unpack it again.
 */
using System;
using System.Text;
using Modbus;
using Modbus.Device;
using System.IO.Ports;
using TestEnvironnement.Definitions.Modbus;
using TestEnvironnement.ModbusSlave.FirmwareUpdate;

namespace TestEnvironnement
{
    /// <summary>
    /// RegisterSet is only ever turned into a number by toUshort, so any enum or type a subclass
    /// can map works.
    /// </summary>
    public abstract class ModbusSlave<RegisterSet>
    {
        public ModbusMaster modbusMaster;
        public byte slaveAddress;

        public ModbusSlave(ModbusMaster modbusMaster, byte slaveAddress)
        {
            this.modbusMaster = modbusMaster;
            this.slaveAddress = slaveAddress;
        }

        public void writeUpdateMessage()
        {
           
        }

          /// <summary>
          /// Converts a String into a Array of words
          /// </summary>
        public UInt16[] StringToModbusShortArray(string str)
        {
            // convert string to byte array
            byte[] asciiChars = System.Text.Encoding.ASCII.GetBytes(str);

            // create array of UInt16
            UInt16[] modbusUints = new UInt16[((asciiChars.Length + 1) / 2)];

            for (int i = 0; i < modbusUints.Length; i++)
            {
                modbusUints[i] = (UInt16)(asciiChars[i * 2] << 8);
                if ((i * 2 + 1) < asciiChars.Length)
                {
                    // With an odd length, the last word keeps its low byte at 0.
                    modbusUints[i] += asciiChars[i * 2 + 1];
                }
            }

            return modbusUints;
        }
        
       /**
        * Converts a Array of Words into a String
        */ 
      public string ModbusArrayToString(ushort[] input)
      {
        // create array of bytes
        byte[] asciiChars = new byte[input.Length*2];

        for (int i = 0; i < input.Length; i++)
        {
            asciiChars[2*i] = (byte)(input[i] >> 8);    // upper byte
            asciiChars[2*i+1] = (byte) (input[i] & 0x00FF); // lower byte
        }

        // convert byte array to string
        return Encoding.ASCII.GetString(asciiChars);
      }

      public abstract ushort toUshort(RegisterSet val);

      public void WriteSingleRegister(RegisterSet registerAddress, ushort val)
      {
          
         modbusMaster.WriteSingleRegister(slaveAddress, toUshort(registerAddress), val);          
      }

      public UInt16 ReadSingleRegister(RegisterSet registerAddress)
      {
          // Despite its name, this reads an input register, not a holding register, and returns
          // only the first word.
          return modbusMaster.ReadInputRegisters(slaveAddress, toUshort(registerAddress), 1)[0];
      }

      public UInt16 ReadHoldingRegister(RegisterSet registerAddress)
      {
          return modbusMaster.ReadHoldingRegisters(slaveAddress, toUshort(registerAddress), 1)[0];
      }


      public UInt16[] ReadInputRegisters(RegisterSet registerAddress, UInt16 noOfDataPoints)
      {
          return modbusMaster.ReadInputRegisters(slaveAddress, toUshort(registerAddress), noOfDataPoints);
      }

      public UInt16[] ReadHoldingRegisters(RegisterSet registerAddress, UInt16 noOfDataPoints)
      {
          return modbusMaster.ReadHoldingRegisters(slaveAddress, toUshort(registerAddress), noOfDataPoints);
      }

      public void WriteMultipleRegisters(RegisterSet registerAddress, UInt16[] data)
      {
          modbusMaster.WriteMultipleRegisters(slaveAddress, toUshort(registerAddress), data);
      }

      public void WriteSingleCoil(RegisterSet registerAddress, Boolean val)
      {
          modbusMaster.WriteSingleCoil(slaveAddress, toUshort(registerAddress), val);
      }

      public Boolean ReadSingleCoil(RegisterSet registerAddress)
      {
          return modbusMaster.ReadCoils(slaveAddress, toUshort(registerAddress), 1)[0];
      }

      public bool[] ReadCoils(RegisterSet registerAddress, int noOfDataPoints)
      {
          // The count is cast to ushort, so values above 65535 wrap around.
          return modbusMaster.ReadCoils(slaveAddress, toUshort(registerAddress), (ushort)noOfDataPoints);
      }

      public Boolean ReadDiscreteInput(RegisterSet registerAddress)
      {
          return modbusMaster.ReadInputs(slaveAddress, toUshort(registerAddress), 1)[0];
      }
    }
}
