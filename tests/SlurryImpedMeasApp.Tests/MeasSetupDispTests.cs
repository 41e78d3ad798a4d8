using System;
using System.IO;
using SlurryImpedMeasApp;
using Xunit;

public class MeasSetupDispTests
{
    [Fact]
    public void ContinuousAndDcModesShowTheirOwnSettings()
    {
        // The measurement page lists the settings of the chosen mode, not those of the sweep.
        App.AppIni = new CAppIni(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini"));
        App.MeasSetupData = new DataMeasSetup();
        App.MeasSetupData.ContinuousSettings.Frequency.Value = 1000;
        App.MeasSetupData.ContinuousSettings.MeasCount.Value = 20;
        var disp = new CMeasSetupDisp();

        Assert.StartsWith("Continuous\n -freq: 1.0000E+03 Hz\n -num: 20 pt\n", disp.GetString(E_MEAS_MODE.AC_CONT, null));
        Assert.StartsWith("DC\n -num: 20 pt\n", disp.GetString(E_MEAS_MODE.DC, null));
    }
}
