using System;

namespace AmountInWords
{
    /// <summary>
    /// Spells numbers in English words in the Indian system (Thousand, Lakh, Crore): amounts for
    /// fee cards, receipts, vouchers and the day book, and years and digits for dates in words.
    /// </summary>
    public class AmountInWords
    {
        private static readonly string[] Units = { "", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine",
            "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        /// <summary>
        /// An amount in rupees and paise, as printed after "Rupees in words": 1250.50 gives
        /// "One Thousand Two Hundred Fifty and Fifty Paise Only". A negative amount is spelled as its size.
        /// </summary>
        public string ConvertIntoWords(decimal amount)
        {
            amount = Math.Round(Math.Abs(amount), 2);
            decimal rupees = decimal.Truncate(amount);
            int paise = (int)((amount - rupees) * 100);
            string words = rupees == 0 ? "Zero" : NumToWord(rupees);
            if (paise > 0)
                words += " and " + NumToWord(paise) + " Paise";
            return words + " Only";
        }

        /// <summary>
        /// The whole part of a number in words, empty for zero: 2024 gives "Two Thousand Twenty Four".
        /// </summary>
        public string NumToWord(decimal number)
        {
            long n = (long)decimal.Truncate(Math.Abs(number));
            string words = "";
            if (n >= 10000000)
            {
                words = Join(words, NumToWord(n / 10000000) + " Crore");
                n %= 10000000;
            }
            if (n >= 100000)
            {
                words = Join(words, BelowHundred(n / 100000) + " Lakh");
                n %= 100000;
            }
            if (n >= 1000)
            {
                words = Join(words, BelowHundred(n / 1000) + " Thousand");
                n %= 1000;
            }
            if (n >= 100)
            {
                words = Join(words, Units[n / 100] + " Hundred");
                n %= 100;
            }
            return Join(words, BelowHundred(n));
        }

        private static string BelowHundred(long n)
        {
            return n < 20 ? Units[n] : Join(Tens[n / 10], Units[n % 10]);
        }

        private static string Join(string left, string right)
        {
            return left.Length == 0 ? right : right.Length == 0 ? left : left + " " + right;
        }
    }
}
