using System;
using System.IO;
using Modbus.Device;

namespace TestEnvironnement.ModbusSlave.FirmwareUpdate
{
    /// <summary>
    /// Klasse zur Updaterung der Firmware im Wallbox-Modul.
    /// Die Firmware-Daten liegen als BIN-Datei vor und wird per Modbus Custom-Funktion
    /// übertragen.
    /// </summary>
    public class Update
    {
        /// <summary>
        /// Reserved positions that mark the start and end of an update. Data chunks use the byte
        /// offset into the file instead.
        /// </summary>
        static uint START_UPDATE_REQ = 0xFFFFFFFE;
        static uint END_UPDATE_REQ = 0xFFFFFFFF;

        public static void run(String filename, ModbusMaster modbusMaster, byte slaveAddress)
        {
            run(filename, modbusMaster, slaveAddress, null);
        }

        /// <summary>
        /// Sends a start request, then the file in chunks of 200 bytes at increasing offsets, then
        /// an end request. Any non-zero status throws and aborts the sequence.
        /// </summary>
        public static void run(String filename, ModbusMaster modbusMaster, byte slaveAddress, Action<uint, long> updateStatus)
        {
            using FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            long length = new System.IO.FileInfo(filename).Length;
            
            using BinaryReader reader = new BinaryReader(fs);
            uint position = 0;
            byte[] data;

            //we have to create the first request manually since this is the only message which has no data arguments
            FirmwareUpdateRequest req = new FirmwareUpdateRequest(slaveAddress, START_UPDATE_REQ, new byte[] { });
            executeRequest(req, modbusMaster);
            
            Console.WriteLine("Update started");    

            do
            {

                // A short read marks the end of the file. When the file length is an exact
                // multiple of 200, the last request carries zero bytes.
                data = reader.ReadBytes(200);
                req = new FirmwareUpdateRequest(slaveAddress, position, data);

                executeRequest(req, modbusMaster);

                if (updateStatus != null)
                {
                    // Reports the offset before the chunk is counted. For a 450-byte file the
                    // calls are (0, 450), (200, 450) and (400, 450).
                    updateStatus(position, length);
                }

                Console.WriteLine(position + " of " + length + " done");

                position += (uint)data.Length;
            } while (data.Length == 200);       //loop until last data packet which is shorter than 200 bytes
            

            req = new FirmwareUpdateRequest(slaveAddress, END_UPDATE_REQ, new byte[] { });
            executeRequest(req, modbusMaster);
            
            Console.WriteLine("Update successful");       
        }

        /**
         * Sends a command to the target and throws an exception if it failed
         */ 
        private static void executeRequest(FirmwareUpdateRequest req, ModbusMaster modbusMaster)
        {
            FirmwareUpdateResponse res = modbusMaster.ExecuteCustomMessage<FirmwareUpdateResponse>(req);

            // A non-zero status is cast to FirmwareUpdateErrorCode, and its name becomes the
            // exception message.
            if (res.Status != 0)
            {
                FirmwareUpdateErrorCode error = (FirmwareUpdateErrorCode)res.Status;
                
                throw new Exception(error+"");
            }
        }


    }
}
