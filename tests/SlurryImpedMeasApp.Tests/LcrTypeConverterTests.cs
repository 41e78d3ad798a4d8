using System;
using System.IO;
using SlurryImpedMeasApp;
using Xunit;

public class LcrTypeConverterTests
{
    [Fact]
    public void NarrowedSweepThatFitsTheNewModelIsKept()
    {
        // Connecting a meter model with a wider span keeps the sweep range the user narrowed.
        App.AppIni = new CAppIni(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini"));
        App.MeasSetupData = new DataMeasSetup();
        App.MeasRefSetupData = new DataMeasRefSetup();
        var sweep = App.MeasSetupData.SweepSettings;
        sweep.StartFrequency.Value = 100;
        sweep.StopFrequency.Value = 10000;
        var oldModel = new DataLcrType { Name = "4 Hz - 60 kHz" };
        var newModel = new DataLcrType { Name = "1 Hz - 200 kHz" };
        newModel.FreqMin.Value = 1;
        newModel.FreqMax.Value = 200000;
        // No settings folder, so converted settings are not written to a file.
        App.AppIni = null;

        CLcrTypeConverter.ConvertSetup(oldModel, newModel);

        Assert.Equal(100, sweep.StartFrequency.Value);
        Assert.Equal(10000, sweep.StopFrequency.Value);
    }
}
