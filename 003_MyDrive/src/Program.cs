/*
 * Compares two fixed files by reading both fully into memory, MD5-hashing matching 512-byte chunks
 * across the shorter file's length, printing each matching hash, then reporting the matching-chunk
 * count and percentage and waiting for a key.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace MyDrive {
    class Program {
        static void Main(string[] args) {
            string file1 = @"C:\data\temp\mydrive\cv1.doc";
            string file2 = @"C:\data\temp\mydrive\cv2.doc";
            FileStream fs1 = File.OpenRead(file1);
            FileStream fs2 = File.OpenRead(file2);
            MD5 md5Hasher = MD5.Create();
            long fs1Length = fs1.Length;
            long fs2Length = fs2.Length;
            byte[] fs1_buffer = new byte[fs1Length];
            byte[] fs2_buffer = new byte[fs2Length];
            int buffer_len = 512;
            fs1.Read(fs1_buffer, 0, (int)fs1Length);
            fs2.Read(fs2_buffer, 0, (int)fs2Length);
            fs1.Close();
            fs2.Close();
            // Only the shorter length is compared; extra bytes in the longer file are never
            // counted.
            long maxTaille = fs1Length;
            if (fs2Length < fs1Length) {
                maxTaille = fs2Length;
            }
            long nbChunks = 0;
            // Ceiling division: 1300 bytes gives (1300+511)/512 = 3 chunks, the last holding 276
            // bytes.
            long maxIter = (maxTaille + buffer_len - 1) / buffer_len;
            for (long i = 0; i < maxIter; i++) {
                bool identique = true;
                // The final chunk shrinks to the bytes left, keeping both copies in range.
                byte[] b1 = new byte[Math.Min(buffer_len, maxTaille - i * buffer_len)];
                byte[] b2 = new byte[b1.Length];
                Array.Copy(fs1_buffer, i * buffer_len, b1, 0, b1.Length);
                Array.Copy(fs2_buffer, i * buffer_len, b2, 0, b2.Length);
                string hashFs1 = BitConverter.ToString(md5Hasher.ComputeHash(b1)).Replace("-", "").ToLower();
                string hashFs2 = BitConverter.ToString(md5Hasher.ComputeHash(b2)).Replace("-", "").ToLower();
                if (hashFs1.Equals(hashFs2)) {
                    Console.WriteLine(hashFs1);
                } else {
                    identique = false;
                }
                if (identique) {
                    nbChunks += 1;
                }
            }
            // Integer percentage, truncated: 2 of 3 prints 66; an empty file prints 0/0:0%.
            Console.WriteLine("nb : " + nbChunks + "/" + maxIter + ":" + (maxIter > 0 ? 100*nbChunks / maxIter : 0) + "%");
            Console.ReadKey();
        }
    }
}
