/*
 * Encrypts and decrypts strings with AES, using one key held in static state and returning Base64
 * text. Callers use the public AESEncrypt/AESDecrypt pair; each fills AesKey from DefaultKey when
 * none is set yet, then routes by IsRgbIVAES either to a Rijndael CBC path with a fixed IV or to
 * an ECB path with zero padding. The flag and the key are process-wide, so text must be decrypted
 * with the same key and the same IsRgbIVAES setting that encrypted it. The public methods log
 * errors through Trace and return empty text instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.EncryptAndDecrypt
{
    public static class AESManage
    {
        /// <summary>
        /// Used only when AesKey is still null at an encrypt or decrypt call; changing it later has
        /// no effect while AesKey is set.
        /// </summary>
        public static string DefaultKey = "YOUR-DEFAULT-AES-KEY-PLACEHOLDER";
        private static bool _isRgbIVAES = false;
        /// <summary>
        /// 支持AESRgbIVEncrypt方式加解密，如果为false,加解密使用AESEncrypt 和 AESDecrypt
        /// </summary>
        public static bool IsRgbIVAES { get { return _isRgbIVAES; } set { _isRgbIVAES = value; } }


        #region 设置密钥或密码  
        /// <summary>
        /// Shared by every caller; setting it directly bypasses SetAESPasswordKey, and the ECB path
        /// rejects anything but 32 bytes.
        /// </summary>
        private static byte[] _aesKey;
        //秘钥版本 添加32
        public static byte[] AesKey
        {
            get { return _aesKey; }
            set { _aesKey = value; }
        }

        /// <summary>
        /// Its UTF-8 bytes serve as the CBC initialisation vector and must total 16, Rijndael's
        /// default block size, or creating the transform fails.
        /// </summary>
        private static string IV
        {
            get { return @"IV-PLACEHOLDER16"; }
        }

        /// <summary>
        /// 秘钥版本需要 passKey 为rgbIV
        /// </summary>
        /// <param name="passKey"></param>
        public static void SetAESPasswordKey(string passKey)
        {
            // Empty or null input leaves the current key unchanged. Past 32 characters, the first
            // 32 characters are encoded, so non-ASCII text can give more than 32 bytes. Otherwise
            // the UTF-8 bytes are zero-padded or cut to 32, e.g. "abc" gives 61 62 63 followed by
            // 29 zero bytes.
            if (string.IsNullOrEmpty(passKey))
                return;
            if (passKey.Length > 32)
            {
                AesKey = Encoding.UTF8.GetBytes(passKey.Substring(0, 32));
                return;
            }

            var plainByte = Encoding.UTF8.GetBytes(passKey);
            if (plainByte != null)
            {
                AesKey = new byte[32];
                for (var i = 0; i < 32; i++)
                {
                    if (i < plainByte.Length)
                        AesKey[i] = plainByte[i];
                    else
                        AesKey[i] = 0;
                }
            }
        }
        #endregion

        /// <summary>
        /// 秘钥版本
        /// </summary>
        /// <param name="encryptStr"></param>
        /// <returns></returns>
        private static string AESRgbIVDecrypt(string encryptStr)
        {
            var rgbIV = Encoding.UTF8.GetBytes(IV);
            // Input that is not valid Base64 throws FormatException here, which the public
            // AESDecrypt catches.
            var toDecryptArray = Convert.FromBase64String(encryptStr);
            string strd = null;

            // Rijndael.Create defaults to CBC with PKCS7 padding, so the ciphertext must be a
            // multiple of 16 bytes and end in valid padding, or FlushFinalBlock throws.
            var rDel = Rijndael.Create();
            using (var mStream = new MemoryStream())
            {
                using (var cStream = new CryptoStream(mStream, rDel.CreateDecryptor(AesKey, rgbIV), CryptoStreamMode.Write))
                {
                    cStream.Write(toDecryptArray, 0, toDecryptArray.Length);
                    // FlushFinalBlock pushes the last block through and strips its padding before
                    // mStream is read; reading earlier would miss those bytes.
                    cStream.FlushFinalBlock();
                    strd = Encoding.UTF8.GetString(mStream.ToArray());
                }
            }
            rDel.Clear();
            return strd;
        }

        /// <summary>
        /// 秘钥版本
        /// </summary>
        /// <param name="plainStr"></param>
        /// <returns></returns>
        private static string AESRgbIVEncrypt(string plainStr)
        {
            var rgbIV = Encoding.UTF8.GetBytes(IV);
            var convertByteArr = Encoding.UTF8.GetBytes(plainStr);

            string strd = null;
            var rDel = Rijndael.Create();
            using (var mStream = new MemoryStream())
            {
                using (var cStream = new CryptoStream(mStream, rDel.CreateEncryptor(AesKey, rgbIV), CryptoStreamMode.Write))
                {
                    cStream.Write(convertByteArr, 0, convertByteArr.Length);
                    cStream.FlushFinalBlock();
                    // PKCS7 always adds 1 to 16 bytes, so a 16-byte input becomes 32 bytes of
                    // ciphertext and a 3-byte input becomes 16.
                    strd = Convert.ToBase64String(mStream.ToArray());
                }
            }
            rDel.Clear();
            return strd;
        }

        #region 加密算法

        private static string AESEncrypt(string toEncrypt)
        {
            var result = "";
            // These checks run before any work; the public AESEncrypt catches what they throw and
            // returns an empty string.
            if (AesKey == null)
            {
                throw new Exception("AES Encrypt Key Is Null.");
            }
            else if (AesKey.Length != 32)
            {
                throw new Exception("AES Encrypt Key Is Invalid.");
            }

            if (string.IsNullOrEmpty(toEncrypt))
            {
                throw new Exception("AES Encrypt Content Is Null.");
            }

            var rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = AesKey;
            rijndaelManaged.Mode = CipherMode.ECB;
            // Zero padding fills the last block with zero bytes, e.g. "abc" (3 bytes) becomes 16
            // bytes of ciphertext and 24 Base64 characters.
            rijndaelManaged.Padding = PaddingMode.Zeros;

            try
            {
                var spList = Encoding.UTF8.GetBytes(toEncrypt);
                var tRes = rijndaelManaged.CreateEncryptor().TransformFinalBlock(spList, 0, spList.Length);
                result = Convert.ToBase64String(tRes, 0, tRes.Length);
            }
            catch (Exception ex)
            {
                Trace.TraceError("AESEncrypt failed:" + ex.Message);
                // Null here, unlike the decrypt path's empty string; only this value lets the
                // public AESEncrypt return null when returnNull is true.
                result = null;
            }

            return result;
        }

        #endregion

        #region 解密算法
        private static string AESDecrypt(string toDecrypt)
        {
            var result = "";

            if (AesKey == null)
            {
                throw new Exception("AES Decrypt Key Is Null.");
            }
            else if (AesKey.Length != 32)
            {
                throw new Exception("AES Decrypt Key Is Invalid.");
            }

            if (string.IsNullOrEmpty(toDecrypt))
            {
                throw new Exception("AES Decrypt Content Is Null.");
            }

            var rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = AesKey;
            rijndaelManaged.Mode = CipherMode.ECB;
            // No padding is removed, so the zeros added by encryption remain until the public
            // AESDecrypt strips them; input whose length is not a multiple of 16 bytes makes
            // TransformFinalBlock throw, giving an empty string.
            rijndaelManaged.Padding = PaddingMode.None;
            try
            {
                var enList = Convert.FromBase64String(toDecrypt);
                var tRes = rijndaelManaged.CreateDecryptor().TransformFinalBlock(enList, 0, enList.Length);
                result = Encoding.UTF8.GetString(tRes);
            }
            catch (Exception ex)
            {
                Trace.TraceError("AESDecrypt failed:" + ex.Message);
                result = "";
            }

            return result;
        }
        #endregion

        public static string AESEncrypt(string plainStr, bool returnNull)
        {
            var result = "";
            try
            {
                if (AesKey == null)
                {
                    // The first call without a key installs DefaultKey for all later calls in the
                    // process.
                    SetAESPasswordKey(DefaultKey);
                }

                if (IsRgbIVAES)
                {
                    result = AESRgbIVEncrypt(plainStr);
                }
                else
                {
                    result = AESEncrypt(plainStr);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("AESEncrypt failed:" + ex.Message);
                result = "";
            }

            // returnNull only decides whether a null result stays null; failures caught here
            // already give an empty string.
            if (returnNull)
            {
                return result;
            }
            return result ?? string.Empty;

        }


        public static string AESDecrypt(string encryptStr, bool returnNull)
        {
            // Empty input returns before any key setup: "" or null depending on returnNull.
            if (string.IsNullOrEmpty(encryptStr))
            {
                if (!returnNull)
                    return "";
                return null;
            }

            var result = "";
            try
            {
                if (AesKey == null)
                {
                    SetAESPasswordKey(DefaultKey);
                }

                if (IsRgbIVAES)
                {
                    result = AESRgbIVDecrypt(encryptStr);
                }
                else
                {
                    result = AESDecrypt(encryptStr);
                }

                if (!String.IsNullOrEmpty(result))
                {
                    // Removes every NUL character, not only trailing ones, so a plaintext that
                    // itself contained NULs loses them too.
                    result = result.Replace("\0", "");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("AESDecrypt failed:" + ex.Message);
                result = "";
            }

            if (returnNull)
            {
                return result;
            }

            return result ?? string.Empty;
        }

    }
}
