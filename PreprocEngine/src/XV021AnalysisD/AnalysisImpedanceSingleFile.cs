// Stand-in for the analysis engine (XV021Analysis): it takes the same calls and returns fixed
// results instead of fitting an equivalent circuit.
using System;
using System.Threading;
using System.Collections.Generic;

namespace XV021Analysis
{
    /// <summary>
    /// Holds one impedance data set and the outcome of analysing it. The first constructor takes
    /// the measured points and AnalysisImpedance then sets AnalysisStatus_ and AnalysisResult_. The
    /// second constructor builds an instance with every result given directly.
    /// </summary>
    public class AnalysisImpedanceSingleFile
    {
        private static int m_recordCnt = 0;

        public double DCR { get; set; }
        public int NumberOfRelaxationProcess { get; set; }
        public List<Impedance> FinalSimulatedImpedance { get; set; } = new List<Impedance>();
        public AnalysisStatus AnalysisStatus_ { get; set; }
        public AnalysisResult AnalysisResult_ { get; set; }

        public List<string> RAND_ERROR_CODE_TABLE = new List<string>()
            {
                "E111",
                "Analyzed",
                "E020",
                "E021",
                "E022",
                "E024"
            };
        /// <summary>
        /// Adds each of the caller's elements to the list created at declaration, so the instance
        /// owns its own list holding the same Impedance objects. Later adds or removes on the
        /// caller's list don't reach it, but edits to a shared element do. A null impedances throws
        /// NullReferenceException.
        /// </summary>
        public AnalysisImpedanceSingleFile(List<Impedance> impedances, Settings settings)
        {
            impedances.ForEach(item => {
                FinalSimulatedImpedance.Add(item);
            });
        }
        /// <summary>
        /// Unlike the other constructor, this keeps the caller's list reference itself in place of
        /// the one created at declaration, so both sides see later changes to it.
        /// </summary>
        public AnalysisImpedanceSingleFile(double dcr, int numberOfRelaxationProcess, List<Impedance> finalSimulatedImpedance, AnalysisStatus analysisStatus, AnalysisResult analysisResult)
        {
            DCR = dcr;
            NumberOfRelaxationProcess = numberOfRelaxationProcess;
            FinalSimulatedImpedance = finalSimulatedImpedance;
            AnalysisStatus_ = analysisStatus;
            AnalysisResult_ = analysisResult;
        }

        /// <summary>
        /// Every call replaces AnalysisStatus_ and AnalysisResult_ with new objects, whatever data
        /// the instance holds, and the status reads "Analyzed" each time. It then blocks the
        /// calling thread for about two seconds before returning.
        /// </summary>
        public void AnalysisImpedance()
        {
            // Set error code
            var errCd = RAND_ERROR_CODE_TABLE[m_recordCnt++ % RAND_ERROR_CODE_TABLE.Count];
            AnalysisStatus_ = new AnalysisStatus("Analyzed"); // success

            // Makes eight separate objects with identical values, so changing one entry does not
            // affect the others.
            BulkRelaxProcResult[] bulkProcResults = new BulkRelaxProcResult[8];
            for (int i = 0; i < bulkProcResults.Length; i++) {
                bulkProcResults[i] = new BulkRelaxProcResult(1.0, 2.0, 3.0, 4.0, 5.0);
            }
            // Arguments bind by position, so the three strings become CutoffFreqLowHz,
            // AnalysisDllVersion and CutoffFreqHighHz, in that order.
            AnalysisResult_ = new AnalysisResult(bulkProcResults, 6.0, false, "100", "1", "300"); // any

            Thread.Sleep(2000); // Dumb analyze...
        }

        /// <summary>
        /// Returns a constant string, independent of any instance state.
        /// </summary>
        public string GetDebugInfo() {
            return "Debug Info";
        }
    }

    public class AnalysisStatus
    {
        public string ErrorCodeFitting { get; set; }

        public AnalysisStatus(string errorCodeFitting)
        {
            ErrorCodeFitting = errorCodeFitting;
        }
    }

    /// <summary>
    /// The constructor takes six values; CircuitModelTypeHighFreqPart and
    /// CircuitModelTypeLowFreqPart have no parameter and stay 0 unless assigned afterwards.
    /// </summary>
    public class AnalysisResult
    {
        public BulkRelaxProcResult[] BulkRelaxProcResult { get; set; }
        public double DegreeOfFittingCoincidence { get; set; }
        public bool DoDisplayRelaxZ { get; set; }
        public string CutoffFreqLowHz { get; set; }
        public string AnalysisDllVersion { get; set; }
        public string CutoffFreqHighHz { get; set; }
        public int CircuitModelTypeHighFreqPart { get; set; }
        public int CircuitModelTypeLowFreqPart { get; set; }

        /// <summary>
        /// Parameter order differs from property order: analysisDllVersion sits between the two
        /// cutoff frequencies.
        /// </summary>
        public AnalysisResult(
            BulkRelaxProcResult[] bulkRelaxProcResults,
            double degreeOfFittingCoincidence,
            bool doDisplayRelaxZ,
            string cutoffFreqLowHz,
            string analysisDllVersion,
            string cutoffFreqHighHz
        )
        {
            this.BulkRelaxProcResult = bulkRelaxProcResults;
            DegreeOfFittingCoincidence = degreeOfFittingCoincidence;
            DoDisplayRelaxZ = doDisplayRelaxZ;
            CutoffFreqLowHz = cutoffFreqLowHz;
            AnalysisDllVersion = analysisDllVersion;
            CutoffFreqHighHz = cutoffFreqHighHz;
        }
    }

    /// <summary>
    /// Plain holder whose five values are all set together by its constructor.
    /// </summary>
    public class BulkRelaxProcResult
    {
        public double Rratio { get; set; }
        public double Uniformity { get; set; }
        public double RelaxFreqHz { get; set; }
        public double SimulatedRsAtRelaxFreq { get; set; }
        public double SimulatedXAtRelaxFreq { get; set; }

        public BulkRelaxProcResult(double rratio, double uniformity, double relaxFreqHz, double simulatedRsAtRelaxFreq, double simulatedXAtRelaxFreq)
        {
            Rratio = rratio;
            Uniformity = uniformity;
            RelaxFreqHz = relaxFreqHz;
            SimulatedRsAtRelaxFreq = simulatedRsAtRelaxFreq;
            SimulatedXAtRelaxFreq = simulatedXAtRelaxFreq;
        }
    }

    /// <summary>
    /// One point: real and imaginary impedance parts at frequency FreqHz.
    /// </summary>
    public class Impedance
    {
        public double ImpedanceReal { get; set;}
        public double ImpedanceImag { get; set;}
        public double FreqHz { get; set;}

        public Impedance(
            double impedanceReal,
            double impedanceImag,
            double freqHz
        )
        {
            ImpedanceReal = impedanceReal;
            ImpedanceImag = impedanceImag;
            FreqHz = freqHz;
        }
    }

    /// <summary>
    /// Only AnalysisConditions is set by the constructor; Version and MaterialInformation stay null
    /// until assigned.
    /// </summary>
    public class Settings
    {
        public string Version { get; set; }
        public MaterialInformation MaterialInformation { get; set; }
        public AnalysisConditions AnalysisConditions { get; set; }
        public Settings(
            AnalysisConditions analysisConditions
        )
        {
            AnalysisConditions = analysisConditions;
        }
    }

    /// <summary>
    /// Has no constructor of its own, so all five strings start null.
    /// </summary>
    public class MaterialInformation
    {
        public string ActiveMaterial { get; set;}
        public string ConductiveAdd { get; set;}
        public string Binder { get; set;}
        public string Solvent { get; set;}
        public string Dispersant { get; set;}
    }

    public class AnalysisConditions
    {
        public string RelaxationProc {get; set;}
        public BulkBoundaryLow BulkBoundaryLow {get; set;}
        public Extrema Extrema { get; set;}
        public int LowFreqCutoffIndex { get; set;}
        public int HighFreqCutoffIndex { get; set;}
        public double LowCutoffFreqHz { get; set;}
        public double HighCutoffFreqHz { get; set;}
        public int InitialValueMode { get; set;}
        public BulkCircuitParam[] InitialBulkCircuitParams { get; set;}
        // The caller passes fixed values (0d, false, 1) for these; the stand-in does not use them.
        public double Option1 { get; set;}
        public bool Option2 { get; set;}
        public int Option3 { get; set;}

        /// <summary>
        /// Chains to the seven-argument constructor, whose assignments run before this body, then
        /// adds the initial-value fields and the three options.
        /// </summary>
        public AnalysisConditions(string relaxationProc, BulkBoundaryLow bulkBoundaryLow, Extrema extrema, int lowFreqCutoffIndex, int highFreqCutoffIndex, double lowCutoffFreqHz, double highCutoffFreqHz, int initialValueMode, BulkCircuitParam[] initialBulkCircuitParams, double option1, bool option2, int option3)
            : this(relaxationProc, bulkBoundaryLow, extrema, lowFreqCutoffIndex, highFreqCutoffIndex, lowCutoffFreqHz, highCutoffFreqHz)
        {
            InitialValueMode = initialValueMode;
            InitialBulkCircuitParams = initialBulkCircuitParams;
            Option1 = option1;
            Option2 = option2;
            Option3 = option3;
        }

        /// <summary>
        /// Leaves InitialValueMode and the options at their defaults (0, false, 0) and
        /// InitialBulkCircuitParams null.
        /// </summary>
        public AnalysisConditions(string relaxationProc, BulkBoundaryLow bulkBoundaryLow, Extrema extrema, int lowFreqCutoffIndex, int highFreqCutoffIndex, double lowCutoffFreqHz, double highCutoffFreqHz)
        {
            RelaxationProc = relaxationProc;
            BulkBoundaryLow = bulkBoundaryLow;
            Extrema = extrema;
            LowFreqCutoffIndex = lowFreqCutoffIndex;
            HighFreqCutoffIndex = highFreqCutoffIndex;
            LowCutoffFreqHz = lowCutoffFreqHz;
            HighCutoffFreqHz = highCutoffFreqHz;
        }
    }
    /// <summary>
    /// Carries the same four values as PreprocEngine.DataPreprocOutput; the parameterless
    /// constructor leaves SearchMode null and the numbers 0.
    /// </summary>
    public class BulkBoundaryLow
    {
        public string SearchMode {get; set;}
        public int ErrorCode {get; set;}
        public int SeparationFrequencyIndex {get; set;}
        public double SeparationFrequency {get; set;}

        public BulkBoundaryLow()
        {
        }

        /// <summary>
        /// searchMode is the last parameter here, though it is declared as the first property.
        /// </summary>
        public BulkBoundaryLow(int errorCode, int separationFrequencyIndex, double separationFrequency, string searchMode)
        {
            SearchMode = searchMode;
            ErrorCode = errorCode;
            SeparationFrequencyIndex = separationFrequencyIndex;
            SeparationFrequency = separationFrequency;
        }
    }
    /// <summary>
    /// The parameterless constructor leaves List and Method null and ErrorCode 0.
    /// </summary>
    public class Extrema
    {
        public Extremum[] List { get; set;}
        public int ErrorCode { get; set;}
        public string Method { get; set;}

        public Extrema()
        {
        }

        /// <summary>
        /// Stores the given array reference rather than a copy, so later changes to that array show
        /// through List.
        /// </summary>
        public Extrema(Extremum[] list, int errorCode, string method)
        {
            List = list;
            ErrorCode = errorCode;
            Method = method;
        }
    }
    public class BulkCircuitParam
    {
        public double ResistanceOhm { get; set;}
        public double CpeP { get; set;}
        public double RelaxFreqHz { get; set;}

        public BulkCircuitParam(double resistanceOhm, double cpeP, double relaxFreqHz)
        {
            ResistanceOhm = resistanceOhm;
            CpeP = cpeP;
            RelaxFreqHz = relaxFreqHz;
        }
    }
    /// <summary>
    /// Uses public fields rather than properties. Value and Freq are strings, and
    /// DataSearchinitOutput.ToString prints all four fields as stored.
    /// </summary>
    public class Extremum
    {
        public int Index;
        public string Value;
        public int Type;
        public string Freq;

        public Extremum(int index, string value, int type, string freq)
        {
            Index = index;
            Value = value;
            Type = type;
            Freq = freq;
        }
    }
}
