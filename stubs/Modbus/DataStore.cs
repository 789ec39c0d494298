// Stand-in for the NModbus4 API used by this project: the slave's data store.
using System;

namespace Modbus.Data
{
    /// <summary>
    /// The registers a slave serves. HoldingRegisters is indexed by register address.
    /// </summary>
    public class DataStore
    {
        public ushort[] HoldingRegisters { get; } = new ushort[65536];

        /// <summary>Lock taken while a request reads or writes the store.</summary>
        public object SyncRoot { get; } = new object();

        /// <summary>Raised after a request wrote to the store.</summary>
        public event EventHandler<DataStoreEventArgs> DataStoreWrittenTo;

        internal void OnWrittenTo()
        {
            DataStoreWrittenTo?.Invoke(this, new DataStoreEventArgs());
        }
    }

    public class DataStoreEventArgs : EventArgs
    {
    }

    public static class DataStoreFactory
    {
        public static DataStore CreateDefaultDataStore()
        {
            return new DataStore();
        }
    }
}
