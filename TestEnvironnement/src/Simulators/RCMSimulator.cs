/*
 * Drives a residual current monitor on the bench through two Tinkerforge relay bricklets: a dual
 * relay switches its enable relays, and on a quad relay channel 0 sets the failure current and
 * channel 1 the test signal.
 */
using Tinkerforge;

namespace TestEnvironnement.Simulators
{
    public class RCMSimulator
    {
        private BrickletDualRelay _enableRelaisBricklets;
        private BrickletIndustrialQuadRelay _failureCurrentBricklet;

        public RCMSimulator(BrickletDualRelay enableRelaisBricklets, BrickletIndustrialQuadRelay failureCurrentBricklet)
        {
            _enableRelaisBricklets = enableRelaisBricklets;
            _failureCurrentBricklet = failureCurrentBricklet;
        }

        public void enable(bool enable)
        {
            if (enable)
            {
                _enableRelaisBricklets.SetState(true, true);
            }
            else
            {
                // The failure current is cleared before the enable relays open, so disabling also
                // removes any injected fault.
                setFailureCurrent(false);
                _enableRelaisBricklets.SetState(false, false);
            }
        }

        public void disableTestInput()
        {
            _enableRelaisBricklets.SetSelectedState(1, false);
        }

        public void setFailureCurrent(bool enable)
        {
            if (enable)
            {
                // The first mask selects channel 0 (bit 0) and the second sets it; the pair 1, 0
                // switches the same channel off without touching the other channels.
                _failureCurrentBricklet.SetSelectedValues(1, 1);
            }
            else
            {
                _failureCurrentBricklet.SetSelectedValues(1, 0);
            }
        }

        public void setTest(bool activate)
        {
            if (activate)
            {
                _failureCurrentBricklet.SetSelectedValues(2, 2);
            }
            else
            {
                _failureCurrentBricklet.SetSelectedValues(2, 0);
            }
        }
    }
}
