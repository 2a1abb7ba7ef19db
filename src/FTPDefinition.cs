/*
 * Plain holder for an FTP server name, login pair and remote folder path.
 */
namespace TELLAVIA
{
    public class FTPDefinition
    {
        public string Server;
        public string Username;
        public string Password;
        public string RemoteFolder;
    }
}
