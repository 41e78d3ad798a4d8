/*
 * Checks that CMeasCsvLoader recovers after a load fails because another handle holds the file
 * exclusively. Each test instance gets its own temporary folder, which is deleted with its
 * contents on Dispose. Write puts a header line and one data row with the given frequency into a
 * file there.
 */
using System;
using System.IO;
using SlurryImpedMeasApp;
using Xunit;

public class MeasCsvLoaderTests : IDisposable
{
    private readonly string m_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose() => Directory.Delete(m_dir, true);

    private string Write(string name, int freq)
    {
        string path = Path.Combine(m_dir, name);
        File.WriteAllText(path, $"Frequency(Hz),Rs,X\n{freq},50,-20\n");
        return path;
    }

    [Fact]
    public void FileThatCouldNotBeReadIsReadAfreshOnTheNextTry()
    {
        // Opening a file while another program holds it fails; opening it again later gives that file's data.
        var format = new DataMeasCsvFormatSettings { RowStart = { Value = 2 } };
        var loader = new CMeasCsvLoader();
        Assert.Equal(CMeasCsvLoader.E_ERR_CD.SUCCESS, loader.Load(Write("a.csv", 100), format, out _));
        string b = Write("b.csv", 200);
        // FileShare.None makes any other open of the file fail until this stream is disposed.
        using (new FileStream(b, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.NotEqual(CMeasCsvLoader.E_ERR_CD.SUCCESS, loader.Load(b, format, out _));
        }

        Assert.Equal(CMeasCsvLoader.E_ERR_CD.SUCCESS, loader.Load(b, format, out DataImpedance loaded));
        Assert.Equal(new[] { 200.0 }, loaded.F);
    }
}
