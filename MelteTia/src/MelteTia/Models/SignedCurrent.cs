/*
 * Pairs a reading with a kind tag and an optional ModbusUnit, and renders it as signed text. The
 * formatters choose the prefix by kind: a tilde for ACA, otherwise a plus only for non-negative
 * values. The parameterless constructor marks an empty reading by setting Sign and Current to NaN.
 */
using System;
using static MelteTia.Models.TerminalCore;

namespace MelteTia.Models
{
    public class SignedCurrent
    {
        public enum Sign_t
        {
            /// <summary>
            /// NaN is the kind the parameterless constructor sets; like DCA, BUF and VDD, it falls
            /// to the default three-decimal branch.
            /// </summary>
            NaN,
            ACA,
            DCA,
            TEMP,
            BUF,
            VDD
        }
        public ModbusUnit ModbusUnit { get; set; }
        public Sign_t Sign { get; set; }
        /// <summary>
        /// Current holds the reading as given; no rounding happens until ToString.
        /// </summary>
        public Double Current { get; set; }

        public SignedCurrent(ModbusUnit unit, Sign_t sign, Double current)
        {
            Sign = sign;
            Current = current;
            this.ModbusUnit = unit;
        }

        /// <summary>
        /// ModbusUnit stays null here.
        /// </summary>
        public SignedCurrent(Sign_t sign, Double current)
        {
            Sign = sign;
            Current = current;
        }

        public SignedCurrent()
        {
            Sign = Sign_t.NaN;
            Current = Double.NaN;
        }
        /// <summary>
        /// 數值固定為小數點後3位數(溫度為1位數)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // AC gets "~" and no sign: 1.5 → "~1.500". DC 1.5 → "+1.500", -1.5 → "-1.500". TEMP
            // 23.46 → "+23.5". NaN fails ">= 0", so it gets no "+".
            switch (Sign)
            {
                case Sign_t.ACA:
                    return "~" + Current.ToString("F3");
                case Sign_t.TEMP:
                    return ((Current >= 0) ? ("+" + Current.ToString("F1")) : (Current.ToString("F1")));
                default:
                    return ((Current >= 0) ? ("+" + Current.ToString("F3")) : (Current.ToString("F3")));
            }
        }

        /// <summary>
        /// TEMP gets no special case; the caller's format sets the digits.
        /// </summary>
        public string ToString(string format)
        {
            if (this.Sign == Sign_t.ACA)
            {
                return "~" + Current.ToString(format);
            }
            else
            {
                // The format string only shapes the digits, so a format that adds its own sign
                // still gets the '+' prefix for non-negative values.
                return ((Current >= 0) ? ("+" + Current.ToString(format)) : (Current.ToString(format)));
            }
        }

    }
}
