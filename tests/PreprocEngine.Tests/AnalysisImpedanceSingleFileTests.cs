/*
 * Runs one impedance analysis on two points, using conditions with automatic cutoff, and checks
 * that fitting is reported as analysed and that the bulk relaxation result list is filled.
 */
using System.Collections.Generic;
using XV021Analysis;
using Xunit;

public class AnalysisImpedanceSingleFileTests
{
    [Fact]
    public void AnalysisImpedanceFillsStatusAndResult()
    {
        // Built the way CCalcAnalysis builds its call.
        var conditions = new AnalysisConditions("AUTO", new BulkBoundaryLow(), new Extrema(), 0, 1, 10, 1000, 0, null, 0d, false, 1);
        var anls = new AnalysisImpedanceSingleFile(new List<Impedance> { new Impedance(100, -50, 10), new Impedance(60, -20, 1000) }, new Settings(conditions));

        anls.AnalysisImpedance();

        Assert.Equal("Analyzed", anls.AnalysisStatus_.ErrorCodeFitting);
        Assert.NotEmpty(anls.AnalysisResult_.BulkRelaxProcResult);
    }
}
