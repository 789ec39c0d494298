/*
 * Enumerates proximity plug and vehicle states, and converts between PWM duty cycle in percent and
 * charging current in ampere, and from Modbus register arrays to ASCII text.
 */
using System;
using System.Linq;
using System.Text;

namespace TestEnvironnement
{
    public enum ProxPlugState : ushort
    {
        Open = 0,
        Closed_13A_1500Ohm = 1,
        Closed_20A_680Ohm = 2,
        Closed_32A_220Ohm = 3,
        Closed_63A_75Ohm = 4,
        Closed_ShortCircuit = 5
    }
    
    
    public enum EvState : ushort
    {
        A = 10,
        B = 11,
        C = 12,
        D = 13,
        E = 14,
        A_DiodeMissing = 15,
        B_DiodeMissing = 16,
        C_DiodeMissing = 17,
        D_DiodeMissing = 18
    }

    public class Utils {

        /**
         * Calculates the allowed charging current from the pwm duty cycle in percent
         */
        public ushort dutyCycleInPercentToAmpere(ushort dutyCycle)
        {
            if (dutyCycle > 8 && dutyCycle <= 10)
            {
                return 6;
            }
            else if (dutyCycle > 10 && dutyCycle <= 85)
            {
                // Integer percent in, current out, with 0.5 added before truncation: 50 % gives
                // 30.5, stored as 30 A.
                return (ushort)((dutyCycle * 0.6) + 0.5);
            }
            else if (dutyCycle > 85 && dutyCycle <= 96)
            {
                // 90 % gives (90 - 64) * 2.5 + 0.5 = 65.5, stored as 65 A; 8 % or less and 98 % or
                // more give 0.
                return (ushort)(((dutyCycle - 64) * 2.5) + 0.5);
            }
            else if (dutyCycle == 97)
            {
                return 80;
            }
            else {
                return 0;
            }
        }

        public ushort ampereTodutyCycleInPercent(ushort Ampere)
        {
            if (Ampere >= 6 && Ampere <= 51)
            {
                // Inverse mapping: 16 A gives 27 % and 60 A gives 88 %; a current outside 6 to 80
                // A returns 65535.
                return (ushort)((Ampere / 0.6) + 0.5);
            }
            else if (Ampere >= 52 && Ampere <= 80)
            {
                return (ushort)((Ampere / 2.5) + 64 + 0.5);
            }
            else
            {
                return UInt16.MaxValue;
            }
        }


        public static string ModbusArrayToString(ushort[] input)
        {
            byte[] bytes = new byte[input.Length * 2];
            for (int i = 0; i < input.Length; i++)
            {
                // High byte first, so the register value 0x4142 becomes the text AB; ASCII
                // decoding turns bytes above 127 into '?'.
                bytes[2 * i] = (byte)(input[i] >> 8);
                bytes[(2 * i) + 1] = (byte)(input[i] & 0x00FF);
            }

            return Encoding.ASCII.GetString(bytes);
        }
    }

}
