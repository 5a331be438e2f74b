/*
 * Checks SignedCurrent.ToString: AC values get a '~' prefix, while DC and temperature values get
 * '+' or '-'. Currents show three decimals and temperatures one, unless a format string is passed.
 */
using System.Globalization;
using MelteTia.Models;
using Xunit;

namespace MelteTia.Tests.MelteTia
{
    public class SignedCurrentTests
    {
        [Fact]
        public void TextShowsTheKindAndSign()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Invariant culture fixes the decimal separator to '.'. The finally block restores the
            // caller's culture so other tests are not affected.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("~1.500", new SignedCurrent(SignedCurrent.Sign_t.ACA, 1.5).ToString());
                Assert.Equal("+1.500", new SignedCurrent(SignedCurrent.Sign_t.DCA, 1.5).ToString());
                Assert.Equal("-1.500", new SignedCurrent(SignedCurrent.Sign_t.DCA, -1.5).ToString());
                Assert.Equal("+23.5", new SignedCurrent(SignedCurrent.Sign_t.TEMP, 23.46).ToString());
                Assert.Equal("~0.25", new SignedCurrent(SignedCurrent.Sign_t.ACA, 0.25).ToString("F2"));
                Assert.Equal("+23.46", new SignedCurrent(SignedCurrent.Sign_t.TEMP, 23.46).ToString("F2"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
