/*
 * Holds a charge-current-reduction setting as a config value plus three 16-bit fields, and
 * compares two instances field by field. Equals returns true only when the other object is this
 * same type and the config and all three numbers match.
 */
using System;
using TestEnvironnement.Definitions.Modbus;

/// <summary>
/// Summary description for ChargeCurrentReductionConfigType
/// </summary>
/// 
namespace TestEnvironnement.Definitions.Modbus
{
    public class ChargeCurrentReductionConfigType
    {
        public ChargeCurrentReductionConfig config;
        public UInt16 ChargeCurrentReductionAnalogValueForMinCurrent;
        public UInt16 ChargeCurrentReductionAnalogValueForMaxCurrent;
        public UInt16 ChargeCurrentReductionRefreshCycle;


        public override bool Equals(object other)
        {
            // A null argument or an object of any other type makes o null, so both cases return
            // false.
            ChargeCurrentReductionConfigType o = other as ChargeCurrentReductionConfigType;
            if (o == null)
            {
                return false;
            }

            return ((config == o.config)
                    && (ChargeCurrentReductionAnalogValueForMinCurrent == o.ChargeCurrentReductionAnalogValueForMinCurrent)
                    && (ChargeCurrentReductionAnalogValueForMaxCurrent == o.ChargeCurrentReductionAnalogValueForMaxCurrent)
                    && (ChargeCurrentReductionRefreshCycle == o.ChargeCurrentReductionRefreshCycle));
        }
    }
}
