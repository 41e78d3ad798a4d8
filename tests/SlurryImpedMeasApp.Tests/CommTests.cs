/*
 * Checks how the USB and LAN controllers report communication failures. A port stub throws
 * TimeoutException on every send and receive, and each timeout must become a false result with an
 * error code for that direction, not an exception. A LAN instance that never connected must report
 * SEND_FAILED.
 */
using System;
using System.Collections.Generic;
using SlurryImpedMeasApp;
using Xunit;

public class CommCtrlUSBTests
{
    // A serial port whose every write and read times out.
    private class TimingOutPort : ICommLib<string, CSerialSettings, string>
    {
        public List<string> Search(ICommSearchCondition condition) => new List<string>();
        public bool Open(CSerialSettings connectInfo) => true;
        public void Close() { }
        public bool IsOpen() => true;
        public bool Send(string command) => throw new TimeoutException();
        /// <summary>
        /// Throwing instead of returning false checks that the controller catches the timeout
        /// itself.
        /// </summary>
        public bool Receive(out string result) => throw new TimeoutException();
    }

    // A read that times out is "nothing yet": false with RECV_TIMEOUT, on which polling goes on.
    [Fact]
    public void ReadTimeoutGivesFalseWithTheReceiveTimeoutCode()
    {
        var usb = new CCommCtrlUSB();

        Assert.False(usb.Receive(new TimingOutPort(), out _));
        Assert.Equal(E_ERR_COMM.RECV_TIMEOUT, usb.LastErrCode);
    }

    [Fact]
    public void WriteTimeoutGivesFalseWithTheSendTimeoutCode()
    {
        var usb = new CCommCtrlUSB();

        Assert.False(usb.Send(new TimingOutPort(), "*IDN?"));
        Assert.Equal(E_ERR_COMM.SEND_TIMEOUT, usb.LastErrCode);
    }
}

public class CommLanTests
{
    [Fact]
    public void SendWithoutConnectionGivesFalseWithSendFailed()
    {
        var lan = new CCommLan();

        // This instance never connected, so the send has no link to go out on.
        Assert.False(lan.Send("*IDN?"));
        Assert.Equal(E_ERR_COMM.SEND_FAILED, lan.LastErrCode);
    }
}
