/*
 * Builds byte-level command messages for a USB-to-I2C bridge and hands them to an I2C_Comm
 * instance to read or write one two-byte word at a two-byte device memory address. The read and
 * write methods both start from the same 10-byte header, built by createTransactionCommandToI2C
 * from fields fixed in the constructor. The write path then appends the data bytes and recomputes
 * the leading size byte. The other public methods pass bus-speed, connection, presence and display
 * calls straight to the same ucode instance, so that instance's state is shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2C_Communication;
using NTAG_I2C.Contracts;

namespace UCODE_I2C_Ccommands
{
    /// <summary>
    /// upon instantiation, this class must be provided with an instance of an I2C Provider
    /// </summary>
    public class UcodeI2CCommands
    {
        /// <summary>
        /// The constructor creates this instance, and the setter can replace it; every public
        /// method uses whichever instance is current when it is called.
        /// </summary>
        public I2C_Comm ucode { get; set; }


        #region Fields

        /// <summary>
        /// These four header bytes are set only in the constructor and never changed, so every read
        /// and write carries the same transaction, session, request-type and option values.
        /// </summary>
        private byte transactionIdentifier;
        private byte sessionIdentifier;
        private byte i2cReadWriteRequest;
        private byte withoutOptions;

        #endregion


        #region constructors

        public UcodeI2CCommands()
        {
            ucode = new I2C_Communication.I2C_Comm();
            
            transactionIdentifier = 1;
            sessionIdentifier = 41;
            i2cReadWriteRequest = 5;
            withoutOptions = 0;
        }
        #endregion constructors

        #region public methods

        /// <summary>
        /// performs random address read 
        /// </summary>
        /// <param name="I2Caddress">controller library adds right-wise shift no need to do it</param>
        /// <param name="memoryAddress">IC defined address of 2 Bytes (four hex)</param>
        /// <returns>Status (ACK OK or not) and data from device</returns>
        public I2CData randomAddressRead(byte I2Caddress, byte[] memoryAddress)
        {
            // The address must be exactly one two-byte word; a null array throws from Count()
            // before this check is reached.
            if (memoryAddress.Count() != 2)
                throw new ArgumentException("memoryAddress must contain 2 Bytes");
            
            List<byte> cmdWithParam;

            // Only the two memory-address bytes go onto the bus before the read, and one two-byte
            // word is requested back.
            byte writeLength = 2;
            byte readLength = 2;

            // Passes the class fields rather than per-call values, so each command's header
            // differs only in the lengths, device address and memory address.
            cmdWithParam = createTransactionCommandToI2C(transactionIdentifier,
                sessionIdentifier,
                i2cReadWriteRequest,
                writeLength,
                readLength,
                withoutOptions,
                I2Caddress,
                memoryAddress);

            // The returned I2CData carries both the acknowledge status and the bytes read.
            return ucode.performTransactionAndGetData(cmdWithParam.ToArray(),
                readLength);
        }

        /// <summary>
        /// command to write 2 bytes in the PCD memory location provided
        /// </summary>
        /// <param name="I2Caddress">controller library adds right-wise shift no need to do it</param>
        /// <param name="memoryAddress">PCD memory address as described in Compendium</param>
        /// <param name="data">data to be written into memory location</param>
        /// <returns></returns>
        public I2CData wordWrite(byte I2Caddress, byte[] memoryAddress, byte[] data)
        {
            // Both arrays are checked before anything is built, so a wrongly sized argument never
            // reaches the bus.
            if (memoryAddress.Count() != 2)
                throw new ArgumentException("memoryAddress must contain 2 Bytes");
            if (data.Count() != 2)
                throw new ArgumentException("data must contain 2 Bytes");

            List<byte> cmdWithParam;

            // A write length of 4 counts the two address bytes plus the two data bytes; nothing is
            // read back, so performTransaction is used instead of the data-returning call.
            byte writeLength = 4;
            byte readLength = 0;
            
            cmdWithParam = createTransactionCommandToI2C(transactionIdentifier,
                sessionIdentifier,
                i2cReadWriteRequest,
                writeLength,
                readLength,
                withoutOptions,
                I2Caddress,
                memoryAddress);

            // Appends the data after the address bytes and rewrites the size byte; the returned
            // list is the same list object that was passed in.
            cmdWithParam = addBytesToWriteToCommand(data, cmdWithParam);
            return ucode.performTransaction(cmdWithParam.ToArray());
        }

        /// <summary>
        /// calls a method in the controller library that returns the last value set with setBusSpeed or 100kHz by default
        /// </summary>
        /// <returns>the value currently being used for the I2C communication, either from setBusSpeed() or 100 by default</returns>
        public int getBusSpeed()
        {
            return ucode.getBusSpeed();
        }
        /// <summary>
        /// Forwards to the controller; getBusSpeed reports the value set here afterwards.
        /// </summary>
        public void setBusSpeed(int value)
        {
            ucode.setBusSpeed(value);
        }
        /// <summary>
        /// Re-initialises the controller port at the given speed in kHz.
        /// </summary>
        public void reinitPort(int busSpeedKhz)
        {
            ucode.reinitPort(busSpeedKhz);
        }

        /// <summary>
        /// Returns the controller's answer on whether the bridge was found and connected.
        /// </summary>
        public bool checkDevPresentAndConnect()
        {
            return ucode.checkPresenceAndConnect();
        }

        /// <summary>
        /// uses the SMBus command IDs, for debug, no need in application.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="lineNumber"></param>
        public void printLCD(String data, byte lineNumber)
        {
            ucode.printLCD(data, lineNumber);
        }
        /// <summary>
        /// Reads the connection state through the controller's device object rather than through
        /// ucode itself.
        /// </summary>
        public bool isDeviceConnected()
        {
            return ucode.device.isConnected();
        }
        /// <summary>
        /// object needs to be created first and initialized also, so that method presentAndConnect can be called so that getter can have actual value.
        /// </summary>
        /// <returns></returns>
        public bool wasDevPresentLasTime()
        {
            return ucode.device.waslastTimePresent;
        }
        public void disconnectDevice()
        {
            ucode.closeIfNoConnection();
        }
        #endregion public methods

        #region message structure creation
        /// <summary>
        /// creates a HID-i2c transaction message to be sent to the controller library. This method
        /// rather generic
        /// </summary>
        /// <param name="transactionIdentifier">identifies the transaction for asyncronous  processing, 
        /// reuse as convenient, one for each PCD-PICC pair</param>
        /// <param name="sessionIdentifier">fixed to the reference value provided,we are not using sessions </param>
        /// <param name="hid_I2C_req_device_xfer">fixed value, defines the type of transaction, this generic case I2C read/write</param>
        /// <param name="writeBytes">number of bytes written on the I2C bus</param>
        /// <param name="readBytes">number of bytes read from the I2C bus</param>
        /// <param name="options">transaction options</param>
        /// <param name="I2Caddress">I2C address of the device, shifted right by one in the command</param>
        /// <param name="address">the 2 bytes of address to read from memory, is not defined by HID-i2c but by the ICs in this case</param>
        /// <returns>a list with the HID-I2C header and the 2 bytes I2C memory address, 10 bytes in all, the first being the size</returns>
        private List<byte> createTransactionCommandToI2C(byte transactionIdentifier,
            byte sessionIdentifier, 
            byte hid_I2C_req_device_xfer, 
            byte writeBytes, 
            byte readBytes, 
            byte options, 
            byte I2Caddress, 
            byte[] address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(0);//size byte (location1) written later: not know at this point
            cmd.Add(transactionIdentifier);
            cmd.Add(sessionIdentifier);
            cmd.Add(hid_I2C_req_device_xfer);
            cmd.Add(writeBytes);
            cmd.Add(readBytes);
            cmd.Add(options);
            // The bus address is sent shifted right by one, so an 8-bit address of 0xA0 goes into
            // the command as 0x50.
            cmd.Add((byte)(I2Caddress >> 1));
            // The memory-address bytes are copied in the order the caller gave them, with no
            // reordering.
            cmd.Add(address[0]);
            cmd.Add(address[1]);
            
            //set dimension of entire command
            cmd[0] = (byte)(cmd.Count);
            return cmd;
        }

        /// <summary>
        /// adds bytes to command that goes to nfc device.
        /// </summary>
        /// <param name="writeBytes">consequently to writing a value (1 or 2 bytes), provide the respective
        /// array of bytes, that had been formatted to the expected sent data type and ready to be put on the command</param>
        /// <param name="cmd">the command list that is being extended</param>
        /// <returns>the complete command with the data bytes appended and the size byte updated. send this to device</returns>
        private static List<byte> addBytesToWriteToCommand(byte[] writeBytes, List<byte> cmd)
        {
            // Any number of bytes can be appended; the cast below keeps the size byte correct only
            // while the whole command stays under 256 bytes.
            for (int i = 0; i < writeBytes.Length; i++)
                cmd.Add(writeBytes[i]);

            //recalc total size length of command:first byte in array is size
            cmd[0] = (byte)(cmd.Count);
            return cmd;
        }
        #endregion message structure creation 
    }
}
