using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Data.Sqlite;

namespace JALVINO.BACKUP.Tests;

/// <summary>
/// The SQL Server stand-in (port 1433, as the web API's App.config names it) with BKESHOP from its schema,
/// the web API on 127.0.0.1:5057, and client EYTEST registered through AddSetting with the shipped client script.
/// </summary>
public sealed class Backend : IDisposable
{
    public const string Client = "EYTEST";
    static readonly string Tests = Path.Combine("tests", "JALVINO.BACKUP.Tests");
    /// <summary>
    /// The five steps up lead from the test's bin/configuration/framework folder, through the test
    /// project and the tests folder, to the repository root.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", ".."));
    public static readonly string Script = Path.Combine(Root, "src", "Sql", "Client.sql");
    public readonly string Data = Directory.CreateTempSubdirectory("backup").FullName;
    readonly List<Process> processes = new List<Process>();
    readonly HttpClient http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5057") };

    public Backend()
    {
        Start(Path.Combine("stubs", "SqlServer"), "SqlServer.dll", "--data", Data, "--init", "BKESHOP=" + Path.Combine(Root, "src", "Sql", "BKESHOP.sql"));
        Start(Path.Combine("src", "JALVINO.BACKUP.WebApi"), "JALVINO.BACKUP.WebApi.dll", "--urls", http.BaseAddress.ToString());
        // Failed connections are retried every 200 ms while the processes start up; from the 101st
        // attempt, the exception filter no longer matches and the failure leaves the constructor.
        for (int i = 0; ; i++)
        {
            try
            {
                if (Post("QuerySettings", null).GetProperty("success").GetBoolean()) break;
            }
            catch (HttpRequestException) when (i < 100)
            {
            }
            Thread.Sleep(200);
        }
        Assert.True(Post($"AddSetting?path={Script}", new { sys_var_id = "eytest", sys_var_value = "eytest" }).GetProperty("data").GetBoolean());
    }

    void Start(string project, string dll, params string[] arguments)
    {
        // The working directory is the project's build output, found by putting the project path
        // in place of the test project path in the base directory, so the sibling project must be
        // built with the same configuration and framework subfolders.
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory.Replace(Tests, project) };
        start.ArgumentList.Add(dll);
        foreach (string argument in arguments) start.ArgumentList.Add(argument);
        processes.Add(Process.Start(start));
    }

    /// <summary>
    /// The Client header defaults to EYTEST, and the Action header is sent only when one is given.
    /// Any non-success status throws, and the call blocks until the JSON body has been read.
    /// </summary>
    public JsonElement Post(string endpoint, object body, string action = null, string client = Client)
    {
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/api/backup/" + endpoint) { Content = JsonContent.Create(body) };
        request.Headers.Add("Client", client);
        if (action != null) request.Headers.Add("Action", action);
        HttpResponseMessage response = http.Send(request);
        response.EnsureSuccessStatusCode();
        return response.Content.ReadFromJsonAsync<JsonElement>().Result;
    }

    /// <summary>Rows of the client's database file, read directly.</summary>
    public List<object[]> Rows(string sql, string database = "eytest")
    {
        using SqliteConnection db = new SqliteConnection($"Data Source={Path.Combine(Data, database + ".db")}");
        db.Open();
        SqliteCommand command = db.CreateCommand();
        command.CommandText = sql;
        using SqliteDataReader reader = command.ExecuteReader();
        List<object[]> rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, and waiting for each exit comes before the
        // folder is deleted.
        foreach (Process process in processes)
        {
            process.Kill(true);
            process.WaitForExit();
        }
        Directory.Delete(Data, true);
    }
}
