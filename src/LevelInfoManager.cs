/*
 * Nested classes are serializable so that level designs can be edited in the inspector as an array
 * of LevelInfo. GetLevelInit looks up one of them by index and passes it to
 * LevelBuilder.InitLevel.
 */
using UnityEngine;

/// <summary>
/// The level designs, set in the inspector. GetLevelInit hands one to LevelBuilder.
/// </summary>
public class LevelInfoManager : Singleton<LevelInfoManager>
{
    [System.Serializable]
    public class Segment
    {
        public int m_CrystalUse;
        public int m_EnchantingTree;
        public int m_SequenceLenght;
        public float m_SequenceTime;
        public int m_SequenceRepeat;
        public int m_SequenceRepeatAdd;
    }

    [System.Serializable]
    public class Reward
    {
        /// <summary>
        /// A reward gives no accessory, wand or title and 0 gold unless it is set in the inspector.
        /// </summary>
        public ProgressionManager.ProgressionSaveInfo.Accessory m_Accessory = ProgressionManager.ProgressionSaveInfo.Accessory.None;
        public ProgressionManager.ProgressionSaveInfo.Wand m_Wand = ProgressionManager.ProgressionSaveInfo.Wand.None;
        public ProgressionManager.ProgressionSaveInfo.Title m_Title = ProgressionManager.ProgressionSaveInfo.Title.None;
        public int m_Gold;
    }

    [System.Serializable]
    public class LevelInfo
    {
        public int m_MazeSize;
        public int m_Room;
        public int m_SidePath;
        public bool m_MasterEnchanting;
        public int m_GoldMin;
        public int m_GoldMax;
        public Segment[] m_Segment;
        public Reward m_Reward;
    }

    public int m_TestLevel;
    public LevelInfo[] m_LevelInfo;

    public void GetLevelInit(int i_Level)
    {
        // i_Level is a zero-based index into m_LevelInfo; a value outside the array throws
        // IndexOutOfRangeException.
        Singleton<LevelBuilder>.Instance.InitLevel(m_LevelInfo[i_Level]);
    }
}
