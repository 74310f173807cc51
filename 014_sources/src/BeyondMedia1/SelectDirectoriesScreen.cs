namespace RalnoVia.BeyondMedia
{
    public class SelectDirectoriesArgs
    {
        public string SettingToConfigure;
        public string HeadingText;
        public string ReviewDirectoriesText;
        public string AddDirectoryText;
        public string RemoveDirectoryText;
        public string NoDirectoriesWarningText;
    }
}
