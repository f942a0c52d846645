using System.Collections.Generic;
namespace BariBariFutsal
{
    /// <summary>
    /// Team and player commentary from the team voice folder's entry files, read through the
    /// inherited ParseFile like TextKeyBuilder's lists. Each lookup puts the entry text out through
    /// its ref parameter and returns the voice label.
    /// </summary>
    internal sealed class TeamCommentaryLibrary : ScheduleParser
    {
        private List<ScheduleRecord> lineEntries = new List<ScheduleRecord>();
        private List<ScheduleRecord> playerEntries = new List<ScheduleRecord>();
        private List<ScheduleRecord> teamEntries = new List<ScheduleRecord>();
        private List<ScheduleRecord> describeEntries = new List<ScheduleRecord>();
        private string keyPrefix = string.Empty;

        public bool SetKeyPrefix(string prefix)
        {
            this.ParseFile(prefix + "line.txt", ref this.lineEntries);
            this.ParseFile(prefix + "player.txt", ref this.playerEntries);
            this.ParseFile(prefix + "team.txt", ref this.teamEntries);
            this.ParseFile(prefix + "describe.txt", ref this.describeEntries);
            this.keyPrefix = prefix;
            return true;
        }

        /// <summary>
        /// Loads a second set of entry files named after suffix, as TextKeyBuilder.LoadSuffixedKeys does.
        /// </summary>
        public bool LoadSuffixedKeys(string suffix)
        {
            this.ParseFile(this.keyPrefix + "line_" + suffix + ".txt", ref this.lineEntries);
            this.ParseFile(this.keyPrefix + "player_" + suffix + ".txt", ref this.playerEntries);
            this.ParseFile(this.keyPrefix + "team_" + suffix + ".txt", ref this.teamEntries);
            this.ParseFile(this.keyPrefix + "describe_" + suffix + ".txt", ref this.describeEntries);
            return true;
        }

        public string GetLine(int code, int arg1, int arg2, ref string text)
        {
            text = this.FindNameExact(this.lineEntries, code, arg1, arg2, -1);
            return this.BuildLabel("line", code, arg1, arg2);
        }

        public string GetPlayerLine(int no, ref string text)
        {
            text = this.FindName(this.playerEntries, no);
            return this.BuildLabel("player", no, -1, -1);
        }

        public string GetTeamLine(int code, int arg1, int arg2, ref string text)
        {
            text = this.FindNameExact(this.teamEntries, code, arg1, arg2, -1);
            return this.BuildLabel("team", code, arg1, arg2);
        }

        public string DescribeTeam(int teamNo, int arg1, int arg2, ref string text)
        {
            text = this.FindNameExact(this.describeEntries, teamNo, arg1, arg2, -1);
            return this.BuildLabel("describe", teamNo, arg1, arg2);
        }

        /// <summary>
        /// The voice file's name: the kind, then each number that is not -1, joined by "_", then
        /// ".wav"; for example line_3_1.wav.
        /// </summary>
        private string BuildLabel(string kind, int first, int second, int third)
        {
            string label = kind + "_" + first.ToString();
            if (second > -1)
            {
                label += "_" + second.ToString();
            }
            if (third > -1)
            {
                label += "_" + third.ToString();
            }
            return label + ".wav";
        }
    }
}
