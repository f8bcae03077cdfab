/*
 * Reads and writes the tab-separated asset list that maps each file to its bundle, version,
 * per-platform CRC32 values, MD5 and deleted flag. LoadUpdateList parses the text into a
 * dictionary keyed by file name and reports the highest version. SaveUpdateList writes the same
 * format after two comment lines, then gzips the file to a copy with ".fcgz" appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UniExtensions.Zlib;

public class Updater
{
    public struct ABUnit
    {
        public string file;
        public string bundle;
        public int ver;
        public uint crc32_ios;
        public uint crc32_drd;
        public uint crc32_wp8;
        public string md5;
        public bool deleted;
    }

    public static Dictionary<string, ABUnit> LoadUpdateList(string text, out int maxversion)
    {
        maxversion = 0;
        Dictionary<string, ABUnit> lst = new Dictionary<string, ABUnit>();

        // Splitting on both \r and \n with empty entries removed turns CRLF endings and blank
        // lines into nothing.
        string[] lineSeparators = new string[]{ "\r", "\n" };
        char[] fieldSeparators = new char[] { '\t' };
        string[] lines = text.Split(lineSeparators, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            if (line == null) 
                continue;
            if (line.StartsWith("//")) 
                continue;
            // Lines under 32 characters are skipped, which also drops the single-space line that
            // SaveUpdateList writes.
            if (line.Length < 32)
                continue;

            string[] items = line.Split(fieldSeparators, StringSplitOptions.RemoveEmptyEntries);
            // Lines without exactly 8 non-empty fields are ignored. A field that fails to convert
            // throws instead and ends the whole parse.
            if (items.Length == 8)
            {
                ABUnit unit = new ABUnit();
                unit.file = items[0].Trim();
                unit.bundle = items[1].Trim();
                unit.ver = System.Convert.ToInt32(items[2].Trim());
                unit.crc32_ios = System.Convert.ToUInt32(items[3].Trim());
                unit.crc32_drd = System.Convert.ToUInt32(items[4].Trim());
                unit.crc32_wp8 = System.Convert.ToUInt32(items[5].Trim());
                unit.md5 = items[6].Trim();
                unit.deleted = System.Convert.ToBoolean(items[7].Trim());
                // Deleted entries count toward maxversion too.
                if (unit.ver > maxversion)
                    maxversion = unit.ver;

                // A later line with the same file name replaces the earlier one.
                lst[unit.file] = unit;
            }
        }

        return lst;
    }

    public static void SaveUpdateList(Dictionary<string, ABUnit> lst, string filename, out int maxversion)
    {
        maxversion = 0;
        using (StreamWriter sw = File.CreateText(filename))
        {
            // Both header lines start with "//", so LoadUpdateList skips them.
            sw.WriteLine("// filename\ttargetbundle\tversion\tios crc32\tandrd crc32\twp8 crc32\tmd5\tdeleted");
            sw.WriteLine("// main.lua\tmain\t1\t12345\t12345\t12345\t12121d1a121d1212b1212c\tTrue");
            sw.WriteLine(" ");

            foreach (var keypair in lst)
            {
                if (keypair.Value.ver > maxversion)
                    maxversion = keypair.Value.ver;

                // deleted is written as True or False, which Convert.ToBoolean reads back.
                sw.WriteLine(
                    keypair.Value.file + "\t"
                    + keypair.Value.bundle + "\t"
                    + keypair.Value.ver + "\t"
                    + keypair.Value.crc32_ios + "\t"
                    + keypair.Value.crc32_drd + "\t"
                    + keypair.Value.crc32_wp8 + "\t"
                    + keypair.Value.md5 + "\t"
                    + keypair.Value.deleted
                    );
            }
        }

        Debug.Log("gzip update list....");

        // The usings dispose in reverse order, so the gzip stream is closed and flushed before its
        // output file. The result is written to filename with ".fcgz" appended.
        using (var infile = File.OpenRead(filename))
        using (var outfile = File.Create(filename + ".fcgz"))
        using (var gzip = new GZipStream(outfile, CompressionMode.Compress, CompressionLevel.Level9))
        {
            var buff = new byte[16384];
            int count;
            while ((count = infile.Read(buff, 0, buff.Length)) > 0)
            {
                gzip.Write(buff, 0, count);
            }
        }
    }
}
