/*
 * Records the traces of one test run and archives them per test. ResultLogger collects a monitor
 * trace and a device trace, either from serial ports or from two RaspiClient TCP streams, and
 * optionally a packet capture on its own thread. startNewTest opens fresh files in ./_currentTest
 * and starts the collectors. finishTest stops them and copies everything into a directory named
 * from time, state and test name. The two calls must alternate, since finishTest closes the
 * writers that startNewTest creates; the chosen constructor fixes which sources are used.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Threading;
using System.Net;

using PcapDotNet.Core;

namespace TestEnvironnement.ResultLogging
{
    /// <summary>
    /// Streams text from one TCP endpoint into a TextWriter on a background thread, between start
    /// and stop.
    /// </summary>
    class RaspiClient
    {
        IPAddress address;
        int port;
        Boolean verbose;
        /// <summary>
        /// volatile so the reader thread sees the change of the flag made by stop.
        /// </summary>
        volatile Boolean shouldRun;
        System.Net.Sockets.TcpClient clientSocket;

        Thread readerThread;

        TextWriter output;

        public RaspiClient(IPAddress address, int port, Boolean verbose)
        {
            this.address = address;
            this.port = port;
            this.verbose = verbose;
            
        }

        
        /// <summary>
        /// Connects synchronously, so a refused connection throws here before any thread is
        /// started. The writer passed in is later closed by stop.
        /// </summary>
        public void start(TextWriter output) {
            this.output = output;
            clientSocket = new System.Net.Sockets.TcpClient();
            clientSocket.Connect(address.ToString(), port);

            shouldRun = true;
            readerThread = new Thread(_ => reader());
            readerThread.Start();
        }

        /// <summary>
        /// Polls the stream. When bytes are waiting, it reads up to 8192, decodes them as UTF-8,
        /// writes and flushes them, and echoes them to the console when verbose is set. Otherwise
        /// it sleeps 100 ms. shouldRun is checked only between polls, so stop takes effect after
        /// the current sleep or read.
        /// </summary>
        public void reader()
        {
            while (shouldRun)
            {
                if (clientSocket.GetStream().DataAvailable)
                {
                    Byte[] bytes = new Byte[8192];
                    System.Net.Sockets.NetworkStream stream = clientSocket.GetStream();
                    if (stream.DataAvailable)
                    {
                        int countOfRead = stream.Read(bytes, 0, bytes.Length);
                        output.Write(System.Text.Encoding.UTF8.GetString(bytes, 0, countOfRead));
                        if (verbose) {
                            Console.Write(System.Text.Encoding.UTF8.GetString(bytes, 0, countOfRead));
                        }
                        output.Flush();
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(100);
                }

            }

        }

        /// <summary>
        /// The thread is joined before the writer and socket are closed, so the reader never writes
        /// to a closed writer or reads from a closed socket.
        /// </summary>
        public void stop()
        {
            shouldRun = false;
            readerThread.Join();
            output.Close();

            clientSocket.Close();
        }

    }


    public class ResultLogger
    {
        /// <summary>
        /// Working directory for the running test. Its trace files are deleted and recreated by
        /// each startNewTest.
        /// </summary>
        static string currentTestDirectory = "./_currentTest";

        static string monitorFile = "/monitorTrace.tab";
        static string currentMonitorFile = currentTestDirectory + monitorFile;

        static string deviceTraceFile = "/deviceTrace.txt";
        static string currentdeviceTraceFile = currentTestDirectory + deviceTraceFile;


        SerialPort monitorSerial;
        SerialPort traceSerial;


        RaspiClient raspiClientMonitor;
        RaspiClient raspiClientDevice;
        




        Boolean hasDeviceTrace;

        Boolean hasPcapCommunicator;
        Boolean hasRaspberry;

        PacketCommunicator pcapCommunicator;
        Thread pcapThread;

        TextWriter monitorTrace;
        TextWriter deviceTrace;

        /// <summary>
        /// Serial mode with a device trace port. Both ports are opened here, and no packet capture
        /// is made.
        /// </summary>
        public ResultLogger(SerialPort monitor, SerialPort tracePort)
        {
            traceSerial = tracePort;
            monitorSerial = monitor;
            traceSerial.Open();
            monitorSerial.Open();

            hasDeviceTrace = true;
            hasPcapCommunicator = false;
        }

        /// <summary>
        /// Serial monitor plus packet capture. With no device trace port, the device trace file is
        /// still created, but nothing writes to it.
        /// </summary>
        public ResultLogger(SerialPort monitor, PacketCommunicator pcapCommunicator) {
            this.monitorSerial = monitor;
            this.pcapCommunicator = pcapCommunicator;
            monitorSerial.Open();

            hasDeviceTrace = false;
            hasPcapCommunicator = true;
        }

        /// <summary>
        /// Network mode: the monitor and device traces come from ports 50500 and 50501 of
        /// ipAddress, and only the device stream is echoed to the console. No serial port is used,
        /// so monitorSerial stays null.
        /// </summary>
        public ResultLogger(PacketCommunicator pcapCommunicator, IPAddress ipAddress) {
            this.pcapCommunicator = pcapCommunicator;

            raspiClientMonitor = new RaspiClient(ipAddress, 50500, false);
            raspiClientDevice = new RaspiClient(ipAddress, 50501, true);

            hasRaspberry = true;
            hasPcapCommunicator = true;
        }

        public void startNewTest()
        {


            if (!Directory.Exists(currentTestDirectory))
            {
                Directory.CreateDirectory(currentTestDirectory);
            }

            if (File.Exists(currentdeviceTraceFile))
            {
                File.Delete(currentdeviceTraceFile);
            }

            if (File.Exists(currentMonitorFile))
            {
                File.Delete(currentMonitorFile);
            }

            monitorTrace = new StreamWriter(currentMonitorFile);
            monitorTrace.WriteLine("Time State DutyCycle ChargeRelais");


            deviceTrace = new StreamWriter(currentdeviceTraceFile);

            // In serial mode, pending bytes are read and dropped, so data buffered before the test
            // does not reach the new trace files.
            if (!hasRaspberry)
            {
                completeLastMessage(monitorSerial);
                if (hasDeviceTrace)
                {
                    completeLastMessage(traceSerial);
                }
            }
            else {
                raspiClientMonitor.start(monitorTrace);
                raspiClientDevice.start(deviceTrace);
            }


            // The capture thread writes currentTest.pcap until finishTest calls Break.
            if (hasPcapCommunicator)
            {
                pcapThread = new Thread(_ => workerThread());
                pcapThread.Start();
            }

        }

        /// <summary>
        /// Reads what is pending; the result is extended to the next newline when more bytes
        /// arrive within 10 ms. It returns an empty string when nothing is pending.
        /// </summary>
        private string completeLastMessage(SerialPort serial)
        {
            string cstr = serial.ReadExisting();
            cstr += serial.ReadExisting();

            if (cstr.Length == 0)
            {

                return cstr;
            }

            if (cstr.EndsWith("\n"))
            {
                return cstr;
            }

            Thread.Sleep(10);

            if (serial.BytesToRead > 0)
            {
                cstr += serial.ReadLine();
            }

            return cstr;

        }

        /// <summary>
        /// Copies what is pending, then keeps reading every 100 ms while bytes keep arriving, for
        /// at most 10 s. It ends with completeLastMessage so the trace stops on a line end when
        /// more data follows shortly.
        /// </summary>
        private void collectLastData(TextWriter output, SerialPort input) {
            output.Write(input.ReadExisting());
            DateTime startTime = DateTime.Now;

            while (DateTime.Now.Subtract(startTime).TotalMilliseconds < 10000)
            {
                Thread.Sleep(100);

                if (input.BytesToRead == 0)
                {
                    break;
                }
                output.Write(input.ReadExisting());
            }
            output.Write(completeLastMessage(input));
            output.Flush();
        }

        public void finishTest(string fullTestname, string testname, string state)
        {

            // Double quotes become spaces because the name is used in a directory path, where
            // Windows does not allow them.
            testname = testname.Replace('"', ' ');


            // The name joins a millisecond timestamp, the state and the test name with " - ", so
            // runs of the same test get distinct directories.
            string newTestDirectory = "./" + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + " - " + state + " - " + testname;

            Directory.CreateDirectory(newTestDirectory);

            TextWriter testInfo = new StreamWriter(newTestDirectory + "/testInfo.txt");
            testInfo.WriteLine(fullTestname);
            testInfo.Close();

            // Both trace writers are flushed and closed before the copies at the end. In network
            // mode, stop closes them, so the archived files are complete in either mode.
            if (!hasRaspberry)
            {
                if (hasDeviceTrace)
                {
                    collectLastData(deviceTrace, traceSerial);
                }
                collectLastData(monitorTrace, monitorSerial);
                monitorTrace.Close();
                deviceTrace.Close();
            }
            else
            {
                raspiClientMonitor.stop();
                raspiClientDevice.stop();
            }

            if (hasPcapCommunicator)
            {
                // Break ends ReceivePackets. The join then waits until the dump file is disposed
                // before it is copied.
                pcapCommunicator.Break();
                pcapThread.Join();

                File.Copy("currentTest.pcap", newTestDirectory + "/pcap.pcap");
            }

            

            // Copies rather than moves, so the files in ./_currentTest remain until the next
            // startNewTest deletes them.
            File.Copy(currentMonitorFile, newTestDirectory + monitorFile);
            File.Copy(currentdeviceTraceFile, newTestDirectory + deviceTraceFile);

        }

        /// <summary>
        /// In network mode no serial port exists. The null check covers monitorSerial, and
        /// hasDeviceTrace covers traceSerial.
        /// </summary>
        public void Dispose()
        {
            if (hasDeviceTrace)
            {
                traceSerial.Dispose();
            }
            if (monitorSerial != null)
            {
                monitorSerial.Dispose();
            }
        }

        /// <summary>
        /// Runs on pcapThread: every packet received is dumped to currentTest.pcap until finishTest
        /// calls Break.
        /// </summary>
        public void workerThread()
        {
            using (PacketDumpFile dumpFile = pcapCommunicator.OpenDump("currentTest.pcap"))
            {
                pcapCommunicator.ReceivePackets(0, dumpFile.Dump);
                dumpFile.Dispose();
            }
        }


    }
}
