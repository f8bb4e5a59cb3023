using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Service.Background.DataBase;
using Service.Background.HttpService;
using Service.Database;
using Service.Database.Entity;
using Service.ProjectManager;
using Service.ProjectManager.Model;
using Utilities.Config;
using VidHacker_Common.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>Catalogue sync (031) against a local server into SQLite through 011, and the project list (022).</summary>
    public class DataTests : IDisposable
    {
        private static readonly string dir = Directory.CreateTempSubdirectory("data-").FullName;
        private static readonly ProjectDbClient client = new ProjectDbClient();
        // The database lies in the run's config folder (TestFolders), where ProjectDbClient puts it.
        private static readonly string dbPath = ConfigTool.Instance.GetValueOfNode<string>(CRootKey.appConfig, CSecondNodeKey.Log);
        private readonly LocalServer server;
        private readonly Dictionary<string, string> answers = new Dictionary<string, string>();
        private readonly List<string> hits = new List<string>();

        public DataTests()
        {
            server = new LocalServer(ctx =>
            {
                string path = ctx.Request.Url.AbsolutePath;
                lock (hits) hits.Add(path);
                var body = Encoding.UTF8.GetBytes(answers.TryGetValue(path, out var text) ? text : "");
                ctx.Response.StatusCode = text == null ? 404 : 200;
                ctx.Response.OutputStream.Write(body);
            });
            HttpBK.BaseUrl = server.Url.TrimEnd('/');
        }

        public void Dispose() => server.Dispose();

        private static string Materials(string version, params int[] ids) =>
            "{\"code\":0,\"data\":{\"version\":\"" + version + "\",\"materials\":[{\"type\":\"image\",\"langs\":{\"en-us\":\"Nature\"},\"data\":[" +
            string.Join(",", ids.Select(id => $"{{\"unique_Id\":{id},\"name\":\"bg{id}\",\"type\":\"image\",\"width\":1920,\"md5\":\"m{id}\"}}")) + "]}]}}";

        private static long Count(string where)
        {
            using var c = new SqliteConnection($"Data Source={dbPath}");
            c.Open();
            using var cmd = c.CreateCommand();
            cmd.CommandText = "SELECT count(*) FROM BackgroundModel WHERE " + where;
            return (long)cmd.ExecuteScalar();
        }

        [Fact]
        public void BackgroundSyncFillsTheTableOnlyWhenTheServerVersionIsNewer()
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.GlobalData, CSecondNodeKey.Backgrounds_Version, "", false);
            var service = new BackgroundService(new BackgroundDBManager(client));
            service.InserCustom(new BackgroundModel { uniqueId = 900, type = "custom", name = "mine" });
            answers["/api/allazo/materials"] = Materials("20240301", 1, 2);
            answers["/api/allazo/material/version"] = "{\"data\":{\"version\":\"20240301\"}}";

            Assert.Equal(2, service.SynchronousBKData());
            Assert.Equal(2, Count("isFromService = 1 AND langs LIKE '%Nature%' AND width = 1920"));
            Assert.Equal("20240301", ConfigTool.Instance.GetValueOfNode<string>(CRootKey.GlobalData, CSecondNodeKey.Backgrounds_Version));

            Assert.Equal(0, service.SynchronousBKData());
            Assert.Single(hits, "/api/allazo/materials");

            // A newer version replaces the cloud rows; the user's own row stays.
            answers["/api/allazo/materials"] = Materials("20240401", 3);
            answers["/api/allazo/material/version"] = "{\"data\":{\"version\":\"20240401\"}}";
            Assert.Equal(1, service.SynchronousBKData());
            Assert.Equal(new[] { "custom", "image" }, service.GetBKData().Select(b => b.type).OrderBy(t => t));
            Assert.Equal(1, Count("uniqueId = 3"));
        }

        [Fact]
        public void MusicSyncWithABadAnswerStoresNothingAndTriesAgainNextTime()
        {
            var service = new BGMService(new BGMDBManager(client));
            answers["/api/allazo/music"] = "{\"data\":{\"version\":\"2024";
            Assert.Equal(0, service.SynchronousBKData());
            Assert.Null(ConfigTool.Instance.GetValueOfNode<string>(CRootKey.GlobalData, CSecondNodeKey.BGM_Version));

            answers["/api/allazo/music"] = "{\"data\":{\"version\":\"20240301\",\"musics\":[{\"type\":\"pop\",\"data\":[{\"unique_id\":7,\"name\":\"song\",\"duration\":3000000000}]}]}}";
            Assert.Equal(1, service.SynchronousBKData());
            var song = Assert.Single(service.GetBKData());
            Assert.Equal((7, 3000000000L, 1), (song.uniqueId, song.duration, song.isFromService));

            // A newer music version downloads again.
            answers["/api/allazo/music/version"] = "{\"data\":{\"version\":\"20240401\"}}";
            answers["/api/allazo/music"] = answers["/api/allazo/music"].Replace("20240301", "20240401").Replace("\"unique_id\":7", "\"unique_id\":8");
            Assert.Equal(1, service.SynchronousBKData());
            Assert.Equal(8, Assert.Single(service.GetBKData()).uniqueId);
        }

        [Fact]
        public void ProjectsAreListedNewestFirstAndHiddenWhenDeleted()
        {
            var projects = new ProjectManager(new AppDbContext(client));
            var path = Path.Combine(dir, "Rec1", "Rec1.allazoproj");
            Assert.Equal(1, projects.InsertProject(new ProjectModel { Filename = "", FilePath = path, CreateData = 1, IsDelete = true }));
            Assert.Equal(1, projects.InsertProject(new ProjectModel { Filename = "Second", FilePath = path + "2", CreateData = 2, OptionalTrackType = "Use" }));

            var list = projects.GetAllProjectRecord();
            Assert.Equal(new[] { "Second", "Rec1.allazoproj" }, list.Select(p => p.Filename));
            Assert.Equal(("shortcutKey", false), (list[1].OptionalTrackType, list[1].IsDelete));

            // The same path in other letter case is the same project: its row is updated, no second row.
            Assert.Equal(1, projects.InsertProject(new ProjectModel { Filename = "Again", FilePath = path.ToUpperInvariant() }));
            Assert.Equal(new[] { "Second", "Again" }, projects.GetAllProjectRecord().Select(p => p.Filename));

            projects.DeleteProjectRecord(list[0].id);
            Assert.Equal(list[1].id, Assert.Single(projects.GetAllProjectRecord()).id);
        }

        [Fact]
        public void ADroppedRecordingLeavesTheListAndTheDisk()
        {
            var projects = new ProjectManager(new AppDbContext(client));
            var folder = Directory.CreateDirectory(Path.Combine(dir, "Dropped", "recording")).Parent.FullName;
            File.WriteAllText(Path.Combine(folder, "recording", "seg0.ts"), "");
            projects.InsertProject(new ProjectModel { Filename = "Dropped", FilePath = folder });

            RecordErrorRecoveryUtil.ExecuteDrop(projects.GetAllProjectRecord().Single(p => p.FilePath == folder), projects);

            Assert.DoesNotContain(projects.GetAllProjectRecord(), p => p.FilePath == folder);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void AFileThatIsNoDatabaseIsSetAsideAndAFreshOneIsBuilt()
        {
            var bad = Path.Combine(dir, "Broken.db");
            File.WriteAllText(bad, "this is not a database file, but long enough to have a header page");
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.appConfig, CSecondNodeKey.Log, bad, false);

            var broken = new ProjectDbClient();
            Assert.True(broken.Client.DbMaintenance.IsAnyTable("Fonts", false));
            Assert.Single(Directory.GetFiles(dir, "Broken_corrupt_*.bak"));
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.appConfig, CSecondNodeKey.Log, dbPath, false);
        }
    }
}
