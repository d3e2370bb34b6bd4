/*
 * Finds shell extensions whose in-process COM server is a .NET assembly, and reports each one's
 * CLSID, the CLSID key's default value and the assembly file path. Scan first collects candidate
 * CLSID strings from the shell handler keys and from the approved shell extension list under HKLM.
 * It then looks up each candidate under HKCR\CLSID and keeps only servers registered through
 * Mscoree.dll whose file CodeBase exists on disk. Collection is a lazy iterator, so the HKLM reads
 * happen while the CLSID loop consumes it, and all registry access uses the view that matches the
 * current process's bitness.
 */
namespace JaldeMex.Platform.DigitalSignatures
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using System.IO;
  using Microsoft.Win32;

  public class DotNetShellExtensionScanner
  {
    /// <summary>
    /// Result record for one .NET shell extension; ProgId holds the default value of the CLSID key,
    /// not a value read from a separate ProgID entry.
    /// </summary>
    public class ComServerConfig
    {
      public string ProgId { get; set; }
      public string CLSID { get; set; }
      public string AssemblyFile { get; set; }
    }

    /// <summary>
    /// Rereads the registry on every call and returns a materialized list, which is empty when no
    /// candidate passes every check.
    /// </summary>
    public IEnumerable<ComServerConfig> Scan()
    {
      var shellExtensionGuids = GetShellExtensionGuids();
      return GetNetBasedShellExtensionInProcComServers(shellExtensionGuids);
    }

    private IEnumerable<ComServerConfig> GetNetBasedShellExtensionInProcComServers(IEnumerable<string> clsids)
    {
      var result = new List<ComServerConfig>();

      var clsidRoot = GetClsidRoot();

      // Distinct uses the default case-sensitive comparer, so "{AB...}" and "{ab...}" both reach
      // this loop. The case-insensitive check before adding is what collapses them into one entry.
      // Paths repeated across the two arrays yield the same CLSID twice, and Distinct removes
      // those repeats.
      foreach (var clsid in clsids.Distinct())
      {
        var key = clsidRoot.OpenSubKey(clsid, false);
        if (key != null)
        {
          // A CLSID key with no default value is skipped even if it has a usable InprocServer32
          // entry.
          var progId = key.GetValue(string.Empty);

          if (progId != null)
          {
            var inProcServerKey = key.OpenSubKey("InprocServer32", false);
            if (inProcServerKey != null)
            {
              var inProcServerType = inProcServerKey.GetValue(string.Empty);
              if (inProcServerType != null)
              {
                // Only an InprocServer32 default equal to Mscoree.dll, in any letter case, counts
                // as .NET-hosted; a full path such as C:\Windows\System32\mscoree.dll does not
                // match.
                if ("Mscoree.dll".Equals(inProcServerType.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                  var codeBase = inProcServerKey.GetValue("CodeBase");
                  if (codeBase != null)
                  {
                    // A CodeBase that is not an absolute URI is skipped.
                    Uri uri;
                    if (Uri.TryCreate(codeBase.ToString(), UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
                    {
                      var comServer = new ComServerConfig { ProgId = progId.ToString(), CLSID = clsid, AssemblyFile = uri.LocalPath };
                      // Duplicates are judged by CLSID plus assembly path, both ignoring case, so
                      // one CLSID is listed once per assembly path.
                      if (!result.Any(l => l.CLSID.Equals(comServer.CLSID, StringComparison.InvariantCultureIgnoreCase) && l.AssemblyFile.Equals(comServer.AssemblyFile, StringComparison.InvariantCultureIgnoreCase)))
                      {
                        result.Add(comServer);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }

    private static RegistryKey GetClsidRoot()
    {
      return GetClassesRoot().OpenSubKey("CLSID", false);
    }

    private static RegistryKey GetClassesRoot()
    {
      // Registry64 in a 64-bit process and Registry32 otherwise, so the classes are read from the
      // view matching the process.
      return RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32);
    }

    private static RegistryKey GetHKLMRoot()
    {
      return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32);
    }

    /// <summary>
    /// Despite the name, these paths are opened under HKLM, just like SystemWideASEP.
    /// </summary>
    private string[] PerUserASEP = new[] 
                                     {
                                       @"Software\Classes\*\ShellEx\ContextMenuHandlers",
                                       @"Software\Classes\*\ShellEx\PropertySheetHandlers",
                                       @"Software\Classes\AllFileSystemObjects\ShellEx\ContextMenuHandlers",
                                       @"Software\Classes\AllFileSystemObjects\ShellEx\DragDropHandlers",
                                       @"Software\Classes\AllFileSystemObjects\ShellEx\PropertySheetHandlers",
                                       @"Software\Classes\Directory\Background\ShellEx\ContextMenuHandlers",
                                       @"Software\Classes\Directory\ShellEx\ContextMenuHandlers",
                                       @"Software\Classes\Directory\Shellex\CopyHookHandlers",
                                       @"Software\Classes\Directory\Shellex\DragDropHandlers",
                                       @"Software\Classes\Directory\Shellex\PropertySheetHandlers",
                                       @"Software\Classes\Drive\ShellEx\ContextMenuHandlers",
                                       @"Software\Classes\Folder\Shellex\ColumnHandlers",
                                       @"Software\Classes\Folder\ShellEx\ContextMenuHandlers",
                                       @"Software\Classes\Folder\ShellEx\DragDropHandlers",
                                       @"Software\Classes\Folder\ShellEx\ExtShellFolderViews",
                                       @"Software\Classes\Folder\ShellEx\PropertySheetHandlers",
                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers",
                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\ShellServiceObjects",
                                       @"Software\Microsoft\Windows\CurrentVersion\ShellServiceObjectDelayLoad"
                                     };

    /// <summary>
    /// Holds the same paths as PerUserASEP plus SharedTaskScheduler and ShellExecuteHooks.
    /// </summary>
    private string[] SystemWideASEP = new[]
                                        {
                                          @"Software\Classes\*\ShellEx\ContextMenuHandlers",
                                          @"Software\Classes\*\ShellEx\PropertySheetHandlers",
                                          @"Software\Classes\AllFileSystemObjects\ShellEx\ContextMenuHandlers",
                                          @"Software\Classes\AllFileSystemObjects\ShellEx\DragDropHandlers",
                                          @"Software\Classes\AllFileSystemObjects\ShellEx\PropertySheetHandlers",
                                          @"Software\Classes\Directory\Background\ShellEx\ContextMenuHandlers",
                                          @"Software\Classes\Directory\ShellEx\ContextMenuHandlers",
                                          @"Software\Classes\Directory\Shellex\CopyHookHandlers",
                                          @"Software\Classes\Directory\Shellex\DragDropHandlers",
                                          @"Software\Classes\Directory\Shellex\PropertySheetHandlers",
                                          @"Software\Classes\Drive\ShellEx\ContextMenuHandlers",
                                          @"Software\Classes\Folder\Shellex\ColumnHandlers",
                                          @"Software\Classes\Folder\ShellEx\ContextMenuHandlers",
                                          @"Software\Classes\Folder\ShellEx\DragDropHandlers",
                                          @"Software\Classes\Folder\ShellEx\ExtShellFolderViews",
                                          @"Software\Classes\Folder\ShellEx\PropertySheetHandlers",
                                          @"Software\Microsoft\Windows\CurrentVersion\Explorer\SharedTaskScheduler",
                                          @"Software\Microsoft\Windows\CurrentVersion\Explorer\ShellExecuteHooks",
                                          @"Software\Microsoft\Windows\CurrentVersion\Explorer\ShellIconOverlayIdentifiers",
                                          @"Software\Microsoft\Windows\CurrentVersion\Explorer\ShellServiceObjects",
                                          @"Software\Microsoft\Windows\CurrentVersion\ShellServiceObjectDelayLoad"
                                        };

    private IEnumerable<string> GetShellExtensionGuids()
    {
      // A new HKLM base key is opened for each path, and paths that don't exist are skipped.
      foreach (var asepPath in PerUserASEP.Concat(SystemWideASEP))
      {
        using (var key = GetHKLMRoot().OpenSubKey(asepPath, false))
        {
          if (key == null)
          {
            continue;
          }
          foreach (var subkeyName in key.GetSubKeyNames())
          {
            var subKey = key.OpenSubKey(subkeyName, false);
            // Each handler subkey's default value is taken as a CLSID string without being parsed;
            // values that name no key under CLSID are skipped later when that lookup finds
            // nothing.
            if ((subKey == null) || (subKey.GetValue(string.Empty) == null))
            {
              continue;
            }

            var value = subKey.GetValue(string.Empty).ToString();

            yield return value;
          }
        }
      }

      // In the Approved key the CLSIDs are the value names, not the value data, and only names
      // that parse as a GUID are yielded, in their original text.
      using (var key = GetHKLMRoot().OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved", false))
      {
        if (key != null)
        {
          foreach (var valueName in key.GetValueNames())
          {
            Guid clsidGuid;
            if (Guid.TryParse(valueName, out clsidGuid))
            {
              yield return valueName;
            }
          }
        }
      }
    }
  }
}
