// Stand-in for the update and CDN hosts: an HTTP proxy on 127.0.0.1 that answers each GET with a file of one folder (Range requests give a part).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The client reaches every download host through the http_proxy variable, so a request names the
/// full URL; any host's /a/b.xml is Folder/a/b.xml. A file named "_x" stands for any "name_x" in its
/// folder: names the client builds from its product name are taken from the request. One per
/// process, at the loopback port the variable names.
/// </summary>
public class FileServer
{
    public static FileServer Instance { get; private set; }

    /// <summary>
    /// The served folder: Files beside the program unless set.
    /// </summary>
    public string Folder = Path.Combine(AppContext.BaseDirectory, "Files");

    public int Port { get; private set; }

    TcpListener listener;

    /// <summary>
    /// Starts the server at the port of http_proxy (or HTTP_PROXY) when it names 127.0.0.1 or
    /// localhost, once; null when the variable names no loopback port or the port is taken.
    /// </summary>
    public static FileServer StartAtProxy()
    {
        if (Instance != null) return Instance;
        string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
        Uri uri;
        if (string.IsNullOrEmpty(proxy) || !Uri.TryCreate(proxy, UriKind.Absolute, out uri) || !uri.IsLoopback) return null;
        FileServer s = new FileServer();
        try
        {
            s.listener = new TcpListener(IPAddress.Loopback, uri.Port);
            s.listener.Start();
        }
        catch (SocketException e)
        {
            GameServer.Log("file server: port {0}: {1}", uri.Port, e.Message);
            return null;
        }
        s.Port = uri.Port;
        Thread t = new Thread(s.AcceptLoop);
        t.IsBackground = true;
        t.Name = "FileServer accept";
        t.Start();
        GameServer.Log("files of {0} on 127.0.0.1:{1} (the http_proxy of the client)", s.Folder, s.Port);
        return Instance = s;
    }

    void AcceptLoop()
    {
        while (true)
        {
            Socket sock = listener.AcceptSocket();
            ThreadPool.QueueUserWorkItem(delegate { Serve(sock); });
        }
    }

    void Serve(Socket sock)
    {
        using (NetworkStream net = new NetworkStream(sock, true))
        {
            try
            {
                StreamReader reader = new StreamReader(net, Encoding.ASCII);
                string[] line = (reader.ReadLine() ?? "").Split(' ');
                string range = null;
                string header;
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                {
                    if (header.StartsWith("Range:", StringComparison.OrdinalIgnoreCase)) range = header.Substring(6).Trim();
                }
                if (line.Length < 3) return;
                Answer(net, line[0], line[1], range);
            }
            catch (Exception e)
            {
                GameServer.Log("file server: {0}", e.Message);
            }
        }
    }

    void Answer(Stream net, string method, string target, string range)
    {
        Uri uri = new Uri(new Uri("http://localhost/"), target);
        string root = Path.GetFullPath(Folder);
        string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
        string name = Path.GetFileName(file);
        if (!File.Exists(file) && name.IndexOf('_') > 0)
        {
            file = Path.Combine(Path.GetDirectoryName(file), name.Substring(name.IndexOf('_')));
        }
        if (!file.StartsWith(root) || !File.Exists(file) || method != "GET")
        {
            GameServer.Log("file {0} {1} 404", method, uri);
            Write(net, "404 Not Found", "", new byte[0]);
            return;
        }
        byte[] data = File.ReadAllBytes(file);
        long from = 0, to = data.Length - 1;
        string status = "200 OK", extra = "";
        if (range != null && range.StartsWith("bytes="))
        {
            string[] r = range.Substring(6).Split('-');
            from = long.Parse(r[0]);
            if (r[1].Length > 0) to = Math.Min(to, long.Parse(r[1]));
            status = "206 Partial Content";
            extra = string.Format("Content-Range: bytes {0}-{1}/{2}\r\n", from, to, data.Length);
        }
        GameServer.Log("file {0} {1} {2} {3}", method, uri, range ?? "", status);
        byte[] body = new byte[Math.Max(0, to - from + 1)];
        Array.Copy(data, from, body, 0, body.Length);
        Write(net, status, extra, body);
    }

    static void Write(Stream net, string status, string extra, byte[] body)
    {
        byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\n{2}Connection: close\r\n\r\n",
            status, body.Length, extra));
        net.Write(head, 0, head.Length);
        net.Write(body, 0, body.Length);
        net.Flush();
    }
}
