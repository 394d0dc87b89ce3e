/*
 * Static helpers that save, append, load, delete and test files by name in isolated storage, plus
 * helpers that list directories and files across a store. Each file method opens
 * GetUserStoreForApplication on every call. Both StorePosition values run identical code against
 * that same store. Writers first compare the data size with AvailableFreeSpace and ask for a
 * larger quota when short; if the raise is refused, a message box appears and the write is
 * skipped. Missing files and refused quotas are reported through MessageBox rather than through
 * return values or exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;

namespace Zenvovo.IsolatedStorage
{
    /// <summary>
    /// Picks the branch each helper takes; both values lead to the same application store.
    /// </summary>
    public enum StorePosition
    {
        Site, Application
    }

    public class IsolateStorageHelper
    {
        /// <summary>
        /// Creates or truncates fileName and writes content as text. A null content fails in the
        /// byte count before the store is opened.
        /// </summary>
        public static void Save(string fileName, string content, StorePosition position)
        {
            // Sized as UTF-16, two bytes per character: a 1,000-character string counts as 2,000
            // bytes for the space check.
            byte[] cBytes = Encoding.Unicode.GetBytes(content);

            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // When free space is short, the quota is raised by the missing space plus
                        // 1 MB; a refused raise shows a message and nothing is written.
                        if (isf.AvailableFreeSpace < cBytes.Length)
                        {
                            // With 200 KB free and 500 KB to write, the request is the current
                            // Quota plus 300 KB plus 1 MB.
                            long lNewQuota = cBytes.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                // This break leaves the switch after the store is disposed, so no
                                // file is created or truncated.
                                break;
                            }
                        }

                        // FileMode.Create replaces any existing file of that name.
                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, isf))
                        {
                            // Disposing the writer flushes the text and closes the underlying
                            // stream.
                            using (StreamWriter sw = new StreamWriter(strm))
                            {
                                sw.Write(content);
                            }
                        }
                    }
                    break;

                // Same steps as the Site case, against the same store.
                case StorePosition.Application:

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < cBytes.Length)
                        {
                            long lNewQuota = cBytes.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, isf))
                        {
                            using (StreamWriter sw = new StreamWriter(strm))
                            {
                                sw.Write(content);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Binary form of Save: the array length is the exact size checked against free space, and
        /// the bytes are written unchanged.
        /// </summary>
        public static void Save(string fileName, byte[] content, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < content.Length)
                        {
                            long lNewQuota = content.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, isf))
                        {
                            strm.Write(content, 0, content.Length);
                        }
                    }

                    break;

                case StorePosition.Application:

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < content.Length)
                        {
                            long lNewQuota = content.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, isf))
                        {
                            strm.Write(content, 0, content.Length);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Like Save, but FileMode.Append keeps existing contents and creates the file when
        /// missing. The space check counts only the new text, not the file's current size.
        /// </summary>
        public static void Append(string fileName, string content, StorePosition position)
        {
            byte[] cBytes = Encoding.Unicode.GetBytes(content);

            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < cBytes.Length)
                        {
                            long lNewQuota = cBytes.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Append, FileAccess.Write, isf))
                        {
                            using (StreamWriter sw = new StreamWriter(strm))
                            {
                                sw.Write(content);
                            }
                        }
                    }
                    break;

                case StorePosition.Application:

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < cBytes.Length)
                        {
                            long lNewQuota = cBytes.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Append, FileAccess.Write, isf))
                        {
                            using (StreamWriter sw = new StreamWriter(strm))
                            {
                                sw.Write(content);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Byte form of Append: the array is added after the file's current end.
        /// </summary>
        public static void Append(string fileName, byte[] content, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < content.Length)
                        {
                            long lNewQuota = content.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Append, FileAccess.Write, isf))
                        {
                            strm.Write(content, 0, content.Length);
                        }
                    }

                    break;

                case StorePosition.Application:

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.AvailableFreeSpace < content.Length)
                        {
                            long lNewQuota = content.Length - isf.AvailableFreeSpace + 1024 * 1024;
                            if (!isf.IncreaseQuotaTo(isf.Quota + lNewQuota))
                            {
                                MessageBox.Show("Failure!, Space of Isolated Storage is not enough!");
                                break;
                            }
                        }

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Append, FileAccess.Write, isf))
                        {
                            strm.Write(content, 0, content.Length);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the whole file as text, or an empty string when the file is missing, so an empty
        /// result does not tell an absent file from an empty one.
        /// </summary>
        public static string Load(string fileName, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (!isf.FileExists(fileName))
                            return "";

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, isf))
                        {
                            // StreamReader detects a byte order mark and otherwise reads UTF-8.
                            using (StreamReader sr = new StreamReader(strm))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }

                case StorePosition.Application:

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (!isf.FileExists(fileName))
                            return "";

                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, isf))
                        {
                            using (StreamReader sr = new StreamReader(strm))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
            }
            // Reached only for a position value outside the two enum members.
            return "";
        }

        /// <summary>
        /// Reads the file into one array sized from the stream length. Unlike Load, it does not
        /// check first whether the file exists, so FileMode.Open on a missing file raises an
        /// exception.
        /// </summary>
        public static byte[] LoadBinary(string fileName, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, isf))
                        {
                            byte[] cBytes = new byte[strm.Length];
                            // The length is cast to int, so the whole file must fit in one
                            // int-sized array.
                            strm.Read(cBytes, 0, (int)strm.Length);
                            return cBytes;
                        }
                    }

                case StorePosition.Application:

                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream strm = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, isf))
                        {
                            byte[] cBytes = new byte[strm.Length];
                            strm.Read(cBytes, 0, (int)strm.Length);
                            return cBytes;
                        }
                    }
            }
            // Null only for a position outside the enum.
            return null;
        }

        /// <summary>
        /// Deletes the file if present; a missing file shows a message box naming it instead of
        /// throwing.
        /// </summary>
        public static void Delete(string fileName, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.FileExists(fileName))
                            isf.DeleteFile(fileName);
                        else
                            MessageBox.Show("파일(" + fileName + ")은 존재 하지 않는 파일 입니다.");
                    }
                    break;

                case StorePosition.Application:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (isf.FileExists(fileName))
                            isf.DeleteFile(fileName);
                        else
                            MessageBox.Show("파일(" + fileName + ")은 존재 하지 않는 파일 입니다.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Plain existence test; it also returns false for a position outside the enum.
        /// </summary>
        public static bool IsExists(string fileName, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        return isf.FileExists(fileName);
                    }

                case StorePosition.Application:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        return isf.FileExists(fileName);
                    }
            }
            return false;
        }

        /// <summary>
        /// quotaSize is in megabytes and sets the total quota, not an increment: 5 becomes
        /// 5,242,880 bytes.
        /// </summary>
        public static void IncreaseQuotaSize(int quotaSize, StorePosition position)
        {
            switch (position)
            {
                case StorePosition.Site:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        long currentQuota = isf.Quota;
                        long newQuota = (long)quotaSize * 1024 * 1024;
                        // Compared with the current quota plus 3 KB, and refused with a message if
                        // not larger.
                        if (newQuota <= currentQuota + 3 * 1024)
                        {
                            // With a 5 MB quota, a request of 5 is refused here. A request of 6
                            // passes, because 6,291,456 exceeds 5,245,952.
                            MessageBox.Show("증가할려는 싸이즈가 현재 허용된 싸이즈 보다 작거나 같습니다.");
                            break;
                        }

                        // IncreaseQuotaTo returns false when the increase is refused, which leads
                        // to the second message.
                        bool bRet = isf.IncreaseQuotaTo(newQuota);
                        if (bRet == true)
                        {
                            break;
                        }
                        else
                        {
                            MessageBox.Show("IsolatedStoage 의 값이 부족해서 더이상 저장을 할수 없습니다.");
                        }
                    }
                    break;

                // Same checks and messages as the Site case.
                case StorePosition.Application:
                    using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        long currentQuota = isf.Quota;
                        long newQuota = (long)quotaSize * 1024 * 1024;
                        if (newQuota <= currentQuota + 3 * 1024)
                        {
                            MessageBox.Show("증가할려는 싸이즈가 현재 허용된 싸이즈 보다 작거나 같습니다.");
                            break;
                        }

                        bool bRet = isf.IncreaseQuotaTo(newQuota);
                        if (bRet == true)
                        {
                            break;
                        }
                        else
                        {
                            MessageBox.Show("IsolatedStoage 의 값이 부족해서 더이상 저장을 할수 없습니다.");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Lists every directory in the store as paths relative to the root, each parent before its
        /// children.
        /// </summary>
        public static List<string> GetAllDirectories(IsolatedStorageFile storeFile)
        {
            return GetDirectories("*", storeFile);
        }

        /// <summary>
        /// The directory part of pattern names where to search. Results are relative to that
        /// directory and built depth-first by recursion.
        /// </summary>
        public static List<string> GetDirectories(string pattern, IsolatedStorageFile storeFile)
        {
            string strPath = Path.GetDirectoryName(pattern);
            if (strPath != "")
                strPath += "/";
            // get directories of the current path
            string[] RelDirs = storeFile.GetDirectoryNames(pattern);
            // A list copy, so that each directory's children can be spliced in right after it.
            List<string> Dirs = new List<string>(RelDirs);

            // call this recursively on all subdirectories
            for (int i = 0, n = RelDirs.Length; i < n; ++i)
            {
                string RelDir = Dirs[i] + "/";
                List<string> SubDirs = GetDirectories(strPath + RelDir + "*", storeFile);
                // make paths relative to root
                for (int j = 0; j < SubDirs.Count; ++j)
                    SubDirs[j] = RelDir + SubDirs[j];

                Dirs.InsertRange(i + 1, SubDirs);	// insert after root
                i += SubDirs.Count;	// skip inserted elements
                n += SubDirs.Count;	// avoid infinite loop
            }

            return Dirs;
        }

        /// <summary>
        /// Collects files matching pattern at the root, then files matching only its name part in
        /// every directory of the store, whatever directory pattern names.
        /// </summary>
        public static List<string> GetAllFiles(string pattern, IsolatedStorageFile storeFile)
        {
            string Mask = Path.GetFileName(pattern);

            // get all files of the current directory
            string[] MainFiles = storeFile.GetFileNames(pattern);
            List<string> Files = new List<string>(MainFiles);

            // call this all subdirectories
            List<string> SubDirs = GetDirectories("*", storeFile);

            // Subdirectory results are prefixed with their directory, as in a/b/note.txt; root
            // results stay bare names.
            foreach (string SubDir in SubDirs)
            {
                foreach (string SubFile in storeFile.GetFileNames(SubDir + "/" + Mask))
                {
                    Files.Add(SubDir + "/" + SubFile);
                }
            }

            return Files;
        }

        /// <summary>
        /// Lists the names matching pattern in one directory. The returned entries carry no
        /// directory prefix, since GetFileNames returns names only.
        /// </summary>
        public static List<string> GetFiles(string pattern, IsolatedStorageFile storeFile, string directoryPath)
        {
            string strPattern;
            // With no directory given, only the name part of pattern is kept, so any directory in
            // pattern is dropped and the root is searched.
            if (directoryPath == "" || directoryPath == null)
                strPattern = Path.GetFileName(pattern);
            else
                strPattern = String.Format("{0}/{1}", directoryPath, pattern);

            // get all files of the current directory
            List<string> Files = new List<string>();

            foreach (string SubFile in storeFile.GetFileNames(strPattern))
            {
                Files.Add(SubFile);
            }

            return Files;
        }
    }
}
