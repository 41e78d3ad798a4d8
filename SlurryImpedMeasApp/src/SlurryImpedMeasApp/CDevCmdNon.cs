namespace SlurryImpedMeasApp
{
    /// <summary>
    /// No operation command
    /// </summary>
    class CDevCmdNon : CDevCmdBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CDevCmdNon() : base()
        {
        }

        /// <summary>
        /// Command execution
        /// </summary>
        /// <returns>Command execution judgment result</returns>
        public override bool Execute()
        {
            //Success
            m_outData.IsSuccess = true;
            // Option is cleared so that receivers never see a value left from an earlier use of
            // the shared output object.
            m_outData.Option = null;

            //Output post-processing
            m_commandInfo.PostProc?.Invoke(m_outData);

            return true;
        }
    }
}
