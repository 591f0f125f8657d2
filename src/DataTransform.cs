/*
 * Each encrypted stream is laid out as a 12-byte nonce, then a 16-byte tag, then ciphertext of the
 * same length as the plaintext, and Decrypt reads it back in that order. Both methods first copy
 * their whole input into memory, and both use the same key, which is built into the class.
 */
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Encrypts saved data with AES-GCM. A changed or foreign stream fails to decrypt. Decrypt leaves
/// the output stream at its end.
/// </summary>
public static class DataTransform
{
    /// <summary>
    /// The key is 32 bytes long, which makes AesGcm use AES-256.
    /// </summary>
    private static readonly byte[] m_Key =
    {
        0x1f, 0xAC, 0x1c, 0x02, 0xce, 0x76, 0xa9, 0x4c, 0x2E, 0xc6, 0x72, 0xf1, 0x2D, 0xa0, 0x1f, 0x79,
        0xaa, 0x32, 0xc0, 0x37, 0x55, 0xc3, 0xC7, 0x56, 0xdb, 0x41, 0xd9, 0x00, 0x7C, 0xb4, 0x21, 0xD4
    };
    private const int m_NonceSize = 12;
    private const int m_TagSize = 16;

    public static void Encrypt(Stream i_Input, Stream o_Output)
    {
        byte[] _Plain = ReadAll(i_Input);
        // A fresh random nonce on each call means encrypting the same data twice gives different
        // bytes.
        byte[] _Nonce = RandomNumberGenerator.GetBytes(m_NonceSize);
        byte[] _Cipher = new byte[_Plain.Length];
        byte[] _Tag = new byte[m_TagSize];
        using (AesGcm _Aes = new AesGcm(m_Key, m_TagSize))
        {
            _Aes.Encrypt(_Nonce, _Plain, _Cipher, _Tag);
        }
        o_Output.Write(_Nonce, 0, _Nonce.Length);
        o_Output.Write(_Tag, 0, _Tag.Length);
        o_Output.Write(_Cipher, 0, _Cipher.Length);
    }

    public static void Decrypt(Stream i_Input, Stream o_Output)
    {
        byte[] _Data = ReadAll(i_Input);
        // At least 28 bytes are needed for the nonce and tag; exactly 28 bytes decrypts to empty
        // data.
        if (_Data.Length < m_NonceSize + m_TagSize)
        {
            throw new CryptographicException("Encrypted data is too short");
        }
        byte[] _Cipher = new byte[_Data.Length - m_NonceSize - m_TagSize];
        byte[] _Plain = new byte[_Cipher.Length];
        System.Array.Copy(_Data, m_NonceSize + m_TagSize, _Cipher, 0, _Cipher.Length);
        using (AesGcm _Aes = new AesGcm(m_Key, m_TagSize))
        {
            // AesGcm.Decrypt throws CryptographicException when the tag does not match, and that
            // happens before anything is written to o_Output.
            _Aes.Decrypt(new System.ReadOnlySpan<byte>(_Data, 0, m_NonceSize), _Cipher, new System.ReadOnlySpan<byte>(_Data, m_NonceSize, m_TagSize), _Plain);
        }
        o_Output.Write(_Plain, 0, _Plain.Length);
    }

    private static byte[] ReadAll(Stream i_Input)
    {
        MemoryStream _Buffer = new MemoryStream();
        // CopyTo reads from the input's current position to its end, not from the start.
        i_Input.CopyTo(_Buffer);
        return _Buffer.ToArray();
    }
}
