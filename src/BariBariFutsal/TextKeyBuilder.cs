using System.Collections.Generic;
namespace BariBariFutsal
{
    /// <summary>
    /// Holds eight per-category lists of ScheduleRecord, filled through the inherited ParseFile,
    /// and builds a label string from a category and one or two numbers.
    /// </summary>
    internal sealed class TextKeyBuilder : ScheduleParser
    {
        /// <summary>
        /// Selects which of the eight entry lists a lookup reads; the values map one-to-one onto
        /// the list fields below.
        /// </summary>
        public enum CategoryKind
        {
            Zero,
            One,
            Two,
            Three,
            Four,
            Five,
            Six,
            Seven
        }
        /// <summary>
        /// Public and set to Zero in the constructor; no method in this class reads it, since every
        /// lookup takes the category as an argument.
        /// </summary>
        public BariBariFutsal.TextKeyBuilder.CategoryKind Category;
        private List<BariBariFutsal.ScheduleRecord> zeroEntries;
        private List<BariBariFutsal.ScheduleRecord> oneEntries;
        private List<BariBariFutsal.ScheduleRecord> twoEntries;
        private List<BariBariFutsal.ScheduleRecord> threeEntries;
        private List<BariBariFutsal.ScheduleRecord> fourEntries;
        private List<BariBariFutsal.ScheduleRecord> fiveEntries;
        private List<BariBariFutsal.ScheduleRecord> sixEntries;
        private List<BariBariFutsal.ScheduleRecord> sevenEntries;
        private string keyPrefix = string.Empty;
        /// <summary>
        /// All eight lists start empty, so lookups before SetKeyPrefix run against empty lists
        /// rather than null.
        /// </summary>
        public TextKeyBuilder()
        {
            this.zeroEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.oneEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.twoEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.threeEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.fourEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.fiveEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.sixEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.sevenEntries = new List<BariBariFutsal.ScheduleRecord>();
            this.Category = BariBariFutsal.TextKeyBuilder.CategoryKind.Zero;
        }
        /// <summary>
        /// Parses one file per category, each named as the given prefix plus a fixed per-category
        /// suffix, then remembers the prefix for LoadSuffixedKeys. Always returns true; the result
        /// of ParseFile is not checked.
        /// </summary>
        public bool SetKeyPrefix(string x)
        {
            this.ParseFile(x + StringTable.arc(125150822), ref this.zeroEntries);
            this.ParseFile(x + StringTable.arc(125150595), ref this.oneEntries);
            this.ParseFile(x + StringTable.arc(125150614), ref this.twoEntries);
            this.ParseFile(x + StringTable.arc(125150649), ref this.threeEntries);
            this.ParseFile(x + StringTable.arc(125150659), ref this.fourEntries);
            this.ParseFile(x + StringTable.arc(125150678), ref this.fiveEntries);
            this.ParseFile(x + StringTable.arc(125150719), ref this.sixEntries);
            this.ParseFile(x + StringTable.arc(125150466), ref this.sevenEntries);
            // Stored only after all eight parses, so LoadSuffixedKeys must be called after
            // SetKeyPrefix or it builds paths from an empty prefix.
            this.keyPrefix = x;
            return true;
        }
        /// <summary>
        /// Parses a second file into each category list, named as stored prefix, a per-category
        /// part, the given text and a shared ending. The lists are passed by ref, so whether these
        /// records add to or replace the earlier ones depends on ParseFile. Always returns true.
        /// </summary>
        public bool LoadSuffixedKeys(string x)
        {
            this.ParseFile(this.keyPrefix + StringTable.arc(125150486) + x + StringTable.arc(125150527), ref this.zeroEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150516) + x + StringTable.arc(125150527), ref this.oneEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150555) + x + StringTable.arc(125150527), ref this.twoEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150570) + x + StringTable.arc(125150527), ref this.threeEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150584) + x + StringTable.arc(125150527), ref this.fourEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150351) + x + StringTable.arc(125150527), ref this.fiveEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150364) + x + StringTable.arc(125150527), ref this.sixEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150371) + x + StringTable.arc(125150527), ref this.sevenEntries);
            return true;
        }
        /// <summary>
        /// Category Two lookup with no range (-1); the found entry text goes out through y and the
        /// built label is returned.
        /// </summary>
        public string DescribeDefault(int x, ref string y)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Two, x, -1, ref y);
        }
        /// <summary>
        /// Returns three strings: [0] the found entry text, [1] the built label, [2] the number y
        /// as text. With no range, z is -1, so the label has the single-number form.
        /// </summary>
        public string[] DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y)
        {
            string[] array = new string[3];
            string text = string.Empty;
            string text2 = this.DescribeCategoryRangeText(x, y, -1, ref text);
            array[0] = text;
            array[1] = text2;
            array[2] = y.ToString();
            return array;
        }
        /// <summary>
        /// Same layout as DescribeWithSize, but [2] holds the range end z, not y. For y = 3, z = 7,
        /// element 2 is "7".
        /// </summary>
        public string[] DescribeWithRange(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y, int z)
        {
            string[] array = new string[3];
            string text = string.Empty;
            string text2 = this.DescribeCategoryRangeText(x, y, z, ref text);
            array[0] = text;
            array[1] = text2;
            array[2] = z.ToString();
            return array;
        }
        public string[] DescribeAllDefault(int x)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.One, x);
        }
        /// <summary>
        /// Category Two text alone, with no label.
        /// </summary>
        public string GetGuideText(int x)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Two, x);
        }
        /// <summary>
        /// Category Two label alone; the entry text is thrown away.
        /// </summary>
        public string GetGuideVoice(int x)
        {
            string text = string.Empty;
            return this.DescribeDefault(x, ref text);
        }
        public string DescribeCategoryOne(int x, ref string y)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.One, x, -1, ref y);
        }
        /// <summary>
        /// Category Six with a range; element 2 of the result is y, the upper value.
        /// </summary>
        public string[] DescribeRange(int x, int y)
        {
            return this.DescribeWithRange(BariBariFutsal.TextKeyBuilder.CategoryKind.Six, x, y);
        }
        /// <summary>
        /// Returns only the stage-based entry text for category Six, with no label.
        /// </summary>
        public string DescribeRangeCategorySix(int x, int y)
        {
            return this.FindCategoryEntries(BariBariFutsal.TextKeyBuilder.CategoryKind.Six, x, y);
        }
        public string DescribeRangeWithText(int x, int y, ref string z)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Six, x, y, ref z);
        }
        /// <summary>
        /// Uses FindName, which takes no second number, unlike the stage-based FindNameByStage used
        /// by the other lookups.
        /// </summary>
        public string DescribeCategoryOneFallback(int x)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.One, x);
        }
        public string[] DescribeCategoryFour(int x)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.Four, x);
        }
        public string DescribeCategoryFourFallback(int x)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Four, x);
        }
        public string DescribeCategoryFourText(int x, ref string y)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Four, x, -1, ref y);
        }
        public string[] DescribeCategoryFive(int x)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, x);
        }
        public string DescribeCategoryFiveFallback(int x)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, x);
        }
        /// <summary>
        /// The entry text is thrown away; only the built label is returned.
        /// </summary>
        public string DescribeCategoryFiveSimple(int x)
        {
            string text = string.Empty;
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, x, -1, ref text);
        }
        public string DescribeCategoryFiveText(int x, ref string y)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, x, -1, ref y);
        }
        public string[] DescribeCategoryZero(int x)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, x);
        }
        public string DescribeCategoryZeroText(int x, ref string y)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, x, -1, ref y);
        }
        /// <summary>
        /// Like DescribeCategoryFiveSimple: only the label comes back.
        /// </summary>
        public string DescribeCategoryZeroSimple(int x)
        {
            string text = string.Empty;
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, x, -1, ref text);
        }
        public string DescribeCategoryZeroFallback(int x)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, x);
        }
        public string DescribeCategoryThreeRange(int x, int y, ref string z)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Three, x, y, ref z);
        }
        public string DescribeCategorySevenText(int x, ref string y)
        {
            return this.DescribeCategoryText(BariBariFutsal.TextKeyBuilder.CategoryKind.Seven, x, ref y);
        }
        /// <summary>
        /// General single-number form; passes -1 so BuildDescription uses the form without a range.
        /// </summary>
        public string DescribeCategoryText(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y, ref string z)
        {
            return this.DescribeCategoryRangeText(x, y, -1, ref z);
        }
        /// <summary>
        /// Shared path for all the described lookups: the entry text goes out through the ref
        /// parameter and the label is returned. Both calls get the same y and z.
        /// </summary>
        public string DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y, int z, ref string text)
        {
            // The ref parameter is overwritten here whatever the caller put in it.
            text = this.FindCategoryEntries(x, y, z);
            return this.BuildDescription(x, y, z);
        }
        /// <summary>
        /// Label is a per-category head, then y, then an ending. If z is 0 or more, a separator and
        /// z go in before the ending. Any negative z gives the single-number form, not just -1. If
        /// a value outside the enum is passed, the head stays empty.
        /// </summary>
        public string BuildDescription(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y, int z)
        {
            string result = string.Empty;
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Zero)
            {
                result = StringTable.arc(125150387);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.One)
            {
                result = StringTable.arc(125150401);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Two)
            {
                result = StringTable.arc(125150429);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Three)
            {
                result = StringTable.arc(125150441);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Four)
            {
                result = StringTable.arc(125150436);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Five)
            {
                result = StringTable.arc(125150448);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Six)
            {
                result = StringTable.arc(125150210);
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Seven)
            {
                result = StringTable.arc(125150238);
            }
            // z = -1 gives head + "5" + ending for y = 5; z = 9 gives head + "5" + separator + "9"
            // + ending.
            if (z < 0)
            {
                return result + y.ToString() + StringTable.arc(125150251);
            }
            return result + y.ToString() + StringTable.arc(125150240) + z.ToString() + StringTable.arc(125150251);
        }
        /// <summary>
        /// Looks up entry text in the category's list by both y and z; how z = -1 is handled
        /// depends on FindNameByStage.
        /// </summary>
        public string FindCategoryEntries(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y, int z)
        {
            return this.FindNameByStage(this.GetEntries(x), y, z);
        }
        public string FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind x, int y)
        {
            return this.FindName(this.GetEntries(x), y);
        }
        /// <summary>
        /// Any value not matched here, including one cast from outside the enum, falls through to
        /// the Five list, so a lookup never gets a null list.
        /// </summary>
        private List<BariBariFutsal.ScheduleRecord> GetEntries(BariBariFutsal.TextKeyBuilder.CategoryKind x)
        {
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Zero)
            {
                return this.zeroEntries;
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.One)
            {
                return this.oneEntries;
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Two)
            {
                return this.twoEntries;
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Three)
            {
                return this.threeEntries;
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Four)
            {
                return this.fourEntries;
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Six)
            {
                return this.sixEntries;
            }
            if (x == BariBariFutsal.TextKeyBuilder.CategoryKind.Seven)
            {
                return this.sevenEntries;
            }
            return this.fiveEntries;
        }
    }
}
