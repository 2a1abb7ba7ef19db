/*
 * Lists a remote FTP folder on the console when given exactly four arguments, then shows a form
 * holding one TimeMap and prints every selected day and time whenever its selection changes. The
 * listing runs before the form opens, so a slow server delays the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELLAVIA;

namespace Example
{
    /// <summary>
    /// Hosts one TimeMap and prints Times after each click; given server, folder, username and
    /// password it first lists that folder.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 4)
            {
                FTPDefinition def = new FTPDefinition();
                def.Server = args[0];
                def.RemoteFolder = args[1];
                def.Username = args[2];
                def.Password = args[3];
                FTPFileFolderList list = FTPClient.GetFilesAndFolders(def.Server, def.RemoteFolder, def.Username, def.Password);
                // A status code of -1 marks a failed listing, so the folder and file names are
                // printed only otherwise.
                if (list.StatusCode == -1)
                    Console.WriteLine("Listing " + def.RemoteFolder + " failed.");
                else
                {
                    foreach (string folder in list.Folders)
                        Console.WriteLine("Folder: " + folder);
                    foreach (string file in list.Files)
                        Console.WriteLine("File: " + file);
                }
            }

            TimeMap map = new TimeMap();
            map.Size = new Size(460, 250);
            // The handler prints the whole Times list, not just the changed entry, so each click
            // shows the full current selection.
            map.OnTimeAddedOrRemoved += delegate(EventArgs e)
            {
                foreach (TimeMap.TimeInfo info in map.Times)
                    Console.WriteLine("Day " + info.Day + " " + info.Time.ToShortTimeString());
            };
            Form form = new Form();
            form.Text = "TimeMap";
            // Sizing the client area to the map lets the control fill the window exactly.
            form.ClientSize = map.Size;
            form.Controls.Add(map);
            Application.Run(form);
        }
    }
}
