/*
 * Extracts and builds zip archives with SharpZipLib, using two static methods that report success
 * as a bool instead of throwing. Extraction writes each file entry under a target folder, skips
 * entries whose resolved path would land outside it, and restores each entry's timestamp.
 * Compression reads each listed file whole into memory, fills in its CRC, size and time before
 * adding it, and can prefix the entry name with the file's parent folder name. On any exception
 * the open file streams are closed and false is returned, so partly written output may remain on
 * disk.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

namespace KansokuMailRcv
{
    public class ZipArchive
    {
        public ZipArchive()
        {
        }

        //unzip
        public static bool ZipDecompress(string zippath, string extractdir)
        {
            FileStream fs = null;
            FileStream fos = null;
            try
            {
                fs = new FileStream(zippath, FileMode.Open, FileAccess.Read);
                ZipInputStream s = new ZipInputStream(fs);
                ZipEntry ze;
                // An empty or null target means the current directory; the trailing separator
                // keeps the prefix check below from accepting a sibling folder whose name merely
                // starts with the target's name, such as "out2" for "out".
                String baseDir = Path.GetFullPath(String.IsNullOrEmpty(extractdir) ? "." : extractdir);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                // Directory entries are skipped; folders are created from each file's own path
                // instead.
                while ((ze = s.GetNextEntry()) != null)
                {
                    if (!ze.IsDirectory)
                    {
                        String path = Path.GetFullPath(Path.Combine(baseDir, ze.Name));
                        // Entries whose name climbs out of the target (for example "../x.txt")
                        // resolve outside baseDir and are skipped silently, not treated as an
                        // error.
                        if (!path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        String dir = Path.GetDirectoryName(path);
                        Directory.CreateDirectory(dir);
                        fos = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write);
                        byte[] buffer = new byte[2048];
                        int len;
                        while ((len = s.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fos.Write(buffer, 0, len);
                        }
                        fos.Close();
                        // Times are set only after the stream is closed, so the write itself
                        // cannot overwrite them.
                        File.SetCreationTime(path, ze.DateTime);
                        File.SetLastWriteTime(path, ze.DateTime);
                    }
                }
                s.Close();
                fs.Close();
            }
            catch 
            {
                if (fos != null) fos.Close();
                if (fs != null) fs.Close();
                return false;
            }
            return true;
        }
        //zip
        public static bool ZipCompress(string zippath, String[] filepaths, Boolean OnPath)
        {
            FileStream fps = null;
            FileStream streamReader = null;
            try
            {
                Crc32 crc = new Crc32();
                //圧縮ファイル作成
                fps = new FileStream(zippath, FileMode.Create, FileAccess.Write, FileShare.Write);
                ZipOutputStream s = new ZipOutputStream(fps);
                // Level 6 is a middle setting on SharpZipLib's 0 to 9 scale.
                s.SetLevel(6);

                //指定されたファイルを走査
                foreach (String filepath in filepaths)
                {
                    String filename;

                    //パスを含むか否か
                    if (OnPath)
                    {
                        String dirPath=Path.GetDirectoryName(filepath);
                        DirectoryInfo di = new DirectoryInfo(dirPath);
                        filename = di.Name;
                        filename += "/";
                        filename += Path.GetFileName(filepath);
                    }
                    else
                    {
                        filename = Path.GetFileName(filepath);
                    }

                    ZipEntry entry = new ZipEntry(filename);
                    streamReader = new FileStream(filepath,FileMode.Open,FileAccess.Read, FileShare.Read);
                    byte[] buffer = new byte[streamReader.Length];
                    streamReader.Read(buffer, 0, buffer.Length);
                    streamReader.Close();

                    // CRC and size are set from the full buffer before PutNextEntry, which is why
                    // each file is read completely into memory first.
                    crc.Reset();
                    crc.Update(buffer);
                    entry.Crc = crc.Value;
                    entry.Size = buffer.Length;
                    entry.DateTime = File.GetLastWriteTime(filepath);
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
                s.Close();
                fps.Close();
            }
            catch (Exception)
            {
                if (streamReader != null) streamReader.Close();
                if (fps != null) fps.Close();
            	return false;
            }
            return true;
        }
    }
}
