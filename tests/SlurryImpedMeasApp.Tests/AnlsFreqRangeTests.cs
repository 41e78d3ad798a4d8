using System.Linq;
using SlurryImpedMeasApp;
using Xunit;

public class AnlsFreqRangeTests
{
    [Fact]
    public void AutoLowCutoffIsWhereTheSmoothedReactanceIsTwiceItsPeakAboveFs()
    {
        // Reactance falling from 100 to 10 ohm up to 10 Hz, then flat at 10 ohm with one 40 ohm spike at 15 Hz.
        var x = new double[] { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10, 10, 10, 10, 10, 40, 10, 10, 10, 10, 10 };
        var data = new DataImpedance { F = Enumerable.Range(1, 20).Select(f => (double)f).ToArray(), R = new double[20], X = x };

        new CAnlsFreqRange().Calculate(data, 10, E_ANA_CUTOFF_MODE.AUTO, 0, 0,
            out int indexLow, out int indexHigh, out double freqLow, out double freqHigh);

        Assert.Equal(2, indexLow);
        Assert.Equal(3, freqLow);
        Assert.Equal(20, freqHigh);
    }
}
