using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

namespace TELLAVIA
{
    public static class FTPClient
    {
        /// <summary>
        /// Lists a remote folder with LIST. StatusCode is -1 when the request or the read fails and 0
        /// after a completed read.
        /// </summary>
        public static FTPFileFolderList GetFilesAndFolders(string server, string folder, string username, string password)
        {
            char red;
            string buf;
            Uri u = new Uri("ftp://" + server + folder);

            WebRequest req = WebRequest.CreateDefault(u);
            NetworkCredential net = new NetworkCredential(username, password);
            req.Credentials = net;
            req.Method = "LIST";
            WebResponse resp;
            FTPFileFolderList output = new FTPFileFolderList();
            Stream SR;
            buf = "";
            // Holds one string per reply line, each still ending in the carriage return that came
            // before its newline.
            ArrayList list = new ArrayList();
            try
            {
                resp = req.GetResponse();
            }
            catch (Exception)
            {
                req.Abort();
                output.StatusCode = -1;
                return output;
            }
            SR = resp.GetResponseStream();
            while (true)
            {
                try
                {
                    int i = SR.ReadByte();
                    if (i == -1) //End of File
                        break;
                    // Each byte becomes one char, so the listing is read one byte per character
                    // with no text decoding.
                    red = Convert.ToChar(i);

                    // Lines are split on the newline only; the carriage return stays in buf and is
                    // stripped later by ParseFilesAndFolders.
                    if (red == '\n')
                    {
                        list.Add(buf);
                        buf = "";
                    }
                    else
                        buf += red;

                }
                catch (Exception)
                {
                    req.Abort();
                    output.StatusCode = -1;
                    return output;
                }
            }
            // Once the whole listing is read the request is released; parsing works only on the
            // collected lines.
            req.Abort();
            ParseFilesAndFolders(output, list);
            output.StatusCode = 0;
           
            return output;
            
    }
        public static string[] GetDirectories(string server, string folder, string username, string password)
        {
            string[] output;
            int i = 0;
            // A failed listing is not told apart here: the array simply mirrors Folders, whatever
            // it holds after the call.
            FTPFileFolderList filesAndFolders = FTPClient.GetFilesAndFolders(server, folder, username, password);
            output = new string[filesAndFolders.Folders.Count];
            foreach (string s in filesAndFolders.Folders)
            {
                output[i] = s;
                i++;
            }
            return output;
        }
           public static string[] GetFiles(string server, string folder, string username, string password)
           {
               string[] output = new string[0];
               int i = 0;
               // Same copy as GetDirectories, but from Files; the empty array above is replaced
               // once the count is known.
               FTPFileFolderList filesAndFolders = FTPClient.GetFilesAndFolders(server, folder, username, password);
               output = new string[filesAndFolders.Files.Count];
               foreach (string s in filesAndFolders.Files)
               {
                   output[i] = s;
                   i++;
               }
               return output;
           }
        /// <summary>
        /// Retrieves with RETR. The destination file is created or truncated before the request, so
        /// a failed download leaves an empty or partial file and returns false.
        /// </summary>
        public static bool DownloadFile(string server, string ftp_path, string username, string password, string destination)
        {
            // ftp_path is appended directly, so it carries the leading slash and the remote file
            // name.
            Uri u = new Uri("ftp://" + server + ftp_path);

            WebRequest req = WebRequest.CreateDefault(u);
            NetworkCredential net = new NetworkCredential(username, password);
            req.Credentials = net;
            req.Method = "RETR";
            WebResponse resp;
            Stream SR;
            // Opened outside the try, so a bad destination path throws instead of returning false.
            FileStream fs = new FileStream(destination, FileMode.Create);

            try
            {
                resp = req.GetResponse();
                SR = resp.GetResponseStream();
                while (true)
                {
                    int i = SR.ReadByte();

                    if (i == -1) //End of File
                        break;

                    // Copies one byte at a time; the cast is lossless because any value other than
                    // -1 lies from 0 to 255.
                    fs.WriteByte((byte)i);
                }
                resp.Close();
            }
            catch
            {
                req.Abort();
                fs.Close();
                return false;
            }
            fs.Close();
            return true;
        }
        /// <summary>
        /// Existence is inferred from LIST: any failure of the request or of the first read gives
        /// false. An empty folder still gives true, because ReadByte then returns -1 without
        /// throwing.
        /// </summary>
        public static bool DoesDirectoryExist(string server, string folder, string username, string password)
        {
            Uri u = new Uri("ftp://" + server + folder);

            WebRequest req = WebRequest.CreateDefault(u);
            NetworkCredential net = new NetworkCredential(username, password);
            req.Credentials = net;
            req.Method = "LIST";
            WebResponse resp;
            try
            {
                resp = req.GetResponse();
            }
            catch
            {
               
                req.Abort();
                return false;
            }
            Stream SR = resp.GetResponseStream();
            try
            {
                SR.ReadByte();
            }
            catch
            {
                req.Abort();
                return false;
            }
            req.Abort();
            return true;
        }
        public static bool CreateDirectory(string server, string folder, string username, string password, string folder_to_create)
        {
            Uri u = new Uri("ftp://" + server + folder + folder_to_create);

            WebRequest req = WebRequest.CreateDefault(u);
            NetworkCredential net = new NetworkCredential(username, password);
            req.Credentials = net;
            req.Method = "MKD";
            try
            {
                // Reading the reply is what sends MKD; a refusal throws and is reported as false.
                req.GetResponse().Close();
            }
            catch
            {
                return false;
            }
            req.Abort();
            return true;
        }
        public static bool UploadFile(string server, string folder, string username, string password, string file_path)
        {
            // STOR writes to this URI itself, so folder must be the full remote file path
            // including the name; nothing from file_path is appended.
            Uri u = new Uri("ftp://" + server + folder);

            WebRequest req = WebRequest.CreateDefault(u);
            NetworkCredential net = new NetworkCredential(username, password);
            req.Credentials = net;
            req.Method = "STOR";
            Stream SR;
            // A missing local file throws from this constructor rather than returning false.
            FileStream fs = new FileStream(file_path, FileMode.Open);
            // The whole file is buffered in memory and sent in a single Write, with its length
            // cast to int.
            byte[] b_arr = new byte[fs.Length];
            try
            {
                fs.Read(b_arr, 0, (int)fs.Length);
                SR = req.GetRequestStream();
                SR.Write(b_arr, 0, (int)fs.Length);
                SR.Close();
                // Getting the response completes the STOR transfer; an error reply throws into the
                // catch below.
                req.GetResponse();
            }
            catch
            {
                fs.Close();
                return false;
            }
            req.Abort();
            fs.Close();
            return true;
        }
        /// <summary>
        /// Sorts raw LIST lines into output.Folders and output.Files by their first character, the
        /// entry type in Unix-style listings.
        /// </summary>
        private static void ParseFilesAndFolders(FTPFileFolderList output, ArrayList response_lines)
        {
            for (int i = 0; i < response_lines.Count; i++)
            {
                string curr = (string)response_lines[i];
                curr = curr.Remove(curr.Length - 1); //Remove the \r
                // The name is whatever follows the eighth column, the time ("HH:MM") or the year.
                string name = curr.Substring(Regex.Match(curr, @"^(\S+\s+){8}").Length);
                // Only the first eight columns are cut, so names containing spaces stay whole. If
                // a line has fewer columns the match is empty and the whole line becomes the name.
                // Only a leading d marks a folder; links and every other entry type go to Files.
                if (curr[0] == 'd') //DIRECTORY!
                {
                    output.Folders.Add(name);
                }
                else //H3113 1S 4 F1L3!!
                {
                    output.Files.Add(name);
                }
            }
        }
    }
}
