// Stand-in for the game's version server (SplashScreen/VersionCheck): a small HTTP server on 127.0.0.1 that serves the files of a folder (download/Version.txt).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class VersionServer
{
    // Starts serving `folder` (port 0 = any free port) and returns the base address, e.g. "http://127.0.0.1:40123/".
    public static string Start(string folder, int port = 0)
    {
        string root = Path.GetFullPath(folder);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 5000;
                    Answer(client.GetStream(), root);
                }
            }
        }) { IsBackground = true }.Start();
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
    }

    private static void Answer(NetworkStream stream, string root)
    {
        try
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string path = request.Length > 1 ? Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/'))) : root;
            bool found = request[0] == "GET" && path.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(path);
            byte[] body = found ? File.ReadAllBytes(path) : Encoding.ASCII.GetBytes("Not Found");
            byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                "\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
        catch (Exception) { }
    }
}
