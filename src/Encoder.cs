/*
 * Static helpers that turn strings into uppercase hexadecimal MD5 or SHA-512 digests of their
 * ASCII bytes, and convert strings to and from Base64 through UTF-8. The methods share no state
 * and can be called in any order.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Security.Cryptography;


public class Encoder
{
    public static string CalculateMD5Hash(string input)
    {
        // Null or empty input returns an empty string instead of the digest of zero bytes.
        if (string.IsNullOrEmpty(input))
            return string.Empty;

        // ASCII encoding replaces each non-ASCII character with '?' before hashing.
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        using (MD5 md5 = MD5.Create())
        {
            if (null == md5)
            {
                Debug.LogError("Cannot Create MD5 => Check Strip");
                return string.Empty;
            }

            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" writes each byte as two uppercase hex digits, so the 16-byte MD5 digest
                // becomes 32 characters.
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }
    }

    public static string CalculateSHA512Hash(string input)
    {
        // Unlike the MD5 helper, an empty string is hashed; the 64-byte digest gives 128 hex
        // characters.
        SHA512 sha512 = SHA512Managed.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = sha512.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    public static string Base64Encode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    public static string Base64Decode(string base64EncodedData)
    {
        // Input that is not valid Base64 makes FromBase64String throw a FormatException.
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }



}
