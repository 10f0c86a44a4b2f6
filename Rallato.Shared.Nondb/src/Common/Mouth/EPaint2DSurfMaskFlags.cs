using System;

namespace Rallato.Common.Mouth
{
    /// <summary>
    /// Surface masks of a tooth, one bit each. The k names are the surfaces, cusps and pits of the
    /// chart images; the Mask names are the chart's surface and perio flags on the same bits.
    /// </summary>
    [Flags]
    public enum EPaint2DSurfMaskFlags
    {
        kM = 0x0001,
        kO = 0x0002,
        kD = 0x0004,
        kL = 0x0008,
        kF = 0x0010,
        kOverlap5mm = 0x0020,
        kCuspD = 0x0040,
        kCuspB = 0x0080,
        kCuspM = 0x0100,
        kCuspL = 0x0200,
        kPit1 = 0x0400,
        kPit2 = 0x0800,
        kPit3 = 0x1000,
        kPit4 = 0x2000,
        kPit5 = 0x4000,
        kPit6 = 0x8000,

        MaskMesial = kM,
        MaskOcclusal = kO,
        MaskDistal = kD,
        MaskLingual = kL,
        MaskFace = kF,
        MaskLabial = 0x0020,
        GINGIVAL_MASK = 0x0040,
        MaskBuccal = 0x0080,
        Leveled_Bleeding_MASK = 0x0100,
        PocketDepth_MASK = 0x0200,
        Perio_BOP_MASK = 0x0400,
        Furcation_MASK = 0x0800,
        Mobility_MASK = 0x1000,
        MaskPlaque = 0x2000,
        MaskCalculus = 0x4000,
        MaskSuppuration = 0x8000,
    }
}
