/*
 * Checks that Copy takes the IsAnalyzing flag from the source page, so copying a new page clears
 * it.
 */
using SlurryImpedMeasApp;
using Xunit;

public class DataPageAnalysisTests
{
    [Fact]
    public void CopyOfAPageNotAnalysingClearsTheAnalysingFlag()
    {
        var page = new DataPageAnalysis { IsAnalyzing = true };

        page.Copy(new DataPageAnalysis());

        Assert.False(page.IsAnalyzing);
    }
}
