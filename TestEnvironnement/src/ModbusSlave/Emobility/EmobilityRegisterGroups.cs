/*
 * Wraps the registers of an Emobility Modbus device in four classes, ProductionData, Status,
 * Control and Configuration, each keeping the EmobilityModbusSlave passed to its constructor. Each
 * class turns typed values into register or coil reads and writes on that slave. Nothing is
 * cached: every getter, setter and property access runs its Modbus request at call time, and
 * failures come straight from the slave's calls, except for the swallowed high word in
 * Status.getErrorStatus. Dates, times, characters and packed words are split and joined here by
 * shifting and masking. Text conversion is left to the slave's StringToModbusShortArray and
 * ModbusArrayToString.
 */
using System;
using System.Text;
using Modbus;
using Modbus.Device;
using TestEnvironnement.Definitions.Modbus;

namespace TestEnvironnement.ModbusSlave.Emobility
{
    /// <summary>
    /// Identification data is kept as public fields; getProductionData fills them from the device
    /// and setProductionData writes another instance's fields to it.
    /// </summary>
    public class ProductionData
    {
        EmobilityModbusSlave modbusSlave;

        public string articleNumber;
        public string articleDescription;
        public string serialNumber;
        public ushort[] productionDate;
        public char hardwareExternalReleaseType;
        public ushort hardwareRevision;
        public int hardwareMajorRevision;

        public ProductionData(EmobilityModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }

        /// <summary>
        /// Each item is read with its own request, in the order below. The results overwrite this
        /// instance's fields, and the same instance is returned, so a caller holding an earlier
        /// result sees it change.
        /// </summary>
        public ProductionData getProductionData()
        {
            this.articleDescription = getArticleDescription();
            this.articleNumber = getArticleNumber();
            this.serialNumber = getSerialNumber();
            this.productionDate = getProductionDate();
            this.hardwareExternalReleaseType = getHardwareExternalReleaseType();
            this.hardwareRevision = getHardwareRevision();
            this.hardwareMajorRevision = getHardwareMajorRevision();
            return this;
        }

        /// <summary>
        /// Writes field by field, so if a write fails, the earlier fields are already on the
        /// device. hardwareMajorRevision is not written: it is the low byte of the HardwareId
        /// register, which setHardwareExternalReleaseType sets to zero.
        /// </summary>
        public void setProductionData(ProductionData data)
        {
            setArticleDescription(data.articleDescription);
            setArticleNumber(data.articleNumber);
            setSerialNumber(data.serialNumber);
            setProductionDate(data.productionDate);
            setHardwareExternalReleaseType(data.hardwareExternalReleaseType);
            setHardwareRevision(data.hardwareRevision);
        }

        public void setArticleNumber(string articleNo)
        {
            ushort[] articleNumber = modbusSlave.StringToModbusShortArray(articleNo);
            // The number of registers written is the length of the converted array, whereas
            // getArticleNumber always reads exactly 5.
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.ArticleNumberBegin, articleNumber);
        }

        public string getArticleNumber()
        {
            // Reads a fixed 5 registers whatever length was written.
            ushort[] articleNumbers = modbusSlave.ReadHoldingRegisters(EmobilityRegister.ArticleNumberBegin, 5);
            return modbusSlave.ModbusArrayToString(articleNumbers);
        }

        public void setArticleDescription(string description)
        {
            ushort[] articleDescription = modbusSlave.StringToModbusShortArray(description);
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.ArticleDescriptionBegin, articleDescription);
        }

        public string getArticleDescription()
        {
            // Reads a fixed 16 registers for the description.
            ushort[] articleDescription = modbusSlave.ReadHoldingRegisters(EmobilityRegister.ArticleDescriptionBegin, 16);
            return modbusSlave.ModbusArrayToString(articleDescription);
        }

        public void setSerialNumber(string serialNo)
        {
            ushort[] serialNumber = modbusSlave.StringToModbusShortArray(serialNo);
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.SerialNumberBegin, serialNumber);
        }

        public string getSerialNumber()
        {
            // Reads a fixed 6 registers for the serial number.
            ushort[] serialNumber = modbusSlave.ReadHoldingRegisters(EmobilityRegister.SerialNumberBegin, 6);
            return modbusSlave.ModbusArrayToString(serialNumber);
        }

        public void setProductionDate(ushort word0, ushort word1)
        {
            // word0 goes to ProductionDateBegin and word1 to the register after it, in the order
            // given.
            ushort[] ProductionDate = new ushort[] { word0, word1 };
            setProductionDate(ProductionDate);
        }

        public void setProductionDate(ushort[] date)
        {
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.ProductionDateBegin, date);
        }

        public ushort[] getProductionDate()
        {
            // The two date words come back raw, in register order, with no conversion to a
            // DateTime.
            return modbusSlave.ReadHoldingRegisters(EmobilityRegister.ProductionDateBegin, 2);
        }

        public void setHardwareExternalReleaseType(char ExternalReleaseType)
        {
            char[] s = { ExternalReleaseType };
            // The ASCII code goes to the high byte and the low byte is zero, e.g. 'B' (0x42) gives
            // 0x4200. A character outside ASCII is encoded by ASCIIEncoding as '?' (0x3F).
            ushort[] us = { (ushort)(ASCIIEncoding.ASCII.GetBytes(s)[0] << 8) };
            // Writes the whole HardwareId word, so the major revision that
            // getHardwareMajorRevision reads becomes 0.
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.HardwareIdBegin, us);
        }

        public char getHardwareExternalReleaseType()
        {
            ushort[] HardwareID = modbusSlave.ReadHoldingRegisters(EmobilityRegister.HardwareIdBegin, 1);
            // Takes the high byte as the character, e.g. 0x4203 gives 'B'.
            return Convert.ToChar((byte)((HardwareID[0] >> 8) & 0xff));
        }

        public int getHardwareMajorRevision()
        {
            ushort[] HardwareID = modbusSlave.ReadHoldingRegisters(EmobilityRegister.HardwareIdBegin, 1);
            // Takes the low byte of the same HardwareId word, e.g. 0x4203 gives 3.
            return HardwareID[0] & 0x00ff;
        }

        public void setHardwareRevision(ushort hardwareRevision)
        {
            ushort[] HardwareRevision = { hardwareRevision };
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.HardwareRevisionBegin, HardwareRevision);
        }

        public ushort getHardwareRevision()
        {
            ushort[] HardwareRevision = modbusSlave.ReadHoldingRegisters(EmobilityRegister.HardwareRevisionBegin, 1);
            return HardwareRevision[0];
        }

        public string getFirmwareRevision()
        {
            // These are three separate reads, so a change on the device between them can mix
            // values.
            ushort type = modbusSlave.ReadSingleRegister(EmobilityRegister.FirmwareRevisionType);
            ushort function = modbusSlave.ReadSingleRegister(EmobilityRegister.FirmwareRevisionFunction);
            ushort bugfix = modbusSlave.ReadSingleRegister(EmobilityRegister.FirmwareRevisionBugfix);

            // The high byte of the type register is the release character and the low byte is the
            // release number. For example, type 0x4102, function 3 and bugfix 7 give "A 2.3.7".
            char firmwareReleaseType = Convert.ToChar(type >> 8);
            ushort fwRelease = (ushort)(type & 0x00ff);
            return firmwareReleaseType + " " + fwRelease + "." + function + "." + bugfix;
        }

        public string getFirmwareSvnRevision()
        {
            // The high register is shifted into the upper 16 bits and the low register is added,
            // e.g. high 1 and low 5 give 65541.
            int revHigh = modbusSlave.ReadSingleRegister(EmobilityRegister.FirmwareSVNRevisionHigh) << 16;
            int revLow = modbusSlave.ReadSingleRegister(EmobilityRegister.FirmwareSVNRevisionLow);

            return (revHigh + revLow).ToString();
        }
    }

    /// <summary>
    /// Reads live state values and the error and usage counters from the device; most counters can
    /// also be written back.
    /// </summary>
    public class Status
    {
        EmobilityModbusSlave modbusSlave;

        public Status(EmobilityModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }

        /// <summary>
        /// Analog input i is at register AnalogIn0 (26000) + i; the raw register value is returned
        /// without scaling.
        /// </summary>
        public double getAnalogIn(ushort i)
        {
            return modbusSlave.ReadSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.AnalogIn0 + i));
        }

        public bool getDigitalIn(ushort i)
        {

            // Input i is bit i of one status register, e.g. i = 2 tests mask 0x0004. The whole
            // register is read again on every call.
            ushort digitalInputs = modbusSlave.ReadSingleRegister(EmobilityRegister.StatusDigitalInputs);
            return ((digitalInputs & (1 << i)) == (1 << i));
        }

        public bool getDigitalOut(ushort i)
        {
            // Uses the same bit test as getDigitalIn, on the outputs status register.
            ushort digitalOutputs = modbusSlave.ReadSingleRegister(EmobilityRegister.StatusDigitalOutputs);
            return ((digitalOutputs & (1 << i)) == (1 << i));
        }

        public ushort getCurrentLimitation()
        {

            // Returns the raw register value without scaling.
            return modbusSlave.ReadSingleRegister(EmobilityRegister.Currentlimitation);
        }
        public ushort getCurrentByCP_PWM()
        {
            // Returns the raw DutyCycleAmpere register value without scaling.
            return modbusSlave.ReadSingleRegister(EmobilityRegister.DutyCycleAmpere);
        }

        public bool getPlugLocking()
        {
            // Reads the same RemoteLocking coil as Control.getRemoteLocking.
            return modbusSlave.ReadSingleCoil(EmobilityRegister.RemoteLocking);
        }
        public TimeSpan getChargeTime()
        {
            // Reads two input registers, which registerToTimeSpan decodes.
            return registerToTimeSpan(modbusSlave.ReadInputRegisters(EmobilityRegister.ChargeTimeMinutesSeconds, 2));
        }


        public void setChargeTime(TimeSpan time)
        {
            // Writes holding registers at the ChargeTimeMinutesSeconds number, while getChargeTime
            // reads input registers at that number.
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.ChargeTimeMinutesSeconds, timeSpanToRegister(time));
        }

        public TimeSpan getConnectedTime()
        {
            // Uses the same two-register layout as the charge time.
            return registerToTimeSpan(modbusSlave.ReadInputRegisters(EmobilityRegister.ConnectedTimeMinutesSeconds, 2));
        }

        private TimeSpan registerToTimeSpan(ushort[] register)
        {
            // register[1] holds hours, and register[0] holds minutes in its high byte and seconds
            // in its low byte. For example, register[0] = 0x0A05 and register[1] = 2 give 2:10:05.
            // An hours value over 23 rolls into days.
            return new TimeSpan(register[1], register[0] >> 8, register[0] & 0xff);
        }

        /// <summary>
        /// Whole hours, days included, go to register[1]. For example, 1 day and 3 hours is
        /// written as 27 hours.
        /// </summary>
        private ushort[] timeSpanToRegister(TimeSpan timespan)
        {
            ushort[] time = new ushort[2];
            // TotalHours is truncated to whole hours, and only its low 16 bits are kept.
            time[1] = (ushort)((int)timespan.TotalHours & 0xffff);
            // Minutes go to the high byte and seconds to the low byte, e.g. 1h 2m 3s gives time[0]
            // = 0x0203 (515) and time[1] = 1.
            time[0] = (ushort)(((timespan.Minutes & 0xff) << 8) + timespan.Seconds);
            return time;
        }

        public string getIEC61851Status()
        {
            // The single state register is turned into text by the slave's string conversion.
            ushort[] state = modbusSlave.ReadHoldingRegisters(EmobilityRegister.Iec61851_Status, 1);
            string iec = modbusSlave.ModbusArrayToString(state);
            // "F0" and "E0" are reduced to "F" and "E"; any other text is returned unchanged.
            if (iec.Equals("F0")) return "F";
            else if (iec.Equals("E0")) return "E";
            else return iec;
        }

        public uint getErrorStatus()
        {
            // If reading ErrorStatus2 throws, the exception is dropped and the high word stays 0,
            // so only the low word is reported.
            ushort errorHigh = 0;
            try
            {
                errorHigh = modbusSlave.ReadSingleRegister(EmobilityRegister.ErrorStatus2);
            }
            catch (Exception) { }

            // This read is not guarded, so a failure here reaches the caller.
            uint errorLow = modbusSlave.ReadSingleRegister(EmobilityRegister.ErrorStatus1);

            // ErrorStatus2 becomes the upper 16 bits, e.g. high 0x0001 and low 0x0004 give
            // 0x00010004 (65540).
            return (errorLow + ((uint)errorHigh << 16));
        }

        public ushort getTemperature()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.Temperature);
        }

        /// <summary>
        /// Each counter pair below reads or writes one raw holding register with no range check
        /// beyond the ushort type.
        /// </summary>
        public ushort getNumberOfChargeRelaisError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfChargeRelaisError);
        }

        public void setNumberOfChargeRelaisError(ushort NumberOfChargeRelaisError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfChargeRelaisError, NumberOfChargeRelaisError);
        }

        public ushort getNumberOfSelftestFailedError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfSelftestFailedError);
        }

        public void setNumberOfSelftestFailedError(ushort NumberOfSelftestFailedError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfSelftestFailedError, NumberOfSelftestFailedError);
        }

        public ushort getNumberOfRcmError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfRcmError);
        }

        public void setNumberOfRcmError(ushort NumberOfRcmError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfRcmError, NumberOfRcmError);
        }

        public ushort getNumberOfCpInvalidError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfCpInvalidError);
        }

        public void setNumberOfCpInvalidError(ushort NumberOfCpInvalidError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfCpInvalidError, NumberOfCpInvalidError);
        }

        public ushort getNumberOfIllegalStateDError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfIllegalStateDError);
        }

        public void setNumberOfIllegalStateDError(ushort NumberOfIllegalStateDError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfIllegalStateDError, NumberOfIllegalStateDError);
        }

        public ushort getNumberOfNegativeEdgeError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfNegativeEdgeError);
        }

        public void setNumberOfNegativeEdgeError(ushort NumberOfNegativeEdgeError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfNegativeEdgeError, NumberOfNegativeEdgeError);
        }

        public ushort getNumberOfOvercurrentError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfOvercurrentError);
        }

        public void setNumberOfOvercurrentError(ushort NumberOfOvercurrentError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfOvercurrentError, NumberOfOvercurrentError);
        }

        public ushort getNumberOfMaxTemperatureError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfMaxTemperatureError);
        }

        public void setNumberOfMaxTemperatureError(ushort NumberOfMaxTemperatureError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfMaxTemperatureError, NumberOfMaxTemperatureError);
        }

        public ushort getNumberOfCommunicationError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfCommunicationError);
        }

        public void setNumberOfCommunicationError(ushort NumberOfCommunicationError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfCommunicationError, NumberOfCommunicationError);
        }

        public ushort getNumberOfHighTemperatureError()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfHighTemperatureError);
        }

        public void setNumberOfHighTemperatureError(ushort NumberOfHighTemperatureError)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfHighTemperatureError, NumberOfHighTemperatureError);
        }


        /// <summary>
        /// Each get and each set of these properties is a separate register request, so reading the
        /// same property twice can return different values.
        /// </summary>
        public ushort NumberOfLockingCycles
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfLockingCycles);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfLockingCycles, value);
            }
        }
        public ushort NumberOfPlugs
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfPlugs);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfPlugs, value);
            }
        }
        public ushort NumberOfChargeRelaisSwitches
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.NumberOfChargeRelaisSwitches);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.NumberOfChargeRelaisSwitches, value);
            }
        }


    }

    /// <summary>
    /// Drives the device at runtime through coils for on/off switches and holding registers for
    /// outputs and currents.
    /// </summary>
    public class Control
    {
        EmobilityModbusSlave modbusSlave;

        public Control(EmobilityModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }


        public void setEnableCharging(bool enable)
        {
            // The boolean switches are single coils, written and read at the same coil number.
            modbusSlave.WriteSingleCoil(EmobilityRegister.EnableCharging, enable);
        }

        public bool getEnableCharging()
        {
            return modbusSlave.ReadSingleCoil(EmobilityRegister.EnableCharging);
        }

        public void setExternalRelease(bool externalRelease)
        {
            modbusSlave.WriteSingleCoil(EmobilityRegister.ExternalRelease, externalRelease);
        }

        public bool getExternalRelease()
        {
            return modbusSlave.ReadSingleCoil(EmobilityRegister.ExternalRelease);
        }

        public void setStandby(bool Standby)
        {
            modbusSlave.WriteSingleCoil(EmobilityRegister.Standby, Standby);
        }

        public bool getStandby()
        {
            return modbusSlave.ReadSingleCoil(EmobilityRegister.Standby);
        }

        public void setRemoteLocking(bool remoteLocking)
        {
            modbusSlave.WriteSingleCoil(EmobilityRegister.RemoteLocking, remoteLocking);
        }

        public bool getRemoteLocking()
        {
            return modbusSlave.ReadSingleCoil(EmobilityRegister.RemoteLocking);
        }

        public void setRCMFunctionTest(bool value)
        {
            modbusSlave.WriteSingleCoil(EmobilityRegister.RCMFunctionTest, value);
        }

        public bool getRCMFunctionTest()
        {
            return modbusSlave.ReadSingleCoil(EmobilityRegister.RCMFunctionTest);
        }

        /// <summary>
        /// Output i is at register SetDigitalOutput0 (23000) + i, and the enum value is written as
        /// its raw number.
        /// </summary>
        public void setOutputStatus(ushort i, OutputBehaviour outputBehaviour)
        {
            modbusSlave.WriteSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.SetDigitalOutput0 + i), (ushort)outputBehaviour);
        }

        public OutputBehaviour getOutputStatus(ushort i)
        {
            // The register value is cast straight to OutputBehaviour, so a value with no matching
            // enum member is returned as an unnamed enum value.
            return (OutputBehaviour)modbusSlave.ReadSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.SetDigitalOutput0 + i));
        }

        public void setAllowedCurrent(ushort current)
        {
            // The current is written as a raw register value with no unit conversion or limit
            // check.
            modbusSlave.WriteSingleRegister(EmobilityRegister.AllowedCurrent, current);
        }

        public ushort getAllowedCurrent()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.AllowedCurrent);
        }

        /// <summary>
        /// Like the counters in Status, every access to these properties is its own register
        /// request.
        /// </summary>
        public ushort AllowedCurrentWithExpiredWatchdog
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.AllowedCurrentWithExpiredWatchdog);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.AllowedCurrentWithExpiredWatchdog, value);
            }
        }
        public ushort CurrentWatchdogTimer
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.CurrentWatchdogTimer);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.CurrentWatchdogTimer, value);
            }
        }

    }

    /// <summary>
    /// Reads and writes the device's setup registers, with most settings passed as enum values cast
    /// to and from single registers.
    /// </summary>
    public class Configuration
    {
        EmobilityModbusSlave modbusSlave;

        public Configuration(EmobilityModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }

        public void setEnableConfiguration(EnableConfig enableConfig)
        {
            // Writes the enum's numeric value; no check is made that the device accepts it.
            modbusSlave.WriteSingleRegister(EmobilityRegister.EnableChargingConfig, (ushort)enableConfig);
        }

        public EnableConfig getEnableConfiguration()
        {
            // The cast does not validate the value, so a value with no matching member comes back
            // as an unnamed enum value.
            return (EnableConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.EnableChargingConfig);
        }

        public void setExternalReleaseConfiguration(ExternalReleaseConfig externalReleaseConfig)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.ExternalReleaseConfig, (ushort)externalReleaseConfig);
        }

        public ExternalReleaseConfig getExternalReleaseConfiguration()
        {
            return (ExternalReleaseConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.ExternalReleaseConfig);
        }

        public void setLockingConfiguration(LockingConfig lockingConfig)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.LockingConfg, (ushort)lockingConfig);
        }

        public LockingConfig getLockingConfiguration()
        {
            return (LockingConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.LockingConfg);
        }

        public void setStateDConfig(StateDConfig stateDConfig)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.AllowStateDVehiclesConfig, (ushort)stateDConfig);
        }

        public StateDConfig getStateDConfig()
        {
            return (StateDConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.AllowStateDVehiclesConfig);
        }

        public void setRcmConfig(RcmConfig rcmConfig)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.RCMConfig, (ushort)rcmConfig);
        }

        public RcmConfig getRCMConfig()
        {
            return (RcmConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.RCMConfig);
        }

        public void setChargeCurrentReductionConfigType(ChargeCurrentReductionConfigType config)
        {
            // Writes four consecutive registers from ChargeCurrentReductionConfig on: mode, analog
            // value for min current, analog value for max current, and refresh cycle.
            ushort[] ccr = { (ushort)config.config, config.ChargeCurrentReductionAnalogValueForMinCurrent, config.ChargeCurrentReductionAnalogValueForMaxCurrent, config.ChargeCurrentReductionRefreshCycle };
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.ChargeCurrentReductionConfig, ccr);
        }
        public ChargeCurrentReductionConfigType getChargeCurrentReductionConfigType()
        {
            ChargeCurrentReductionConfigType ret = new ChargeCurrentReductionConfigType();
            ushort[] ccr = modbusSlave.ReadHoldingRegisters(EmobilityRegister.ChargeCurrentReductionConfig, 4);
            // The four registers are mapped back in the same order in which
            // setChargeCurrentReductionConfigType writes them.
            ret.config = (ChargeCurrentReductionConfig)ccr[0];
            ret.ChargeCurrentReductionAnalogValueForMinCurrent = ccr[1];
            ret.ChargeCurrentReductionAnalogValueForMaxCurrent = ccr[2];
            ret.ChargeCurrentReductionRefreshCycle = ccr[3];
            return ret;
        }
        public void setChargeCurrentReductionConfig(ChargeCurrentReductionConfig config)
        {
            // Writes only the first register of that block (the mode), leaving the analog values
            // and the refresh cycle unchanged.
            modbusSlave.WriteSingleRegister(EmobilityRegister.ChargeCurrentReductionConfig, (ushort)config);
        }

        public ChargeCurrentReductionConfig getChargeCurrentReductionConfig()
        {
            return (ChargeCurrentReductionConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.ChargeCurrentReductionConfig);
        }

        public void setWeldedContactDetectionConfigType(WeldedContactDetectionConfigType config)
        {
            // Writes two consecutive registers: the mode, then the delay.
            ushort[] wcd = { (ushort)config.config, config.delay };
            modbusSlave.WriteMultipleRegisters(EmobilityRegister.WeldedContactDetectionConfig, wcd);
        }

        public WeldedContactDetectionConfigType getWeldedContactDetectionConfigType()
        {
            WeldedContactDetectionConfigType ret = new WeldedContactDetectionConfigType();
            // Reads four registers, but only the first two are mapped, into config and delay.
            ushort[] wcd = modbusSlave.ReadHoldingRegisters(EmobilityRegister.WeldedContactDetectionConfig, 4);
            ret.config = (WeldedContactDetectionConfig)wcd[0];
            ret.delay = wcd[1];
            return ret;
        }
        public void setWeldedContactDetectionConfig(WeldedContactDetectionConfig config)
        {
            // Writes only the mode register of the welded contact block, so the delay keeps its
            // value.
            modbusSlave.WriteSingleRegister(EmobilityRegister.WeldedContactDetectionConfig, (ushort)config);
        }

        public WeldedContactDetectionConfig getWeldedContactDetectionConfig()
        {
            return (WeldedContactDetectionConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.WeldedContactDetectionConfig);
        }

        public void setInput5Config(InputConfig inputConfig)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.Input5Configuration, (ushort)inputConfig);
        }

        public InputConfig getInput5Config()
        {
            return (InputConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.Input5Configuration);
        }

        /// <summary>
        /// Output i configuration is at register FunctionDefinitionOut0 (5500) + i.
        /// </summary>
        public void setOutputConfiguration(ushort i, OutputConfiguration outputConfiguration)
        {
            modbusSlave.WriteSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.FunctionDefinitionOut0 + i), (ushort)outputConfiguration);
        }

        public OutputConfiguration getOutputConfiguration(ushort i)
        {
            // Reads the register at FunctionDefinitionOut0 + i and casts it without validation.
            return (OutputConfiguration)modbusSlave.ReadSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.FunctionDefinitionOut0 + i));
        }

        public ushort getDip1Config()
        {
            // The DIP switch settings are only read here, as raw register values.
            return modbusSlave.ReadSingleRegister(EmobilityRegister.DipSwitch1);
        }

        public ushort getDip2Config()
        {
            return modbusSlave.ReadSingleRegister(EmobilityRegister.DipSwitch2);
        }


        /// <summary>
        /// Output i behaviour is at register OuputBehaviourOut0 (5600) + i. This differs from
        /// Control.setOutputStatus, which uses SetDigitalOutput0 + i.
        /// </summary>
        public void setOutputBehaviour(ushort i, OutputBehaviour outputBehaviour)
        {
            modbusSlave.WriteSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.OuputBehaviourOut0 + i), (ushort)outputBehaviour);
        }

        public OutputBehaviour getOutputBehaviour(ushort i)
        {
            // Reads OuputBehaviourOut0 + i, not the SetDigitalOutput0 + i register that
            // Control.getOutputStatus reads.
            return (OutputBehaviour)modbusSlave.ReadSingleRegister((EmobilityRegister)((ushort)EmobilityRegister.OuputBehaviourOut0 + i));
        }

        public void setStandbyConfig(StandbyConfig standbyConfig)
        {
            modbusSlave.WriteSingleRegister(EmobilityRegister.StandbyConfig, (ushort)standbyConfig);
        }

        public StandbyConfig getStandbyConfig()
        {
            return (StandbyConfig)modbusSlave.ReadSingleRegister(EmobilityRegister.StandbyConfig);
        }

        /// <summary>
        /// Both temperature thresholds are raw register values with no scaling, and each access is
        /// its own request.
        /// </summary>
        public ushort DeratingTemperature
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.DeratingTemperature);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.DeratingTemperature, value);
            }
        }

        public ushort SwitchOffTemperature
        {
            get
            {
                return modbusSlave.ReadSingleRegister(EmobilityRegister.SwitchOffTemperature);
            }
            set
            {
                modbusSlave.WriteSingleRegister(EmobilityRegister.SwitchOffTemperature, value);
            }
        }

    }
}
