/*
 * Reads a version string from a text file under the update base URL, parses it into a Version and
 * compares it with the running assembly's version. The download address is built from that
 * version, and the file can be fetched through CWeb or opened through the shell. Every method
 * taking an optional version fetches the latest one when given null, so passing an already fetched
 * version avoids another request. ShowConfirm reports both versions and offers to open the
 * download only when the fetched one is newer.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;

namespace Velnera {
  static class CUpdateManager {
    public static String BaseUrl = @"https://updates.example/Velnera";
    public static String VerInfoUrl = String.Format(@"{0}/velnera.ver", BaseUrl);
    public static Version GetLastVersion() {
      string ver = CWeb.GetStringByLink(VerInfoUrl);
      Version version = null;
      // Empty text or an unparsable string leaves null, which the other methods treat as no update
      // information.
      if (!String.IsNullOrEmpty(ver)) {
        try {
          version = new Version(ver);
        }
        catch { }
      }
      return version;
    }
    public static Boolean existNewVersion(Version version = null) {
      if (version == null) version = CUpdateManager.GetLastVersion();
      if (version != null) {
        Version installed = Assembly.GetExecutingAssembly().GetName().Version;
        return version > installed;
      }
      else return false;
    }
    public static String GetFileUrlByVersion(Version version = null) {
      if (version == null) version = CUpdateManager.GetLastVersion();
      if (version != null) {
        // Version 1.2.3 gives BaseUrl followed by "/velnera_v1.2.3.exe".
        return String.Format("{0}/{1}{2}.exe", BaseUrl, "velnera_v", version.ToString());
      }
      else return String.Empty;
    }
    public static void GetFileByVersion(Version version = null, Action<String, AsyncCompletedEventArgs> afterDownload = null) {
      if (version == null) version = CUpdateManager.GetLastVersion();
      if (version != null) {
        CWeb.GetFileByLink(GetFileUrlByVersion(version), null, afterDownload);
      }
    }
    public static void OpenFileByVersionInBrowser(Version version = null) {
      if (version == null) version = CUpdateManager.GetLastVersion();
      if (version != null) {
        Process.Start(GetFileUrlByVersion(version));
      }
    }
    public static void ShowConfirm(Version version = null) {
      if (version == null) version = CUpdateManager.GetLastVersion();
      Version installed = Assembly.GetExecutingAssembly().GetName().Version;
      WConfirm.ButtonTypes BT = WConfirm.ButtonTypes.OK;
      String lMsg = String.Empty;
      if (version != null && installed != null) {
        lMsg = String.Format("{0}: {1}\n{2}: {3}", Properties.Resources.InstallVersion, installed, Properties.Resources.LatestVersion, version);
        // Version comparison is by component, so 1.2.10 counts as newer than 1.2.9.
        if (version > installed) {
          lMsg = String.Format("{0}\n\n    {1}?", lMsg, Properties.Resources.OpenDownloadPage);
          BT = WConfirm.ButtonTypes.YesNo;
        }
      }
      else lMsg = Properties.Resources.UpdateIstNotAccessible;

      WConfirm Dlg = new WConfirm(lMsg, BT);
      if (Dlg.ShowDialog() == WConfirm.ConfirmWindowResults.Yes) {
        OpenFileByVersionInBrowser(version);
      }
    }
  }
}
