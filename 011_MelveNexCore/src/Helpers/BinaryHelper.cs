using System;
using System.IO;
using MelveNex.Core.Data.WelveNix;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    public static class BinaryHelper
    {
        /// <summary>
        /// Copies the raw bytes in the machine's native byte order, four bytes per float. For
        /// example, 3 floats give 12 bytes.
        /// </summary>
        public static byte[] FloatArrayToByteArray(float[] floats)
        {
            var returnedBytes = new byte[floats.Length * sizeof(float)];

            // using system.buffer.blockcopy beacuse it's faster and simpler than writing your own conversion methods:
            Buffer.BlockCopy(floats, 0, returnedBytes, 0, returnedBytes.Length);

            return returnedBytes;
        }

        public static byte[] IntArrayToByteArray(int[] ints)
        {
            var returnedBytes = new byte[ints.Length * sizeof(int)];

            Buffer.BlockCopy(ints, 0, returnedBytes, 0, returnedBytes.Length);

            return returnedBytes;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. The method writes byte by byte, then reads
        /// the file back to compare. A mismatch is only printed to the console and nothing is
        /// thrown.
        /// </summary>
        public static void WriteBytesToDisk(string fileName, byte[] dataArray)
        {
            using FileStream file = new FileStream(fileName, FileMode.Create);
            for (int i = 0; i < dataArray.Length; i++)
            {
                file.WriteByte(dataArray[i]);
            }

            //Check it is all cool.
            file.Seek(0, SeekOrigin.Begin);
            // After the writes the file length equals dataArray.Length, so the index stays inside
            // the array.
            for (int i = 0; i < file.Length; i++)
            {
                if (dataArray[i] != file.ReadByte())
                {
                    Console.WriteLine("Error writing data.");
                    return;
                }
            }
            Console.WriteLine("The data was written to {0} and verified.", file.Name);
        }

        // This is how to read in bytes from a file:
        public static byte[] ReadBytesFromDisk(string path)
        {
            // Stays empty when the file is not found. Other IO exceptions are not caught.
            var returnedSample = new byte[0];

            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    returnedSample = new byte[fs.Length];

                    // The int cast limits this to files under 2 GB.
                    int numBytesToRead = (int) fs.Length;
                    int numBytesRead = 0;
                    // The loop is needed because Read may return fewer bytes than were asked for.
                    while (numBytesToRead > 0)
                    {
                        // Read may return anything from 0 to numBytesToRead.
                        int n = fs.Read(returnedSample, numBytesRead, numBytesToRead);

                        // Break when the end of the file is reached.
                        if (n == 0)
                            break;

                        numBytesRead += n;
                        numBytesToRead -= n;
                    }

                    numBytesToRead = returnedSample.Length;
                }
            }
            catch (FileNotFoundException ioe)
            {
                Console.WriteLine(ioe.Message);
            }

            return returnedSample;
        }

        public static WelveNixMeshHeader ReadJsonToWelveNixMeshHeader(string path)
        {
            WelveNixMeshHeader returnedHeader;

            using (StreamReader streamReader = File.OpenText(path))
            {
                returnedHeader = (WelveNixMeshHeader) new JsonSerializer().Deserialize(streamReader, typeof(WelveNixMeshHeader));
            }

            return returnedHeader;
        }
        
        /// <summary>
        /// File.ReadAllBytes throws if the path does not exist. The return value of LoadImage is
        /// ignored.
        /// </summary>
        public static Texture2D PngFromDiskToTexture(string path)
        {
            // Will hold our texture. Set size to 1x1 so we don't see it before it's loaded.
            var texture = new Texture2D(1, 1);

            //Read from file
            var bytes = File.ReadAllBytes(path);

            // Will replace the current texture without changing width and height. 
            texture.LoadImage(bytes); 

            return texture;
        }
    }

}
