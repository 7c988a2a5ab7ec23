/*
 * Tests General's string, date and day/month helpers and the AmountInWords speller as plain method
 * calls, with no database or site involved.
 */
using System.Collections.Generic;
using Xunit;

namespace CAP.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void DesStringsRoundTripAndWrongKeyGivesNothing()
        {
            // This two-argument overload takes an explicit key. Decrypting with a different key
            // must not give back the text.
            string secret = General.EncryptFromBase64String("Data Source=127.0.0.1", "KEY_HERE");
            Assert.NotEqual("Data Source=127.0.0.1", secret);
            Assert.Equal("Data Source=127.0.0.1", General.DecryptFromBase64String(secret, "KEY_HERE"));
            Assert.NotEqual("Data Source=127.0.0.1", General.DecryptFromBase64String(secret, "OTHERKEY"));

            // The one-argument overloads round-trip with no key given.
            string fixedKey = General.EncryptFromBase64String("rollno=08A91A0501");
            Assert.Equal("rollno=08A91A0501", General.DecryptFromBase64String(fixedKey));
            // Input that is not Base64 decrypts to "" rather than throwing.
            Assert.Equal("", General.DecryptFromBase64String("not base64!"));
        }

        [Fact]
        public void EncryptionWithAKeyOfWrongLengthReportsTheError()
        {
            // A key of the wrong length comes back as error text that mentions the key, not as an
            // exception.
            Assert.Contains("key", General.EncryptFromBase64String("text", "short").ToLower());
        }
    }

    public class DateHelperTests
    {
        /// <summary>
        /// The input is read day first whatever the separator, so "5/3/2024" is 5 March. A time
        /// after the date is dropped, and a lone year gives "".
        /// </summary>
        [Theory]
        [InlineData("05-03-2024", "05-Mar-2024")]
        [InlineData("5/3/2024", "05-Mar-2024")]
        [InlineData("31.12.2023 10:00", "31-Dec-2023")]
        [InlineData("2024", "")]
        public void DateConversionWritesDayMonthNameYear(string given, string expected)
        {
            Assert.Equal(expected, General.DateConversion(given));
        }

        [Fact]
        public void DatesInWordsSpellTheDayOrdinalAndTheYear()
        {
            // With true the day is spelled as an ordinal word. Without it the day stays digits,
            // followed by a space and a suffix.
            Assert.Equal("Third July One Thousand Nine Hundred Eighty Eight", General.DateInWords("03/07/1988", true));
            Assert.Equal("22 nd March Two Thousand Twenty Four", General.DateInWords("22/03/2024"));
            Assert.Equal("11 th May Two Thousand Five", General.DateInWords("11/05/2005"));
            // The double space and the trailing space are part of the expected output.
            Assert.Equal("Zero Five  - March - Two Zero Two Four ", General.ConvertDateToWords("05/03/2024"));
        }

        [Fact]
        public void DayAndMonthLists()
        {
            // Days are numbered from Mon = 1 to Sat = 6, and 7 gives "".
            Assert.Equal("Mon", General.GetDay(1));
            Assert.Equal("Sat", General.GetDay(6));
            Assert.Equal("", General.GetDay(7));
            List<string> months = General.MonthsList();
            // The list holds a "Select" placeholder followed by the twelve months.
            Assert.Equal(13, months.Count);
            Assert.Equal("Select", months[0]);
            Assert.Equal("Dec", months[12]);
        }
    }

    public class AmountInWordsTests
    {
        /// <summary>
        /// Amounts use Indian grouping: 2545000 is 25 lakh and 45 thousand, and 120000000 is 12
        /// crore. Paise are spelled after "and".
        /// </summary>
        [Theory]
        [InlineData(0, "Zero Only")]
        [InlineData(15, "Fifteen Only")]
        [InlineData(1250.50, "One Thousand Two Hundred Fifty and Fifty Paise Only")]
        [InlineData(2545000, "Twenty Five Lakh Forty Five Thousand Only")]
        [InlineData(120000000, "Twelve Crore Only")]
        public void AmountsAreSpelledInRupeesAndPaise(double amount, string expected)
        {
            // The data are doubles because decimal cannot be an attribute argument, so each is
            // cast here.
            Assert.Equal(expected, new AmountInWords.AmountInWords().ConvertIntoWords((decimal)amount));
        }

        [Fact]
        public void NumbersAreSpelledWithoutZero()
        {
            var words = new AmountInWords.AmountInWords();
            Assert.Equal("Two Thousand Twenty Four", words.NumToWord(2024));
            Assert.Equal("Seven", words.NumToWord(7));
            // NumToWord gives "" for zero, while ConvertIntoWords gives "Zero Only".
            Assert.Equal("", words.NumToWord(0));
        }
    }
}
