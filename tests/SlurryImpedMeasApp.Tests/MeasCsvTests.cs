/*
 * Saves a three-point sweep with CMeasCsv and loads it back, both without the header block, and
 * checks that the frequencies survive the text round trip. The test first replaces App's static
 * settings objects with fresh ones. Its temporary folder is deleted on Dispose only if it exists.
 */
using System;
using System.IO;
using System.Linq;
using SlurryImpedMeasApp;
using Xunit;

public class MeasCsvTests : IDisposable
{
    private readonly string m_dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public void Dispose()
    {
        // The test never creates the folder itself, so it is checked before deletion.
        if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true);
    }

    [Fact]
    public void ShortSweepSavedWithoutHeaderLoadsBack()
    {
        // A three-point sweep saved without the header block is read back point by point.
        App.AppIni = new CAppIni(Path.Combine(m_dir, "none.ini"));
        App.MeasSetupData = new DataMeasSetup();
        App.MeasRefSetupData = new DataMeasRefSetup();
        App.PageMeasSetting = new DataPageMeas();
        var points = new[] { "1.0E+02", "1.0E+03", "1.0E+04" }.Select(f => new DataMeasLCR
        {
            Values = { FrequencyStr = f, RsStr = "5.0E+01", XStr = "-2.0E+01", ZStr = "5.4E+01", PhaseStr = "-2.2E+01" },
            Moni = { VmoniStr = "1.0E+00", ImoniStr = "1.8E-02" },
        }).ToList();
        string file = Path.Combine(m_dir, "meas.csv");
        var csv = new CMeasCsv(null);

        Assert.Equal(CMeasCsv.E_ERR_CD.SUCCESS, csv.Save(new DataDevInfo(), new DataReqLcrSettings(), new DataMeasCondition(),
            points, E_WITH_MEAS_CSV_HEADER.WITHOUT_HEADER, file));
        Assert.Equal(CMeasCsv.E_ERR_CD.SUCCESS, csv.Load(file, E_WITH_MEAS_CSV_HEADER.WITHOUT_HEADER, out DataMeasCsv loaded));
        // Frequencies were saved as text such as "1.0E+02" and must parse back to 100, 1000 and
        // 10000.
        Assert.Equal(new[] { 100.0, 1000, 10000 }, loaded.Records.Select(r => r.Data.Freq.Value));
    }
}
