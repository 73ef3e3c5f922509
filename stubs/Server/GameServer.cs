// Stand-in for the game's server: it serves the game-event list, a data file on this machine, over
// HTTP on a free port of this machine, at <Url>. The file is read again for each request.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer {

    private static HttpListener _listener;
    public static string DataFile;
    public static string Url;

    public static string Start(string dataFile) {
        DataFile = dataFile;
        if (_listener == null) {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _listener.Start();
            Url = "http://localhost:" + port + "/gameevents";
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }
        return Url;
    }

    private static void Serve() {
        while (true) {
            HttpListenerContext context = _listener.GetContext();
            byte[] body = new byte[0];
            if (context.Request.Url.AbsolutePath == "/gameevents" && File.Exists(DataFile)) {
                body = Encoding.UTF8.GetBytes(File.ReadAllText(DataFile));
                context.Response.ContentType = "application/json";
            }
            else {
                context.Response.StatusCode = 404;
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
