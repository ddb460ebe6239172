/*
 * Exposes the window's settings as bindable properties backed by an IniFile. Each getter calls
 * ini.read with its own property name as key, and each setter hands the text to Set, which writes
 * that key and raises PropertyChanged. No value is cached in the object, so every get calls
 * ini.read again. ComboBoxStatusItem is the one property kept only in memory.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CLI;

namespace YoutubeUploader.ViewModel
{
    /// <summary>
    /// Settings of the window, kept in Data/hconfig.ini under the property names.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public IniFile ini = new IniFile();
        private ObservableCollection<ComboBoxCheckboxItem> comboBoxStatusItem;
        public event PropertyChangedEventHandler PropertyChanged;

        public string soLuongHienThi { get { return ini.read(nameof(soLuongHienThi), "50"); } set { Set(value); } }
        public string numThread { get { return ini.read(nameof(numThread), "1"); } set { Set(value); } }
        public string numSoVideoUpload { get { return ini.read(nameof(numSoVideoUpload), "1"); } set { Set(value); } }
        public string urlAPIGPM { get { return ini.read(nameof(urlAPIGPM)); } set { Set(value); } }
        public string pathFolder { get { return ini.read(nameof(pathFolder), PathHeplers.FolderExe() + "\\Data\\Profiles"); } set { Set(value); } }
        /// <summary>
        /// The flag is written as the text of bool.ToString, "True" or "False", and read back
        /// through read_bool.
        /// </summary>
        public bool isCheckedDangBai { get { return ini.read_bool(nameof(isCheckedDangBai)); } set { Set(value.ToString()); } }
        public string keyKichHoat { get { return ini.read(nameof(keyKichHoat)); } set { Set(value); } }

        public ObservableCollection<ComboBoxCheckboxItem> ComboBoxStatusItem
        {
            get { return comboBoxStatusItem; }
            // Unlike the other properties, this list is not written to the ini.
            set { comboBoxStatusItem = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the key written matches the
        /// nameof key its getter reads; a call from anywhere else must pass the name explicitly.
        /// </summary>
        private void Set(string value, [CallerMemberName] string name = null)
        {
            ini.write(name, value);
            OnPropertyChanged(name);
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
