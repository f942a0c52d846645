/*
 * Reads a comma-separated text file into ScheduleRecords, each holding up to four integer keys,
 * with -1 for any key a line does not supply, followed by a name. Empty lines, single-line comment
 * lines and block regions between start and end marker lines are skipped. Lookups then match
 * records on exact key tuples: PickRandomSlot returns the Fourth key of a random record whose
 * first three keys match, and FindNameExact returns the name of the first record matching all four
 * keys. The caller fills a list with ParseFile and passes it to each lookup, so the parser keeps
 * no state of its own.
 */
using System;
using BariBariFutsal;
using System.Collections.Generic;
using System.Text;
using System.IO;

class ScheduleParser
{
    public ScheduleParser()
    {
    }

    /// <summary>
    /// Returns true whether or not the file could be read. The list is cleared only after the file
    /// opens, so a failure to open leaves it untouched, while an error partway through keeps the
    /// records read so far.
    /// </summary>
    public bool ParseFile(string path, ref List<ScheduleRecord> records)
    {
        string line = String.Empty;

        bool delimCommentMode = false;
        
        try
        {
            using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding(StringTable.arc(125151394))))
            {
                records.Clear();

                while ((line = sr.ReadLine()) != null)
                {
                    // A line beginning with the start marker turns block mode on; lines are then
                    // skipped until one beginning with the end marker, which is skipped too. A
                    // start marker inside a block leaves block mode on.
                    if (line.IndexOf(StringTable.arc(125168649)) == 0)
                    {
                        delimCommentMode = true;
                        continue;
                    }

                    if (delimCommentMode)
                    {
                        if (line.IndexOf(StringTable.arc(125168640)) == 0)
                        {
                            delimCommentMode = false;
                            continue;
                        }
                        continue;
                    }

                    // Lines beginning with the single-line marker are skipped, and so are empty
                    // lines; a line of only spaces is not empty and gets parsed.
                    if ((line.IndexOf(StringTable.arc(125168671)) == 0) || (line.Length == 0)) { continue; }
                    records.Add(ParseLine(line));
                }
            }
        }
        catch { }

        return true;
    }

    private ScheduleRecord ParseLine(string line)
    {
        int index;
        ScheduleRecord record = new ScheduleRecord();
        record.First = -1;
        record.Second = -1;
        record.Third = -1;
        record.Fourth = -1;

        string[] fields = line.Split(new char[] { ',' });

        for (index = 0; index < 4; index++)
        {
            // The last field is always kept as the name, so only fields before it become numbers.
            // For example, "1,2,x" gives First=1, Second=2, Third=Fourth=-1 and the name "x".
            if (index >= (fields.Length - 1)) { break; }

            if (index == 0) { record.First = Geometry.ParseInt(fields[0]); }
            if (index == 1) { record.Second = Geometry.ParseInt(fields[1]); }
            if (index == 2) { record.Third = Geometry.ParseInt(fields[2]); }
            if (index == 3) { record.Fourth = Geometry.ParseInt(fields[3]); }
        }

        // After the loop, index is the count of numeric fields read, at most 4, so with more than
        // five fields the fifth becomes the name and the rest are dropped: "1,2,3,4,a,b" gives the
        // name "a". A line without commas has all keys at -1 and is its own name.
        record.Text = fields[index];
        return record;
    }

    public int PickSlot(List<ScheduleRecord> records, int first)
    {
        // Matches records whose Second and Third keys are -1, the value left for fields a line did
        // not supply.
        return PickRandomSlot(records, first, -1, -1);
    }

    public int PickRandomSlot(List<ScheduleRecord> records, int first, int second, int third)
    {
        int index;
        List<int> candidates = new List<int>();

        for (index = 0; index < records.Count; index++)
        {
            ScheduleRecord record = records[index];

            // A record qualifies only when its first three keys equal the arguments exactly; its
            // Fourth key becomes a candidate, so a value appears once for each matching record.
            if ((record.First != first) ||
                (record.Second != second) ||
                (record.Third != third))
            {
                continue;
            }

            candidates.Add(record.Fourth);
        }

        // With no match the result is 1.
        if (candidates.Count < 1)
        {
            return 1;
        }

        int pick = Geometry.Random(candidates.Count);
        
        return candidates[pick];
    }

    public String FindName(List<ScheduleRecord> records, int first)
    {
        // Matches only records whose other three keys are all -1.
        return FindNameExact(records, first, -1, -1, -1);
    }

    public String FindNameByStage(List<ScheduleRecord> records, int first, int second)
    {
        return FindNameExact(records, first, second, -1, -1);
    }

    public String FindNameExact(List<ScheduleRecord> records, int first, int second, int third, int fourth)
    {
        int i;

        for (i = 0; i < records.Count; i++)
        {
            ScheduleRecord c = records[i];

            if (c.First != first) { continue; }
            if (c.Second != second) { continue; }
            if (c.Third != third) { continue; }
            if (c.Fourth != fourth) { continue; }

            // The first full match wins; TrimStart with an empty array strips leading white space
            // from the name.
            return c.Text.TrimStart(new char[0]);
        }

        // With no match, an empty string is returned.
        return String.Empty;
    }
}
