/*
 * One gamertag's score in a high-score list; a lower score is better. An entry remembers whether
 * it may be sent to other consoles and whether it was recorded on this console or received from
 * another.
 */
using System.IO;

namespace Cars
{
    public class TopScoreEntry
    {
        public string Gamertag;
        public int Score;
        /// <summary>
        /// The 1-based place given to this entry when a page was last filled with it.
        /// </summary>
        public int RankAtLastPageFill;
        internal bool share;
        internal bool local;

        public TopScoreEntry(string gamertag, int score, bool share)
        {
            Gamertag = gamertag;
            Score = score;
            this.share = share;
            local = true;
        }

        public TopScoreEntry(BinaryReader reader)
        {
            Gamertag = reader.ReadString();
            Score = reader.ReadInt32();
            share = reader.ReadBoolean();
            local = reader.ReadBoolean();
        }

        public void save(BinaryWriter writer)
        {
            writer.Write(Gamertag);
            writer.Write(Score);
            writer.Write(share);
            writer.Write(local);
        }
    }
}
