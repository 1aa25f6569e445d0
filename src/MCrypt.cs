/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using a 256-bit key, a 256-bit block
 * and zero padding, and carries the ciphertext as Base64. The key and IV are the UTF-8 bytes of
 * the given strings, so each must encode to exactly 32 bytes or CreateEncryptor and
 * CreateDecryptor throw.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class MCrypt {
    public string EncryptAES256(string prm_key, string prm_iv, string prm_text_to_encrypt) {
        RijndaelManaged objCrypt = new System.Security.Cryptography.RijndaelManaged();
        objCrypt.Padding = PaddingMode.Zeros;
        objCrypt.Mode = CipherMode.CBC;
        objCrypt.KeySize = 256;
        objCrypt.BlockSize = 256;

        byte[] key = System.Text.Encoding.UTF8.GetBytes(prm_key);
        byte[] IV = System.Text.Encoding.UTF8.GetBytes(prm_iv);

        System.Security.Cryptography.ICryptoTransform encryptor = objCrypt.CreateEncryptor(key, IV);
        System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();
        System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);

        byte[] toEncrypt = System.Text.Encoding.UTF8.GetBytes(prm_text_to_encrypt);
        csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
        // Zero padding fills the last block, so "hello" (5 bytes) becomes one 32-byte block and a
        // 44-character Base64 string.
        csEncrypt.FlushFinalBlock();

        byte[] encrypted = msEncrypt.ToArray();

        return System.Convert.ToBase64String(encrypted);
    }

    public string DecryptAES256(string prm_key, string prm_iv, string prm_text_to_decrypt) {
        // An empty input and the literal text "null" both return an empty string before
        // FromBase64String is reached.
        if (prm_text_to_decrypt == string.Empty || prm_text_to_decrypt == "null") {
            return string.Empty;
        }

        RijndaelManaged objCrypt = new System.Security.Cryptography.RijndaelManaged();
        objCrypt.Padding = System.Security.Cryptography.PaddingMode.Zeros;
        objCrypt.Mode = System.Security.Cryptography.CipherMode.CBC;
        objCrypt.KeySize = 256;
        objCrypt.BlockSize = 256;

        byte[] key = System.Text.Encoding.UTF8.GetBytes(prm_key);
        byte[] IV = System.Text.Encoding.UTF8.GetBytes(prm_iv);

        System.Security.Cryptography.ICryptoTransform decryptor = objCrypt.CreateDecryptor(key, IV);

        byte[] fromEncrypt = System.Convert.FromBase64String(prm_text_to_decrypt);

        // The buffer is as long as the ciphertext, which is never shorter than the plaintext, and
        // bytes that Read does not fill stay zero.
        byte[] decrypt = new byte[fromEncrypt.Length];
        System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(fromEncrypt);
        System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read);

        csDecrypt.Read(decrypt, 0, decrypt.Length);

        // Trim strips NUL characters from both ends, which removes the zero padding and any
        // unfilled tail of the buffer.
        return Encoding.UTF8.GetString(decrypt).Trim('\0');
    }
}
