using System;
using System.Text;
using System.Security.Cryptography;

namespace PIG.LicenseManagers
{
    /// <summary>
    /// SHA-256 helpers that return Base64 text.
    /// </summary>
    internal class Hash
    {
        /// <summary>
        /// The result is Base64 of the 32-byte hash followed by the salt bytes, so the salt can be
        /// read back from the tail. Passing that salt again reproduces the same string. For
        /// example, an 8-byte salt gives 40 bytes, which is 56 Base64 characters.
        /// </summary>
        public static string ComputeHash(string plainText, byte[] salt)
        {
            // Define min and max salt sizes.
            int SALT_MIN_SIZE = 4;
            int SALT_MAX_SIZE = 16;

            // Generate a random number for the size of the salt.
            byte[] saltBytes = null;

            if (salt != null) // if gave salt use it
            {
                saltBytes = salt;
            }
            else // if none, generate salt
            {
                // The upper bound of Random.Next is exclusive, so generated salts are 4 to 15
                // bytes long. GetNonZeroBytes below means they never contain a zero byte.
                saltBytes = new byte[new Random().Next(SALT_MIN_SIZE, SALT_MAX_SIZE)];

                // Initialize a random number generator.
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

                // Fill the salt with cryptographically strong byte values.
                rng.GetNonZeroBytes(saltBytes);
                rng.Dispose();
            }


            // Convert plain text into a byte array.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            byte[] plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (int i = 0; i < plainTextBytes.Length; i++)
                plainTextWithSaltBytes[i] = plainTextBytes[i];

            // Append salt bytes to the resulting array.
            for (int i = 0; i < saltBytes.Length; i++)
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

            byte[] hash = null;

            // Compute hash value of our plain text with appended salt.
            SHA256Managed hashed = new SHA256Managed();
            // The hash covers the text bytes first and then the salt. Changing that order changes
            // every stored value.
            hash = hashed.ComputeHash(plainTextWithSaltBytes);
            hashed.Dispose();
            // Create array which will hold hash and original salt bytes.
            byte[] hashWithSaltBytes = new byte[hash.Length +
                                                saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hash.Length; i++)
                hashWithSaltBytes[i] = hash[i];

            // Append salt bytes to the result.
            for (int i = 0; i < saltBytes.Length; i++)
                hashWithSaltBytes[hash.Length + i] = saltBytes[i];

            // Convert result into a base64-encoded string.
            return Convert.ToBase64String(hashWithSaltBytes);
        }

        /// <summary>
        /// Unsalted: the same text always gives the same 44-character string. A null text throws in
        /// GetBytes.
        /// </summary>
        public static string ComputeHash(string plainText)
        {
            // Convert plain text into a byte array.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            byte[] hash = null;

            // Compute hash value of our plain text.
            SHA256Managed hashed = new SHA256Managed();
            hash = hashed.ComputeHash(plainTextBytes);
            hashed.Dispose();
            // Create array which will hold hash bytes.
            byte[] hashWithSaltBytes = new byte[hash.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hash.Length; i++)
                hashWithSaltBytes[i] = hash[i];

            // Convert result into a base64-encoded string.
            return Convert.ToBase64String(hashWithSaltBytes);
        }

    }
}
