/*
 * Keeps eight lists of ScheduleRecord, one per CategoryKind, filled through the inherited
 * ParseFile. It turns a category plus one or two numbers into entry text found in that category's
 * list and a label made of a head for the category, the numbers and a fixed ending. SetKeyPrefix
 * loads the base files and stores the prefix that LoadSuffixedKeys adds to every path, so it has
 * to run first for those paths to carry the prefix. Most public methods are thin wrappers that fix
 * the category and pass -1 for "no second number" to DescribeCategoryRangeText, which calls
 * FindCategoryEntries and then BuildDescription.
 */
using System.Collections.Generic;
namespace BariBariFutsal
{
    /// <summary>
    /// Takes ParseFile, FindName and FindNameByStage from ScheduleParser; nothing here changes the
    /// loaded lists after parsing.
    /// </summary>
    internal sealed class TextKeyBuilder : ScheduleParser
    {
        /// <summary>
        /// Each value picks one entry list in GetEntries and one label head in BuildDescription.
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
        /// Starts as Zero. The lookups here take their category as an argument instead of reading
        /// this field.
        /// </summary>
        public BariBariFutsal.TextKeyBuilder.CategoryKind Category;
        /// <summary>
        /// One list per CategoryKind value; GetEntries is the only place that maps a category to
        /// its list.
        /// </summary>
        private List<BariBariFutsal.ScheduleRecord> zeroEntries;
        private List<BariBariFutsal.ScheduleRecord> oneEntries;
        private List<BariBariFutsal.ScheduleRecord> twoEntries;
        private List<BariBariFutsal.ScheduleRecord> threeEntries;
        private List<BariBariFutsal.ScheduleRecord> fourEntries;
        private List<BariBariFutsal.ScheduleRecord> fiveEntries;
        private List<BariBariFutsal.ScheduleRecord> sixEntries;
        private List<BariBariFutsal.ScheduleRecord> sevenEntries;
        /// <summary>
        /// Empty until SetKeyPrefix runs; LoadSuffixedKeys puts it at the front of every path it
        /// builds.
        /// </summary>
        private string keyPrefix = string.Empty;
        /// <summary>
        /// All eight lists are created here, so each ref passed to ParseFile points at an existing
        /// list even before any file has loaded.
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
        /// Each list gets its own path, made of the prefix plus a table string for its category,
        /// and is passed by ref so ParseFile can fill or replace it. The prefix is stored only
        /// after all eight calls. The method returns true in every case, since nothing here checks
        /// the parse result.
        /// </summary>
        public bool SetKeyPrefix(string prefix)
        {
            this.ParseFile(prefix + StringTable.arc(125150822), ref this.zeroEntries);
            this.ParseFile(prefix + StringTable.arc(125150595), ref this.oneEntries);
            this.ParseFile(prefix + StringTable.arc(125150614), ref this.twoEntries);
            this.ParseFile(prefix + StringTable.arc(125150649), ref this.threeEntries);
            this.ParseFile(prefix + StringTable.arc(125150659), ref this.fourEntries);
            this.ParseFile(prefix + StringTable.arc(125150678), ref this.fiveEntries);
            this.ParseFile(prefix + StringTable.arc(125150719), ref this.sixEntries);
            this.ParseFile(prefix + StringTable.arc(125150466), ref this.sevenEntries);
            this.keyPrefix = prefix;
            return true;
        }
        /// <summary>
        /// Each path is keyPrefix, then a part for the category, then suffix, then one ending
        /// shared by all eight. The same ref lists as in SetKeyPrefix are used, so what happens to
        /// entries already loaded depends on ParseFile.
        /// </summary>
        public bool LoadSuffixedKeys(string suffix)
        {
            this.ParseFile(this.keyPrefix + StringTable.arc(125150486) + suffix + StringTable.arc(125150527), ref this.zeroEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150516) + suffix + StringTable.arc(125150527), ref this.oneEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150555) + suffix + StringTable.arc(125150527), ref this.twoEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150570) + suffix + StringTable.arc(125150527), ref this.threeEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150584) + suffix + StringTable.arc(125150527), ref this.fourEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150351) + suffix + StringTable.arc(125150527), ref this.fiveEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150364) + suffix + StringTable.arc(125150527), ref this.sixEntries);
            this.ParseFile(this.keyPrefix + StringTable.arc(125150371) + suffix + StringTable.arc(125150527), ref this.sevenEntries);
            return true;
        }
        /// <summary>
        /// Category Two lookup with no range (-1); the found entry text goes out through text and
        /// the built label is returned.
        /// </summary>
        public string DescribeDefault(int first, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Two, first, -1, ref text);
        }
        /// <summary>
        /// Returns three strings: [0] the found entry text, [1] the built label, [2] the number
        /// first as text. With no range, second is -1, so the label has the single-number form.
        /// </summary>
        public string[] DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first)
        {
            string[] entry = new string[3];
            string text = string.Empty;
            string label = this.DescribeCategoryRangeText(category, first, -1, ref text);
            entry[0] = text;
            entry[1] = label;
            entry[2] = first.ToString();
            return entry;
        }
        /// <summary>
        /// Same layout as DescribeWithSize, but [2] holds the range end second, not first. For
        /// first = 3, second = 7, element 2 is "7".
        /// </summary>
        public string[] DescribeWithRange(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first, int second)
        {
            string[] entry = new string[3];
            string text = string.Empty;
            string label = this.DescribeCategoryRangeText(category, first, second, ref text);
            entry[0] = text;
            entry[1] = label;
            entry[2] = second.ToString();
            return entry;
        }
        /// <summary>
        /// Category One in the three-element form; element 2 is first.
        /// </summary>
        public string[] DescribeAllDefault(int first)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.One, first);
        }
        /// <summary>
        /// Category Two text alone, with no label.
        /// </summary>
        public string GetGuideText(int first)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Two, first);
        }
        /// <summary>
        /// Category Two label alone; the entry text is thrown away.
        /// </summary>
        public string GetGuideVoice(int first)
        {
            string text = string.Empty;
            return this.DescribeDefault(first, ref text);
        }
        /// <summary>
        /// Category One entry text goes out through text, and the single-number label is returned.
        /// </summary>
        public string DescribeCategoryOne(int first, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.One, first, -1, ref text);
        }
        /// <summary>
        /// Category Six with a range; element 2 of the result is second, the upper value.
        /// </summary>
        public string[] DescribeRange(int first, int second)
        {
            return this.DescribeWithRange(BariBariFutsal.TextKeyBuilder.CategoryKind.Six, first, second);
        }
        /// <summary>
        /// Category Six entry text matched on both numbers, with no label built.
        /// </summary>
        public string DescribeRangeCategorySix(int first, int second)
        {
            return this.FindCategoryEntries(BariBariFutsal.TextKeyBuilder.CategoryKind.Six, first, second);
        }
        /// <summary>
        /// Category Six with a range: text goes out and the label carrying both numbers comes back.
        /// </summary>
        public string DescribeRangeWithText(int first, int second, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Six, first, second, ref text);
        }
        /// <summary>
        /// Looks up by first alone through FindName, so no second number plays a part.
        /// </summary>
        public string DescribeCategoryOneFallback(int first)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.One, first);
        }
        /// <summary>
        /// Category Four in the three-element form of text, label and first.
        /// </summary>
        public string[] DescribeCategoryFour(int first)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.Four, first);
        }
        /// <summary>
        /// Category Four text matched on first alone.
        /// </summary>
        public string DescribeCategoryFourFallback(int first)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Four, first);
        }
        /// <summary>
        /// Category Four text goes out and the single-number label comes back.
        /// </summary>
        public string DescribeCategoryFourText(int first, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Four, first, -1, ref text);
        }
        /// <summary>
        /// Category Five in the three-element form of text, label and first.
        /// </summary>
        public string[] DescribeCategoryFive(int first)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, first);
        }
        /// <summary>
        /// Category Five text matched on first alone.
        /// </summary>
        public string DescribeCategoryFiveFallback(int first)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, first);
        }
        /// <summary>
        /// Only the label comes back; the list lookup still runs and its text is dropped.
        /// </summary>
        public string DescribeCategoryFiveSimple(int first)
        {
            string text = string.Empty;
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, first, -1, ref text);
        }
        /// <summary>
        /// Category Five text goes out and the single-number label comes back.
        /// </summary>
        public string DescribeCategoryFiveText(int first, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Five, first, -1, ref text);
        }
        /// <summary>
        /// Category Zero in the three-element form of text, label and first.
        /// </summary>
        public string[] DescribeCategoryZero(int first)
        {
            return this.DescribeWithSize(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, first);
        }
        public string DescribeCategoryZeroText(int first, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, first, -1, ref text);
        }
        /// <summary>
        /// Only the label comes back; the found text is dropped.
        /// </summary>
        public string DescribeCategoryZeroSimple(int first)
        {
            string text = string.Empty;
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, first, -1, ref text);
        }
        /// <summary>
        /// Category Zero text matched on first alone.
        /// </summary>
        public string DescribeCategoryZeroFallback(int first)
        {
            return this.FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind.Zero, first);
        }
        /// <summary>
        /// The only Category Three wrapper, and it always carries a range.
        /// </summary>
        public string DescribeCategoryThreeRange(int first, int second, ref string text)
        {
            return this.DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind.Three, first, second, ref text);
        }
        /// <summary>
        /// Category Seven goes through DescribeCategoryText, which adds the -1.
        /// </summary>
        public string DescribeCategorySevenText(int first, ref string text)
        {
            return this.DescribeCategoryText(BariBariFutsal.TextKeyBuilder.CategoryKind.Seven, first, ref text);
        }
        /// <summary>
        /// Generic single-number form for any category; it passes -1 as second.
        /// </summary>
        public string DescribeCategoryText(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first, ref string text)
        {
            return this.DescribeCategoryRangeText(category, first, -1, ref text);
        }
        /// <summary>
        /// Shared path for all the described lookups: the entry text goes out through the ref
        /// parameter and the label is returned. Both calls get the same first and second.
        /// </summary>
        public string DescribeCategoryRangeText(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first, int second, ref string text)
        {
            // text is overwritten even when the lookup finds nothing; what it then holds depends
            // on FindNameByStage.
            text = this.FindCategoryEntries(category, first, second);
            return this.BuildDescription(category, first, second);
        }
        /// <summary>
        /// Label is a per-category head, then first, then an ending. If second is 0 or more, a
        /// separator and second go in before the ending. Any negative second gives the
        /// single-number form, not just -1. If a value outside the enum is passed, the head stays
        /// empty.
        /// </summary>
        public string BuildDescription(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first, int second)
        {
            string result = string.Empty;
            // Each if is separate, but at most one can match because the enum values differ.
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Zero)
            {
                result = StringTable.arc(125150387);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.One)
            {
                result = StringTable.arc(125150401);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Two)
            {
                result = StringTable.arc(125150429);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Three)
            {
                result = StringTable.arc(125150441);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Four)
            {
                result = StringTable.arc(125150436);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Five)
            {
                result = StringTable.arc(125150448);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Six)
            {
                result = StringTable.arc(125150210);
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Seven)
            {
                result = StringTable.arc(125150238);
            }
            // second = -1 gives head + "5" + ending for first = 5; second = 9 gives head + "5" +
            // separator + "9" + ending.
            if (second < 0)
            {
                return result + first.ToString() + StringTable.arc(125150251);
            }
            return result + first.ToString() + StringTable.arc(125150240) + second.ToString() + StringTable.arc(125150251);
        }
        /// <summary>
        /// Looks up entry text in the category's list by both first and second; how second = -1 is
        /// handled depends on FindNameByStage.
        /// </summary>
        public string FindCategoryEntries(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first, int second)
        {
            return this.FindNameByStage(this.GetEntries(category), first, second);
        }
        /// <summary>
        /// Matches on first alone through FindName, unlike FindCategoryEntries, which also passes
        /// second.
        /// </summary>
        public string FindCategoryFallback(BariBariFutsal.TextKeyBuilder.CategoryKind category, int first)
        {
            return this.FindName(this.GetEntries(category), first);
        }
        /// <summary>
        /// Five has no test of its own: it and any value outside the enum both land on fiveEntries.
        /// BuildDescription instead gives an unknown value an empty head, so text and label can
        /// then come from different categories.
        /// </summary>
        private List<BariBariFutsal.ScheduleRecord> GetEntries(BariBariFutsal.TextKeyBuilder.CategoryKind category)
        {
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Zero)
            {
                return this.zeroEntries;
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.One)
            {
                return this.oneEntries;
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Two)
            {
                return this.twoEntries;
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Three)
            {
                return this.threeEntries;
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Four)
            {
                return this.fourEntries;
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Six)
            {
                return this.sixEntries;
            }
            if (category == BariBariFutsal.TextKeyBuilder.CategoryKind.Seven)
            {
                return this.sevenEntries;
            }
            return this.fiveEntries;
        }
    }
}
