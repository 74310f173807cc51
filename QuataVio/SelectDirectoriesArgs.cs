/*
 * Holds the texts and the setting name for a directory-selection screen, plus the kinds of action
 * that an item on that screen can carry.
 */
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

    /// <summary>What an item of the directories screen does (attached SelectDirectoriesScreen.Action).</summary>
    public enum SelectDirectoriesAction
    {
        None,
        View,
        Add,
        Remove
    }
}
