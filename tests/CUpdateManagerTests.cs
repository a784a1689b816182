/*
 * Checks CUpdateManager's update check against Python's http.server, which serves the
 * stubs/update-server folder on a loopback port. The tests redirect the static BaseUrl and
 * VerInfoUrl to that port and compare the result with the version file on disk. They need python3
 * on the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Velnera.Tests {
  public class CUpdateManagerTests {
    /// <summary>
    /// Port 0 makes the system choose a free port, and the listener is stopped again so that the
    /// server can bind to it.
    /// </summary>
    private static int FreePort() {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    private static void PointAt(int port) {
      // BaseUrl is set first because VerInfoUrl is built from it.
      CUpdateManager.BaseUrl = String.Format("http://127.0.0.1:{0}/Velnera", port);
      CUpdateManager.VerInfoUrl = String.Format("{0}/velnera.ver", CUpdateManager.BaseUrl);
    }

    // The stand-in update server of stubs/update-server, on 127.0.0.1 only.
    private static Process StartServer(string root, int port) {
      Process server = Process.Start(new ProcessStartInfo("python3",
        String.Format("-m http.server {0} --bind 127.0.0.1 --directory \"{1}\"", port, root)) {
        UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
      });
      // Polls up to 100 times, 100 ms apart (about 10 s), until a TCP connect succeeds. If it
      // never does, the server is killed and the test fails with a timeout.
      for (int i = 0; i < 100; i++) {
        try {
          using (new TcpClient("127.0.0.1", port)) return server;
        }
        catch (SocketException) { Thread.Sleep(100); }
      }
      server.Kill();
      throw new TimeoutException("the stand-in update server did not start");
    }

    private static string ServerRoot() {
      DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
      // Walks up from the test binaries' folder to the first ancestor that contains stubs.
      while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
        dir = dir.Parent;
      return Path.Combine(dir.FullName, "stubs", "update-server");
    }

    [Fact]
    public void UpdateCheck_FindsTheNewerVersionOnTheServer() {
      string root = ServerRoot();
      Version published = new Version(File.ReadAllText(Path.Combine(root, "Velnera", "velnera.ver")));
      int port = FreePort();
      Process server = StartServer(root, port);
      try {
        PointAt(port);
        Assert.Equal(published, CUpdateManager.GetLastVersion());
        Assert.True(CUpdateManager.existNewVersion());
        Assert.Equal(String.Format("http://127.0.0.1:{0}/Velnera/velnera_v{1}.exe", port, published),
                     CUpdateManager.GetFileUrlByVersion());
      }
      finally {
        // Killing and waiting in finally releases the server process even when an assertion fails.
        server.Kill();
        server.WaitForExit();
      }
    }

    [Fact]
    public void UpdateCheck_FindsNothingNewWhenTheVersionIsNotNewerOrTheServerIsAway() {
      Version installed = typeof(CUpdateManager).Assembly.GetName().Version;
      Assert.False(CUpdateManager.existNewVersion(installed));

      // No server listens on a fresh free port, so the request fails: GetLastVersion gives null,
      // existNewVersion gives false and the file URL is empty.
      PointAt(FreePort());
      Assert.Null(CUpdateManager.GetLastVersion());
      Assert.False(CUpdateManager.existNewVersion());
      Assert.Equal(String.Empty, CUpdateManager.GetFileUrlByVersion());
    }
  }
}
