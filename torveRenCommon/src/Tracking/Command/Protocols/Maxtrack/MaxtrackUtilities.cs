/*
 * Identifies a tracker model from the first three digits of its serial number: 130, 132, 160 and
 * 162 map to MXT130, MXT132, MXT160 and MXT162. The string overload converts to long and delegates
 * to the numeric one. Both overloads log any exception and return NONE rather than throwing.
 */
using System;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;

namespace _torveRen.Common.Tracking.Command.Protocols.Maxtrack
{
    public class MaxtrackUtilities
    {
        /// <summary>
        /// Obtém o produto maxtrack através do número de serial do equipamento.
        /// </summary>
        public static EnumProductIdMaxtrack GetMaxtrackProduct(long serialNumber)
        {
            try
            {
                // A serial with fewer than three digits throws on indexing, and that exception is
                // caught and logged. A negative value starts with '-' and matches nothing. For
                // example, 1621234 gives MXT162.
                var chars = serialNumber.ToString().ToCharArray();
                if (chars[0].Equals('1') && chars[1].Equals('3') && chars[2].Equals('0'))
                    return EnumProductIdMaxtrack.MXT130;
                if (chars[0].Equals('1') && chars[1].Equals('3') && chars[2].Equals('2'))
                    return EnumProductIdMaxtrack.MXT132;
                if (chars[0].Equals('1') && chars[1].Equals('6') && chars[2].Equals('0'))
                    return EnumProductIdMaxtrack.MXT160;
                if (chars[0].Equals('1') && chars[1].Equals('6') && chars[2].Equals('2'))
                    return EnumProductIdMaxtrack.MXT162;
            }
            catch (Exception exception)
            {
                Logger.CaptureException(exception, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            }
            return EnumProductIdMaxtrack.NONE;
        }

        /// <summary>
        /// Obtém o produto maxtrack através do número de serial do equipamento.
        /// </summary>
        public static EnumProductIdMaxtrack GetMaxtrackProduct(string serialNumber)
        {
            try
            {
                // Non-numeric or out-of-range text throws during conversion and is logged before
                // NONE is returned.
                return GetMaxtrackProduct(Convert.ToInt64(serialNumber));
            }
            catch (Exception exception)
            {
                Logger.CaptureException(exception, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
            }
            return EnumProductIdMaxtrack.NONE;
        }
    }
}
