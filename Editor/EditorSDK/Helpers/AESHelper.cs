/*
 * Encrypts and decrypts files or byte arrays with AES, using a key and IV derived from a password.
 * AESCryptoTransform builds a Rijndael instance from the password and hands out encryptors and
 * decryptors with zero padding. Each AESHelper method starts its work on the thread pool and
 * returns at once. It reads the whole input into memory, runs it through a CryptoStream, and
 * writes the output to a file or passes the bytes to onCompleted. Exceptions are caught inside the
 * task, logged, and reported through onFailed as a text message.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RaldaVio.SDK.EditorSDK.Controllers;
using UnityEngine;

namespace RaldaVio.SDK.EditorSDK.Helpers
{
    /// <summary>
    /// Stateless; every method takes the AESCryptoTransform to use, so the same password must be
    /// used to encrypt and to decrypt.
    /// </summary>
    public class AESHelper
    {
        /// <summary>
        /// Reads the plain file at filePath and writes its ciphertext to encryptedFilePath, then
        /// calls onCompleted with the output path. Both callbacks run on a pool thread, not the
        /// editor's main thread.
        /// </summary>
        public void EncryptFile(string encryptedFilePath, string filePath, AESCryptoTransform cryptoTransform, Action<string> onCompleted,
            Action<string> onFailed = null)
        {
            // The returned task is not awaited or stored, so a caller can learn of completion or
            // failure only through the callbacks.
            Task.Run((async () =>
            {
                    
                try
                {
                    var encryptor = cryptoTransform.GetEncryptor;
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        // Disposing this CryptoStream when its block ends flushes the final padded
                        // block into msEncrypt. That is why ToArray is read only after this block
                        // has closed.
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using(FileStream fs=new FileStream( filePath, FileMode.Open, FileAccess.Read))
                            {
                                // The whole source file is held in memory, then held again as
                                // ciphertext, so memory use is about twice the file size.
                                var data = new byte[fs.Length];
                                await fs.ReadAsync(data, 0, data.Length);
                    
                                await csEncrypt.WriteAsync(data, 0, data.Length);
                            }
                        }
                
                        using (FileStream fileStream = new FileStream(encryptedFilePath, FileMode.Create,
                                   FileAccess.ReadWrite))
                        {
                            var res = msEncrypt.ToArray();
                            await fileStream.WriteAsync(res, 0, res.Length);
                        }
                
                    }
                    
                    onCompleted?.Invoke(encryptedFilePath);
                }
                catch (Exception e)
                {
                    // Builds one message from the exception and its inner exception. The same text
                    // goes to the log and to onFailed.
                    string error = "Error encrypt file : " + e?.Message + " " + e?.StackTrace + " " +
                                   e?.InnerException?.Message + " " + e?.InnerException?.StackTrace;
                    Debug.Log(error);
                    onFailed?.Invoke(error);
                }

            })).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Same as the file overload, but takes the plain bytes directly. It calls FlushFinalBlock
        /// explicitly so the last block is in msEncrypt before ToArray while the CryptoStream is
        /// still open.
        /// </summary>
        public void EncryptFile(string encryptedFilePath, byte[] file, AESCryptoTransform cryptoTransform, Action<string> onCompleted,
            Action<string> onFailed = null)
        {
            Task.Run((async () =>
            {
                    
                try
                {
                    var encryptor = cryptoTransform.GetEncryptor;
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            await csEncrypt.WriteAsync(file, 0, file.Length);
                            csEncrypt.FlushFinalBlock();
                            using (FileStream fileStream = new FileStream(encryptedFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                var res = msEncrypt.ToArray();
                                await fileStream.WriteAsync(res, 0, res.Length);
                            }
                        }
                    }
                    
                    onCompleted?.Invoke(encryptedFilePath);
                }
                catch (Exception e)
                {
                    string error = "Error encrypt file : " + e?.Message + " " + e?.StackTrace + " " +
                                   e?.InnerException?.Message + " " + e?.InnerException?.StackTrace;
                    Debug.Log(error);
                    onFailed?.Invoke(error);
                }

            })).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Reads the encrypted file fully and writes the decrypted bytes to decryptedFilePath, then
        /// calls onCompleted with that path.
        /// </summary>
        public void DecryptFile(string filePath, string decryptedFilePath, AESCryptoTransform cryptoTransform, Action<string> onCompleted,
            Action<string> onFailed = null)
        {
            Task.Run((async () =>
            {
                    
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;
                    using (FileStream fs=new FileStream( filePath, FileMode.Open, FileAccess.Read))
                    {
                        var data = new byte[fs.Length];
                        await fs.ReadAsync(data, 0, data.Length);

                        using (MemoryStream msDecrypt = new MemoryStream(data))
                        {
                            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                // With zero padding the plaintext is as long as the ciphertext, so
                                // this buffer fits it. For example, a 100-byte file encrypts to
                                // 112 bytes and decrypts back to 112 bytes, the last 12 being the
                                // zero padding, which is written to the output as well.
                                var res = new byte[data.Length]; 
                                await csDecrypt.ReadAsync(res, 0, res.Length);
                                using (FileStream fileStream = new FileStream(decryptedFilePath, FileMode.Create,
                                           FileAccess.ReadWrite))
                                {
                                    await fileStream.WriteAsync(res, 0, res.Length);
                                }
                            }
                        }
                    }
                    onCompleted?.Invoke(decryptedFilePath);
                }
                catch (Exception e)
                {
                    string error = "Error decrypt file : " + e?.Message + " " + e?.StackTrace + " " +
                                   e?.InnerException?.Message + " " + e?.InnerException?.StackTrace;
                    Debug.Log(error);
                    onFailed?.Invoke(error);
                }

            })).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Decrypts an in-memory ciphertext to a file. Otherwise it works like the file-to-file
        /// overload.
        /// </summary>
        public void DecryptFile(byte[] file, string decryptedFilePath, AESCryptoTransform cryptoTransform, Action<string> onCompleted,
            Action<string> onFailed = null)
        {
            Task.Run((async () =>
            {
                    
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;
                    using (MemoryStream msDecrypt = new MemoryStream(file))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // msDecrypt wraps the input array, so its length equals the ciphertext
                            // length; for the same reason as above, the buffer fits the whole
                            // plaintext.
                            var res = new byte[msDecrypt.Length]; 
                            await csDecrypt.ReadAsync(res, 0, res.Length);
                            using (FileStream fileStream = new FileStream(decryptedFilePath, FileMode.Create,
                                       FileAccess.ReadWrite))
                            {
                                await fileStream.WriteAsync(res, 0, res.Length);
                            }
                        }
                    }
                    onCompleted?.Invoke(decryptedFilePath);
                }
                catch (Exception e)
                {
                    string error = "Error decrypt file : " + e?.Message + " " + e?.StackTrace + " " +
                                   e?.InnerException?.Message + " " + e?.InnerException?.StackTrace;
                    Debug.Log(error);
                    onFailed?.Invoke(error);
                }

            })).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Decrypts a file into memory and hands the bytes, including any trailing pad zeros, to
        /// onCompleted on the pool thread.
        /// </summary>
        public void DecryptFile(string filePath, AESCryptoTransform cryptoTransform, Action<byte[]> onCompleted,
            Action<string> onFailed = null)
        {
            Task.Run((async () =>
            {
                    
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;
                    using (FileStream fs=new FileStream( filePath, FileMode.Open, FileAccess.Read))
                    {
                        var data = new byte[fs.Length];
                        await fs.ReadAsync(data, 0, data.Length);
                        var res = new byte[data.Length]; 
                        using (MemoryStream msDecrypt = new MemoryStream(data))
                        {
                            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                await csDecrypt.ReadAsync(res, 0, res.Length);
                            }
                        }
                        // Invoked inside the try, so an exception thrown by the callback is caught
                        // and reported through onFailed as a decrypt error.
                        onCompleted?.Invoke(res);
                    }
                }
                catch (Exception e)
                {
                    string error = "Error decrypt file : " + e?.Message + " " + e?.StackTrace + " " +
                                   e?.InnerException?.Message + " " + e?.InnerException?.StackTrace;
                    Debug.Log(error);
                    onFailed?.Invoke(error);
                }

            })).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Memory-to-memory variant. As with the file variant, exceptions from onCompleted also end
        /// up in onFailed.
        /// </summary>
        public void DecryptFile(byte[] file, AESCryptoTransform cryptoTransform, Action<byte[]> onCompleted,
            Action<string> onFailed = null)
        {
            Task.Run((async () =>
            {
                    
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;
                    var res = new byte[file.Length]; 
                    using (MemoryStream msDecrypt = new MemoryStream(file))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            await csDecrypt.ReadAsync(res, 0, res.Length);
                        }
                    }
                    onCompleted?.Invoke(res);
                }
                catch (Exception e)
                {
                    string error = "Error decrypt file : " + e?.Message + " " + e?.StackTrace + " " +
                                   e?.InnerException?.Message + " " + e?.InnerException?.StackTrace;
                    Debug.Log(error);
                    onFailed?.Invoke(error);
                }

            })).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Holds one Rijndael instance set up as AES with a 256-bit key and a 128-bit block. The key
    /// and IV are fixed at construction.
    /// </summary>
    public class AESCryptoTransform
    {
        private Rijndael _cryptor;

        private byte[] _key;
        private byte[] _iv;
        private readonly byte[] SALT = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public AESCryptoTransform(string password)
        {
            _cryptor = Rijndael.Create();
            // The salt is fixed, so the same password always derives the same key and IV, and data
            // encrypted in one session can be decrypted in another.
            var passwordDeriveBytes = new Rfc2898DeriveBytes(password, SALT);
            // The key is the first 32 bytes of the derived stream and the IV the next 16. Changing
            // their order or sizes changes both values and makes earlier ciphertext unreadable.
            _key = passwordDeriveBytes.GetBytes(32);
            _iv = passwordDeriveBytes.GetBytes(16);
            // KeySize must be set before Key, because changing KeySize discards the current key.
            _cryptor.KeySize = 256;
            _cryptor.BlockSize = 128;
            _cryptor.Key = _key;
            _cryptor.IV = _iv;
        }
        
        /// <summary>
        /// Each read returns a new decryptor built from the stored key and IV. It also sets zero
        /// padding on the shared instance, which must match the padding used by GetEncryptor.
        /// </summary>
        public ICryptoTransform GetDecryptor
        {
            get
            {
                // Zero padding fills the last block with zero bytes and does not remove them on
                // decryption, which is why the decrypt methods keep the full ciphertext length.
                _cryptor.Padding = PaddingMode.Zeros;
                return _cryptor.CreateDecryptor(_key, _iv);
            }
        }
        
        public ICryptoTransform GetEncryptor
        {
            get
            {
                _cryptor.Padding = PaddingMode.Zeros;
                return _cryptor.CreateEncryptor(_key, _iv);
            }
        }
    }
}
