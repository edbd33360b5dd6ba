/*
 * Appends timestamped lines to .txt files under AppFolder, keeps a Log file for errors, and can
 * hand a written file to the shell to open. Every write goes through WriteToFile(message,
 * fileName), which builds the path, appends through Write and recovers once from a missing folder
 * or file. MailAttachment keeps attachment bytes in memory for System.Net.Mail.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Data;
using System.Net.Mail;

namespace ApplicationEngine
{
    public class FileUtility
    {
        static string AppFolder = ThisApplication.AppDirectory;
        static string LogFile = "Log";

        /// <summary>
        /// Deletes the file if present. On any failure it logs the error and kills every process
        /// named Notepad; it does not retry the delete.
        /// </summary>
        public static void FileAction(ref string str)
        {
            try
            {
                if (File.Exists(str)) File.Delete(str);
            }
            catch (Exception ex)
            {
                WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                Process[] Pr = Process.GetProcessesByName("Notepad");
                for (int i = 0; i < Pr.Length; i++)
                {
                    Pr[i].Kill();
                }
            }
        }
        
        public static void WriteToFile(string fileName, string message, ref bool openAfterCreation)
        {
            // The arguments are swapped to fit the other overload, and the path is rebuilt the
            // same way so the file just written is the one opened.
            WriteToFile(message, fileName);
            var path = AppFolder + "\\" + fileName + ".txt";
            var filePath = Path.Combine(Environment.SpecialFolder.Personal.ToString(), path);
            if (openAfterCreation)
                OpenAndRead(filePath);
        }

        public static void WriteToFile(string message, string fileName)
        {
            fileName = AppFolder + "\\" + fileName + ".txt";

            // Environment.SpecialFolder.Personal.ToString() yields the enum name Personal, not a
            // folder path; if the AppFolder part is rooted, Path.Combine returns that part alone.
            var filePath = Path.Combine(Environment.SpecialFolder.Personal.ToString(), fileName);
            // Each catch repairs one cause and writes once more; a second failure leaves the
            // method.
            try
            {
                Write(message, filePath);
            }
            catch (DirectoryNotFoundException)
            {
                var f = Path.GetDirectoryName(filePath);
                Directory.CreateDirectory(f);
                Write(message, filePath);
            }
            catch (FileNotFoundException)
            {
                File.Create(filePath).Close();
                Write(message, filePath);
            }

        }

        public static void WriteToLogFile(string message)
        {
            FileUtility.WriteToFile(message, LogFile);
        }

        static void Write(string msg, string file)
        {
            // Each line starts with the local time and ends with a space and CRLF.
            var m = DateTime.Now.ToString() + " " + msg + " \r\n";
            File.AppendAllText(file, m);            
        }

        static void OpenAndRead(string file)
        {
            if (File.Exists(file))
            {
                // Opening and closing the file first makes an unreadable file throw before the
                // shell is asked to open it.
                File.OpenRead(file).Close();
                Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
            }
        }
    }
}

public class MailAttachment
{
    
    private System.IO.MemoryStream stream;
    private string filename;
    private string mediaType;

    public System.IO.Stream Data
    {
        get { return stream; }
    }

    public string Filename
    {
        get { return filename; }
    }

    public string MediaType
    {
        get { return mediaType; }
    }

    public System.Net.Mail.Attachment File
    {
        // A new Attachment is built on every read, each on its own stream over the same bytes.
        get { return new System.Net.Mail.Attachment(new System.IO.MemoryStream(stream.ToArray()), Filename, MediaType); }
    }

    public MailAttachment(byte[] data, string filename)
    {
        stream = new System.IO.MemoryStream(data);
        this.filename = filename;
        mediaType = "application/octet-stream";
    }

    public MailAttachment(string data, string filename)
    {
        // ASCII encoding turns each non-ASCII character into a question mark; the text is labelled
        // text/html.
        stream = new System.IO.MemoryStream(Encoding.ASCII.GetBytes(data));
        this.filename = filename;
        mediaType = "text/html";
    }


}
