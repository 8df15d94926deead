/*
 * RGM log types. The 27 members take implicit values 0 to 26 in declaration order, so inserting a
 * member shifts every later value.
 */
using EvdaZo.Models;

namespace EvdaZo.Protocol;

internal enum RgmLogType
{
    LoadProfile,
    Voltage,
    Current,
    AvgPower,
    MaxPower,
    MinPower,
    Thd,
    Energy,
    MaxValuesVoltCurrentFreqUnb,
    MaxValuesPower,
    MinValuesVoltCurrentFreqUnb,
    MinValuesPower,
    Step1To6Periodic,
    Step7To12Periodic,
    Step1To6Event,
    Step7To12Event,
    Event,
    PhaseR,
    PhaseS,
    PhaseT,
    PhaseRSTMin,
    PhaseRSTMax,
    PhaseSVCMax,
    RDiff,
    SDiff,
    TDiff,
    RSTDiffMin,
}
