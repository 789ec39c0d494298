/*
 * Holds a welded-contact-detection setting and a delay. Two instances are equal only when both
 * config and delay match.
 */
using System;
using TestEnvironnement.Definitions.Modbus;

namespace TestEnvironnement.Definitions.Modbus
{
    public class WeldedContactDetectionConfigType
    {
        public WeldedContactDetectionConfig config;
        public UInt16 delay;


        public override bool Equals(object other)
        {
            WeldedContactDetectionConfigType o = other as WeldedContactDetectionConfigType;
            if (o == null)
            {
                return false;
            }

            return ((config == o.config)
                    && (delay == o.delay));
        }
    }
}
