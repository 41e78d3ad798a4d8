/*
 * Runs an impedance analysis in stages and converts the results for the application.
 * CheckImpedance validates the input arrays. ExecPreproc and ExecSearchInitialValue call the
 * preprocessing engine, and ExecCalcAnalysisFreqRange picks the analysis band. ExecAnalysis
 * combines those outputs with the user settings, runs the fitting engine and copies its results
 * into a DataAnlsResult. Each Exec method catches exceptions, logs them through the shared logger
 * and returns false. When the ini debug flag is set, each stage also writes a timestamped text
 * dump to a folder under the app data path.
 */
using PreprocEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using XV021Analysis;

namespace SlurryImpedMeasApp
{
    internal class CCalcAnalysis
    {
        /// <summary>
        /// Subfolder name joined under the app data path by GetDumpFolderName, which creates it on
        /// first use.
        /// </summary>
        private const string DUMP_FOLDER = "DumpAnalysis";

        /// <summary>
        /// Set in the constructor and used by every catch block and log line, so all failures end
        /// up in the APP log.
        /// </summary>
        private CLocalLogWrapper m_wlog;
        /// <summary>
        /// Read with null-conditional access everywhere, so a null ini simply turns the debug dumps
        /// off.
        /// </summary>
        private CAppIni m_appIni;

        /// <summary>
        /// Check for display value presence
        /// </summary>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        public static bool IsDispAnalysisResultValues(string statusCode)
        {
            // CopyOutput uses this to decide whether fit values are copied. The match is exact and
            // case-sensitive, so a null or unknown code gives false.
            return (new string[] { "Analyzed", "E020", "E021", "E022", "E024" }).Contains(statusCode);
        }

        /// <summary>
        /// Assigned the runtime type name in the constructor and passed to the logger as its module
        /// name.
        /// </summary>
        private readonly string LOG_MOD_NAME = "";

        public CCalcAnalysis()
        {
            LOG_MOD_NAME = this.GetType().Name;
            try
            {
                m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, new E_LOG_ID[]
                {
                    E_LOG_ID.APP
                });
                this.m_appIni = App.AppIni;
            }
            catch (Exception)
            {
                // Any failure creating the logger or reading the ini is rethrown unchanged, so no
                // half-built instance is returned.
                throw;
            }
        }

        /// <summary>
        /// Impedance check
        /// </summary>
        /// <param name="impedance"></param>
        /// <returns></returns>
        public bool CheckImpedance(DataImpedance impedance)
        {
            // check array lengths
            if (impedance.F.Length != 0 && impedance.F.Length == impedance.X.Length && impedance.F.Length == impedance.R.Length)
            {
                // All three arrays must be non-empty and the same length, because
                // CreateImpedanceData indexes R and X by F's index. For example, F=5, X=5, R=4
                // gives false.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pretreatment filter
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="impedance"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool ExecPreproc(string fileName, DataImpedance impedance, out DataPreprocOutput result)
        {
            // Set before the try so the out parameter is assigned even if PreExecute throws; in
            // that case the caller gets null and false.
            result = null;
            try
            {
                DataPreprocInternal calcData;
                Preproc.PreExecute(new DataInput
                {
                    F = impedance.F,
                    R = impedance.R,
                    X = impedance.X
                }, out result, out calcData);
                // The dump runs before the error code is checked, so rejected runs are dumped too.
                if (this.m_appIni?.Debug_DumpAnalysisResult ?? false)
                {
                    this.DumpDataPreprocInternal(fileName, result, calcData);
                }

                int errorCode = result.ErrorCode;
                // && binds tighter than ||, so this accepts 0, 2, 3 and 4. For example, 3 gives
                // true, while 1, 5 or a negative code gives false. The out result stays populated
                // even on false.
                if (errorCode == 0 || errorCode >= 2 && errorCode <= 4)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// Minimum value search
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="impedance"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool ExecSearchInitialValue(string fileName, DataImpedance impedance, out DataSearchinitOutput result)
        {
            result = null;

            try
            {
                DataSearchInitInternal calcData;

                Preproc.SearchInitialValue(new DataInput
                {
                    F = impedance.F,
                    R = impedance.R,
                    X = impedance.X
                }, out result, out calcData);
                if (this.m_appIni?.Debug_DumpAnalysisResult ?? false)
                {
                    this.DumpDataSearchInitInternal(fileName, result, calcData);
                }
                // True whenever the engine call returns. searchRes.ErrorCode is not checked here;
                // it is passed into the Extrema built by CreateSettingsData instead.
                return true;
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// Analytical frequency band calculation
        /// </summary>
        /// <param name="impedance"></param>
        /// <param name="settings"></param>
        /// <param name="indexLow"></param>
        /// <param name="indexHigh"></param>
        /// <param name="freqLow"></param>
        /// <param name="freqHigh"></param>
        /// <returns></returns>
        public bool ExecCalcAnalysisFreqRange(string fileName, DataImpedance impedance, double fs,
            E_ANA_CUTOFF_MODE method, double inputLowFreq, double inputHighFreq,
            out int indexLow, out int indexHigh, out double freqLow, out double freqHigh)
        {
            // Zeroed first so a caller sees 0 bounds if the calculator throws.
            freqLow = freqHigh = 0;
            indexLow = indexHigh = 0;
            try
            {
                // A fresh calculator per call; the whole computation is delegated to it.
                var freqRangeCalc = new CAnlsFreqRange();
                freqRangeCalc.Calculate(impedance, fs, method, inputLowFreq, inputHighFreq,
                    out indexLow, out indexHigh, out freqLow, out freqHigh);
                return true;
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// Impedance Analysis
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="impedance"></param>
        /// <param name="settings"></param>
        /// <param name="result"></param>
        /// <returns>false.Uncalculated</returns>
        public bool ExecAnalysis(string fileName, DataImpedance impedance, DataAnlsSettings settings, 
            DataPreprocOutput preRes, DataSearchinitOutput searchRes, 
            int freqLowIndex, int freqHighIndex, double freqLow, double freqHigh, 
            out DataAnlsResult result, out string status)
        {
            // Preset so that, if anything below throws, the caller gets an empty result, an empty
            // status and false.
            result = new DataAnlsResult();
            status = string.Empty;
            try
            {
                var impData = CreateImpedanceData(impedance);
                var setting = CreateSettingsData(settings, preRes, searchRes, freqLowIndex, freqHighIndex, freqLow, freqHigh);

                // One engine instance per call, built from the converted points and the assembled
                // analysis conditions.
                var anls = new AnalysisImpedanceSingleFile(impData, setting);
                anls.AnalysisImpedance();

                // get value 

                CopyOutput(anls, out result, out status);

                // The dump runs after CopyOutput so it includes the converted result and status.
                if (this.m_appIni?.Debug_DumpAnalysisResult ?? false)
                {
                    Dump(fileName, settings, preRes, searchRes, freqLowIndex, freqHighIndex, freqLow, freqHigh, result, status, anls);
                }
                // result and status are set either way; false tells the caller the engine reported an error.
                return CheckAnalysisError(fileName, anls);
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
                return false;
            }
        }

        /// <summary>
        /// Preprocessing settings
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool IsNeedPreproc(DataAnlsSettings settings)
        {
            //If [Number of Relaxation Process] is AUTO,Run preprocessing.
            if(settings.RelaxationNumMode == E_ANA_RELAXATION_PROCESS_NUM.AUTO) return true;
            //If [Initial Bulk circuit elements Value] is default,Run preprocessing.
            if(settings.InitValue != E_ANA_INIT_VALUE.MANUAL) return true;
            //If [Cutoff frequency mode] is both manual,Skip preprocessing.
            if (settings.CutoffMode == E_ANA_CUTOFF_MODE.MANUAL_BOTH) return false;
            // Preprocessing is skipped only when the relaxation count is not AUTO, the initial
            // value is MANUAL and both cutoffs are manual. Every other combination returns true.
            return true;
        }

        /// <summary>
        /// Builds one Impedance per index of F. The constructor takes R, X, F in that order. Arrays
        /// of unequal length would throw here, and ExecAnalysis would catch it.
        /// </summary>
        private List<Impedance> CreateImpedanceData(DataImpedance src)
        {
            var impData = new List<Impedance>();
            for (int ix = 0; ix < src.F.Length; ix++)
            {
                var impedance = new Impedance(src.R[ix], src.X[ix], src.F[ix]);
                impData.Add(impedance);
            }
            return impData;
        }

        /// <summary>
        /// Turns the user settings and the earlier stage outputs into engine conditions. A null
        /// preRes or searchRes, for example when a stage was skipped, is replaced by a
        /// default-constructed engine object.
        /// </summary>
        private Settings CreateSettingsData(DataAnlsSettings settings,
            DataPreprocOutput preRes, DataSearchinitOutput searchRes,
            int freqLowIndex, int freqHighIndex, double freqLow, double freqHigh)
        {
            // Preparation of analysis conditions

            // Number of Relaxation Process
            string anaRelaxationProcessNum = CGDefine.AnaRelaxationProcessNumTable[settings.RelaxationNumMode];

            // Boundary between bulk and boundary (sthagit)
            BulkBoundaryLow bulkBoundaryLow;
            // A null preRes gets the parameterless BulkBoundaryLow instead of preprocessing
            // values.
            if (preRes == null)
            {
                bulkBoundaryLow = new BulkBoundaryLow();
            }
            else
            {
                bulkBoundaryLow = new BulkBoundaryLow(
                    preRes.ErrorCode,
                    preRes.SeparationFrequencyIndex,
                    preRes.SeparationFrequency,
                    preRes.SearchMode);
            }

            // Minimum value search results in real component (sthagit)
            Extrema realCompMinScrResult;
            // A null searchRes likewise gets a parameterless Extrema.
            if (searchRes == null)
            {
                realCompMinScrResult = new Extrema();
            }
            else
            {
                // The extrema list and its error code are passed through with the fixed label
                // "Curvature".
                realCompMinScrResult = new Extrema(
                    searchRes.List,
                    searchRes.ErrorCode,
                    "Curvature");
            }

            // Initial value setting
            // Initial Bulk circuit elements setting
            BulkCircuitParam[] initialBulkCircuitParams = null;
            // The enum's integer value is passed on. OutputLogBulkCircuitParams treats 0 as Auto
            // and 1 as Manual.
            int initialValMode = (int)settings.InitValue;

            // Manual circuit values are built only when the mode is MANUAL and the relaxation mode
            // has an entry in the integer table. Otherwise the array stays null and the engine
            // gets no manual parameters.
            if (settings.InitValue == E_ANA_INIT_VALUE.MANUAL
                && CGDefine.AnaRelaxationProcessNumIntTable.TryGetValue(settings.RelaxationNumMode, out int relaxationProcessNum))
            {
                // Select a class pattern that matches the number of relaxation processes
                DataAnlsSettingsCircuit[] circuits = new DataAnlsSettingsCircuit[] { settings.Circuit1, settings.Circuit2, settings.Circuit3, settings.Circuit4 };
                // Only four circuit settings exist, so the count must be at most 4. For example, a
                // count of 2 uses Circuit1 and Circuit2.
                initialBulkCircuitParams = new BulkCircuitParam[relaxationProcessNum];
                for (int ix = 0; ix < relaxationProcessNum; ix++)
                {
                    // DCR is read through .Value, so it must be set when the initial values are
                    // manual.
                    initialBulkCircuitParams[ix] = CreateBulkCircuitParam(settings.DCR.Value, circuits[ix]);
                }
            }

            OutputLogBulkCircuitParams(initialValMode, initialBulkCircuitParams);

            // The last three arguments are fixed values passed on every call.
            var cond = new AnalysisConditions(anaRelaxationProcessNum, bulkBoundaryLow, realCompMinScrResult, freqLowIndex, freqHighIndex, freqLow, freqHigh, initialValMode, initialBulkCircuitParams, 0d, false, 1);
            return new Settings(cond);
        }

        private BulkCircuitParam CreateBulkCircuitParam(double dcr, DataAnlsSettingsCircuit circuit)
        {
            // Resistance is DCR scaled by the circuit's ratio. For example, DCR 100 Ω with Rratio
            // 0.25 gives 25 Ω.
            double resistanceOhm = dcr * circuit.Rratio.Value;
            double cpeP = circuit.Uniformity.Value;
            double relaxFreqHz = circuit.RelaxFreq.Value;
            return new BulkCircuitParam(resistanceOhm, cpeP, relaxFreqHz);
        }

        private void OutputLogBulkCircuitParams(int initialValMode, BulkCircuitParam[] initialBulkCircuitParams)
        {
            var sb = new System.Text.StringBuilder();
            // A mode of 0 is labelled Auto; any other value is labelled Manual.
            sb.Append($"Initial bulk config of analysis... initialValMode:{initialValMode}({((initialValMode == 0) ? "Auto" : "Manual")})");
            // Per-circuit values are appended only when the mode is exactly 1 and parameters were
            // built.
            if (initialValMode == 1 && initialBulkCircuitParams != null)
            {
                for (int ix = 0; ix < initialBulkCircuitParams.Count(); ix++)
                {
                    var parm = initialBulkCircuitParams[ix];
                    // Scientific format with five decimals; for example, 25 is written as
                    // 2.50000E+01.
                    sb.Append($", [{ix}]resOhm:{parm.ResistanceOhm.ToString("0.00000E+00")}" +
                        $",cpeP:{parm.CpeP.ToString("0.00000E+00")}" +
                        $",raxFqHz:{parm.RelaxFreqHz.ToString("0.00000E+00")}");
                }
            }
            this.m_wlog.LogInf(sb.ToString());
        }

        private bool CheckAnalysisError(string fileName, AnalysisImpedanceSingleFile anls)
        {
            // Success means a status object exists and the fitting code is empty or "Analyzed".
            // The display codes such as E020 still count as failure here, although CopyOutput
            // copies their values.
            if (anls.AnalysisStatus_ != null)
            {
                // Analysis OK
                if (string.IsNullOrEmpty(anls.AnalysisStatus_.ErrorCodeFitting) || anls.AnalysisStatus_.ErrorCodeFitting == "Analyzed")
                {
                    return true;
                }
            }

            // The log line tells a missing status object apart from a reported error code.
            if (anls.AnalysisStatus_ == null)
            {
                this.m_wlog.LogErr("Failed analysis.(file:" + fileName + ")");
            }
            else
            {
                this.m_wlog.LogErr("Failed analysis.(err:" + anls.AnalysisStatus_.ErrorCodeFitting + ", file:" + fileName + ")");
            }
            return false;
        }

        private void CopyOutput(AnalysisImpedanceSingleFile anls,
            out DataAnlsResult result, out string status)
        {
            result = new DataAnlsResult();
            // The status is dereferenced without a null check. A null status throws into
            // ExecAnalysis's catch, leaving the caller with this freshly created empty result.
            status = anls.AnalysisStatus_.ErrorCodeFitting;

            result.RelaxationNum = anls.NumberOfRelaxationProcess;

            result.DCR = anls.DCR;

            result.AnalysisDllVersion = anls.AnalysisResult_.AnalysisDllVersion;

            result.CutOffHighOfDll = anls.AnalysisResult_.CutoffFreqHighHz;
            result.CutOffLowOfDll = anls.AnalysisResult_.CutoffFreqLowHz;

            result.HighFreqEEC = ConvertCircuitModelTypeHighFreqPart(anls.AnalysisResult_.CircuitModelTypeHighFreqPart);
            result.LowFreqEEC = ConvertCircuitModelTypeLowFreqPart(anls.AnalysisResult_.CircuitModelTypeLowFreqPart);

            // Simulated impedance for final results
            if (anls.FinalSimulatedImpedance != null)
            {
                // F, R and X are projected from the same sequence, so the three arrays keep the
                // same order and length.
                result.FinalSimulatedImpedance.F = anls.FinalSimulatedImpedance.Select(item => item.FreqHz).ToArray();
                result.FinalSimulatedImpedance.R = anls.FinalSimulatedImpedance.Select(item => item.ImpedanceReal).ToArray();
                result.FinalSimulatedImpedance.X = anls.FinalSimulatedImpedance.Select(item => item.ImpedanceImag).ToArray();

                // Only the point count and the first point are traced, and only when all three
                // arrays have data.
                if (result.FinalSimulatedImpedance.F.Length != 0 &&
                    result.FinalSimulatedImpedance.R.Length != 0 &&
                    result.FinalSimulatedImpedance.X.Length != 0)
                {
                    this.m_wlog.LogTrc($"copy FinalSimulatedImpedance.(count:{result.FinalSimulatedImpedance.R.Length})" +
                        $"(F[0]:{result.FinalSimulatedImpedance.F[0]}, R[0]:{result.FinalSimulatedImpedance.R[0]}, X[0]:{result.FinalSimulatedImpedance.X[0]})");
                }
            }

            // Fit values are copied only for the display statuses; for other statuses those fields
            // keep their constructor defaults.
            if (IsDispAnalysisResultValues(anls.AnalysisStatus_.ErrorCodeFitting))
            {
                result.GoodnessOfFit = anls.AnalysisResult_.DegreeOfFittingCoincidence;

                // The per-process arrays are padded with NaN to a fixed length of 8. For example,
                // 3 processes gives 5 NaN entries. More than 8 processes makes the repeat count
                // negative, and Enumerable.Repeat throws.
                var nullTail = 8 - anls.AnalysisResult_.BulkRelaxProcResult.Length;
                result.RelaxPeakFreq = anls.AnalysisResult_.BulkRelaxProcResult.Select(item => item.RelaxFreqHz).Concat(Enumerable.Repeat(double.NaN, nullTail)).ToArray();
                result.Rratios = anls.AnalysisResult_.BulkRelaxProcResult.Select(item => item.Rratio).Concat(Enumerable.Repeat(double.NaN, nullTail)).ToArray();
                result.Uniformity = anls.AnalysisResult_.BulkRelaxProcResult.Select(item => item.Uniformity).Concat(Enumerable.Repeat(double.NaN, nullTail)).ToArray();

                // For peak frequency of second and subsequent processes and product of rratio and uniformity

                if (anls.AnalysisResult_.BulkRelaxProcResult.Length <= 1)
                {
                    // The "28" values cover processes from the second one onward, so with zero or
                    // one process they are NaN.
                    result.RelaxPeakFreq28 = double.NaN;
                    result.SumRratio28 = double.NaN;
                    result.Uniformity28 = double.NaN;
                }
                else
                {
                    // The search starts at index 1, skipping the first process. The strict
                    // comparison keeps the earlier index on ties. For example, Rratios [0.5, 0.2,
                    // 0.3, 0.3] select index 2.
                    int max28RratioIdx = 1;
                    for (int ix = 2; ix < anls.AnalysisResult_.BulkRelaxProcResult.Length; ix++)
                    {
                        if (anls.AnalysisResult_.BulkRelaxProcResult[max28RratioIdx].Rratio < anls.AnalysisResult_.BulkRelaxProcResult[ix].Rratio)
                        {
                            max28RratioIdx = ix;
                        }
                    }

                    // The peak frequency and uniformity both come from the process with the
                    // largest Rratio among index 1 and later.
                    result.RelaxPeakFreq28 = anls.AnalysisResult_.BulkRelaxProcResult[max28RratioIdx].RelaxFreqHz;
                    // Sums Rratio from index 1 onward; the example above gives 0.2 + 0.3 + 0.3 =
                    // 0.8.
                    double sum28Rratio = 0;
                    for (int ix = 1; ix < anls.AnalysisResult_.BulkRelaxProcResult.Length; ix++)
                    {
                        sum28Rratio += anls.AnalysisResult_.BulkRelaxProcResult[ix].Rratio;
                    }

                    result.SumRratio28 = sum28Rratio;
                    result.Uniformity28 = anls.AnalysisResult_.BulkRelaxProcResult[max28RratioIdx].Uniformity;
                }

                // These arrays are not padded; their length equals the process count, and they are
                // left unassigned when there are no processes.
                if (anls.AnalysisResult_.BulkRelaxProcResult.Length != 0)
                {
                    // Simulated resistance component of impedance at relaxation peak frequency
                    result.SimulatedRsAtRelaxFreq = anls.AnalysisResult_.BulkRelaxProcResult.Select(item => item.SimulatedRsAtRelaxFreq).ToArray();

                    // Simulated reactance component of impedance at relaxation peak frequency
                    result.SimulatedXAtRelaxFreq = anls.AnalysisResult_.BulkRelaxProcResult.Select(item => item.SimulatedXAtRelaxFreq).ToArray();
                }
            }
        }

        /// <summary>
        /// Any code other than 0 or 1, including negative ones, maps to OTHER.
        /// </summary>
        private E_HIGH_FREQ_EEC ConvertCircuitModelTypeHighFreqPart(int circuitModelTypeHighFreqPart)
        {
            switch (circuitModelTypeHighFreqPart)
            {
                case 0://None
                    return E_HIGH_FREQ_EEC.NONE;
                case 1:////"R-L"
                    return E_HIGH_FREQ_EEC.R_L;
                default:
                    return E_HIGH_FREQ_EEC.OTHER;
            }

        }

        /// <summary>
        /// Same mapping style: codes outside 0 and 1 become OTHER.
        /// </summary>
        private E_LOW_FREQ_EEC ConvertCircuitModelTypeLowFreqPart(int circuitModelTypeLowFreqPart)
        {
            switch (circuitModelTypeLowFreqPart)
            {
                case 0:///"CPE"
                    return E_LOW_FREQ_EEC.CPE;
                case 1:///"R-CPE"
                    return E_LOW_FREQ_EEC.R_CPE;
                default:
                    return E_LOW_FREQ_EEC.OTHER;
            }
        }

        /// <summary>
        /// Writes one sectioned text file per analysis. The name uses the measurement file name and
        /// a timestamp to the second, so two dumps of the same file within one second write the
        /// same path, and the second replaces the first.
        /// </summary>
        private void Dump(string measFileName, 
            DataAnlsSettings settings, DataPreprocOutput preRes, DataSearchinitOutput searchRes, 
            int freqLowIndex, int freqHighIndex, double freqLow, double freqHigh, 
            DataAnlsResult result, string status, AnalysisImpedanceSingleFile anlsSingleFile)
        {
            try
            {
                // Fetched before the file is opened. Any exception in this method is logged and
                // swallowed, so a failed dump never changes ExecAnalysis's result.
                string anlsDllInfo = anlsSingleFile.GetDebugInfo();
                string folder = GetDumpFolderName();
                DateTime now = DateTime.Now;
                using (var sw = new StreamWriter(Path.Combine(folder, 
                    "anlsinfo_" + Path.GetFileName(measFileName) + "_" + now.ToString("yyyyMMddHHmmss") + ".txt")))
                {
                    if (preRes != null)
                    {
                        sw.WriteLine("[Preproc Result]");
                        sw.WriteLine(preRes.ToString());
                        // A bare "\n" separates sections, while WriteLine ends lines with the
                        // platform newline.
                        sw.Write("\n");
                    }

                    if (searchRes != null)
                    {
                        sw.WriteLine("[Search Initialize Result]");
                        sw.WriteLine(searchRes.ToString());
                        sw.Write("\n");
                    }

                    sw.WriteLine("[Analysis Frequency Range]");
                    sw.WriteLine($"FreqLow=[{freqLowIndex}]{freqLow}");
                    sw.WriteLine($"FreqHigh=[{freqHighIndex}]{freqHigh}");
                    sw.Write("\n");

                    if(result != null)
                    {
                        sw.WriteLine("[Analysis Result]");
                        sw.WriteLine(result.ToString());
                        sw.Write("\n");
                    }

                    sw.WriteLine("[Analysis Status]");
                    // A null status is written as an empty line.
                    sw.WriteLine(status ?? "");
                    sw.Write("\n");

                    sw.WriteLine("[AnalysisImpedanceSingleFile.GetDebugInfo(Analysis DLL)]");
                    sw.Write(anlsDllInfo);
                    sw.Write("\n");
                }
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
            }
        }

        private void DumpDataPreprocInternal(string measFileName, DataPreprocOutput result, DataPreprocInternal calcData)
        {
            // Nothing is written unless the engine produced both the output and its internal data.
            if (result == null || calcData == null)
            {
                return;
            }

            try
            {
                string folder = GetDumpFolderName();
                DateTime now = DateTime.Now;
                using (var sw = new StreamWriter(Path.Combine(folder, 
                    "preinfo_" + Path.GetFileName(measFileName) + "_" + now.ToString("yyyyMMddHHmmss") + ".txt")))
                {
                    sw.WriteLine(result.ToString());
                    sw.Write("\n");

                    sw.WriteLine(calcData.ToString());
                    sw.Write("\n");
                }
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
            }
        }

        private void DumpDataSearchInitInternal(string measFileName, DataSearchinitOutput result, DataSearchInitInternal calcData)
        {
            if (result == null || calcData == null)
            {
                return;
            }

            try
            {
                string folder = GetDumpFolderName();
                DateTime now = DateTime.Now;
                // Same layout as the preprocessing dump, with its own file prefix.
                using (var sw = new StreamWriter(Path.Combine(folder, 
                    "serchinit_" + Path.GetFileName(measFileName) + "_" + now.ToString("yyyyMMddHHmmss") + ".txt")))
                {
                    sw.WriteLine(result.ToString());
                    sw.Write("\n");

                    sw.WriteLine(calcData.ToString());
                    sw.Write("\n");
                }
            }
            catch (Exception ex)
            {
                this.m_wlog.LogErr(ex);
            }
        }

        private string GetDumpFolderName()
        {
            // Falls back to CurAppDataPath when AppDataPath does not exist. CreateDirectory then
            // builds any missing parent folders of the dump path.
            string folder = CGDefine.AppDataPath;
            if (!Directory.Exists(folder))
            {
                folder = CGDefine.CurAppDataPath;
            }

            // Create a folder for output
            string dumpFolder = Path.Combine(folder, DUMP_FOLDER);
            if (!Directory.Exists(dumpFolder))
            {
                Directory.CreateDirectory(dumpFolder);
            }

            return dumpFolder;
        }
    }
}
