/*
 * Simulates an electric vehicle's signals with three Tinkerforge industrial quad relay bricklets.
 * One sets the vehicle-state relays and one the proximity-plug relays. The third holds extra
 * flags: bit 3 for the diode-missing and E states, and bit 2 for a proximity short circuit. Each
 * set method writes a relay pattern and a flag, and the matching get method reads both back and
 * maps them to the enum; unknown patterns map to E or Open. isConnected checks that all three
 * bricklets answer.
 */
using System;
using Tinkerforge;

namespace TestEnvironnement.Simulators
{
    public class ElectroVehicleSimulator
    {

        private BrickletIndustrialQuadRelay _evStatusBricklet;
        private BrickletIndustrialQuadRelay _ppBricklet;
        private BrickletIndustrialQuadRelay _additionalBricklet;

        public ElectroVehicleSimulator(BrickletIndustrialQuadRelay evStatusBricklet, BrickletIndustrialQuadRelay ppBricklet, BrickletIndustrialQuadRelay additionalBricklet)
        {
            _evStatusBricklet = evStatusBricklet;
            _ppBricklet = ppBricklet;
            _additionalBricklet = additionalBricklet;
            // With responses expected, every setter waits for the bricklet's acknowledgement. A
            // device that does not answer then surfaces as an exception rather than going
            // unnoticed.
            _evStatusBricklet.SetResponseExpectedAll(true);
            _ppBricklet.SetResponseExpectedAll(true);
            _additionalBricklet.SetResponseExpectedAll(true);
        }

        public EvState getSimulatedState()
        {
            // Bit 3 of the extra bricklet selects which of the two tables below applies, and the
            // state relays give the pattern.
            Int32 pe = _additionalBricklet.GetValue() & 0b00001000;
            var relayVal = _evStatusBricklet.GetValue();
            // Example: flag clear and relays 0b1100 give C, while flag set with the same relays
            // gives C_DiodeMissing. Any unlisted pattern, and 0b0001 with the flag clear, gives E.
            if (pe == 0)
            {
                switch (relayVal)
                {
                    case 0b0000:
                        return EvState.A;
                    case 0b1000:
                        return EvState.B;
                    case 0b1100:
                        return EvState.C;
                    case 0b0010:
                        return EvState.D;
                    case 0b0001:
                    default:
                        return EvState.E;
                }
            }
            else
            {
                switch (relayVal)
                {
                    case 0b0000:
                        return EvState.A_DiodeMissing;
                    case 0b1000:
                        return EvState.B_DiodeMissing;
                    case 0b1100:
                        return EvState.C_DiodeMissing;
                    case 0b0010:
                        return EvState.D_DiodeMissing;
                    case 0b0001:
                        // simulateEvState(E) sets the flag, so its own readback arrives through
                        // this case.
                        return EvState.E;
                    default:
                        return EvState.E;
                }
            }
            
        }

        /// <summary>
        /// The extra-bricklet flag is written before the state relays. A state not listed returns
        /// without touching any relay.
        /// </summary>
        public void simulateEvState(EvState state)
        {
            switch (state)
            {
                case EvState.A:
                    // SetSelectedValues changes only the relays in its first mask, so bit 3 is set
                    // or cleared without disturbing the other relays on the extra bricklet. The
                    // second argument evaluates to 0b1000 & 0b0000 = 0 to clear and 0b1000 &
                    // 0b1000 = 0b1000 to set.
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b0000);
                    _evStatusBricklet.SetValue(0b0000);
                    break;
                case EvState.B:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b0000);
                    _evStatusBricklet.SetValue(0b1000);
                    break;
                case EvState.C:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b0000);
                    _evStatusBricklet.SetValue(0b1100);
                    break;
                case EvState.D:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b0000);
                    _evStatusBricklet.SetValue(0b0010);
                    break;
                case EvState.E:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b1000);
                    _evStatusBricklet.SetValue(0b0001);
                    break;
                case EvState.A_DiodeMissing:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b1000);
                    _evStatusBricklet.SetValue(0b0000);
                    break;
                case EvState.B_DiodeMissing:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b1000);
                    _evStatusBricklet.SetValue(0b1000);
                    break;
                case EvState.C_DiodeMissing:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b1000);
                    _evStatusBricklet.SetValue(0b1100);
                    break;
                case EvState.D_DiodeMissing:
                    _additionalBricklet.SetSelectedValues(0b1000, 0b1000 & 0b1000);
                    _evStatusBricklet.SetValue(0b0010);
                    break;
                default:
                    return;
            }
        }

        public ProxPlugState getProximityPlug()
        {
            // Bit 2 of the extra bricklet overrides the relays: when it is set, the plug reads as
            // short circuit whatever the pattern. Otherwise each resistance has its own relay, and
            // no relay or several closed relays read as Open.
            Int32 pe = _additionalBricklet.GetValue() & 0b00000100;
            var relayVal = _ppBricklet.GetValue();
            if (pe == 0)
            {
                switch (relayVal)
                {
                    case 0b0000:
                        return ProxPlugState.Open;
                    case 0b1000:
                        return ProxPlugState.Closed_13A_1500Ohm;
                    case 0b0100:
                        return ProxPlugState.Closed_20A_680Ohm;
                    case 0b0010:
                        return ProxPlugState.Closed_32A_220Ohm;
                    case 0b0001:
                        return ProxPlugState.Closed_63A_75Ohm;
                    default:
                        return ProxPlugState.Open;
                }
            }
            else
            {
                return ProxPlugState.Closed_ShortCircuit;
            }
        }

        /// <summary>
        /// Each closed state closes exactly one relay and clears bit 2. Short circuit opens all
        /// relays and sets bit 2, which getProximityPlug checks first.
        /// </summary>
        public void setProximityPlug(ProxPlugState proxPlug)
        {
            switch (proxPlug)
            {
                case ProxPlugState.Open:
                    _ppBricklet.SetValue(0b0000);
                    _additionalBricklet.SetSelectedValues(0b00000100, 0b00000100 & 0b00000000);
                    break;
                case ProxPlugState.Closed_13A_1500Ohm:
                    _ppBricklet.SetValue(0b1000);
                    _additionalBricklet.SetSelectedValues(0b00000100, 0b00000100 & 0b00000000);
                    break;
                case ProxPlugState.Closed_20A_680Ohm:
                    _ppBricklet.SetValue(0b0100);
                    _additionalBricklet.SetSelectedValues(0b00000100, 0b00000100 & 0b00000000);
                    break;
                case ProxPlugState.Closed_32A_220Ohm:
                    _ppBricklet.SetValue(0b0010);
                    _additionalBricklet.SetSelectedValues(0b00000100, 0b00000100 & 0b00000000);
                    break;
                case ProxPlugState.Closed_63A_75Ohm:
                    _ppBricklet.SetValue(0b0001);
                    _additionalBricklet.SetSelectedValues(0b00000100, 0b00000100 & 0b00000000);
                    break;
                case ProxPlugState.Closed_ShortCircuit:
                    _ppBricklet.SetValue(0b0000);
                    _additionalBricklet.SetSelectedValues(0b00000100, 0b00000100 & 0b00000100);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// True only when all three bricklets answer. Checking stops at the first that does not.
        /// </summary>
        public Boolean isConnected()
        {
            if (isConnected(_ppBricklet) && isConnected(_evStatusBricklet) && isConnected(_additionalBricklet))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A timeout on GetIdentity counts as disconnected, and so does a null uid. Other
        /// exceptions from the call are not caught and reach the caller.
        /// </summary>
        private Boolean isConnected(BrickletIndustrialQuadRelay bricklet)
        {
            string uid;
            string connectedUid;
            char position;
            byte[] hardwareVersion;
            byte[] firmwareVersion;
            int deviceIdentifier;


            try
            {
                bricklet.GetIdentity(out uid,
                                      out connectedUid,
                                      out position,
                                      out hardwareVersion,
                                      out firmwareVersion,
                                      out deviceIdentifier);
            }
            catch (Tinkerforge.TimeoutException)
            {
                return false;
            }

            if (uid != null)
            {
                return true;
            }
            else {
                return false;
            }
        }

    }
}
