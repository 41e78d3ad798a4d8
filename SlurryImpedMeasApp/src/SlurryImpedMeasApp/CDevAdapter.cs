/*
 * Picks a measurement adapter for a device: an inductance meter gets one that measures into
 * DataCtrlMeas.LcrData and stamps the time, and any other device gets an adapter that does nothing
 * and reports success.
 */
using System;

namespace SlurryImpedMeasApp
{
    class CDevAdapterCreator
    {
        public static IDevAdapter Create(IDevBase dev)
        {
            // Only the exact type or a direct subclass matches; a class two levels below
            // CInductanceMeterBase gets CNonAdapter.
            if (dev.GetType() == typeof(CInductanceMeterBase) || dev.GetType().BaseType == typeof(CInductanceMeterBase))
            {
                return new CInductanceMeterAdapter(dev as CInductanceMeterBase);
            }
            return new CNonAdapter();
        }
    }

    class CNonAdapter : IDevAdapter
    {
        public bool Measure(DataCtrlMeas result)
        {
            return true;
        }
    }

    class CInductanceMeterAdapter : IDevAdapter
    {
        CInductanceMeterBase m_dev;

        public CInductanceMeterAdapter(CInductanceMeterBase dev)
        {
            m_dev = dev;
        }

        public bool Measure(DataCtrlMeas result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("Argument result is NULL.");
            }

            if (m_dev.Measure(result.LcrData) == false)
            {
                return false;
            }

            // Time is set only after a successful measurement, so a failed call leaves the
            // previous timestamp.
            result.Time = System.DateTime.Now;
            return true;
        }
    }
}
