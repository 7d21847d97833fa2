// Stand-in for the game's server: answers musicItems.php?cat_id=N from server/catN.json ("[]" for a
// category with none) and serves the audio files beside it, on 127.0.0.1 at a free port.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameServer
{
    /// <summary>
    /// The server's base address; the first read starts it.
    /// </summary>
    public static readonly string Url = Start();

    private static string Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        string folder = Path.Combine(System.AppContext.BaseDirectory, "server");
        new Thread(() =>
        {
            while (true)
            {
                Answer(listener.GetContext(), folder, url);
            }
        }) { IsBackground = true }.Start();
        return url;
    }

    /// <summary>
    /// The list names its audio as {server}file, made absolute here; an unknown path is a 404.
    /// </summary>
    private static void Answer(HttpListenerContext context, string folder, string url)
    {
        string path = context.Request.Url.AbsolutePath;
        string file = Path.Combine(folder, Path.GetFileName(path));
        byte[] body = new byte[0];
        if (path == "/musicItems.php")
        {
            string list = Path.Combine(folder, "cat" + context.Request.QueryString["cat_id"] + ".json");
            body = Encoding.UTF8.GetBytes(File.Exists(list) ? File.ReadAllText(list).Replace("{server}", url) : "[]");
        }
        else if (File.Exists(file))
        {
            body = File.ReadAllBytes(file);
        }
        else
        {
            context.Response.StatusCode = 404;
        }

        context.Response.Close(body, false);
    }
}
