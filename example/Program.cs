using System;
using UCODE_I2C_Ccommands;

// Arguments are the speed, the device address, and then whole address/word pairs, so there must be
// at least four and an even count, e.g. 100 A0 0010 BEEF.
if (args.Length < 4 || args.Length % 2 != 0)
{
    Console.WriteLine("usage: example <busSpeedKhz> <i2cAddress> <memAddr> <word> [<memAddr> <word> ...]");
    return 1;
}
int busSpeed = int.Parse(args[0]);
// Only the first decoded byte is used, so A0 gives 0xA0.
byte i2cAddress = Convert.FromHexString(args[1])[0];
var commands = new UcodeI2CCommands();

Console.WriteLine($"connected: {commands.isDeviceConnected()}, present last time: {commands.wasDevPresentLasTime()}");
Console.WriteLine($"checkDevPresentAndConnect: {commands.checkDevPresentAndConnect()}");
Console.WriteLine($"connected: {commands.isDeviceConnected()}, present last time: {commands.wasDevPresentLasTime()}");

Console.WriteLine($"bus speed: {commands.getBusSpeed()}");
commands.setBusSpeed(busSpeed);
Console.WriteLine($"bus speed: {commands.getBusSpeed()}");
commands.reinitPort(busSpeed);
Console.WriteLine($"after reinitPort: bus speed {commands.getBusSpeed()}, connected: {commands.isDeviceConnected()}");

int written = 0;
for (int i = 2; i < args.Length; i += 2)
{
    byte[] memoryAddress = Convert.FromHexString(args[i]);
    // A wrong-length address or word throws ArgumentException. That skips both the write and the
    // read-back for the pair, and the loop goes on to the next pair.
    try
    {
        var write = commands.wordWrite(i2cAddress, memoryAddress, Convert.FromHexString(args[i + 1]));
        Console.WriteLine($"write {args[i + 1]} at {args[i]}: status {write.status}");
        if (write.status)
            written++;
        var read = commands.randomAddressRead(i2cAddress, memoryAddress);
        Console.WriteLine($"read at {args[i]}: status {read.status}, data {Convert.ToHexString(read.data)}");
    }
    catch (ArgumentException e)
    {
        Console.WriteLine($"skipped {args[i]} {args[i + 1]}: {e.Message}");
    }
}

commands.printLCD($"{written} words written", 1);
commands.disconnectDevice();
Console.WriteLine($"connected: {commands.isDeviceConnected()}");
return 0;
