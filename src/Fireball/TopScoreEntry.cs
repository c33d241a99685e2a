namespace Fireball
{
    public class TopScoreEntry
    {
        public string Gamertag;
        public long Score;
        public int Combo;
        public int RankAtLastPageFill; // 1-based, in the list the last page fill read

        /// <summary>
        /// RankAtLastPageFill stays 0 until a page fill sets it.
        /// </summary>
        public TopScoreEntry(string gamertag, long score, int combo)
        {
            Gamertag = gamertag;
            Score = score;
            Combo = combo;
        }
    }
}
