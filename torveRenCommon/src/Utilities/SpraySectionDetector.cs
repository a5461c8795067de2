/*
 * Turns an 8-bit spray-section mask and a bar width into the covered width on each side of the
 * bar. The constructor decodes the bits into per-side flags, then sizes each side from its
 * highest-numbered active section. All results are fixed at construction.
 */
using _torveRen.Common.Enumerator;
using System.ComponentModel;

namespace _torveRen.Common.Utilities;

public class SpraySectionDetector
{
    /// <summary>
    /// Used only for the all-sections case and the per-section size; the partial branches below
    /// hard-code multipliers 1 to 4, so a change here also needs those branches changed.
    /// </summary>
    [Description("Number of sections")]
    private const int numberBarSections = 4;

    [Description("All sections activated")]
    public bool AllSections { get; }


    [Description("First left section activated")]
    private bool LeftSection1 { get; }

    [Description("Second left section activated")]
    private bool LeftSection2 { get; }

    [Description("Third left section activated")]
    private bool LeftSection3 { get; }

    [Description("Fourth left section activated")]
    private bool LeftSection4 { get; }

    [Description("Left bar width")]
    public double LeftBarWidth { get; }

    [Description("First right section activated")]
    private bool RightSection1 { get; }

    [Description("Second right section activated")]
    private bool RightSection2 { get; }

    [Description("Third right section activated")]
    private bool RightSection3 { get; }

    [Description("Fourth right section activated")]
    private bool RightSection4 { get; }

    [Description("Rigth bar width")]
    public double RigthBarWidth { get; }

    /// <summary>
    /// The low four bits hold the left sections, with section 1 at bit 3 down to section 4 at bit
    /// 0. The high four bits hold the right sections, with section 1 at bit 4 up to section 4 at
    /// bit 7. A null section counts as all sections on, and bits above the eighth are ignored.
    /// </summary>
    public SpraySectionDetector(EnumBelbeVikEvent? eventTag, int? section, double barWidth)
    {
        AllSections = section == null || (section & 0b11111111) == 0b11111111;

        LeftSection1 = section != null && (section & 0b00001000) == 0b00001000;
        LeftSection2 = section != null && (section & 0b00000100) == 0b00000100;
        LeftSection3 = section != null && (section & 0b00000010) == 0b00000010;
        LeftSection4 = section != null && (section & 0b00000001) == 0b00000001;

        RightSection1 = section != null && (section & 0b00010000) == 0b00010000;
        RightSection2 = section != null && (section & 0b00100000) == 0b00100000;
        RightSection3 = section != null && (section & 0b01000000) == 0b01000000;
        RightSection4 = section != null && (section & 0b10000000) == 0b10000000;

        // barWidth is divided by 1000, halved per side, and split into four sections. Example:
        // barWidth 24000 gives 3 per section, and 12 per side when all sections are on.
        var oneSectionSize = (barWidth / 1000) / 2 / numberBarSections;

        if (AllSections)
        {
            LeftBarWidth = oneSectionSize * numberBarSections;
            RigthBarWidth = oneSectionSize * numberBarSections;
            return;
        }

        // A side's width runs from section 1 up to its highest active section, ignoring gaps.
        // Example: section 0b00100010 sets LeftSection3 and RightSection2, which gives 9 left and
        // 6 right for barWidth 24000. Section 0 gives 0 on both sides.
        if (LeftSection4)
        {
            LeftBarWidth = oneSectionSize * 4;
        }
        else if (LeftSection3)
        {
            LeftBarWidth = oneSectionSize * 3;
        }
        else if (LeftSection2)
        {
            LeftBarWidth = oneSectionSize * 2;
        }
        else if (LeftSection1)
        {
            LeftBarWidth = oneSectionSize;
        }
        else
        {
            LeftBarWidth = 0;
        }

        if (RightSection4)
        {
            RigthBarWidth = oneSectionSize * 4;
        }
        else if (RightSection3)
        {
            RigthBarWidth = oneSectionSize * 3;
        }
        else if (RightSection2)
        {
            RigthBarWidth = oneSectionSize * 2;
        }
        else if (RightSection1)
        {
            RigthBarWidth = oneSectionSize;
        }
        else
        {
            RigthBarWidth = 0;
        }
    }
}
