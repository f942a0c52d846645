namespace BariBariFutsal
{
    /// <summary>
    /// One league run: the three stage tables and where the player's team stands.
    /// </summary>
    public class GameData
    {
        public int Mode;
        public int Leaglevel;
        public int GoupNo;
        public int teamNo;
        public int GameCnt;
        public LeagData[] LeagData;
        public LeagData[] LeagData2;
        public LeagData[] LeagData3;
    }

    /// <summary>
    /// One team's row in a group table, with its three group matches.
    /// </summary>
    public class LeagData
    {
        public int GroupLevel;
        public int Group;
        public string teamname;
        public int teamno;
        public int gamecnt;
        public int leagcnt;
        public int katiten;
        public int win;
        public int lose;
        public int draw;
        public int sa;
        public bool done;
        public int enemy1;
        public int tokuten1;
        public int sitten1;
        public int enemy2;
        public int tokuten2;
        public int sitten2;
        public int enemy3;
        public int tokuten3;
        public int sitten3;
    }

    /// <summary>
    /// The win-streak cup: the player's team, the opponents in order and each match's goals.
    /// </summary>
    public class KatinukiData
    {
        public int teamNo;
        public int GameCnt;
        public int[] Enemy;
        public int[] tokuten;
        public int[] tokuten_enemy;
    }

    public class TeamData
    {
        public int no;
        public string name;
        public string name2;
        public int speed;
        public int stumina;
        public int teqnic;
        public int shoot;
        public int pass;
        public int feint;
        public int card;
        public int type;
        public int tkkle;
        public int keep;
        public int rand;
        public int rahu;
        public int tokuten;
        public int tokutenbk;
        public int tokutenpk;
    }

    /// <summary>
    /// A player's ratings and, during a match, his place (x, y, z), start (x0..z0), home and
    /// marking points and the goals he plays towards.
    /// </summary>
    public class PlayerData
    {
        public int no;
        public int team;
        public string name;
        public string name2;
        public bool reguler;
        public bool play;
        public int position;
        public int speed;
        public int stumina;
        public int teqnic;
        public int shoot;
        public int pass;
        public int feint;
        public int card;
        public int type;
        public int tkkle;
        public int keep;
        public int rahu;
        public int rand;
        public int star;
        public int hissatu;
        public float x;
        public float y;
        public float z;
        public float x0;
        public float y0;
        public float z0;
        public float xk;
        public float xk2;
        public float xl;
        public float xm;
        public float xr;
        public float ym;
        public float zk;
        public float zk2;
        public float zl;
        public float zm;
        public float zr;
        public float zs;
        public float GoalX;
        public float GoalX2;
        public float MyGoalX;
    }

    /// <summary>
    /// One line of an entry file: up to four numbers and the text after them.
    /// </summary>
    public class ScheduleRecord
    {
        public int First;
        public int Second;
        public int Third;
        public int Fourth;
        public string Text;
    }
}
