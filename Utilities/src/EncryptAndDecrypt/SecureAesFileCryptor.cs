/*
 * Encrypts and decrypts whole files with AES-256 as streams. The password overloads draw a random
 * salt, derive a 32-byte key through DeriveKeyFromPassword and write the file as salt, IV, then
 * ciphertext; the key overloads skip the salt and write IV, then ciphertext. Each decrypt method
 * reads those headers in the same order before streaming the rest through a CryptoStream, so a
 * file must be decrypted by the overload family that wrote it. Aes.Create defaults to CBC with
 * PKCS7 padding, and none of these methods change that.
 */
namespace Utilities.EncryptAndDecrypt
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public static class SecureAesFileCryptor
    {
        // AES-256 的密钥固定为 32 字节（256 位）
        // AES 的 IV 固定为 16 字节（128 位），无论密钥长度如何。
        // 密钥长度	推荐用途	安全性等级
        // 128 bit	一般文件加密	✅ 安全
        // 192 bit	中等安全	✅ 安全
        // 256 bit	高等安全	✅ 推荐（国家合规要求）
        private const int KEY_SIZE_BYTES = 32;//AES-256
        private const int SALT_SIZE_BYTES = 16; // 16字节 = 128位 的盐值
        private const int IV_SIZE_BYTES = 16;   // AES块大小固定16字节

        /// <summary>
        /// 使用 PBKDF2 从密码 + 盐派生 AES 256位密钥，加密文件
        /// 输出格式：[16字节盐][16字节IV][加密数据]
        /// 使用：
        /// SecureAesFileCryptor.EncryptFile("plain.txt", "enc.bin", "mypassword123");
        /// SecureAesFileCryptor.DecryptFile("enc.bin", "plain.txt", "mypassword123");
        /// </summary>
        public static void EncryptFile(string inputFilePath, string outputFilePath, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentException("密码不能为空。");

            // 1. 生成随机盐（16字节）
            var salt = new byte[SALT_SIZE_BYTES];
            // A fresh salt per file means the same password yields a different key for every file.
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }

            // 2. 用密码 + 盐派生 AES-256 密钥（100,000 次迭代，足够安全）
            var key = DeriveKeyFromPassword(password, salt);

            // 3. 使用 AES-256 + CBC 模式（生成随机 IV）
            using (var aes = Aes.Create())
            {
                // The key comes from the default 100,000 iterations; DecryptFile uses the default
                // too, and the count is not stored in the file, so both sides must keep the same
                // default.
                aes.Key = key;
                aes.GenerateIV(); // 16字节随机IV

                // File.Create overwrites an existing output file; the headers go in before any
                // ciphertext.
                using (var outputStream = File.Create(outputFilePath))
                {
                    // 写入盐（16字节）
                    outputStream.Write(salt, 0, SALT_SIZE_BYTES);
                    // 写入IV（16字节）
                    outputStream.Write(aes.IV, 0, IV_SIZE_BYTES);

                    // 加密写入
                    using (var encryptor = aes.CreateEncryptor())
                    using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                    using (var inputStream = File.OpenRead(inputFilePath))
                    {
                        inputStream.CopyTo(cryptoStream);
                        // Emits the final padded block before the streams close, so even an empty
                        // input produces one 16-byte block after the headers.
                        cryptoStream.FlushFinalBlock();
                    }
                }
            }
        }

        /// <summary>
        /// 使用密码解密文件
        /// </summary>
        public static void DecryptFile(string inputFilePath, string outputFilePath, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentException("密码不能为空。");

            using (var inputStream = File.OpenRead(inputFilePath))
            {
                // 1. 读取盐（前16字节）
                var salt = new byte[SALT_SIZE_BYTES];
                // Each Read advances the position, so after the 16-byte salt and 16-byte IV the
                // CryptoStream starts exactly at the ciphertext.
                if (inputStream.Read(salt, 0, SALT_SIZE_BYTES) != SALT_SIZE_BYTES)
                    throw new InvalidOperationException("密文文件损坏：Salt 不完整。");

                // 2. 读取 IV（接下来的16字节）
                var iv = new byte[IV_SIZE_BYTES];
                if (inputStream.Read(iv, 0, IV_SIZE_BYTES) != IV_SIZE_BYTES)
                    throw new InvalidOperationException("密文文件损坏：IV 不完整。");

                // 3. 重新派生密钥（必须与加密时一致）
                var key = DeriveKeyFromPassword(password, salt);

                // 4. 解密
                using (var aes = Aes.Create())
                {
                    // A wrong password still yields a key; the mismatch typically shows up only as
                    // a CryptographicException from the padding check during CopyTo, after the
                    // output file has been created.
                    aes.Key = key;
                    aes.IV = iv;

                    using (var decryptor = aes.CreateDecryptor())
                    using (var cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                    using (var outputStream = File.Create(outputFilePath))
                    {
                        cryptoStream.CopyTo(outputStream);
                    }
                }
            }
        }

        /// <summary>
        /// 直接使用固定密钥（非密码）加密（用于信任环境）
        /// </summary>
        public static void EncryptFile(string inputFilePath, string outputFilePath, byte[] key)
        {
            // Rejects keys that are not exactly 32 bytes before any file is opened.
            ValidateKey(key);

            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();

                using (var outputStream = File.Create(outputFilePath))
                {
                    // The layout is the 16-byte IV, then the ciphertext, e.g. a 10-byte input
                    // gives a 32-byte file.
                    outputStream.Write(aes.IV, 0, IV_SIZE_BYTES); // 只写 IV（无 Salt）

                    using (var encryptor = aes.CreateEncryptor())
                    using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                    using (var inputStream = File.OpenRead(inputFilePath))
                    {
                        inputStream.CopyTo(cryptoStream);
                        cryptoStream.FlushFinalBlock();
                    }
                }
            }
        }

        /// <summary>
        /// 直接使用固定密钥（非密码）解密
        /// </summary>
        public static void DecryptFile(string inputFilePath, string outputFilePath, byte[] key)
        {
            ValidateKey(key);

            using (var inputStream = File.OpenRead(inputFilePath))
            {
                var iv = new byte[IV_SIZE_BYTES];
                // A file shorter than 16 bytes fails here; otherwise decryption starts right after
                // the IV.
                if (inputStream.Read(iv, 0, IV_SIZE_BYTES) != IV_SIZE_BYTES)
                    throw new InvalidOperationException("密文文件损坏：IV 不完整。");

                using (var aes = Aes.Create())
                {
                    aes.Key = key;
                    aes.IV = iv;

                    using (var decryptor = aes.CreateDecryptor())
                    using (var cryptoStream = new CryptoStream(inputStream, decryptor, CryptoStreamMode.Read))
                    using (var outputStream = File.Create(outputFilePath))
                    {
                        cryptoStream.CopyTo(outputStream);
                    }
                }
            }
        }

        // ==================== 核心工具方法 ====================

        /// <summary>
        /// 从密码 + 盐派生 AES-256 密钥（PBKDF2，100,000 次迭代）
        /// </summary>
        public static byte[] DeriveKeyFromPassword(string password, byte[] salt, int iterations = 100000)
        {
            // Rfc2898DeriveBytes with this constructor uses HMAC-SHA1, and the same password, salt
            // and iteration count always give the same 32 bytes, which is what lets DecryptFile
            // rebuild the key.
            if (string.IsNullOrEmpty(password))
                throw new ArgumentException("密码不能为空。");
            // Eight bytes is also the smallest salt Rfc2898DeriveBytes itself accepts.
            if (salt == null || salt.Length < 8)
                throw new ArgumentException("盐值至少需要 8 字节。");

            using (var deriveBytes = new Rfc2898DeriveBytes(password, salt, iterations))
            {
                return deriveBytes.GetBytes(KEY_SIZE_BYTES); // 返回 32 字节（AES-256）
            }
        }

        /// <summary>
        /// 验证 AES-256 密钥长度
        /// </summary>
        private static void ValidateKey(byte[] key)
        {
            // Only 32-byte keys pass, so 16- and 24-byte AES keys are refused even though Aes
            // accepts them.
            if (key == null || key.Length != KEY_SIZE_BYTES)
                throw new ArgumentException($"密钥必须是 {KEY_SIZE_BYTES} 字节（AES-256）。");
        }
    }
}
