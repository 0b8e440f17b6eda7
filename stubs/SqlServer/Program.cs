// Stand-in for SQL Server: listens on 127.0.0.1, speaks enough TDS 7.4 for System.Data.SqlClient,
// and runs each database's queries on the SQLite file <data>/<database>.db, created on first use
// and loaded with the --init SQL files. Only the T-SQL that the project uses is rewritten.
// Usage: SqlServer --port 14330 --data <folder> [--init file.sql]...
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public static class Program
{
    static string dataFolder = "data";
    static readonly List<string> initFiles = new();

    public static void Main(string[] args)
    {
        int port = 14330;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--data": dataFolder = args[i + 1]; break;
                case "--init": initFiles.Add(args[i + 1]); break;
                default: throw new ArgumentException("Unknown option " + args[i]);
            }
        }
        Directory.CreateDirectory(dataFolder);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {Path.GetFullPath(dataFolder)}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>Opens a database's file; a new one is first loaded with the --init files.</summary>
    public static SqliteConnection OpenDatabase(string name)
    {
        string file = Path.Combine(dataFolder, name + ".db");
        lock (initFiles)
        {
            bool created = !File.Exists(file);
            var connection = new SqliteConnection("Data Source=" + file);
            connection.Open();
            if (created)
            {
                foreach (string init in initFiles)
                {
                    using var command = connection.CreateCommand();
                    command.CommandText = Rewrite(File.ReadAllText(init));
                    command.ExecuteNonQuery();
                }
            }
            return connection;
        }
    }

    static readonly (Regex pattern, string replacement)[] rewrites =
    {
        (new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase), "IFNULL("),
        (new Regex(@"\bLEN\s*\(", RegexOptions.IgnoreCase), "LENGTH("),
        (new Regex(@"DATEADD\s*\(\s*DD\s*,\s*0\s*,\s*DATEDIFF\s*\(\s*DD\s*,\s*0\s*,\s*([^()]+?)\s*\)\s*\)", RegexOptions.IgnoreCase), "date($1)"),
        (new Regex(@"\bCAST\s*\(\s*([^()]+?)\s+AS\s+date\s*\)", RegexOptions.IgnoreCase), "date($1)"),
        (new Regex(@"'(\d{4})/(\d{2})/(\d{2})'"), "'$1-$2-$3'"),
        (new Regex(@"\(\s*MAX\s*\)", RegexOptions.IgnoreCase), ""),
    };

    static readonly Regex exec = new(@"^\s*EXEC\s*\(\s*'((?:[^']|'')*)'\s*\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>T-SQL as SQLite runs it: EXEC('…') unwrapped, then the rewrites above.</summary>
    public static string Rewrite(string sql)
    {
        Match match = exec.Match(sql);
        if (match.Success)
            sql = match.Groups[1].Value.Replace("''", "'");
        foreach (var (pattern, replacement) in rewrites)
            sql = pattern.Replace(sql, replacement);
        return sql;
    }
}
