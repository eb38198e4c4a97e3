/*
 * Tests of GovernmentFieldValidation's SIN, business number and bank routing number checks. A
 * failed check leaves its reason in ErrorInfo, and a passing SIN check leaves the dashed form in
 * FormattedSin, so each assertion reads state left by the call just before it.
 */
using Sage.Business.Shared.GovernmentFields;
using Xunit;

namespace Sage.Business.Shared.Tests
{
    public class GovernmentFieldValidationTests
    {
        [Fact]
        public void ValidatesAndFormatsSin()
        {
            GovernmentFieldValidation validation = new GovernmentFieldValidation();

            // Spaces and dashes are accepted as separators; the expected check digit 4 matches the
            // Luhn sum of the first eight digits: 1+6+0+3+9+4+5+8 = 36, and 40 − 36 = 4.
            Assert.True(validation.IsValidSin("130 692-544"));
            Assert.Equal("130-692-544", validation.FormattedSin);
            Assert.True(validation.IsValidSin(130692544));
            Assert.Equal("130-692-544", GovernmentFieldValidation.FormatSin(130692544));
            // An eight-digit number is expected to give an empty string, not a zero-padded one.
            Assert.Equal("", GovernmentFieldValidation.FormatSin(12345678));

            Assert.False(validation.IsValidSin(130692545));
            Assert.Equal("Incorrect check digit - the check digit should be 4.", validation.ErrorInfo);
        }

        /// <summary>
        /// Each case is refused on format before any check-digit test: a letter gives the
        /// numbers-only message, while ten digits, separators alone, or eight digits give the
        /// format message.
        /// </summary>
        [Theory]
        [InlineData("130 69A 544", "The Social Insurance Number must only contain numbers.")]
        [InlineData("130 692 5440", "The Social Insurance Number must be in the format 999 999 999.")]
        [InlineData(" - ", "The Social Insurance Number must be in the format 999 999 999.")]
        [InlineData("13069254", "The Social Insurance Number must be in the format 999 999 999.")]
        public void RefusesMalformedSin(string sin, string error)
        {
            GovernmentFieldValidation validation = new GovernmentFieldValidation();

            Assert.False(validation.IsValidSin(sin));
            Assert.Equal(error, validation.ErrorInfo);
        }

        [Fact]
        public void ValidatesBusinessNumber()
        {
            GovernmentFieldValidation validation = new GovernmentFieldValidation();

            // A lower-case "rp" is accepted, while the RT suffix below is refused.
            Assert.True(validation.IsValidBusinessNumber("130692544rp0001"));

            Assert.False(validation.IsValidBusinessNumber("130692544RT0001"));
            Assert.Equal("Invalid Business Number format. The format should be 999999999RP9999", validation.ErrorInfo);
            Assert.False(validation.IsValidBusinessNumber("130692544RP00A1"));
            Assert.Equal("Invalid Business Number format. The format should be 999999999RP9999", validation.ErrorInfo);
            // The nine-digit part is checked like a SIN and gives the same message.
            Assert.False(validation.IsValidBusinessNumber("130692545RP0001"));
            Assert.Equal("Incorrect check digit - the check digit should be 4.", validation.ErrorInfo);
        }

        [Fact]
        public void ValidatesBankRoutingNumber()
        {
            GovernmentFieldValidation validation = new GovernmentFieldValidation();

            Assert.True(validation.IsValidBankRoutingNumber("011000015"));
            // The long and double overloads accept the same number.
            Assert.True(validation.IsValidBankRoutingNumber(121000358L));
            Assert.True(validation.IsValidBankRoutingNumber(121000358d));

            // Traced with weights 3, 7, 1: 3 + 14 + 1 + 0 + 0 + 0 + 9 + 35 = 62, so the last digit
            // must be 8 to reach a multiple of ten.
            Assert.False(validation.IsValidBankRoutingNumber("121000357"));
            Assert.Equal("Incorrect check digit - the check digit should be 8.", validation.ErrorInfo);
            // As a number, the leading zero of 011000015 is lost, leaving eight digits, so the
            // number is refused outright rather than on its check digit.
            Assert.False(validation.IsValidBankRoutingNumber(11000015L));
            Assert.Equal("Invalid Bank Routing Number.", validation.ErrorInfo);
            Assert.False(validation.IsValidBankRoutingNumber("12100035X"));
        }
    }
}
