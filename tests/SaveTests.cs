/*
 * Checks the progression save. A fresh start writes defaults to the save file, quitting writes
 * changes, and a later Game.Start(1, true) reads them back. A file with a changed bit or with
 * another device's string is replaced with the defaults, and the cause is logged.
 */
using System.IO;
using RenvoTec;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static string SaveFile
    {
        get { return Path.Combine(Game.DataPath, "savegame", "Progression.svg"); }
    }

    /// <summary>
    /// Fresh state: no gold, the first item of each list unlocked, bought and equipped, the second
    /// none of these, level 0 open and level 1 locked.
    /// </summary>
    static void AssertDefaults()
    {
        ProgressionManager.ProgressionSaveInfo info = ProgressionManager.Instance.SaveGameInfo;
        Assert.Equal(0, EquipmentManager.Instance.Gold);
        foreach (ProgressionManager.ProgressionSaveInfo.Item[] items in new[] { info.m_Accessory, info.m_Wand, info.m_Princess })
        {
            Assert.True(items[0].m_Unlock && items[0].m_Purchase && items[0].m_Equip);
            Assert.False(items[1].m_Unlock || items[1].m_Purchase || items[1].m_Equip);
        }
        Assert.False(ProgressionManager.Instance.GetLevelInfo(0).m_Lock);
        Assert.True(ProgressionManager.Instance.GetLevelInfo(1).m_Lock);
    }

    [Fact]
    public void ProgressIsWrittenEncryptedAndReadBackAtTheNextStart()
    {
        Game.Start();
        AssertDefaults();
        // The file already exists right after the first start, before any quit.
        Assert.True(File.Exists(SaveFile));
        EquipmentManager.Instance.Gold = 321;
        ProgressionManager.Instance.GetLevelInfo(1).m_Lock = false;
        EngineHost.Quit();
        // The serialized data begins with the plain string Progression, so not finding it in the
        // file text shows the file is not stored as plain data.
        Assert.DoesNotContain("Progression", File.ReadAllText(SaveFile));

        Game.Start(1, true);
        Assert.Equal(321, EquipmentManager.Instance.Gold);
        Assert.False(ProgressionManager.Instance.GetLevelInfo(1).m_Lock);
    }

    /// <summary>
    /// Declared in the test assembly, so the serializer must write and rebuild a type from outside
    /// the game's own code.
    /// </summary>
    class SaveInfoOfAnotherAssembly : ProgressionManager.ProgressionSaveInfo
    {
    }

    [Fact]
    public void SaveInfoOfATypeFromAnotherAssemblyIsReadBack()
    {
        MemoryStream data = new MemoryStream();
        SaveInfoOfAnotherAssembly written = new SaveInfoOfAnotherAssembly();
        written.m_NbGold = 77;
        DravatroSerializerClass<ProgressionManager.ProgressionSaveInfo>.Write(new BinaryWriter(data), written);
        data.Seek(0, SeekOrigin.Begin);
        ProgressionManager.ProgressionSaveInfo read;
        DravatroSerializerClass<ProgressionManager.ProgressionSaveInfo>.Read(new BinaryReader(data), out read);
        // Written through the base-type serializer, it is still read back as the derived type,
        // with its field intact.
        Assert.IsType<SaveInfoOfAnotherAssembly>(read);
        Assert.Equal(77, read.m_NbGold);
    }

    [Fact]
    public void ChangedFileIsResetToTheDefaults()
    {
        Game.Start();
        EquipmentManager.Instance.Gold = 500;
        EngineHost.Quit();
        byte[] data = File.ReadAllBytes(SaveFile);
        // XOR flips one bit of the third-to-last byte, which is enough for the read to fail its
        // check.
        data[data.Length - 3] ^= 0x20;
        File.WriteAllBytes(SaveFile, data);

        Game.Start(1, true);
        AssertDefaults();
        // The failed check is logged and the defaults replace the stored 500 gold.
        Assert.Contains("authentication tag did not match", Game.Log.ToString());
    }

    [Fact]
    public void FileFromAnotherDeviceIsResetToTheDefaults()
    {
        Game.Start();
        MemoryStream plain = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(plain);
        // The plain data is built by hand as the string Progression, the int 1, a device string,
        // then the save info.
        DravatroSerializer<string>.Write(writer, "Progression");
        DravatroSerializer<int>.Write(writer, 1);
        DravatroSerializer<string>.Write(writer, "another-device");
        ProgressionManager.Instance.SaveGameInfo.m_NbGold = 900;
        DravatroSerializerClass<ProgressionManager.ProgressionSaveInfo>.Write(writer, ProgressionManager.Instance.SaveGameInfo);
        plain.Seek(0, SeekOrigin.Begin);
        using (FileStream file = new FileStream(SaveFile, FileMode.Create))
        {
            // The data is encrypted with DataTransform.Encrypt, so only the device string sets it
            // apart from a file the game wrote.
            DataTransform.Encrypt(plain, file);
        }

        Game.Start(1, true);
        AssertDefaults();
        Assert.Contains("same user", Game.Log.ToString());
    }
}
