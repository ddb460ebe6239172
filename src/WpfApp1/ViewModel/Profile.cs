namespace YoutubeUploader.ViewModel
{
    /// <summary>A row of the Profile table as the grid shows it.</summary>
    public class Profile
    {
        public int STT { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public string IdChannel { get; set; }
        public string LinkBio { get; set; }
        public string Folder { get; set; }
        public string Status { get; set; }
        public bool IsChecked { get; set; }
    }

    /// <summary>An item of the status filter.</summary>
    public class ComboBoxCheckboxItem
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }
}
