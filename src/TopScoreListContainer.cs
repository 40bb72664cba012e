/*
 * Holds the high-score lists, each ordered best (lowest) score first with one entry per gamertag
 * and at most maxEntriesPerList entries. The full list holds every entry; the filtered list is the
 * part of it recorded on this console. Pages are filled from either, and the container saves to
 * and reads from the high-score file. As an IOnlineSyncTarget it sends its shareable entries and
 * merges those received from other consoles into the full list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Cars
{
    public class TopScoreListContainer : IOnlineSyncTarget
    {
        /// <summary>
        /// Frames G waits, outside a level, before saving entries received in an exchange.
        /// </summary>
        const int SAVE_DELAY = 60;

        private List<TopScoreEntry>[] lists;
        private int maxEntriesPerList;
        private List<int> sendingLists = new List<int>();
        private List<TopScoreEntry> sendingEntries = new List<TopScoreEntry>();
        private int sendingIndex;
        private bool receivedChanges;

        public TopScoreListContainer(int listCount, int maxEntriesPerList)
        {
            this.maxEntriesPerList = maxEntriesPerList;
            lists = new List<TopScoreEntry>[listCount];
            for (int i = 0; i < listCount; i++)
            {
                lists[i] = new List<TopScoreEntry>();
            }
        }

        public TopScoreListContainer(BinaryReader reader)
            : this(reader.ReadInt32(), reader.ReadInt32())
        {
            foreach (List<TopScoreEntry> list in lists)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(new TopScoreEntry(reader));
                }
            }
        }

        public void save(BinaryWriter writer)
        {
            writer.Write(lists.Length);
            writer.Write(maxEntriesPerList);
            foreach (List<TopScoreEntry> list in lists)
            {
                writer.Write(list.Count);
                foreach (TopScoreEntry entry in list)
                {
                    entry.save(writer);
                }
            }
        }

        /// <summary>
        /// Puts the entry in its place, replacing the gamertag's entry only when the new score is
        /// lower, and drops the worst entry past the cap. Returns whether the list changed.
        /// </summary>
        private bool merge(List<TopScoreEntry> list, TopScoreEntry entry)
        {
            int old = list.FindIndex(e => e.Gamertag == entry.Gamertag);
            if (old >= 0)
            {
                if (list[old].Score <= entry.Score)
                {
                    return false;
                }
                list.RemoveAt(old);
            }

            int place = 0;
            while (place < list.Count && list[place].Score <= entry.Score)
            {
                place++;
            }
            if (place >= maxEntriesPerList)
            {
                return false;
            }

            list.Insert(place, entry);
            if (list.Count > maxEntriesPerList)
            {
                list.RemoveAt(list.Count - 1);
            }
            return true;
        }

        public void addEntry(int list, TopScoreEntry entry, OnlineDataSyncManager manager)
        {
            if (merge(lists[list], entry) && entry.share && manager != null)
            {
                manager.shareAgain();
            }
        }

        private List<TopScoreEntry> filteredList(int list)
        {
            return lists[list].FindAll(e => e.local);
        }

        /// <summary>
        /// Fills page with entries pageNumber * page.Length onwards, giving each its rank; places
        /// past the end are null.
        /// </summary>
        private void fillPage(List<TopScoreEntry> entries, int pageNumber, TopScoreEntry[] page)
        {
            for (int i = 0; i < page.Length; i++)
            {
                int index = pageNumber * page.Length + i;
                page[i] = null;
                if (index < entries.Count)
                {
                    page[i] = entries[index];
                    page[i].RankAtLastPageFill = index + 1;
                }
            }
        }

        /// <summary>
        /// Fills the page that holds the gamertag and returns its number; throws when the gamertag
        /// has no entry.
        /// </summary>
        private int fillPageThatContainsGamertag(List<TopScoreEntry> entries, TopScoreEntry[] page, string gamertag)
        {
            int index = entries.FindIndex(e => e.Gamertag == gamertag);
            if (index < 0)
            {
                throw new ArgumentException("No high-score entry for " + gamertag);
            }
            int pageNumber = index / page.Length;
            fillPage(entries, pageNumber, page);
            return pageNumber;
        }

        public void fillPageFromFullList(int list, int pageNumber, TopScoreEntry[] page)
        {
            fillPage(lists[list], pageNumber, page);
        }

        public void fillPageFromFilteredList(int list, int pageNumber, TopScoreEntry[] page, SignedInGamer gamer)
        {
            fillPage(filteredList(list), pageNumber, page);
        }

        public int fillPageThatContainsGamertagFromFullList(int list, TopScoreEntry[] page, string gamertag)
        {
            return fillPageThatContainsGamertag(lists[list], page, gamertag);
        }

        public int fillPageThatContainsGamertagFromFilteredList(int list, TopScoreEntry[] page, SignedInGamer gamer)
        {
            return fillPageThatContainsGamertag(filteredList(list), page, gamer.Gamertag);
        }

        public bool containsEntryForGamertag(int list, string gamertag)
        {
            return lists[list].Exists(e => e.Gamertag == gamertag);
        }

        public int getFullListSize(int list)
        {
            return lists[list].Count;
        }

        public void startSynchronization()
        {
            receivedChanges = false;
        }

        public void endSynchronization()
        {
            // Received entries are saved by G once the player is out of a level.
            if (receivedChanges && G.TheGame != null)
            {
                G.TheGame.HighscoreSaveTimer = SAVE_DELAY;
            }
        }

        public void prepareForSending()
        {
            sendingLists.Clear();
            sendingEntries.Clear();
            sendingIndex = 0;
            for (int i = 0; i < lists.Length; i++)
            {
                foreach (TopScoreEntry entry in lists[i])
                {
                    if (entry.share)
                    {
                        sendingLists.Add(i);
                        sendingEntries.Add(entry);
                    }
                }
            }
        }

        public bool writeTransferRecord(PacketWriter writer)
        {
            if (sendingIndex >= sendingEntries.Count)
            {
                return false;
            }
            writer.Write(sendingLists[sendingIndex]);
            writer.Write(sendingEntries[sendingIndex].Gamertag);
            writer.Write(sendingEntries[sendingIndex].Score);
            sendingIndex++;
            return true;
        }

        public bool readTransferRecord(PacketReader reader)
        {
            int list = reader.ReadInt32();
            TopScoreEntry entry = new TopScoreEntry(reader.ReadString(), reader.ReadInt32(), true);
            entry.local = false;
            if (list < 0 || list >= lists.Length || !merge(lists[list], entry))
            {
                return false;
            }
            receivedChanges = true;
            return true;
        }
    }
}
