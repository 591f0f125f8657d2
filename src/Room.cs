/*
 * Holds a grid cell's layout data and fills its room object with content. registerInfo stores the
 * index and grid position, and SetRoomTransform binds the scene object and its RoomInfo and labels
 * it. Only after that can SpawnBreakable and SpawnTree run, since both place objects under
 * _transform at slots drawn from RoomInfo lists. Each breakable or tree removes its slot from the
 * list, so no two of them share a slot.
 */
using UnityEngine;

public class Room
{
    public float m_Index = 0;
    public int m_PositionX;
    public int m_PositionY;
    private TextMesh _text;
    public Transform _transform;
    public RoomInfo _roomInfo;
    public bool m_IsAnnex;

    public bool bHaveDoor;
    public bool bHaveMasterEnchanting;
    /// <summary>
    /// Number of keys still to place; SpawnBreakable decrements it as it creates each key chest.
    /// </summary>
    public int mHaveKey;
    public bool bFinalRoom;

    public int mEnemyCount;
    public int mSectionCrystal;
    public float mSectionTime;
    public int mSectionLenght;
    public int mSectionRepeat;
    public int mSectionRepeatAdd;
    public Door mSectionDoor;

    /// <summary>
    /// Percent chances checked against Random.Range(0, 100), which yields 0..99.
    /// </summary>
    int m_Chance_Coin = 40;
    int m_Chance_Potion = 25;
    int m_Chance_AttackUp = 15;

    public void registerInfo(float _Index, int _PositionX, int _PositionY)
    {
        m_Index = _Index;
        m_PositionX = _PositionX;
        m_PositionY = _PositionY;
    }

    public void SetRoomTransform(Transform _tr)
    {
        _transform = _tr;
        _text = _transform.gameObject.GetComponentInChildren<TextMesh>();
        _roomInfo = _transform.gameObject.GetComponent<RoomInfo>();

        // The label shows the whole part of the index, so 3.5 shows 3.
        _text.text = Mathf.Floor(m_Index).ToString();
    }

    public void SpawnBreakable(int mNum)
    {
        // A final room gets nothing. A room with a master enchanting and enemies skips the
        // breakables and gets only the boss.
        if (!bFinalRoom)
        {
            if (!bHaveMasterEnchanting || mEnemyCount <= 0)
            {

                int mCurrentNum = mNum;
                // Raises the count so every pending key gets a breakable: asking for 1 with 2 keys
                // spawns 2.
                if (mCurrentNum < mHaveKey)
                {
                    mCurrentNum = mHaveKey;
                }

                for (int i = 0; i < mCurrentNum; i++)
                {
                    bool mAdded = false;
                    string mType = string.Empty;

                    //force key
                    if (mHaveKey > 0)
                    {
                        mHaveKey--;
                        mAdded = true;
                        mType = "Key";
                    }

                    // Keys come first. Otherwise a coin wins 40% of the time, then a potion 25% of
                    // the rest (about 15% overall), and the remaining 45% stay empty.
                    if (!mAdded && Random.Range(0, 100) < m_Chance_Coin)
                    {
                        mType = "Coin";
                        mAdded = true;
                    }
                    if (!mAdded && Random.Range(0, 100) < m_Chance_Potion)
                    {
                        mAdded = true;
                        mType = "Potion";
                    }

                    //don't force attack up

                    GameObject oBreakableObj;
                    float minY = 0;
                    float maxY = 360;
                    // Keys, and 31 in 100 coins (rolls 0..30), go in a chest turned 180 to 270
                    // degrees. Everything else becomes fern variant 1 to 6, turned to any angle.
                    if (mType == "Key" || (mType == "Coin" && Random.Range(0, 100) <= 30))
                    {
                        minY = 180;
                        maxY = 270;
                        oBreakableObj = Singleton<LevelBuilder>.Instance.doInstanciate("Interactive/Breakable/objChest");
                    }
                    else
                    {
                        oBreakableObj = Singleton<LevelBuilder>.Instance.doInstanciate("Interactive/Breakable/objFern" + Random.Range(1, 7).ToString());
                    }

                    Breakable oBreakable = oBreakableObj.GetComponent<Breakable>();

                    oBreakableObj.transform.parent = _transform;
                    oBreakableObj.transform.localEulerAngles = new Vector3(0.0f, Random.Range(minY, maxY), 0.0f);

                    // Draws a free slot and removes it at once, so later breakables and the
                    // enchantable use other slots.
                    int mRandom = Random.Range(0, _roomInfo.oRandomPosList.Count);
                    oBreakableObj.transform.localPosition = _roomInfo.oRandomPosList[mRandom].localPosition;
                    _roomInfo.oRandomPosList.RemoveRange(mRandom, 1);

                    oBreakable._transform = oBreakableObj.transform;

                    // An empty roll leaves oContain untouched.
                    if (mType == "Key")
                    {
                        oBreakable.oContain = Breakable.Contain.key;
                    }
                    if (mType == "Coin")
                    {
                        oBreakable.oContain = Breakable.Contain.coin;
                    }
                    if (mType == "Potion")
                    {
                        oBreakable.oContain = Breakable.Contain.potion;
                    }

                    // Setting i to the count ends the loop. It stops when the slots run out, or
                    // when one slot is left and an enemy needs it.
                    if ((_roomInfo.oRandomPosList.Count == 1 && mEnemyCount > 0) ||
                        (_roomInfo.oRandomPosList.Count == 0))
                    {
                        i = mCurrentNum;
                    }
                }

            }
            if (mEnemyCount > 0)
            {
                GameObject oEnchantable = null;
                // A normal room gets a random Enchantable1 to 3. A master room picks its boss by
                // mSectionRepeat: Boss_1 for 2 or 3, and Boss_2 for 4.
                if (!bHaveMasterEnchanting)
                {
                    oEnchantable = Singleton<LevelBuilder>.Instance.doInstanciate("Enchantable/Enchantable" + Random.Range(1, 4).ToString());
                }
                else
                {
                    switch (mSectionRepeat)
                    {
                        case 2:
                            oEnchantable = Singleton<LevelBuilder>.Instance.doInstanciate("Enchantable/EnchantableBoss_1");
                            break;
                        case 3:
                            oEnchantable = Singleton<LevelBuilder>.Instance.doInstanciate("Enchantable/EnchantableBoss_1");
                            break;
                        case 4:
                            oEnchantable = Singleton<LevelBuilder>.Instance.doInstanciate("Enchantable/EnchantableBoss_2");
                            break;
                    }
                }
                oEnchantable.transform.parent = _transform;

                float minY = 180;
                float maxY = 270;

                oEnchantable.transform.localEulerAngles = new Vector3(0.0f, Random.Range(minY, maxY), 0.0f);

                Enchantable _Enchantable = oEnchantable.GetComponent<Enchantable>();

                int mRandom = Random.Range(0, _roomInfo.oRandomPosList.Count);
                if (!bHaveMasterEnchanting)
                {
                    oEnchantable.transform.localPosition = _roomInfo.oRandomPosList[mRandom].localPosition;
                }
                else
                {
                    //very important, boss enchantement have to be in the center of the rooms
                    oEnchantable.transform.localPosition = Vector3.zero;
                }
                _Enchantable._transform = oEnchantable.transform;
                // Copies the section's crystal and sequence settings into the enchantable. It is
                // then registered with the LevelBuilder and, when a door is set, with that door.
                _Enchantable.mNeededCrystal = mSectionCrystal;
                _Enchantable.bIsMasterEnchantement = bHaveMasterEnchanting;
                _Enchantable.mSequenceLenght = mSectionLenght;
                _Enchantable.mSequenceTime = mSectionTime;
                _Enchantable.mSequenceRepeat = mSectionRepeat;
                _Enchantable.mSequenceRepeatAdd = mSectionRepeatAdd;

                Singleton<LevelBuilder>.Instance.m_Enchantable.Add(_Enchantable);

                if (mSectionDoor != null)
                {
                    mSectionDoor.oEnchantable.Add(_Enchantable);
                }
            }
        }
    }

    public void SpawnTree(int mNum)
    {
        if (!bHaveMasterEnchanting || mEnemyCount <= 0)
        {
            for (int i = 0; i < mNum; i++)
            {
                // Trees are placed only while more than two tree slots remain, so at most Count
                // minus 2 appear, and skipped iterations add nothing. The int overload
                // Random.Range(0, 360) gives whole angles from 0 to 359.
                if (_roomInfo.oRandomTreePosList.Count > 2)
                {
                    GameObject oTreeParsing = Singleton<LevelBuilder>.Instance.doInstanciate("Interactive/Scenery/Scenery_" + Random.Range(1, 4).ToString());

                    oTreeParsing.transform.parent = _transform;
                    oTreeParsing.transform.localEulerAngles = new Vector3(0.0f, Random.Range(0, 360), 0.0f);

                    int mRandom = Random.Range(0, _roomInfo.oRandomTreePosList.Count);
                    oTreeParsing.transform.localPosition = _roomInfo.oRandomTreePosList[mRandom].localPosition;
                    _roomInfo.oRandomTreePosList.RemoveRange(mRandom, 1);
                }
            }
        }
    }

}
