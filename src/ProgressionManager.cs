/*
 * ProgressionSaveInfo holds the saved state and defines its binary layout, and the manager keeps
 * one instance of it. In Awake the manager gives SaveGameManager three callbacks under the key
 * "Progression" to load, save or reset that instance. GetLevelInfo grows the level list on demand
 * so any index can be read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using RenvoTec;

/// <summary>
/// The player's progress: gold, title, the four items of each category and each level's flags.
/// Registered with SaveGameManager in Awake, which loads it or resets it.
/// </summary>
public class ProgressionManager : Singleton<ProgressionManager>
{
    /// <summary>
    /// A new entry starts locked and not reported.
    /// </summary>
    public class LevelInfo
    {
        public bool m_Reported;
        public bool m_Lock = true;
    }

    public class ProgressionSaveInfo : IDravatroSerializable
    {
        /// <summary>
        /// The four named values are 0 to 3, the same range as the four-entry item arrays, with
        /// None after them.
        /// </summary>
        public enum Accessory
        {
            Accessory_1,
            Accessory_2,
            Accessory_3,
            Accessory_4,
            None
        }

        public enum Wand
        {
            Wand_1,
            Wand_2,
            Wand_3,
            Wand_4,
            None
        }

        public enum Title
        {
            None,
            Apprentice,
            Enchantress,
            Queen
        }

        public class Item
        {
            public bool m_Unlock;
            public bool m_Purchase;
            public bool m_Equip;
        }

        public int m_NbGold;
        /// <summary>
        /// Stored as an int; 0 is Title.None, which is what a fresh save holds.
        /// </summary>
        public int m_Title;
        public Item[] m_Accessory = NewItems();
        public Item[] m_Wand = NewItems();
        public Item[] m_Princess = NewItems();
        public List<LevelInfo> m_LevelInfo = new List<LevelInfo>();

        static Item[] NewItems()
        {
            return new Item[] { new Item(), new Item(), new Item(), new Item() };
        }

        /// <summary>
        /// The read order must match WriteBinary field for field: gold, title, then 36 booleans (3
        /// categories, 4 items each, 3 flags per item), then the level count and two booleans per
        /// level. Any change to one method must be made in the other, or saved data will misread.
        /// </summary>
        public IDravatroSerializable ReadBinary(BinaryReader i_Reader)
        {
            DravatroSerializer<int>.Read(i_Reader, ref m_NbGold);
            DravatroSerializer<int>.Read(i_Reader, ref m_Title);
            foreach (Item[] _Items in new Item[][] { m_Accessory, m_Wand, m_Princess })
            {
                foreach (Item _Item in _Items)
                {
                    DravatroSerializer<bool>.Read(i_Reader, ref _Item.m_Unlock);
                    DravatroSerializer<bool>.Read(i_Reader, ref _Item.m_Purchase);
                    DravatroSerializer<bool>.Read(i_Reader, ref _Item.m_Equip);
                }
            }
            int _Count = 0;
            DravatroSerializer<int>.Read(i_Reader, ref _Count);
            // The list is cleared, then rebuilt from the stored count, so loading replaces the
            // levels rather than appending to them.
            m_LevelInfo.Clear();
            for (int i = 0; i < _Count; i++)
            {
                LevelInfo _Level = new LevelInfo();
                DravatroSerializer<bool>.Read(i_Reader, ref _Level.m_Reported);
                DravatroSerializer<bool>.Read(i_Reader, ref _Level.m_Lock);
                m_LevelInfo.Add(_Level);
            }
            return this;
        }

        public void WriteBinary(BinaryWriter i_Writer)
        {
            DravatroSerializer<int>.Write(i_Writer, m_NbGold);
            DravatroSerializer<int>.Write(i_Writer, m_Title);
            foreach (Item[] _Items in new Item[][] { m_Accessory, m_Wand, m_Princess })
            {
                foreach (Item _Item in _Items)
                {
                    DravatroSerializer<bool>.Write(i_Writer, _Item.m_Unlock);
                    DravatroSerializer<bool>.Write(i_Writer, _Item.m_Purchase);
                    DravatroSerializer<bool>.Write(i_Writer, _Item.m_Equip);
                }
            }
            // The count is written before the entries so the reader knows how many pairs follow.
            DravatroSerializer<int>.Write(i_Writer, m_LevelInfo.Count);
            foreach (LevelInfo _Level in m_LevelInfo)
            {
                DravatroSerializer<bool>.Write(i_Writer, _Level.m_Reported);
                DravatroSerializer<bool>.Write(i_Writer, _Level.m_Lock);
            }
        }
    }

    public bool m_TestMode;
    /// <summary>
    /// Kept public for other scripts but hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public int m_CurrentLevel;

    private ProgressionSaveInfo m_SaveGameInfo;

    public ProgressionSaveInfo SaveGameInfo
    {
        get { return m_SaveGameInfo; }
    }

    public override void Awake()
    {
        base.Awake();
        // m_SaveGameInfo stays null until SaveGameManager calls LoadData or ResetData, so
        // GetLevelInfo and SaveGameInfo depend on one of them having run.
        Singleton<SaveGameManager>.Instance.Register("Progression", LoadData, SaveData, ResetData);
    }

    /// <summary>
    /// A level past the end of the list is added, locked, so the level after the last one can be
    /// unlocked.
    /// </summary>
    public LevelInfo GetLevelInfo(int i_Level)
    {
        // With 3 saved levels, GetLevelInfo(5) adds locked entries for levels 3, 4 and 5, then
        // returns level 5.
        while (m_SaveGameInfo.m_LevelInfo.Count <= i_Level)
        {
            m_SaveGameInfo.m_LevelInfo.Add(new LevelInfo());
        }
        return m_SaveGameInfo.m_LevelInfo[i_Level];
    }

    void LoadData(BinaryReader i_Reader)
    {
        // The out parameter replaces the whole instance with the one read from the save.
        DravatroSerializerClass<ProgressionSaveInfo>.Read(i_Reader, out m_SaveGameInfo);
    }

    void SaveData(BinaryWriter i_Writer)
    {
        DravatroSerializerClass<ProgressionSaveInfo>.Write(i_Writer, m_SaveGameInfo);
    }

    void ResetData()
    {
        m_SaveGameInfo = new ProgressionSaveInfo();
        // The first item in each category starts unlocked, purchased and equipped.
        foreach (ProgressionSaveInfo.Item[] _Items in new ProgressionSaveInfo.Item[][] { m_SaveGameInfo.m_Accessory, m_SaveGameInfo.m_Wand, m_SaveGameInfo.m_Princess })
        {
            _Items[0].m_Unlock = true;
            _Items[0].m_Purchase = true;
            _Items[0].m_Equip = true;
        }
        // Unlocks level 0; this call also creates its entry, since the new list is empty.
        GetLevelInfo(0).m_Lock = false;
    }
}
