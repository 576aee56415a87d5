/*
 * Stores the calculation configurations as JSON, either as strings passed to and from the caller
 * or as AES-encrypted files on disk. Saving serializes the object graph to a uniquely named temp
 * file, encrypts that file to the destination and then deletes the temp file. Loading reverses
 * this: it decrypts to a temp file, reads its text and deletes it. Both directions derive key and
 * IV from the same password, salt and iteration count, so those three values must stay identical
 * between whatever writes a file and whatever reads it. The public save and load methods report
 * failure through their return values instead of throwing.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace JalriTix.Calc.UI.DataStructure
{
    public static class DataManager
    {
        #region Private Constants

        #region File Extensions

        /// <summary>
        /// Extension given to the temporary files; the GUID-based names contain no dot, so
        /// Path.ChangeExtension simply appends it.
        /// </summary>
        private const string fileEncExtension = ".enc";

        #endregion File Extensions

        #region Secret Keys

        //pass key to encrypt and decrypt files
        private const string passwordEnc = "<ENCRYPTION_PASSWORD_PLACEHOLDER>";

        //encrypt and decrypt files of calculation data
        private static readonly byte[] m_salt = new byte[]
        { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
          0x00, 0x00 };

        /// <summary>
        /// PBKDF2 iteration count passed to both EncryptFile and DecryptFile; changing it changes
        /// the derived key and IV, so files written before the change can no longer be decrypted.
        /// </summary>
        private static int m_iterations = 1042;

        #endregion Secret Keys

        #endregion Private Constants

        #region Public Methods

        #region Load JSon

        /// <summary>
        /// Reads the JSON stored under configKey and deserializes it; for a Dictionary, a missing
        /// key throws KeyNotFoundException, which is not caught here.
        /// </summary>
        public static ParameterCalculationConfigs LoadJSONFromExtensibleStorage(IDictionary<string, string> jsonString,
            string configKey)
        {
            // The "as" cast yields null instead of throwing when the result is not a
            // ParameterCalculationConfigs, as with the JSON literal null.
            ParameterCalculationConfigs pcs = JsonConvert.DeserializeObject(jsonString[configKey],
                        typeof(ParameterCalculationConfigs)) as ParameterCalculationConfigs;

            return pcs;
        }

        /// <summary>
        /// Same deserialization as the overload above, for JSON text the caller already holds, such
        /// as the string returned by LoadJsonAsEncryptedFile.
        /// </summary>
        public static ParameterCalculationConfigs LoadJSONFromExtensibleStorage(string jsonString)
        {
            ParameterCalculationConfigs pcs = JsonConvert.DeserializeObject(jsonString, typeof(ParameterCalculationConfigs)) as ParameterCalculationConfigs;

            return pcs;
        }
        #endregion Load Json

        #region Create Json Structure

        /// <summary>
        /// Uses Json.NET defaults, so property names come from the model's JsonProperty attributes;
        /// for example, CalculationConfigs is written as "Configs". The output can be read back by
        /// LoadJSONFromExtensibleStorage.
        /// </summary>
        public static string CreateJSONStructure(ParameterCalculationConfigs pcc)
        {
            return JsonConvert.SerializeObject(pcc);
        }

        #endregion Create Json Structure

        #region Write Json Structure

        /// <summary>
        /// Writes the plain JSON that EncryptFile then reads as its source. When pcs is null
        /// nothing is written, so with the fresh temp path from SaveJsonAsEncryptedFile,
        /// EncryptFile later fails to open the file and the save returns false.
        /// </summary>
        private static void WriteJsonStructureToFile(string filePath, ParameterCalculationConfigs pcs)
        {
            try
            {
                if (pcs != null)
                {
                    // File.CreateText creates or overwrites the file as UTF-8; disposing the
                    // writer flushes all serialized text before encryption reads it.
                    using (StreamWriter file = File.CreateText(filePath))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        serializer.Serialize(file, pcs);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged so that SaveJsonAsEncryptedFile's catch decides the outcome.
                throw;
            }
        }

        #endregion Write Json Structure

        #region Load Protected File

        /// <summary>
        /// Returns the decrypted JSON text, or an empty string when filePath does not exist,
        /// decryption produced no temp file, or any step threw; callers pass the result to
        /// LoadJSONFromExtensibleStorage.
        /// </summary>
        public static string LoadJsonAsEncryptedFile(string filePath)
        {
            string jsonString = string.Empty;

            // A fresh GUID per call keeps concurrent loads from sharing a temp file.
            string tmpJson = Path.ChangeExtension(Path.GetTempPath() + Guid.NewGuid().ToString(), fileEncExtension);

            try
            {
                if (File.Exists(filePath))
                {
                    // DecryptFile reports no errors to this method; success is detected only
                    // through the File.Exists check below.
                    DecryptFile(filePath, tmpJson, passwordEnc, m_salt, m_iterations);

                    // DecryptFile creates its destination with FileMode.CreateNew, so the temp
                    // file exists only if decryption got as far as opening its output stream.
                    if (File.Exists(tmpJson))
                    {
                        using (StreamReader stream = File.OpenText(tmpJson))
                        {
                            jsonString = stream.ReadToEnd();
                        }

                        // The temp file holds plain JSON, so it is removed right after reading to
                        // keep the decrypted text out of the temp folder.
                        if (File.Exists(tmpJson))
                        {
                            File.Delete(tmpJson);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Stays empty on every failure path, because the catch leaves jsonString at its
            // initial value.
            return jsonString;
        }

        #endregion Load Protected File

        #region Save Protected File

        /// <summary>
        /// Returns true only when both serialization and encryption complete. Any exception yields
        /// false, including the FileNotFoundException raised when pcs is null and no temp file was
        /// written.
        /// </summary>
        public static bool SaveJsonAsEncryptedFile(string filePath, ParameterCalculationConfigs pcs)
        {
            bool isSaved = false;
            // A new GUID per call keeps concurrent saves from sharing a temp file.
            string tmpJson = Path.ChangeExtension(Path.GetTempPath() + Guid.NewGuid().ToString(), fileEncExtension);

            try
            {
                // Order matters: the plain JSON must be fully written and its writer closed before
                // EncryptFile opens the same path for reading.
                WriteJsonStructureToFile(tmpJson, pcs);

                // Replaces any existing file at filePath, since EncryptFile opens it with
                // FileMode.Create.
                EncryptFile(tmpJson, filePath, passwordEnc, m_salt, m_iterations);

                isSaved = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success and failure alike, so the unencrypted JSON is deleted whether or
                // not encryption succeeded.
                if (File.Exists(tmpJson))
                {
                    File.Delete(tmpJson);
                }
            }

            return isSaved;
        }

        #endregion Save Protected File

        #endregion Public Methods

        #region Private Methods

        #region Encrypt/Decrypt Files

        /// <summary>
        /// Mirrors EncryptFile, using the same key derivation, sizes and CBC mode but a decryptor
        /// instead of an encryptor. The plaintext goes to destinationFilename, which must not exist
        /// yet because of FileMode.CreateNew.
        /// </summary>
        private static void DecryptFile(string sourceFilename, string destinationFilename, string password,
            byte[] salt, int iterations)
        {
            try
            {
                AesManaged aes = new AesManaged();
                // LegalBlockSizes[0].MaxSize for AES is 128 bits, giving a 16-byte block and IV.
                aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
                // LegalKeySizes[0].MaxSize for AES is 256 bits, giving a 32-byte key.
                aes.KeySize = aes.LegalKeySizes[0].MaxSize;

                // Derives key material deterministically from password, salt and iteration count,
                // which lets a separate run decrypt without any stored key.
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt, iterations);

                // Key and IV come from one derived byte stream in sequence: the first 32 bytes
                // (256/8) become the key and the next 16 bytes (128/8) the IV. EncryptFile must
                // request them in the same order and sizes, or decryption yields garbage or a
                // padding error.
                aes.Key = key.GetBytes(aes.KeySize / 8);
                aes.IV = key.GetBytes(aes.BlockSize / 8);
                aes.Mode = CipherMode.CBC;

                ICryptoTransform transform = aes.CreateDecryptor(aes.Key, aes.IV);

                using (FileStream destination = new FileStream(destinationFilename, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(destination, transform, CryptoStreamMode.Write))
                    {
                        try
                        {
                            using (FileStream source = new FileStream(sourceFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // Bytes flow from source through the CryptoStream into
                                // destination; the final block and its padding are only processed
                                // when the stream is finalized.
                                source.CopyTo(cryptoStream);
                            }
                        }
                        catch (CryptographicException exception)
                        {
                            // Only a padding failure whose message matches this exact text is
                            // wrapped in ApplicationException; the check compares the message
                            // string, so it depends on the runtime's English wording.
                            if (exception.Message == "Padding is invalid and cannot be removed.")
                            {
                                throw new ApplicationException("Universal Microsoft Cryptographic Exception (Not to be believed!)", exception);
                            }

                            // Other cryptographic errors are rethrown unchanged to the enclosing
                            // try.
                            throw;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Encrypts sourceFilename into destinationFilename with AES-CBC, deriving key and IV as
        /// DecryptFile does; any failure is rethrown to SaveJsonAsEncryptedFile.
        /// </summary>
        private static void EncryptFile(string sourceFilename, string destinationFilename, string password,
            byte[] salt, int iterations)
        {
            try
            {
                AesManaged aes = new AesManaged();
                aes.BlockSize = aes.LegalBlockSizes[0].MaxSize;
                aes.KeySize = aes.LegalKeySizes[0].MaxSize;

                // Must match DecryptFile's derivation exactly (same password, salt and iterations)
                // for saved files to be readable.
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt, iterations);

                // The first 32 derived bytes form the key and the next 16 form the IV, in the same
                // order DecryptFile uses.
                aes.Key = key.GetBytes(aes.KeySize / 8);
                aes.IV = key.GetBytes(aes.BlockSize / 8);
                aes.Mode = CipherMode.CBC;

                ICryptoTransform transform = aes.CreateEncryptor(aes.Key, aes.IV);

                // FileMode.Create truncates an existing file, so an earlier save at the same path
                // is replaced.
                using (FileStream destination = new FileStream(destinationFilename, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(destination, transform, CryptoStreamMode.Write))
                    {
                        using (FileStream source = new FileStream(sourceFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            source.CopyTo(cryptoStream);
                        }

                        // Writes the last block with its padding, so the ciphertext length is a
                        // multiple of 16; for example, a 100-byte JSON file becomes 112 bytes.
                        cryptoStream.FlushFinalBlock();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Encrypt/Decrypt Files

        #endregion Private Methods

    }
}
