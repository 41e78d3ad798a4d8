/*
 * Exercises the preprocessing engine on synthetic impedance sweeps: a noisy two-arc R-C spectrum,
 * inputs it must reject, and exact polynomials that its smoothing should leave unchanged. Each
 * test builds a DataInput of parallel F, R and X arrays. It then calls PreExecute or
 * SearchInitialValue and reads the result record and the smoothed calculation data, both returned
 * through out parameters. TwoArcs seeds its noise generator, so every run sees the same points.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using PreprocEngine;
using Xunit;

public class PreprocTests
{
    // Characteristic frequencies of the two parallel R-C elements: 100 ohm at F1 (bulk arc) in
    // series with 300 ohm at F2 (low-frequency part).
    private const double F1 = 1e4;
    private const double F2 = 10;

    // 100 log-spaced points from 0.1 Hz to 1 MHz, as a sweep from high to low frequency gives them,
    // with 0.1 % measurement noise.
    private static DataInput TwoArcs()
    {
        var noise = new Random(1);
        // Index 0 gives 1e6 Hz and index 99 gives 1e6 * 10^-7 = 0.1 Hz, so the frequency falls by
        // the same factor of 10^(7/99) at each step.
        var f = Enumerable.Range(0, 100).Select(i => 1e6 * Math.Pow(10, -7.0 * i / 99)).ToArray();
        // Each term is R / (1 + j f/Fc); at f = Fc it equals R/2 - jR/2, so the imaginary part
        // reaches -R/2 at each arc top.
        var z = f.Select(v => 100 / new Complex(1, v / F1) + 300 / new Complex(1, v / F2)).ToArray();
        // NextDouble is in [0, 1), so each value is scaled by a factor in [0.9995, 1.0005).
        Func<double, double> noisy = v => v * (1 + 0.001 * (noise.NextDouble() - 0.5));
        return new DataInput { F = f, R = z.Select(c => noisy(c.Real)).ToArray(), X = z.Select(c => noisy(c.Imaginary)).ToArray() };
    }

    [Fact]
    public void PreExecuteFindsTheSeparationBetweenTheTwoArcs()
    {
        var input = TwoArcs();
        // Where the curve comes nearest the real axis between the two arc tops.
        var between = Enumerable.Range(0, input.F.Length).Where(i => F2 < input.F[i] && input.F[i] < F1);
        // X is negative here, so ordering by -X puts the smallest magnitude first, which is the
        // point closest to the real axis.
        double valley = input.F[between.OrderBy(i => -input.X[i]).First()];

        Preproc.PreExecute(input, out var result, out var calcData);

        Assert.Equal(0, result.ErrorCode);
        Assert.InRange(result.SeparationFrequency, F2, F1);
        Assert.InRange(result.SeparationFrequency, valley / 1.5, valley * 1.5);
        // The reported frequency must be exactly the frequency at the reported index in the
        // calculation data, which ties the two result fields together.
        Assert.Equal(calcData.Freqs[result.SeparationFrequencyIndex], result.SeparationFrequency);
    }

    [Fact]
    public void SearchInitialValueListsBothArcTopsWithTheirFrequencyAndHeight()
    {
        Preproc.SearchInitialValue(TwoArcs(), out var result, out _);

        // Entries of type 1 are taken as arc tops; entries of any other type in the list are
        // ignored by this test.
        var tops = result.List.Where(e => e.Type == 1).ToArray();
        Assert.Equal(0, result.ErrorCode);
        Assert.Equal(2, tops.Length);
        // Sorted by frequency; an R-C arc peaks at its characteristic frequency, R/2 high.
        Assert.InRange(double.Parse(tops[0].Freq, CultureInfo.InvariantCulture), F2 / 1.2, F2 * 1.2);
        // Expected height is 300 / 2 = 150 for the low-frequency element.
        Assert.InRange(double.Parse(tops[0].Value, CultureInfo.InvariantCulture), 145, 155);
        Assert.InRange(double.Parse(tops[1].Freq, CultureInfo.InvariantCulture), F1 / 1.2, F1 * 1.2);
        // Expected height is 100 / 2 = 50 for the bulk arc.
        Assert.InRange(double.Parse(tops[1].Value, CultureInfo.InvariantCulture), 48, 52);
    }

    [Fact]
    public void InputItCannotHandleGivesTheFailureCodeWithoutThrowing()
    {
        // The second input keeps 100 frequencies and resistances but only 50 reactances.
        var tooFew = new DataInput { F = new[] { 1.0, 2, 3 }, R = new[] { 3.0, 2, 1 }, X = new[] { -1.0, -2, -1 } };
        var differentLengths = TwoArcs();
        differentLengths.X = differentLengths.X.Take(50).ToArray();

        // Both entry points must give error code 1 for either input without throwing.
        foreach (var input in new[] { tooFew, differentLengths })
        {
            Preproc.PreExecute(input, out var pre, out _);
            Preproc.SearchInitialValue(input, out var search, out _);
            Assert.Equal(1, pre.ErrorCode);
            Assert.Equal(1, search.ErrorCode);
        }
    }

    [Fact]
    public void SmoothingKeepsACubicUnchangedOnALongSweep()
    {
        int n = 400;
        // The cubic is in the sample index, and dr is its exact derivative with respect to the
        // index, so the smoothed values and derivatives are compared sample by sample.
        Func<int, double> r = i => 500 + 3 * i - 0.01 * i * i + 2e-5 * i * i * i;
        Func<int, double> dr = i => 3 - 0.02 * i + 6e-5 * i * i;
        var input = new DataInput
        {
            F = Enumerable.Range(0, n).Select(i => Math.Pow(10, i / 50.0)).ToArray(),
            R = Enumerable.Range(0, n).Select(r).ToArray(),
            X = Enumerable.Range(0, n).Select(i => -r(i) / 2).ToArray(),
        };

        Preproc.PreExecute(input, out var result, out var calcData);

        Assert.NotEqual(1, result.ErrorCode);
        // All 400 points are checked, including the ends, so the edge windows must reproduce a
        // cubic as well.
        for (int i = 0; i < n; i++)
        {
            Assert.Equal(r(i), calcData.RSets.SGPoints[i], 1e-6);
            Assert.Equal(dr(i), calcData.RSets.dSGPoints[i], 1e-6);
            Assert.Equal(-r(i) / 2, calcData.XSets.SGPoints[i], 1e-6);
        }
    }

    [Fact]
    public void SmoothingFarAlongAFewThousandPointSweepKeepsTheFivePointWeights()
    {
        // The windows at large sample indices smooth noisy data like those at the start:
        // (-3, 12, 17, 12, -3) / 35, the weights of a cubic fitted to five points.
        int n = 4000;
        var noise = new Random(2);
        var input = new DataInput
        {
            F = Enumerable.Range(0, n).Select(i => Math.Pow(10, i / 500.0)).ToArray(),
            R = Enumerable.Range(0, n).Select(i => 500 + 10 * noise.NextDouble()).ToArray(),
            X = Enumerable.Range(0, n).Select(i => -100 - 10 * noise.NextDouble()).ToArray(),
        };

        Preproc.PreExecute(input, out _, out var calcData);

        var r = input.R;
        // The centred five-point formula needs two neighbours on each side, so the first two and
        // last two points are skipped.
        for (int i = 2; i < n - 2; i++)
        {
            // The weights sum to (-3 + 12 + 17 + 12 - 3) / 35 = 35 / 35 = 1, so a constant input
            // would come out unchanged.
            double weighted = (-3 * r[i - 2] + 12 * r[i - 1] + 17 * r[i] + 12 * r[i + 1] - 3 * r[i + 2]) / 35;
            Assert.Equal(weighted, calcData.RSets.SGPoints[i], 1e-9);
        }
    }
}
