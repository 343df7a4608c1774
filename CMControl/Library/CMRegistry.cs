/*
 * Reads and writes settings under HKEY_CURRENT_USER\Software\<Root>, where a name such as
 * "Window\Width" picks the subkey Window and the value Width. Each member opens the key it needs,
 * creating it if it is missing, then reads or writes and closes it again, so no key stays open
 * between calls. The recent-file list is kept as numbered values file0, file1, … in a Recent Files
 * subkey. SaveOpenWith writes a file-type association under HKEY_CLASSES_ROOT. Errors are written
 * to the console and not rethrown; depending on the member, the caller gets "", null or nothing.
 */
using System;
using System.Collections;
using Microsoft.Win32;

namespace CMControl.Library
{
    public class CMRegistry
    {
        /// <summary>
        /// Holds only the key opened by the member now running; every member reassigns it and
        /// closes it before returning.
        /// </summary>
        private RegistryKey rKey;
        private string sRootName;
        public CMRegistry(string Root)
        {
            // Every HKEY_CURRENT_USER path below starts with this, e.g. Root "App" gives
            // Software\App.
            sRootName = "Software\\" + Root;

            // 레지스트리의 루트를 생성해 놓는다.
            rKey = getRegKeyFromCurrentUser("");
            rKey.Close();
        }
        public object this[string name]
        {
            get
            {
                try
                {
                    // For "Window\Width", n is 6: the key is Software\<Root>\Window and the value
                    // name is "Width"; a name with no backslash reads that value directly under
                    // the root key.
                    int n = name.LastIndexOf("\\");
                    rKey = getRegKeyFromCurrentUser(name);
                    object s;
                    if (n != -1)
                    {
                        s = rKey.GetValue(name.Substring(n + 1, name.Length - n - 1));
                    }
                    else
                    {
                        s = rKey.GetValue(name);
                    }
                    rKey.Close();
                    // A missing value gives null from GetValue, while any error gives "" below, so
                    // a caller can receive either.
                    return s;
                }
                catch (Exception e2)
                {
                    System.Console.WriteLine(e2.ToString());
                    return "";
                }
            }
            set
            {
                try
                {
                    int n = name.LastIndexOf("\\");
                    rKey = getRegKeyFromCurrentUser(name);
                    if (n != -1)
                    {
                        // SetValue chooses the registry type from the runtime type of value, e.g.
                        // a string or an int.
                        rKey.SetValue(name.Substring(n + 1, name.Length - n - 1), value);
                    }
                    else
                    {
                        rKey.SetValue(name, value);
                    }
                    rKey.Close();
                }
                catch (Exception e2)
                {
                    System.Console.WriteLine(e2.ToString());
                }
            }
        }

        /// <summary>
        /// Drops the last path segment (the value name) and opens the remaining path under the root
        /// key for writing, creating it if absent; the caller must close the key it gets back.
        /// </summary>
        private RegistryKey getRegKeyFromCurrentUser(string name)
        {
            try
            {
                int n = name.LastIndexOf("\\");
                RegistryKey r;
                if (n != -1)
                    name = name.Substring(0, n);
                else
                    name = "";
                r = Registry.CurrentUser.OpenSubKey(sRootName + "\\" + name, true);
                if (r == null)
                    r = Registry.CurrentUser.CreateSubKey(sRootName + "\\" + name);
                return r;
            }
            catch (Exception e2)
            {
                System.Console.WriteLine(e2.ToString());
                // On failure the callers, inside their own try blocks, then fail on the null key
                // and log that as well.
                return null;
            }
        }

        private RegistryKey getRegKeyFromClassesRoot(string name)
        {
            try
            {
                int n = name.LastIndexOf("\\");
                RegistryKey r;
                if (n != -1)
                    name = name.Substring(0, n);
                else
                    name = "";
                // The path is built as in getRegKeyFromCurrentUser, but from the root of
                // HKEY_CLASSES_ROOT, where the shell looks for extensions and file types.
                r = Registry.ClassesRoot.OpenSubKey(name, true);
                if (r == null)
                    r = Registry.ClassesRoot.CreateSubKey(name);
                return r;
            }
            catch (Exception e2)
            {
                System.Console.WriteLine(e2.ToString());
                return null;
            }
        }

        public ArrayList RecentFiles
        {
            get
            {
                try
                {
                    ArrayList recentFiles = new ArrayList();
                    // The dummy segment "a" is removed by getRegKeyFromCurrentUser, so this opens
                    // or creates the Recent Files subkey itself.
                    rKey = getRegKeyFromCurrentUser("Recent Files\\a");
                    int i = 0;
                    string filename;
                    // Reading stops at the first missing number, so a gap ends the list; a
                    // non-string value makes the cast throw, and the getter then returns null.
                    while ((filename = (string)rKey.GetValue("file" + i)) != null)
                    {
                        recentFiles.Add(filename);
                        i++;
                    }
                    rKey.Close();
                    return recentFiles;
                }
                catch (Exception e2)
                {
                    System.Console.WriteLine(e2.ToString());
                    return null;
                }
            }
            set
            {
                try
                {
                    // "Recent Files" 트리를 지우고 다시 만든다.
                    rKey = getRegKeyFromCurrentUser("");
                    // Because the getter reads until the first gap, stale entries would otherwise
                    // survive: an old list of 5 and a new one of 3 would leave file3 and file4,
                    // which would be read back as part of the list.
                    rKey.DeleteSubKeyTree("Recent Files", false);
                    rKey.Close();
                    rKey = getRegKeyFromCurrentUser("Recent Files\\a");

                    int i = 0;
                    // Each element must be a string, or the foreach cast throws and the write
                    // stops partway.
                    foreach (string t in value)
                    {
                        rKey.SetValue("file" + i, t);
                        i++;
                    }
                    rKey.Close();
                }
                catch (Exception e2)
                {
                    System.Console.WriteLine(e2.ToString());
                }
            }
        }
        public void Delete()
        {
            try
            {
                rKey = Registry.CurrentUser;
                // This throws if the root key is missing, which is only logged; later indexer
                // calls create the keys again.
                rKey.DeleteSubKeyTree(sRootName);
                rKey.Close();
            }
            catch (Exception e2)
            {
                System.Console.WriteLine(e2.ToString());
            }

        }

        /// <summary>
        /// For extention "log" and FileType "LogFile", HKEY_CLASSES_ROOT\.log gets the default
        /// value "LogFile", and LogFile\Shell\open\command gets "&lt;ApplicationPath&gt; %1".
        /// </summary>
        public void SaveOpenWith(string extention, string FileType, string ApplicationPath)
        {
            try
            {
                // The trailing backslash leaves the empty value name, so the key itself is opened.
                rKey = getRegKeyFromClassesRoot("." + extention + "\\");
                rKey.SetValue("", FileType);
                rKey.Close();
                rKey = getRegKeyFromClassesRoot(FileType + "\\Shell\\open\\command\\");
                // The shell replaces %1 with the path of the file being opened.
                rKey.SetValue("", ApplicationPath + " %1");
                rKey.Close();
            }
            catch (Exception e2)
            {
                System.Console.WriteLine(e2.ToString());
            }
        }
    }
}
