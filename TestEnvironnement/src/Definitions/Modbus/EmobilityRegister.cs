using System;

namespace TestEnvironnement.Definitions.Modbus
{
    /// <summary>
    /// Register addresses of the Emobility controller. The values are Modbus addresses and must
    /// match the device firmware; several names share ranges with their neighbours.
    /// </summary>
    public enum EmobilityRegister : ushort
    {
		// Device Information
		// ================================================================================
		// Device name, article number, etc.

		/// <summary>Device description (ASCII encoded) (1018 - 1000).</summary>
		ArticleDescriptionBegin = 1000,

		/// <summary>Device article number (WARP-CU22LT-WH3: 6681501) (1037 - 1016).</summary>
		ArticleNumberBegin = 1016,

		/// <summary>Serial number created by the manufacturer (1029 - 1021).</summary>
		SerialNumberBegin = 1021,

		/// <summary>Date the device was manufactured (1030 - 1027).</summary>
		ProductionDateBegin = 1027,

		/// <summary>(29) HW or product identification (Product ID, 0x2020 = WARP) (1030 - 1029).</summary>
		HardwareIdBegin = 1029,

		/// <summary>(30) HW Revision (1030 - 1030).</summary>
		HardwareRevisionBegin = 1030,

		/// <summary>(31) FW Revision-Type (0=Debugging, 1=Testing, 2=Release).</summary>
		FirmwareRevisionType = 1031,

		/// <summary>(32) FW Revision (building version).</summary>
		FirmwareRevisionFunction = 1032,

		/// <summary>(33) FW Revision (minor version number).</summary>
		FirmwareRevisionBugfix = 1033,

		/// <summary>(34) FW SVN Revision (High) (version control Revision, important for reliable
		/// bug reports).</summary>
		FirmwareSVNRevisionHigh = 1034,

		/// <summary>(35) FW SVN Revision (Low).</summary>
		FirmwareSVNRevisionLow = 1035,

		// Device Configuration
		// ================================================================================

		/// <summary>(2000) Read only DIP switch status (HLC_ISO enabled..).</summary>
		DipSwitch1 = 2000,

		/// <summary>(2001) DIP switch 2.</summary>
		DipSwitch2 = 2001,

		// General Configuration
		// ================================================================================

		/// <summary>(4000) Control PEN button function / PEN-Schaltfunktion.</summary>
		EnableChargingConfig = 4000,

		/// <summary>(4001) Control ELR button function / ELR-Schaltfunktion.</summary>
		ExternalReleaseConfig = 4001,

		/// <summary>(4002) Control lock function.</summary>
		LockingConfg = 4002,

		/// <summary>(4006) Control welded contact detection using S2 feedback / Verschweißkontakt-
		/// Überwachung an S2 (Rückmelde-Eingang 2).</summary>
		WeldedContactDetectionConfig = 4006,

		/// <summary>(4007) Welded contact detection delay / Power2Drive / verweidete H7-Kontakte.
		/// 
		/// After the pen is removed during charging the S2 contact is tested for low level. If it is
		/// still high after the specified time the "contactor weit" error is raised. /
		/// 
		/// Nach dem Anstecken wird während des Ladevorgangs der Rückmeldeausgang S2 ausgewertet, bei
		/// zu großem Massefehler erfolgt eine Fehlermeldung Verschweißkontakte-Überwachung.</summary>
		WeldedContactDetectionDelayConfig = 4007,

		/// <summary>(4008) Enable valid PWM signal in B-C and also in C-B to allow plugging in when
		/// already charging / Anstecken im Ladevorgang erlauben, Plug&amp;Charge.</summary>
		CaseBCaseCConfig = 4008,

		/// <summary>(4009) Enable rejection of charge via L1/L2 cable if not suspended within a
		/// certain time after start / Abweisung der Ladung über L1/L2-Kabel nach Ablauf x Sekunden
		/// (N000) oder nicht innerhalb 10s nach Ladebeginn in den Zustand SUSPENDED (N001).</summary>
		CableRejectionConfig = 4009,

		/// <summary>(4010) Allow EV to enter state D and indicate vehicle ventilation needed / 
        /// Abweisung von Fahrzeugen welche L/kWh im Status D2 anfordern.</summary>
		AllowStateDVehiclesConfig = 4010,

		/// <summary>(4011) Enable RCM.</summary>
		RCMConfig = 4011,

		/// <summary>(4012) Charge current reduction / Ladestromreduzierung. See also
		/// <see cref="ChargeCurrentReductionConfig"/>.</summary>
		ChargeCurrentReductionConfig = 4012,

		/// <summary>(4013) Set analog value for "min current" of charge current reduction config
		/// option / Abmessung 10 Bit mit einer Auflösung von 10 mV (10000 --> 10V; 0,3V == 0%,
		/// 9,7V == 100%).</summary>
		ChargeCurrentReductionAnalogValueForMinCurrent = 4013,

		/// <summary>(4014) Set analog value for "max current" of charge current reduction config
		/// option / Abmessung 10 Bit mit einer Auflösung von 10 mV (10000 --> 10V; 0,3V == 0%,
		/// 9,7V == 100%).</summary>
		ChargeCurrentReductionAnalogValueForMaxCurrent = 4014,

		/// <summary>(4015) Reaction time / Lastmanagement-Refresh-Zyklus.</summary>
		ChargeCurrentReductionRefreshCycle = 4015,

		/// <summary>(4016) Control standby function / Standby-Funktion auswählen.</summary>
		StandbyConfig = 4016,

		/// <summary>(4017) Switch off temperature.</summary>
		SwitchOffTemperature = 4017,

		/// <summary>(4018) Derating temperature.</summary>
		DeratingTemperature = 4018,

		/// <summary>(23000) Digital output for power contactors (Typ 2).</summary>
		SetDigitalOutput0 = 23000,

		/// <summary>(23001) Digital output for locking actuator.</summary>
		SetDigitalOutput1 = 23001,

		/// <summary>(23002) Digital output whether vehicle is detected / Zustandsmeldung.</summary>
		SetDigitalOutput2 = 23002,

		/// <summary>(23003) Digital output not used.</summary>
		SetDigitalOutput3 = 23003,

		// "Input Configuration"
		// ================================================================================
		// Configure the functions of the wallbox inputs.

		/// <summary>(5000) Input 0 - PEN / Welding protection input / Schweissschutzeingang input.</summary>
		Input1Configuration = 5000,

		/// <summary>(5001) Input 1 - ELR / Lock motor input / Verriegelungsantrieb input.</summary>
		Input2Configuration = 5001,

		/// <summary>(5002) Input 2 - Feedback contact / Rückmelde-Eingang 1.</summary>
		Input3Configuration = 5002,

		/// <summary>(5003) Input 3 - Lock status input / Verriegelungszustand input.</summary>
		Input4Configuration = 5003,

		/// <summary>(5004) Input 4 - Digital control for power contactors (Typ 2) /
		/// Digitaleingang input.</summary>
		Input5Configuration = 5004,



		// Output ("FunctionDefinition" and "OutputBehaviour")
		// ================================================================================
		// The function of the wallbox outputs is defined by two configuration registers.
		// High level logic function and output behaviour can be set independently.

		/// <summary>(5500) Output 0 - S2-Output / Setup S2 output.</summary>
		FunctionDefinitionOut0 = 5500,

		/// <summary>(5501) Output 1 - Locking / Setup consumer 1 output.</summary>
		FunctionDefinitionOut1 = 5501,

		/// <summary>(5502) Output 2 - RDY (Ready) / Setup consumer 2 output.</summary>
		FunctionDefinitionOut2 = 5502,

		/// <summary>(5503) Output 3 - Standby / Setup consumer 3 output.</summary>
		FunctionDefinitionOut3 = 5503,



		/// <summary>(5600) Output 0 - Standby / Behaviour of consumer 0 output state when
        /// powered.</summary>
		OuputBehaviourOut0 = 5600,

		/// <summary>(5601) Output 1 - Standby / Behaviour of consumer 1 output state when
        /// powered.</summary>
		OuputBehaviourOut1 = 5601,
		
		/// <summary>(5602) Output 2 - Standby / Behaviour of consumer 2 output state when
        /// powered.</summary>
		OuputBehaviourOut2 = 5602,

		/// <summary>(5603) Output 3 - Standby / Behaviour of consumer 3 output state when
        /// powered.</summary>
		OuputBehaviourOut3 = 5603,

		// "Lock Configuration"
		// ================================================================================

		/// <summary>(7000) Control lock function type / Am Gerät angeschlossener Aktuator zur
		/// Verriegelung. See also <see cref="LockActuator"/>.</summary>
		LockActuator = 7000,

		/// <summary>(7001) Lock pulse duration and maximum runtime for lock motor / Maximallaufzeit
		/// des Motors des Motorschlüsselschalters (Benötigt wird die Maximallaufzeit in Millisekunden
		/// in Abhängigkeit von der Pulsdauer. Falls der Motor bestromt für die angegebene Zeit läuft
		/// wird die Bestromung abgeschaltet und der Fehler `Motor Runtime Exceeded` ausgegeben.
		/// Standardwert ist 1.200 ms.</summary>
		LockPulseLengthMilliseconds = 7001,

		/// <summary>
		/// Lock motor settings following LockPulseLengthMilliseconds at 7001.
		/// </summary>
		LockCyclesWithoutCooling = 7002,

		LockPause = 7003,

		LockOnTime = 7004,

		/// <summary>(7010) Reference resistor value before hardware locking of device using external
		/// release input (Wert des Referenzwiederstandes im unverriegelten Zustand).</summary>
		ReferenceResistorValueUnlocked = 7010,

		/// <summary>(7011) Reference resistor value after hardware locking of device using external
		/// release input (Wert des Referenzwiederstandes im verriegelten Zustand).</summary>
		ReferenceResistorValueLocked = 7011,



		// Control Information
		// ================================================================================

		/// <summary>(20000) Controls the charging, 0 will stop the charging first (if running) and
		/// only enables for charging after this register is set again, 10 ms delay.</summary>
		EnableCharging = 20000,

		/// <summary>(20001) Request the external release / ELR anfordern, Wert (1=Anfordern der
		/// Entriegelung) </summary>
		ExternalRelease = 20001,

		/// <summary>(20002) Request the remote lock.</summary>
		RemoteLocking = 20002,

		/// <summary>(20003) Enable test RCM / RCM-Test freigeben.</summary>
		RCMFunctionTest = 20003,

		/// <summary>(20004) Activates the standby mode if configured / Standby-Modus aktivieren.</summary>
		Standby = 20004,

		/// <summary>(21000) Restart device / Gerät neu starten.</summary>
		Reset = 21000,

		/// <summary>(21100) Execute factory reset / Zurücksetzen auf Werkseinstellungen.</summary>
		ResetToFactory = 21100,

		/// <summary>(22000) Allowed current in mA.</summary>
		AllowedCurrent = 22000,

		/// <summary>(22001) Allowed current in the watchdog timeout if timer is running.</summary>
		AllowedCurrentWithExpiredWatchdog = 22001,

		/// <summary>(22002) Current watchdog timer.</summary>
		CurrentWatchdogTimer = 22002,



		// Device State
		// ================================================================================
		// All values are read only.



		/// <summary>(24000) IEC 61851 status.</summary>
		Iec61851_Status = 24000,

		/// <summary>(24001) Proximity Status.</summary>
		Proximity = 24001,

		/// <summary>(24002) Duty Cycle in Percent.</summary>
		DutyCyclePercent = 24002,

		/// <summary>(24003) Duty Cycle in Ampere.</summary>
		DutyCycleAmpere = 24003,

		/// <summary>(24004) State of wallbox inputs. States of input 0 - Input 4.</summary>
		StatusDigitalInputs = 24004,

		/// <summary>(24005) State of wallbox outputs. States of output 0 - Output 4.</summary>
		StatusDigitalOutputs = 24005,

		/// <summary>(24006) State of feedback / Relais state.</summary>
		StatusFeedback = 24006,

		/// <summary>(24016) Temperature.</summary>
		Temperature = 24016,

		/// <summary>(24017) Charging Time (seconds or minutes). See 1_0817.</summary>
		ChargeTimeMinutesSeconds = 24017,

		/// <summary>(24018) Charging time (hours). See 1_0817.</summary>
		ChargeTimeHours = 24018,

		/// <summary>(24019) Connected Time (seconds oder Minutes). See 1_0817.</summary>
		ConnectedTimeMinutesSeconds = 24019,

		/// <summary>(24020) Connected Time (hours). See 1_0817.</summary>
		ConnectedTimeHours = 24020,

		/// <summary>(24025) Fault states (first).</summary>
		ErrorStatus1 = 24025,

		/// <summary>(24026) Fault states (second).</summary>
		ErrorStatus2 = 24026,

		/// <summary>(24027) Limitation of the charging conditions.</summary>
		Currentlimitation = 24027,



		// Analog inputs
		// ================================================================================

		AnalogIn0 = 26000,
		/// <summary>
		/// Analog input registers run from 26000 up to input 4.
		/// </summary>
		AnalogIn1 = 26001,
		AnalogIn2 = 26002,
		AnalogIn3 = 26003,
		AnalogIn4 = 26004,



		// Statistic fault counters
		// ================================================================================

		NumberOfChargeRelaisError = 27000,
		/// <summary>
		/// Fault counters are numbered from 27000 in the same order as the fault types.
		/// </summary>
		NumberOfSelftestFailedError = 27001,
		NumberOfRcmError = 27002,
		NumberOfCpInvalidError = 27003,
		NumberOfIllegalStateDError = 27004,
		NumberOfNegativeEdgeError = 27005,
		NumberOfOvercurrentError = 27006,
		NumberOfMaxTemperatureError = 27007,
		NumberOfCommunicationError = 27008,
		NumberOfHighTemperatureError = 27009,



		// Statistic event counters
		// ================================================================================

		NumberOfLockingCycles = 27100,
		/// <summary>
		/// Event counters are numbered from 27100.
		/// </summary>
		NumberOfPlugs = 27101,
		NumberOfChargeRelaisSwitches = 27102,

		/// <summary>
		/// These LED registers lie within the lock configuration block despite their place in the
		/// list.
		/// </summary>
		Led1PWMFrequency = 7500, 
		Led2PWMFrequency = 7501, 
		Led3PWMFrequency = 7502, 
		Led4PWMFrequency = 7503,

		// Simulation purposes.
		CpSignal = 62000,
		/// <summary>
		/// The registers from 62000 up are used to drive simulation and not normal operation.
		/// </summary>
		IncrementOnReadRegister = 63000,
		SimulateEvState = 63001,
		SimulateProximityPlug = 63002,

		/// <summary>
		/// Simulator board registers: input i of the controller is driven at AnalogOutput1Setting
		/// + i; the Hal registers read back its outputs, state and duty cycle.
		/// </summary>
		AnalogOutput1Setting = 62100,
		HalOutputConAnalogVoltageRead = 62200,
		HalOutputChrAnalogVoltageRead = 62201,
		HalOutputErrAnalogVoltageRead = 62202,
		HalOutputOutAnalogVoltageRead = 62203,
		HalAnalogVoltageInputRead = 62204,
		HalLastStateMachineState = 62205,
		HalDutyCyclePercent = 62206,

		SetAsFactoryDefaults = 63332,
		/// <summary>
		/// KeyRegisterBegin and KeyRegister1 share address 63333; code that iterates over enum
		/// names sees both.
		/// </summary>
		KeyRegisterBegin = 63333,
		KeyRegister1 = 63333,
		KeyRegister2 = 63334,
		KeyRegister3 = 63335
    }
}
