// SQL Server stand-in: not SQL Server, but a small server of this project's own that speaks as much TDS
// on loopback as System.Data.SqlClient needs for BackupAppService, and keeps each database as a SQLite
// file NAME.db in its data folder. Usage: SqlServer [--port 1433] [--data DIR] [--init NAME=FILE]...
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
int port = 1433;
List<string[]> inits = new List<string[]>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--data": Database.Folder = args[i + 1]; break;
        case "--init": inits.Add(args[i + 1].Split('=', 2)); break;
    }
}
Directory.CreateDirectory(Database.Folder);
Database.Open("master").Dispose();
foreach (string[] init in inits.Where(init => !File.Exists(Database.File(init[0]))))
{
    using SqliteConnection db = Database.Open(init[0]);
    Engine engine = new Engine(db);
    foreach (string batch in Regex.Split(File.ReadAllText(init[1]), @"^\s*go\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
    {
        if (batch.Trim() != "") engine.Run(batch, new List<(string, object)>());
    }
}
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {Path.GetFullPath(Database.Folder)}");
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    _ = Task.Run(() => new Connection(client).Serve());
}

static class Database
{
    public static string Folder = "data";
    public static string File(string name) => Path.Combine(Folder, name + ".db");
    public static SqliteConnection Open(string name)
    {
        SqliteConnection db = new SqliteConnection($"Data Source={File(name)}");
        db.Open();
        return db;
    }
}
