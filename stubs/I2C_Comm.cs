/*
 * STAND-IN: replaces the USB-to-I2C bridge's controller library and the bridge with its chip,
 * which can't be had here. It reads the command messages that UcodeI2CCommands builds and serves
 * them from one simulated memory chip at 7-bit bus address 0x50 (64 KiB, 0xFF where unwritten).
 * The LCD is stood in for by the console.
 */
using System;
using NTAG_I2C.Contracts;

namespace I2C_Communication
{
    /// <summary>
    /// Stand-in for the controller library's connection to the bridge.
    /// </summary>
    public class I2C_Comm
    {
        public I2CDevice device { get; } = new I2CDevice();

        private const byte chipAddress = 0x50;
        private readonly byte[] memory = new byte[0x10000];
        private int busSpeed = 100;

        public I2C_Comm()
        {
            Array.Fill(memory, (byte)0xFF);
        }

        public I2CData performTransactionAndGetData(byte[] command, int readLength)
        {
            if (!accepted(command) || command[5] != readLength)
                return new I2CData();
            int memoryAddress = (command[8] << 8) | command[9];
            byte[] read = new byte[readLength];
            for (int i = 0; i < readLength; i++)
                read[i] = memory[(memoryAddress + i) & 0xFFFF];
            return new I2CData { status = true, data = read };
        }

        public I2CData performTransaction(byte[] command)
        {
            if (!accepted(command))
                return new I2CData();
            int memoryAddress = (command[8] << 8) | command[9];
            for (int i = 10; i < command.Length; i++)
                memory[(memoryAddress + i - 10) & 0xFFFF] = command[i];
            return new I2CData { status = true };
        }

        /// <summary>
        /// true when connected, the message is laid out as a read/write request with a two-byte
        /// memory address, and the chip answers at the bus address
        /// </summary>
        private bool accepted(byte[] command)
        {
            return device.isConnected()
                && command.Length >= 10
                && command[0] == command.Length
                && command.Length == 8 + command[4]
                && command[3] == 5
                && command[7] == chipAddress;
        }

        public int getBusSpeed()
        {
            return busSpeed;
        }

        public void setBusSpeed(int value)
        {
            busSpeed = value;
        }

        public void reinitPort(int busSpeedKhz)
        {
            busSpeed = busSpeedKhz;
            device.connected = true;
        }

        public bool checkPresenceAndConnect()
        {
            device.waslastTimePresent = true;
            device.connected = true;
            return true;
        }

        public void printLCD(string data, byte lineNumber)
        {
            Console.WriteLine($"LCD line {lineNumber}: {data}");
        }

        public void closeIfNoConnection()
        {
            device.connected = false;
        }
    }

    /// <summary>
    /// Stand-in for the bridge device's state.
    /// </summary>
    public class I2CDevice
    {
        internal bool connected;
        public bool waslastTimePresent { get; set; }

        public bool isConnected()
        {
            return connected;
        }
    }
}
