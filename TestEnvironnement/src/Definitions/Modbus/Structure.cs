using System;

namespace TestEnvironnement.Definitions.Modbus
{
    /// <summary>
    /// One row of the register table: the register, its default value, its persistence, and an
    /// inclusive plausible range.
    /// </summary>
    public class Structure
    {
        /// <summary>
        /// The register information, e.g. the address
        /// </summary>
        public EmobilityRegister register { get; set; }

        /// <summary>
        /// default value which is burned into EEPROM
        /// </summary>
        public UInt16 defaultValue { get; set; }

        /// <summary>
        /// Persistence definition which signals if a value 
        /// is stored in EEPROM or Ram
        /// </summary>
        public Persistence persistence { get; set; }
        

        /// <summary>
        /// Definition which sets the lower boundary which reports a plausible configuration
        /// </summary>
        public UInt16 lowerValue { get; set; }

        /// <summary>
        /// Definition which sets the upper boundary which reports a plausible configuration
        /// </summary>
        public UInt16 upperValue { get; set; }

        /// <summary>
        /// Initialisiert eine neue Instanz des Structure-Objekts anhand
        /// den mitgegeben Informationen.
        /// </summary>
        /// <param name="register">The register object</param>
        /// <param name="defaultValue">The default value of the register</param>
        /// <param name="persistence">defines the persistence type (EEPROM or RAM)</param>
        /// <param name="lowerValue">The lower boundary of a plausibility check</param>
        /// <param name="upperValue">the upper boundary of a plausibility check</param>
        public Structure(EmobilityRegister register, UInt16 defaultValue, Persistence persistence, UInt16 lowerValue, UInt16 upperValue)
        {
            // Stores the values as given. The constructor does not check that lowerValue <=
            // defaultValue <= upperValue, so callers must keep that rule themselves.
            this.register = register;
            this.defaultValue = defaultValue;
            this.persistence = persistence;
            this.lowerValue = lowerValue;
            this.upperValue = upperValue;
        }    

    }
}
