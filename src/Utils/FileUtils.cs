/*
 * Static helpers that list, create, copy, move and rename files, each taking an ILogging for trace
 * and error entries. IterateDir feeds each matching path to a callback, and GetFiles builds on it.
 * CopyFile calls ValidateDir so the target folder exists, and UpdateFileName when asked to pick a
 * free name; ArchiveMessage is CopyFile with renaming forced on. Most helpers log failures and
 * return a fallback value, but CopyFile and ArchiveMessage log and rethrow. GetSearchPattern turns
 * a configured file type into a pattern for IterateDir or GetFiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace AlvaRen.Utils
{
    internal static class FileUtils
    {
        /// <summary>
        /// Calls action once per file in dir matching searchPattern. A missing folder logs a
        /// warning and calls nothing. An exception from the listing or from action is logged as a
        /// warning and swallowed, so the loop stops at that file and the caller is not told.
        /// </summary>
        public static void IterateDir(ILogging _log, string dir, string searchPattern, Action<string> action)
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                if (Directory.Exists(dir))
                {
                    _log.Trace(MethodBase.GetCurrentMethod(), $"{dir} found");
                    // GetFiles returns an array, so the list is fixed before any callback runs and
                    // a callback may delete the file it is given.
                    foreach (var f in Directory.GetFiles(dir, searchPattern))
                    {
                        action(f);
                    }
                }
                else
                {
                    _log.LogError(MethodBase.GetCurrentMethod(), $"{dir} not found", EventLogEntryType.Warning);
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Returns true when path exists or could be created. A null or empty path throws inside
        /// the try and ends up as a logged warning with false returned, so this method does not
        /// throw for it.
        /// </summary>
        public static bool ValidateDir(ILogging _log, string path)
        {
            var rtn = false;
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                if (!String.IsNullOrEmpty(path))
                {
                    if (Directory.Exists(path))
                    {
                        _log.Trace(MethodBase.GetCurrentMethod(), $"Found {path}");
                        rtn = true;
                    }
                    else
                    {
                        _log.Trace(MethodBase.GetCurrentMethod(), $"Creating {path}");
                        Directory.CreateDirectory(path);
                        // The result comes from checking again after CreateDirectory, not from the
                        // call itself.
                        rtn = Directory.Exists(path);
                        _log.Trace(MethodBase.GetCurrentMethod(), $"{(rtn ? "Created: " : "Unable to create: ")}{path}");
                    }
                }
                else
                {
                    throw new ArgumentNullException("path");
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Warning);
            }
            return rtn;
        }

        /// <summary>
        /// Copies file to destination.
        /// </summary>
        /// <param name="_log"></param>
        /// <param name="srcFile"></param>
        /// <param name="destPath"></param>
        /// <param name="ovrwrtDest"></param>
        /// <param name="updateDest"></param>
        /// <param name="dltSrc"></param>
        /// <returns>Returns the destination file name.</returns>
        public static string CopyFile(ILogging _log, string srcFile, string destPath, bool ovrwrtDest = false, bool updateDest = false, bool dltSrc = false)
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                string rtnString = null;
                // A folder that cannot be validated gives a null result instead of an exception.
                if (ValidateDir(_log, destPath))
                {
                    // With updateDest, a taken name gets a timestamp suffix. For example, "a.edi"
                    // becomes "a_<yyyyMMdd'T'HHmmssffff>.edi" when "a.edi" is already in destPath.
                    var destFile = destPath + Path.DirectorySeparatorChar + (updateDest ? UpdateFileName(_log, destPath, Path.GetFileName(srcFile), File.Exists) : Path.GetFileName(srcFile));

                    // A move is chosen only when the source is to be removed, the name was made
                    // unique and overwriting is off. Every other case copies, and File.Copy fails
                    // on an existing target unless ovrwrtDest is set.
                    if ((dltSrc & updateDest) && ovrwrtDest == false)
                    {
                        _log.Trace(MethodBase.GetCurrentMethod(), "Moving: " + srcFile + " -> " + destFile);
                        File.Move(srcFile, destFile);
                    }
                    else
                    {
                        _log.Trace(MethodBase.GetCurrentMethod(), "Copying: " + srcFile + " -> " + destFile);
                        File.Copy(srcFile, destFile, ovrwrtDest);
                        if (dltSrc)
                        {
                            _log.Trace(MethodBase.GetCurrentMethod(), "Removing: " + srcFile);
                            File.Delete(srcFile);
                        }
                    }

                    rtnString = destFile;
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
                return rtnString;
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Error);
                // Unlike the other helpers, failures reach the caller after being logged.
                throw;
            }
        }

        /// <summary>
        /// Archives f under a name not yet used in archDir. By default the source is moved, so f no
        /// longer exists afterwards.
        /// </summary>
        public static string ArchiveMessage(ILogging _log, string f, string archDir, bool dltSrc = true)
        {
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                var rtn = FileUtils.CopyFile(_log, f, archDir, ovrwrtDest: false, updateDest: true, dltSrc: dltSrc);

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
                return rtn;
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Error);
                throw;
            }
        }


        /// <summary>
        /// Returns all files in Diretory. 
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<sftpFile> GetFiles(ILogging _log, string dir, string searchPattern = "*.*")
        {
            // The list is returned even after an error, so a missing or unreadable folder yields
            // an empty or partial result.
            var rtn = new List<sftpFile>();
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                _log.Trace(MethodBase.GetCurrentMethod(), "Retrieving files");
                FileUtils.IterateDir(_log, dir, searchPattern, x =>
                {
                    // Each matching path is wrapped in an sftpFile built from that path.
                    rtn.Add(new sftpFile(x));
                });
                _log.Trace(MethodBase.GetCurrentMethod(), $"Retrieved files: {rtn.Count}");

                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Warning);
            }
            return rtn;
        }

        /// <summary>
        /// FileExists is passed in; CopyFile gives File.Exists. If the name is taken, a timestamp
        /// is appended, at most 100 times. After that the last name is returned even if it is still
        /// taken. On an exception the value reached so far is returned, which may be "".
        /// </summary>
        public static string UpdateFileName(ILogging _log, string dir, string file, Func<string, bool> FileExists)
        {
            string rtn = "";
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                var attempts = 100;

                rtn = Path.GetFileName(file);
                _log.Trace(MethodBase.GetCurrentMethod(), "Updating file name: " + rtn);
                while (FileExists(dir + "/" + rtn) && attempts > 0)
                {
                    // The suffix goes onto the current name, so a second pass stacks: "a_X.edi"
                    // becomes "a_X_Y.edi". The ten-thousandths digits make a repeat within the
                    // same second unlikely.
                    rtn = Path.GetFileNameWithoutExtension(rtn) + "_" + DateTime.Now.ToString("yyyyMMdd'T'HHmmssffff") + Path.GetExtension(rtn);
                    attempts--;
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Updated file name: " + rtn);
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Warning);
            }
            return rtn;
        }

        /// <summary>
        /// Cases are tried in order, so "EDI" wins over a dot: "*.edi" maps to "*.edi",
        /// "MyText.csv" to "*.txt" and "*.xml" stays as given. A null fileType matches no typed
        /// case and, like "TMP", keeps "*.*".
        /// </summary>
        public static string GetSearchPattern(ILogging _log, string fileType)
        {
            string rtn = "*.*";
            try
            {
                _log.Trace(MethodBase.GetCurrentMethod(), "Entering: " + MethodBase.GetCurrentMethod().Name);

                _log.Trace(MethodBase.GetCurrentMethod(), "Retrieving search pattern");

                switch (fileType)
                {
                    #region EDI Parameter

                    case string s when (s.ToUpper().Contains("EDI")):
                        rtn = "*.edi";
                        break;

                    #endregion

                    #region Text Parameters

                    case string s when (s.ToUpper().Contains("TEXT")):
                        rtn = "*.txt";
                        break;

                    #endregion

                    #region File Extension Parameter

                    case string s when (s.Contains(".")):
                        rtn = fileType;
                        break;

                    #endregion

                    #region TEMP Parameter

                    case string s when (s.ToUpper().Contains("TMP")):
                        break;

                        #endregion
                }

                _log.Trace(MethodBase.GetCurrentMethod(), "Retrieved search pattern: " + rtn);
                _log.Trace(MethodBase.GetCurrentMethod(), "Leaving: " + MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                _log.LogError(MethodBase.GetCurrentMethod(), ex, EventLogEntryType.Warning);
            }
            return rtn;
        }
    }
}
