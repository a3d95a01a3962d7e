/*
 * Recursively deletes empty subfolders beneath a directory, working bottom-up so that a folder
 * emptied by removing its children is deleted too. The top folder passed in is never deleted here.
 */
using System;

using LPRCommon.Utility.ErrorHandler;
using System.IO;

namespace LPRCommon.Utility.SystemTools
{
    public class DirectoryProcessingClass
    {
        public static bool DeleteEmptyDirectories(string targetDirectory)
        {
            // An empty path counts as empty and returns true at once.
            if (targetDirectory.Length == 0) return true;
            try
            {
                string[] dirs = Directory.GetDirectories(targetDirectory);
                foreach (string dir in dirs)
                {
                    if (DeleteEmptyDirectories(dir))
                    {
                        System.IO.Directory.Delete(dir);
                    }
                }

                // The folder is listed again after the recursion because child folders may have
                // just been deleted.
                dirs = System.IO.Directory.GetDirectories(targetDirectory);
                string[] files = System.IO.Directory.GetFiles(targetDirectory);

                if (dirs.Length == 0 && files.Length == 0)
                {
                    // This directory is empty, so return true to 
                    // indicate it's safe to delete this directory.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any I/O or access failure is logged and reported as not empty, so the parent
                // folder is kept.
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, ex.Message, ex);
            }
            return false;
        }
    }
}
