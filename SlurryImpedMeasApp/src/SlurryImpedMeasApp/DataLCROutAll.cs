/*
 * Holds one full set of seventeen numeric LCR readings alongside the raw ASCII reply text, plus an
 * enum giving each reading's position in that reply. Copy and the copy constructor duplicate every
 * member, and Clear resets every member. IsSet judges the object filled only by whether the reply
 * text is non-empty, so callers must store that text for the numbers to count as set.
 */
namespace SlurryImpedMeasApp
{
    /// <summary>
    /// LCRから戻される全測定値と、応答内の並び順の列挙値。
    /// </summary>
    class DataLCROutAll
    {
        /// <summary>
        /// LCRから受け取ったASCII文字列を格納
        /// </summary>
        public string OrgAsciiResponse { get; set; }
        
        public double Z
        {
            get; set;
        }

        public double Y
        {
            get; set;
        }
        public double Theta
        {
            get; set;
        }

        public double Cs
        {
            get; set;
        }

        public double Cp
        {
            get; set;
        }

        public double D
        {
            get; set;
        }

        public double Ls
        {
            get; set;
        }

        public double Lp
        {
            get; set;
        }

        public double Q
        {
            get; set;
        }

        public double Rs
        {
            get; set;
        }

        public double G
        {
            get; set;
        }

        public double Rp
        {
            get; set;
        }

        public double X
        {
            get; set;
        }

        public double B
        {
            get; set;
        }

        public double RDC
        {
            get; set;
        }

        public double S
        {
            get; set;
        }

        public double E
        {
            get; set;
        }

        /// <summary>
        /// Positions of the readings within the LCR reply, with the status at position 0. No member
        /// uses position 1, so the first reading, Z, starts at 2.
        /// </summary>
        public enum E_ORDER
        {
            IDX_STAT = 0,
			IDX_Z = 2,
			IDX_Y = 3,
			IDX_THETA = 4,
            IDX_CS = 5,
            IDX_CP = 6,
            IDX_D = 7,
			IDX_LS = 8,
			IDX_LP = 9,
			IDX_Q = 10,
			IDX_RS = 11,
			IDX_G = 12,
			IDX_RP = 13,
			IDX_X = 14,
			IDX_B = 15,
			IDX_RDC = 16,
			IDX_S = 17,
			IDX_E = 18
        };
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataLCROutAll()
        {
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="src"></param>
        public DataLCROutAll(DataLCROutAll src)
        {
            // Delegates to Copy, so a null src throws NullReferenceException before any member is
            // set.
            Copy(src);
        }

        /// <summary>
        /// データコピー
        /// </summary>
        /// <param name="src"></param>
        public void Copy(DataLCROutAll src)
        {
            // Assigning the string copies only the reference, which is enough because .NET strings
            // are immutable; later changes to src cannot reach this copy.
            OrgAsciiResponse = src.OrgAsciiResponse;
            Z = src.Z;
            Y = src.Y;
            Theta = src.Theta;
            Cs = src.Cs;
            Cp = src.Cp;
            D = src.D;
            Ls = src.Ls;
            Lp = src.Lp;
            Q = src.Q;
            Rs = src.Rs;
            G = src.G;
            Rp = src.Rp;
            X = src.X;
            B = src.B;
            RDC = src.RDC;
            S = src.S;
            E = src.E;
        }

        /// <summary>
        /// データクリア
        /// </summary>
        public void Clear()
        {
            // After Clear the reply text is empty, so IsSet returns false, just as it does for a
            // freshly constructed object whose text is still null.
            OrgAsciiResponse = string.Empty;
            Z = 0;
            Y = 0;
            Theta = 0;
            Cs = 0;
            Cp = 0;
            D = 0;
            Ls = 0;
            Lp = 0;
            Q = 0;
            Rs = 0;
            G = 0;
            Rp = 0;
            X = 0;
            B = 0;
            RDC = 0;
            S = 0;
            E = 0;
        }

        /// <summary>
        /// debug 用
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Prints only the numeric readings as "Name=value" pairs joined by commas; the raw
            // reply text is left out.
            return  $"{nameof(Z)}={Z}," +
                    $"{nameof(Y)}={Y}," +
                    $"{nameof(Theta)}={Theta}," +
                    $"{nameof(Cs)}={Cs}," +
                    $"{nameof(Cp)}={Cp}," +
                    $"{nameof(D)}={D}," +
                    $"{nameof(Ls)}={Ls}," +
                    $"{nameof(Lp)}={Lp}," +
                    $"{nameof(Q)}={Q}," +
                    $"{nameof(Rs)}={Rs}," +
                    $"{nameof(G)}={G}," +
                    $"{nameof(Rp)}={Rp}," +
                    $"{nameof(X)}={X}," +
                    $"{nameof(B)}={B}," +
                    $"{nameof(RDC)}={RDC}," +
                    $"{nameof(S)}={S}," +
                    $"{nameof(E)}={E}";
        }

        /// <summary>
        /// LCRの結果値セットしているか
        /// </summary>
        /// <returns>true=セット済, false=未セット</returns>
        public bool IsSet()
        {
            // Only the raw text decides the result, not the numbers. A reply whose readings are
            // all zero still counts as set, and an empty reply counts as unset even if numbers
            // were assigned.
            if (string.IsNullOrEmpty(OrgAsciiResponse))
            {
                return false;
            }
            return true;
        }
    }
}
