/*
 * xUnit tests for UcodeI2CCommands. They check word write/read round trips, bus speed, connection
 * state, LCD output and argument checks. Each test builds its own instance, so no state carries
 * between tests. Most tests start from connected(), because the last test shows a read on a fresh
 * instance reports failure.
 */
using System;
using System.IO;
using UCODE_I2C_Ccommands;
using Xunit;

public class UcodeI2CCommandsTests
{
    /// <summary>
    /// Calls checkDevPresentAndConnect so that the transactions in the calling test can succeed.
    /// </summary>
    private static UcodeI2CCommands connected()
    {
        var commands = new UcodeI2CCommands();
        commands.checkDevPresentAndConnect();
        return commands;
    }

    [Fact]
    public void wordWriteStoresTheWord()
    {
        var commands = connected();
        Assert.True(commands.wordWrite(0xA0, new byte[] { 0x00, 0x10 }, new byte[] { 0xBE, 0xEF }).status);
        Assert.Equal(new byte[] { 0xBE, 0xEF }, commands.randomAddressRead(0xA0, new byte[] { 0x00, 0x10 }).data);
    }

    [Fact]
    public void randomAddressReadReadsEachAddress()
    {
        var commands = connected();
        // Addresses 0x1200 and 0x0012 use the same two bytes in opposite order. Reading back a
        // different word at each shows the two address bytes are not treated as interchangeable.
        commands.wordWrite(0xA0, new byte[] { 0x12, 0x00 }, new byte[] { 0x01, 0x02 });
        commands.wordWrite(0xA0, new byte[] { 0x00, 0x12 }, new byte[] { 0x03, 0x04 });
        var first = commands.randomAddressRead(0xA0, new byte[] { 0x12, 0x00 });
        Assert.True(first.status);
        Assert.Equal(new byte[] { 0x01, 0x02 }, first.data);
        Assert.Equal(new byte[] { 0x03, 0x04 }, commands.randomAddressRead(0xA0, new byte[] { 0x00, 0x12 }).data);
    }

    [Fact]
    public void busSpeedIsDefaultThenSet()
    {
        var commands = new UcodeI2CCommands();
        Assert.Equal(100, commands.getBusSpeed());
        commands.setBusSpeed(400);
        Assert.Equal(400, commands.getBusSpeed());
    }

    [Fact]
    public void reinitPortSetsSpeedAndConnects()
    {
        var commands = new UcodeI2CCommands();
        commands.reinitPort(400);
        Assert.Equal(400, commands.getBusSpeed());
        Assert.True(commands.isDeviceConnected());
    }

    [Fact]
    public void checkDevPresentAndConnectConnects()
    {
        var commands = new UcodeI2CCommands();
        Assert.False(commands.isDeviceConnected());
        Assert.False(commands.wasDevPresentLasTime());
        Assert.True(commands.checkDevPresentAndConnect());
        Assert.True(commands.isDeviceConnected());
        Assert.True(commands.wasDevPresentLasTime());
    }

    [Fact]
    public void printLCDShowsTheLine()
    {
        var output = new StringWriter();
        // The console writer is saved and restored in finally, so a failing call cannot leave
        // later output redirected.
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            new UcodeI2CCommands().printLCD("hello", 1);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("LCD line 1: hello", output.ToString());
    }

    [Fact]
    public void disconnectDeviceDisconnects()
    {
        var commands = connected();
        commands.disconnectDevice();
        Assert.False(commands.isDeviceConnected());
        // Once disconnected, a read reports a false status instead of throwing.
        Assert.False(commands.randomAddressRead(0xA0, new byte[] { 0x00, 0x10 }).status);
    }

    [Fact]
    public void errorPaths()
    {
        var commands = connected();
        byte[] address = { 0x00, 0x20 };
        // A three-byte address, a one-byte word and a one-byte read address each throw
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => commands.wordWrite(0xA0, new byte[] { 0x00, 0x20, 0x00 }, new byte[] { 1, 2 }));
        Assert.Throws<ArgumentException>(() => commands.wordWrite(0xA0, address, new byte[] { 1 }));
        Assert.Throws<ArgumentException>(() => commands.randomAddressRead(0xA0, new byte[] { 0x20 }));
        // Address 0x0020 was never written, and it reads back as 0xFF 0xFF.
        Assert.Equal(new byte[] { 0xFF, 0xFF }, commands.randomAddressRead(0xA0, address).data);

        // Device address 0xA2 returns a false status on both write and read instead of throwing,
        // while 0xA0 succeeds.
        Assert.False(commands.wordWrite(0xA2, address, new byte[] { 1, 2 }).status);
        Assert.False(commands.randomAddressRead(0xA2, address).status);

        // A never-connected instance fails a read at an address that works once connected.
        Assert.False(new UcodeI2CCommands().randomAddressRead(0xA0, address).status);
    }
}
