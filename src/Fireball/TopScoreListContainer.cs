/*
 * Keeps the top score lists and acts as the sync target for OnlineDataSyncManager. Local scores
 * enter through addEntry, which also queues them on the sync writer while a session is open.
 * Scores from other consoles arrive through readTransferRecord and go through the same AddEntryRaw
 * merge. For sending, prepareForSending rewinds a cursor and writeTransferRecord emits one entry
 * per call until every list has been walked. The page methods copy a window of a list, or of its
 * friends-only subset, into the caller's array and stamp each entry with its 1-based rank.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Fireball
{
    // One score list per scoreboard, best first, at most one entry per gamertag.
    // The save thread reads the lists while the sync manager merges into them, hence the locks.
    public class TopScoreListContainer : IOnlineSyncTarget
    {
        private List<TopScoreEntry>[] lists;
        private int list_size;
        /// <summary>
        /// send_list is the list being walked and send_index is the next entry within it.
        /// </summary>
        private int send_list, send_index; // next transfer record
        private BrivoLor game;

        public TopScoreListContainer(int list_count, int list_size, BrivoLor game)
        {
            this.game = game;
            lists = new List<TopScoreEntry>[list_count];
            for (int i = 0; i < list_count; i++)
            {
                lists[i] = new List<TopScoreEntry>();
            }
            this.list_size = list_size;
        }

        // A new score of this console also goes out at the sync manager's next exchange.
        public void addEntry(int list, TopScoreEntry entry, OnlineDataSyncManager sync_manager)
        {
            // An entry is written only if it changed the list and a session exists. It is appended
            // to the shared writer, which the sync manager's Update sends.
            if (AddEntryRaw(list, entry) && sync_manager.session != null)
            {
                writeRecord(sync_manager.writer, list, entry);
            }
        }

        // Keeps the entry only if it beats that gamertag's entry and fits in the list.
        public bool AddEntryRaw(int list, TopScoreEntry entry)
        {
            // Every list access in this class locks on the lists array itself.
            lock (lists)
            {
                List<TopScoreEntry> l = lists[list];
                int old = l.FindIndex(e => e.Gamertag == entry.Gamertag);
                if (old >= 0)
                {
                    // A score equal to or lower than the gamertag's listed entry is rejected with
                    // the list unchanged; a higher one replaces that entry.
                    if (l[old].Score >= entry.Score) return false;
                    l.RemoveAt(old);
                }
                // The new entry goes before the first strictly lower score, so it lands behind
                // equal scores. With list_size 3 and 900, 700, 500, a 600 goes to index 2 and 500
                // drops off; a 400 gives at=3 and is rejected.
                int at = l.FindIndex(e => e.Score < entry.Score);
                if (at < 0) at = l.Count;
                if (at >= list_size) return false;
                l.Insert(at, entry);
                if (l.Count > list_size) l.RemoveAt(list_size);
                return true;
            }
        }

        public int getFullListSize(int list)
        {
            lock (lists)
            {
                // This is the live entry count, which can be below list_size.
                return lists[list].Count;
            }
        }

        public void fillPageFromFullList(int list, int page, TopScoreEntry[] entries)
        {
            lock (lists)
            {
                fillPage(lists[list], page, entries);
            }
        }

        public void fillPageFromFilteredList(int list, int page, TopScoreEntry[] entries, SignedInGamer gamer)
        {
            lock (lists)
            {
                fillPage(filter(lists[list], gamer), page, entries);
            }
        }

        public int fillPageThatContainsGamertagFromFullList(int list, TopScoreEntry[] entries, string gamertag)
        {
            lock (lists)
            {
                return fillPageWith(lists[list], entries, gamertag);
            }
        }

        public int fillPageThatContainsGamertagFromFilteredList(int list, TopScoreEntry[] entries, SignedInGamer gamer)
        {
            lock (lists)
            {
                return fillPageWith(filter(lists[list], gamer), entries, gamer.Gamertag);
            }
        }

        // The gamer and the gamer's friends.
        private List<TopScoreEntry> filter(List<TopScoreEntry> l, SignedInGamer gamer)
        {
            List<string> tags = new List<string> { gamer.Gamertag };
            foreach (FriendGamer friend in gamer.GetFriends())
            {
                tags.Add(friend.Gamertag);
            }
            // Entries match by exact gamertag and keep their order from the full list.
            return l.FindAll(e => tags.Contains(e.Gamertag));
        }

        private int fillPageWith(List<TopScoreEntry> l, TopScoreEntry[] entries, string gamertag)
        {
            // When the gamertag is missing, FindIndex gives -1, which is clamped to 0 so page 0 is
            // shown. Index 23 with 10-entry pages gives page 2.
            int page = System.Math.Max(0, l.FindIndex(e => e.Gamertag == gamertag)) / entries.Length;
            fillPage(l, page, entries);
            return page;
        }

        private void fillPage(List<TopScoreEntry> l, int page, TopScoreEntry[] entries)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                // Slots past the end of the list are set to null. The rank is stored on the shared
                // entry objects, so a filtered fill overwrites a full fill's rank: an entry 12th
                // overall but 2nd among friends ends up at 2.
                int rank = page * entries.Length + i;
                entries[i] = rank < l.Count ? l[rank] : null;
                if (entries[i] != null) entries[i].RankAtLastPageFill = rank + 1;
            }
        }

        #region IOnlineSyncTarget

        public void startSynchronization()
        {
        }

        public void endSynchronization()
        {
        }

        public void prepareForSending()
        {
            // The cursor rewinds to the first entry of the first list.
            send_list = send_index = 0;
        }

        // Writes one entry per call, list by list, best first; false when all have been written.
        public bool writeTransferRecord(PacketWriter writer)
        {
            lock (lists)
            {
                // The loop moves to the next list, resetting send_index, only when the current
                // list has no more entries. Successive calls therefore send list 0 best first,
                // then list 1, and so on.
                for (; send_list < lists.Length; send_list++, send_index = 0)
                {
                    if (send_index < lists[send_list].Count)
                    {
                        writeRecord(writer, send_list, lists[send_list][send_index++]);
                        return true;
                    }
                }
                return false;
            }
        }

        // Merges one entry; true if it changed the list.
        public bool readTransferRecord(PacketReader reader)
        {
            // Fields are read in the same order writeRecord writes them: list byte, gamertag,
            // Int64 score, Int32 combo.
            int list = reader.ReadByte();
            TopScoreEntry entry = new TopScoreEntry(reader.ReadString(), reader.ReadInt64(), reader.ReadInt32());
            if (!AddEntryRaw(list, entry)) return false;
            game.save_scoreboard = true; // another console's score: the menus save it
            return true;
        }

        private void writeRecord(PacketWriter writer, int list, TopScoreEntry entry)
        {
            // The list index travels as a single byte, so it comes back unchanged only when it is
            // below 256.
            writer.Write((byte)list);
            writer.Write(entry.Gamertag);
            writer.Write(entry.Score);
            writer.Write(entry.Combo);
        }

        #endregion
    }
}
