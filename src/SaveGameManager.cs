using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using RenvoTec;
using System.Security.Cryptography;

/// <summary>
/// This Manager allows to save the games not already saved by server synchronisation
/// Local Save (and file exporting in mobile) and online save(on the server)
/// the goal is to be ready two save and load file at the end of a session to restore them on a other server
/// another goal is to reinitialize the game is a save is broken.
/// </summary>
public class SaveGameManager : Singleton<SaveGameManager> {

    /// <summary>
    /// Storage back end for save streams. Each instance adds itself to a shared list sorted by
    /// priority when it is constructed.
    /// </summary>
    public class IO_Provider
    {
        // Liste triée des providers
        static List<IO_Provider> ms_ProviderList;

        // Membres
        string m_Name;
        /// <summary>
        /// Lower values come first in the list.
        /// </summary>
        int m_Priority;

        // Constructeur
        protected IO_Provider(string ao_Name, int ai_Priority)
        {
            // Au cas ou la liste statique n'a pas encore été initialisée 
            if (ms_ProviderList == null)
            {
                ms_ProviderList = new List<IO_Provider>();
            }

            m_Name = ao_Name;
            m_Priority = ai_Priority;

            // Insertion du provider dans la liste en fonction de sa priorité
            bool b_Inserted = false;
            // Inserts before the first strictly higher priority, so equal priorities keep their
            // creation order. With priorities 10 and 100 in the list, a new 50 goes between them
            // and a new 100 goes last.
            for (int i = 0; i < ms_ProviderList.Count; i++)
            {
                if (ms_ProviderList[i].m_Priority > ai_Priority)
                {
                    ms_ProviderList.Insert(i, this);
                    b_Inserted = true;
                    break;
                }
            }
            if (!b_Inserted)
            {
                // Le provider n'a pas encore été inseré, on le met donc à la fin de la liste
                ms_ProviderList.Add(this);
            }
        }

        // Méthodes de lecture et d'écriture d'un stream
        protected virtual MemoryStream Read(string ao_ID)
        {
            // Null means this provider has no data, and the next provider is tried.
            return null;
        }
        protected virtual void Write(string ao_ID, MemoryStream ao_Output)
        {
        }
        protected virtual void Write_Start()
        {
        }
        protected virtual void Write_End()
        {
        }

        // Méthodes statiques

        // => Lecture
        static public MemoryStream GetStream(string ao_ID)
        {
            // The first provider in priority order that returns data wins. Null means no provider
            // had any, and ReadData then resets that save.
            MemoryStream o_SaveStream = null;

            if (ms_ProviderList != null)
            {
                foreach (IO_Provider provider in ms_ProviderList)
                {
                    var o_Result = provider.Read(ao_ID);
                    if (o_Result != null)
                    {
                        Debug.Log("IO Provider '" + provider.m_Name + "' was used to load data");
                        o_SaveStream = o_Result;
                        break;
                    }
                }
            }

            return o_SaveStream;
        }

        // => Ecriture
        static public void WriteStream(string ao_ID, MemoryStream ao_Output)
        {
            // Every provider gets the same stream, so each one has to rewind it before reading.
            if (ms_ProviderList != null)
            {
                foreach (IO_Provider provider in ms_ProviderList)
                {
                    provider.Write(ao_ID, ao_Output);
                }
            }
        }
        /// <summary>
        /// Called with true before a batch of writes and with false after it.
        /// </summary>
        static public void SignalMassWrite(bool ab_Start)
        {
            if (ms_ProviderList != null)
            {
                foreach (IO_Provider provider in ms_ProviderList)
                {
                    if (ab_Start)
                    {
                        provider.Write_Start();
                    }
                    else
                    {
                        provider.Write_End();
                    }
                }
            }
        }
    }

    // Default IO Provider, locale dans le persistant data path
    class DefaultIOProvider : IO_Provider
    {
        public DefaultIOProvider()
            : base("default", 100)
        {
        }

        protected override MemoryStream Read(string ao_ID)
        {
            System.IO.MemoryStream o_Stream = null;
            Stream reader = null;

            // Path is persistentDataPath/savegame/<id>.svg with the default settings.
            string SaveGameFile = Application.persistentDataPath + "/" + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + ao_ID + Singleton<SaveGameManager>.Instance.m_SaveFileExtension;
            try
            {
                // A missing or unopenable file returns null, which leads to a reset rather than an
                // error.
                reader = new FileStream(SaveGameFile, FileMode.Open);
            }
            catch 
            {
                Debug.LogWarning("WARNING : SaveGameManager_ReadData : " + SaveGameFile + " doesn't exist! or first time save");
                return null;
            }
            try
            {
                o_Stream = new MemoryStream();
                // A stream that fails to decrypt is also reported as no data.
                DataTransform.Decrypt(reader, o_Stream);
                o_Stream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                reader.Close();
                return null;
            }

            if (reader != null)
            {
                reader.Close();
            }
            return o_Stream;
        }

        protected override void Write(string ao_ID, System.IO.MemoryStream ao_Output)
        {
            var SaveGameFile = Application.persistentDataPath + "/" + Singleton<SaveGameManager>.Instance.m_SaveGameFolder + "/" + ao_ID + Singleton<SaveGameManager>.Instance.m_SaveFileExtension;
            Stream writer = null;
            try
            {
                // FileMode.Create truncates any existing save before the encrypted data is
                // written.
                writer = new FileStream(SaveGameFile, FileMode.Create);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return;
            }
            try
            {
                // Rewinds because an earlier provider may have consumed the stream.
                ao_Output.Seek(0, SeekOrigin.Begin);
                DataTransform.Encrypt(ao_Output, writer);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
            finally
            {
                writer.Close();
            }
        }

        protected override void Write_Start()
        {
        }
        protected override void Write_End()
        {
        }
    }
    // Local members
    public string m_SaveFileExtension = ".svg";
    public string m_SaveGameFolder = "savegame";
    public string m_SaveGameFileExtension = ".svg";
    public int m_FileVersion = 1;
    /// <summary>
    /// Overwritten by ReadData with the version stored in the file, so load callbacks can check the
    /// version of the data they read.
    /// </summary>
    [HideInInspector]
    public int m_CurrentFileVersion = 1;

    Dictionary<string, RegisteredGameData> m_GameDataCallbackList;
    private DefaultIOProvider m_DefaultIOProvider;

    public override void Awake()
    {
        Singleton<SaveGameManager>.m_DontDestroyOnLoad = true;
        base.Awake();
        m_GameDataCallbackList = new Dictionary<string,RegisteredGameData>();
        // Construction alone registers this provider in the static list.
        m_DefaultIOProvider = new DefaultIOProvider();
        // Created early so the first write, including the resets done during Register, has its
        // folder.
        CreateDirectory();
    }

    public void Start()
    {
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Any call that uses the list after this point throws.
        m_GameDataCallbackList = null;
    }

    //save the file inside the application at the closing of the application
    public void OnApplicationQuit()
    {
        // Unity calls this before OnDestroy, so the list is still set.
        WriteAllData();
    }

    /// <summary>
    /// Set the RegisteredGameData inside the dictionnary, with no duplication
    /// </summary>
    public void Register(string i_id, RegisteredGameData.Load i_load,RegisteredGameData.Save i_save,RegisteredGameData.Reset i_reset)
    {
        DRAVATRODebug.AssertFail(!m_GameDataCallbackList.ContainsKey(i_id), "ASSERTFAIL : GameManager_Register : " + i_id + "already register");
        // Dictionary.Add throws on a duplicate id whatever the assert does.
        m_GameDataCallbackList.Add(i_id,new RegisteredGameData(i_id,i_load,i_save,i_reset));

        //the game need to load it's data at this time, to complete the registering
        ReadData(m_GameDataCallbackList[i_id]);
    }

    public void WriteSaveGame(string i_id)
    {
        if (m_GameDataCallbackList.ContainsKey(i_id))
        {
            WriteData(m_GameDataCallbackList[i_id]);
        }
    }

    public void ReadSaveGame(string i_id)
    {
        if (m_GameDataCallbackList.ContainsKey(i_id))
        {
            ReadData(m_GameDataCallbackList[i_id]);
        }
    }
   
    public void ResetAllSaveGames()
    {
        foreach (KeyValuePair<string,RegisteredGameData> rgd in m_GameDataCallbackList)
        {
            InternalResetSaveGame(rgd.Value);
        }
    }
    
    public void ResetSaveGame(string i_id)
    {
        if (m_GameDataCallbackList.ContainsKey(i_id))
        {
            InternalResetSaveGame(m_GameDataCallbackList[i_id]);
        }
    }

    /// <summary>
    /// write game in the savegame directory
    /// </summary>
    public void SaveAllSaveGame()
    {
        WriteAllData();
    }

    /// <summary>
    /// read game in the savegame directory
    /// </summary>
    public void ReadAllSaveGame()
    {
        ReadAllData();
    }

    /// <summary>
    /// remove the game from the data manager
    /// </summary>
    public void Unregister(string i_id)
    {
        if (m_GameDataCallbackList.ContainsKey(i_id))
        {
            m_GameDataCallbackList.Remove(i_id);
        }
    }

    /// <summary>
    /// reset the game data to its default and write it
    /// </summary>
    private void InternalResetSaveGame(RegisteredGameData i_GameData)
    {
        i_GameData.m_Reset();
        // Write now to reset the save locally if the game crashes right after
        WriteData(i_GameData);
    }

    private void ReadAllData()
    {
        string directoryPath = Application.persistentDataPath + "/" + m_SaveGameFolder;
        // With no folder, nothing is read or reset.
        if (!Directory.Exists(directoryPath))
        {
            Debug.Log("WARNING : SaveGameManager_ReadAllData : folder " + directoryPath + "Missing");
            return;
        }

        foreach (KeyValuePair<string, RegisteredGameData> rgd in m_GameDataCallbackList)
        {
            ReadData(rgd.Value);
        }
    }
    private void CreateDirectory()
    {
        var directoryPath = Application.persistentDataPath + "/" + m_SaveGameFolder;
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
    }
    private void WriteAllData()
    {
        CreateDirectory();
        // Brackets the batch so providers can prepare and finish around it.
        IO_Provider.SignalMassWrite(true);

        foreach (KeyValuePair<string, RegisteredGameData> rgd in m_GameDataCallbackList)
        {
            WriteData(rgd.Value);
        }
        IO_Provider.SignalMassWrite(false);
    }
    private void WriteData(RegisteredGameData i_GameData)
    {
        System.IO.BinaryWriter os;
        MemoryStream bytes = new MemoryStream();
        try
        {
            os = new BinaryWriter(bytes);
            // Header: manager id, file version, device identifier, then the manager's own data.
            // ReadData reads the same order.
            DravatroSerializer<string>.Write(os, i_GameData.managerId);
            DravatroSerializer<int>.Write(os, m_FileVersion);
            DravatroSerializer<string>.Write(os, SystemInfo.deviceUniqueIdentifier);
            i_GameData.m_Save(os);
            // Rewinds so providers read from the start of the header.
            bytes.Seek(0,SeekOrigin.Begin);
            IO_Provider.WriteStream(i_GameData.managerId, bytes);
            bytes.Close();
        }
        catch(Exception e)
        {
            // If m_Save throws, no provider receives the stream and the previous file is left as
            // it was.
            Debug.Log(e.Message);
            return;
        }
        finally
        {
            bytes.Close();
        }
    }
    private void ReadData(RegisteredGameData i_GameData)
    {
        MemoryStream bytes = null;
        bytes = IO_Provider.GetStream(i_GameData.managerId);
        // No stored data counts as a first run: the defaults are set and written.
        if (bytes == null)
        {
            InternalResetSaveGame(i_GameData);
            return;
        }
        try
        {
            using (BinaryReader sr = new BinaryReader(bytes))
            {
                string i_Id = string.Empty;
                string i_DeviceUniqueIdentifier = string.Empty;
                DravatroSerializer<string>.Read(sr, ref i_Id);
                DravatroSerializer<int>.Read(sr, ref m_CurrentFileVersion);
                DravatroSerializer<string>.Read(sr, ref i_DeviceUniqueIdentifier);
                // A save written on another device fails here and is replaced by the defaults.
                if (i_DeviceUniqueIdentifier != SystemInfo.deviceUniqueIdentifier)
                {
                    throw new Exception("savegame must be use by the same user");
                }
                // The manager reads its data right after the header, in the order its save
                // callback wrote it.
                i_GameData.m_Load(sr);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("ERROR : Savegame corrupted : " + i_GameData.managerId + " : " + e.Message + ".\nSave game will be resetted");

            // Reset managers save, and modify the game structure to the default
            InternalResetSaveGame(i_GameData);
        }
        finally
        {
            bytes.Close();
        }
    }
}
