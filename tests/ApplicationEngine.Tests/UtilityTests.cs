/*
 * Exercises helper classes against real files: a table exported as tab-separated text, timestamped
 * log entries, text files that are appended to, opened and deleted, mail attachments built from
 * bytes or HTML, and a head count. The file tests share folders on disk, so each test sets up its
 * own files and removes them when it finishes.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ApplicationEngine.Tests
{
    /// <summary>Excel export, log and text files, mail attachments, head count.</summary>
    public class UtilityTests
    {
        /// <summary>
        /// ToString on the enum value yields its member name, so this is a relative folder named
        /// after the enum member, not the resolved Documents path.
        /// </summary>
        private static readonly string Documents = Environment.SpecialFolder.Personal.ToString();

        [Fact]
        public void ExportsATableToExcel()
        {
            var table = new DataTable();
            table.Columns.Add("ID");
            table.Columns.Add("Amount", typeof(decimal));
            table.Rows.Add("P1", 10.5m);
            table.Rows.Add("P2", 20m);

            string path = new OfficeUtility().Table2Excel(table, "Tithes");
            string app = Assembly.GetEntryAssembly().GetName().Name;
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), app + "\\Tithes.xlsx"), path);
            // Expects tab-separated lines with the header first, and decimals printed without
            // trailing zeros, so 20m is written as "20".
            Assert.Equal(new[] { "ID\tAmount", "P1\t10.5", "P2\t20" }, File.ReadAllLines(path));
            File.Delete(path);

            // Runs on a task with a 30-second wait so that a hang on a folder that does not exist
            // fails the test instead of blocking it.
            var intoMissingFolder = Task.Run(() => new OfficeUtility().Table2Excel(table, "missing/Tithes"));
            Assert.True(intoMissingFolder.Wait(TimeSpan.FromSeconds(30)));
            Assert.False(File.Exists(intoMissingFolder.Result));
        }

        [Fact]
        public void WritesLogAndTextFilesAndDeletesThem()
        {
            // Starts from no folder so the log holds exactly the two entries written below.
            if (Directory.Exists(Documents)) Directory.Delete(Documents, true);
            FileUtility.WriteToLogFile("first entry");
            FileUtility.WriteToLogFile("second entry");
            string log = Path.Combine(Documents, ThisApplication.AppDirectory + "\\Log.txt");
            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" second entry ", lines[1]);
            // Each entry must begin with a timestamp that parses as a DateTime, followed by the
            // message.
            Assert.True(DateTime.TryParse(lines[0].Substring(0, lines[0].IndexOf(" first")), out _));

            bool open = false;
            // The two overloads take the file name and the text in opposite orders, and both
            // append to report.txt.
            FileUtility.WriteToFile("report", "a line", ref open);
            FileUtility.WriteToFile("another line", "report");
            string report = Path.Combine(Documents, ThisApplication.AppDirectory + "\\report.txt");
            Assert.Equal(2, File.ReadAllLines(report).Length);

            // A desktop's opener that notes the file it is asked to open.
            string opener = Path.Combine(Directory.CreateDirectory("opener").FullName, "xdg-open");
            File.Delete(opener + ".log");
            File.WriteAllText(opener, "#!/bin/sh\nprintf %s \"$1\" > \"$0.log\"\n");
            // Without the execute bit the shell could not run the script.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // Putting the folder first on PATH makes the script shadow any real xdg-open.
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(opener) + ":" + Environment.GetEnvironmentVariable("PATH"));
            open = true;
            FileUtility.WriteToFile("report", "a third line", ref open);
            // Expects the write to have released the file before the opener is launched.
            Assert.Equal(0, Database.OpenHandles(report));
            // The opener runs asynchronously, so this polls for up to 10 seconds until its log is
            // non-empty.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opener + ".log") && File.ReadAllText(opener + ".log") != "", 10000));
            Assert.Equal(report, File.ReadAllText(opener + ".log"));

            FileUtility.FileAction(ref report);
            Assert.False(File.Exists(report));
        }

        [Fact]
        public void BuildsMailAttachments()
        {
            var bytes = new MailAttachment(new byte[] { 1, 2, 3 }, "data.bin");
            Assert.Equal("application/octet-stream", bytes.MediaType);
            Assert.Equal(3, bytes.Data.Length);

            var html = new MailAttachment("<p>Hi</p>", "note.html");
            var file = html.File;
            Assert.Equal("note.html", file.Name);
            Assert.Equal("text/html", file.ContentType.MediaType);
            Assert.Equal("<p>Hi</p>", new StreamReader(file.ContentStream).ReadToEnd());
            file.Dispose();
            // Reading File again still works after the first attachment was disposed.
            Assert.Equal("<p>Hi</p>", new StreamReader(html.File.ContentStream).ReadToEnd());
        }

        [Fact]
        public void AttendanceTotalsEveryone()
        {
            // 10 + 12 + 5 = 27.
            Assert.Equal(27, new Attendance { Men = 10, Women = 12, Children = 5 }.Total);
        }
    }
}
