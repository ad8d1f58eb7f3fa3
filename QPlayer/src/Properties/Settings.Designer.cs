//------------------------------------------------------------------------------
// Generated from Settings.settings: the user settings of QPlayer.
//------------------------------------------------------------------------------
namespace WelsaRio.Properties
{
    using System.Configuration;

    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public global::System.Collections.Specialized.StringCollection MemoryListFiles
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["MemoryListFiles"])); }
            set { this["MemoryListFiles"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public global::System.Boolean RemovePlayedFilesFromMemoryList
        {
            get { return ((global::System.Boolean)(this["RemovePlayedFilesFromMemoryList"])); }
            set { this["RemovePlayedFilesFromMemoryList"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public global::System.Int32 MemoryListSplitterDistance
        {
            get { return ((global::System.Int32)(this["MemoryListSplitterDistance"])); }
            set { this["MemoryListSplitterDistance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public global::System.Boolean ShowMemoryListOnStartup
        {
            get { return ((global::System.Boolean)(this["ShowMemoryListOnStartup"])); }
            set { this["ShowMemoryListOnStartup"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public global::System.String FontSizeStyle
        {
            get { return ((global::System.String)(this["FontSizeStyle"])); }
            set { this["FontSizeStyle"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("14, 14, 14")]
        public global::System.Drawing.Color Color1
        {
            get { return ((global::System.Drawing.Color)(this["Color1"])); }
            set { this["Color1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public global::System.Drawing.Color Color2
        {
            get { return ((global::System.Drawing.Color)(this["Color2"])); }
            set { this["Color2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("34, 34, 34")]
        public global::System.Drawing.Color Color3
        {
            get { return ((global::System.Drawing.Color)(this["Color3"])); }
            set { this["Color3"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("White")]
        public global::System.Drawing.Color Color4
        {
            get { return ((global::System.Drawing.Color)(this["Color4"])); }
            set { this["Color4"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("110, 110, 110")]
        public global::System.Drawing.Color Color5
        {
            get { return ((global::System.Drawing.Color)(this["Color5"])); }
            set { this["Color5"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public global::System.Drawing.Color Color6
        {
            get { return ((global::System.Drawing.Color)(this["Color6"])); }
            set { this["Color6"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("White")]
        public global::System.Drawing.Color Color7
        {
            get { return ((global::System.Drawing.Color)(this["Color7"])); }
            set { this["Color7"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public global::System.Drawing.Color Color8
        {
            get { return ((global::System.Drawing.Color)(this["Color8"])); }
            set { this["Color8"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Black")]
        public global::System.Drawing.Color Color9
        {
            get { return ((global::System.Drawing.Color)(this["Color9"])); }
            set { this["Color9"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.8")]
        public global::System.Double Transparency
        {
            get { return ((global::System.Double)(this["Transparency"])); }
            set { this["Transparency"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public global::System.Boolean UseSmoothScrollListBox
        {
            get { return ((global::System.Boolean)(this["UseSmoothScrollListBox"])); }
            set { this["UseSmoothScrollListBox"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public global::System.String LastStreamUrl
        {
            get { return ((global::System.String)(this["LastStreamUrl"])); }
            set { this["LastStreamUrl"] = value; }
        }

        [UserScopedSetting]
        public global::System.Collections.Specialized.StringCollection LastStreamUrls
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["LastStreamUrls"])); }
            set { this["LastStreamUrls"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("(Default)")]
        public global::System.String AudioDevice
        {
            get { return ((global::System.String)(this["AudioDevice"])); }
            set { this["AudioDevice"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public global::System.Double Volume
        {
            get { return ((global::System.Double)(this["Volume"])); }
            set { this["Volume"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public global::System.Boolean IsMuted
        {
            get { return ((global::System.Boolean)(this["IsMuted"])); }
            set { this["IsMuted"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public global::System.Boolean IsPinned
        {
            get { return ((global::System.Boolean)(this["IsPinned"])); }
            set { this["IsPinned"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public global::System.Int32 SpectrumId
        {
            get { return ((global::System.Int32)(this["SpectrumId"])); }
            set { this["SpectrumId"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Off")]
        public global::WelsaRio.ShuffleType Shuffle
        {
            get { return ((global::WelsaRio.ShuffleType)(this["Shuffle"])); }
            set { this["Shuffle"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0, 0, 0")]
        public global::System.Drawing.Rectangle WindowBounds
        {
            get { return ((global::System.Drawing.Rectangle)(this["WindowBounds"])); }
            set { this["WindowBounds"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public global::System.String LastPlaylistFolder
        {
            get { return ((global::System.String)(this["LastPlaylistFolder"])); }
            set { this["LastPlaylistFolder"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public global::System.Int32 LastPlaylistIndex
        {
            get { return ((global::System.Int32)(this["LastPlaylistIndex"])); }
            set { this["LastPlaylistIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public global::System.Int32 LastPlaylistFirstIndex
        {
            get { return ((global::System.Int32)(this["LastPlaylistFirstIndex"])); }
            set { this["LastPlaylistFirstIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public global::System.Int32 LastPlaylistTopIndex
        {
            get { return ((global::System.Int32)(this["LastPlaylistTopIndex"])); }
            set { this["LastPlaylistTopIndex"] = value; }
        }
    }
}
