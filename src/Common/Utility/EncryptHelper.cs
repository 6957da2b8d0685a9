/*
 * Symmetric encryption and decryption with the framework's Rijndael defaults, plus RSA signature
 * checks. The password overloads derive a 16-byte key and a 16-byte IV with PBKDF2 from two
 * separate password and salt pairs, so decryption must repeat the same passwords, salts and
 * iteration count used to encrypt. The stream overloads buffer the whole input in memory and
 * funnel into RijndaelEncrypt or RijndaelDecrypt, which each make one CryptoStream pass.
 * VerifySignature rebuilds an RSA public key from fixed byte positions in a raw key blob and
 * checks a PKCS#1 SHA-1 signature.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Common.Utility
{
    public static class EncryptHelper
    {
        /// <summary>
        /// The default PBKDF2 iteration count for every password-based overload. Changing it makes
        /// existing ciphertext undecryptable unless callers pass the old count.
        /// </summary>
        private const int RijndaelIterations = 1000;

        public static byte[] Encrypt(byte[] data, string password, string ivPassword, string salt, string ivSalt, int iterations = RijndaelIterations)
        {
            // Salts are UTF-8 encoded here; the resulting byte salts must be at least 8 bytes
            // long, or Rfc2898DeriveBytes throws.
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            byte[] ivSaltBytes = Encoding.UTF8.GetBytes(ivSalt);

            return Encrypt(data, password, ivPassword, saltBytes, ivSaltBytes, iterations);
        }

        public static byte[] Encrypt(byte[] data, string password, string ivPassword, byte[] salt, byte[] ivSalt, int iterations = RijndaelIterations)
        {
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt, iterations);
            // 16 bytes gives a 128-bit key. The IV comes from a second derivation with its own
            // password and salt.
            byte[] key = deriveBytes.GetBytes(16);
            deriveBytes = new Rfc2898DeriveBytes(ivPassword, ivSalt, iterations);
            byte[] iv = deriveBytes.GetBytes(16);

            return RijndaelEncrypt(data, key, iv);
        }

        public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            return RijndaelEncrypt(data, key, iv);
        }

        public static byte[] Encrypt(Stream input, byte[] key, byte[] iv)
        {
            // A MemoryStream is used as is, and ToArray then returns its whole contents regardless
            // of Position; other streams are copied from their current position in 16 KiB chunks.
            MemoryStream memoryStream = input as MemoryStream;
            if (memoryStream == null)
            {
                memoryStream = new MemoryStream();
                int read;
                byte[] buffer = new byte[16384];
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }
                memoryStream.Position = 0;
            }

            return RijndaelEncrypt(memoryStream.ToArray(), key, iv);
        }

        public static MemoryStream EncryptToStream(Stream input, byte[] key, byte[] iv)
        {
            MemoryStream memoryStream = input as MemoryStream;
            int read;
            byte[] buffer;
            if (memoryStream == null)
            {
                memoryStream = new MemoryStream();
                buffer = new byte[16384];
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }
                memoryStream.Position = 0;
            }

            // Position is reset so the caller reads the ciphertext from the start.
            MemoryStream result = new MemoryStream(RijndaelEncrypt(memoryStream.ToArray(), key, iv));
            result.Position = 0;
            return result;
        }

        public static MemoryStream Decrypt(Stream input, string password, string ivPassword, byte[] salt, byte[] ivSalt, int iterations = RijndaelIterations)
        {
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt, iterations);
            byte[] key = deriveBytes.GetBytes(16);
            deriveBytes = new Rfc2898DeriveBytes(ivPassword, ivSalt, iterations);
            byte[] iv = deriveBytes.GetBytes(16);

            // Length requires a seekable stream. The loop stops when Read returns 0, which also
            // happens once offset reaches count, because the requested count is then 0.
            long length = input.Length;
            byte[] buffer = new byte[length];
            int count = (int)System.Math.Min(int.MaxValue, length);
            int offset = 0;
            int read;
            do
            {
                read = input.Read(buffer, offset, count - offset);
                offset += read;
            } while (read != 0);

            MemoryStream result = new MemoryStream(RijndaelDecrypt(buffer, key, iv));
            result.Position = 0;
            return result;
        }

        public static MemoryStream Decrypt(Stream input, byte[] key, byte[] iv)
        {
            long length = input.Length;
            byte[] buffer = new byte[length];
            int count = (int)System.Math.Min(int.MaxValue, length);
            int offset = 0;
            int read;
            do
            {
                read = input.Read(buffer, offset, count - offset);
                offset += read;
            } while (read != 0);

            MemoryStream result = new MemoryStream(RijndaelDecrypt(buffer, key, iv));
            result.Position = 0;
            return result;
        }

        public static string DecryptToString(byte[] data, string password, string ivPassword, byte[] salt, byte[] ivSalt, int iterations = RijndaelIterations)
        {
            string result = null;

            using (MemoryStream input = new MemoryStream(data))
            {
                // The decrypted stream is disposed here, after StreamHelper.ToString has consumed
                // it.
                using (MemoryStream output = Decrypt(input, password, ivPassword, salt, ivSalt, iterations))
                {
                    result = StreamHelper.ToString(output);
                }
            }

            return result;
        }

        private static byte[] RijndaelDecrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (Rijndael rijndael = Rijndael.Create())
            {
                using (ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv))
                {
                    MemoryStream output = new MemoryStream();
                    // Disposing the CryptoStream flushes the final block and strips padding, so a
                    // wrong key or IV usually surfaces here as a CryptographicException.
                    using (CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                    }

                    // ToArray still works after the CryptoStream has closed output.
                    return output.ToArray();
                }
            }
        }

        public static byte[] RijndaelEncrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (Rijndael rijndael = Rijndael.Create())
            {
                using (ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv))
                {
                    MemoryStream output = new MemoryStream();
                    using (CryptoStream cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                    }

                    // Output is read only after disposal, because disposing writes the last padded
                    // block; reading it earlier would miss that block.
                    return output.ToArray();
                }
            }
        }

        public static RSAParameters GetRSAParameters(byte[] publicKey)
        {
            RSAParameters parameters = new RSAParameters();

            // With these fixed offsets, publicKey must hold at least 294 bytes, or indexing throws
            // IndexOutOfRangeException. The modulus is bytes 33 to 288 and the exponent is bytes
            // 291 to 293, both copied in order.
            int modulusOffset = 33;
            int modulusLength = 256;
            int exponentOffset = 291;
            int exponentLength = 3;

            byte[] modulus = new byte[modulusLength];
            for (int i = 0; i < modulusLength; i++)
            {
                modulus[i] = publicKey[modulusOffset + i];
            }

            byte[] exponent = new byte[exponentLength];
            for (int i = 0; i < exponentLength; i++)
            {
                exponent[i] = publicKey[exponentOffset + i];
            }

            parameters.Modulus = modulus;
            parameters.Exponent = exponent;

            return parameters;
        }

        public static bool VerifySignature(byte[] data, byte[] signature, byte[] publicKey)
        {
            SHA1 sha1 = SHA1.Create();
            byte[] hash = sha1.ComputeHash(data);

            RSAParameters parameters = GetRSAParameters(publicKey);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
            // ImportParameters replaces the provider's own key with the modulus and exponent read
            // from publicKey.
            rsa.ImportParameters(parameters);

            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(rsa);
            deformatter.SetHashAlgorithm("SHA1");

            // Returns false, rather than throwing, when the signature does not match the hash.
            return deformatter.VerifySignature(hash, signature);
        }
    }
}
