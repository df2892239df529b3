/*
 * Builds a .lnk file byte by byte. Save derives the LinkFlags from which optional strings are set,
 * then writes the fixed 76-byte header, a LinkInfo block that records the target as a local base
 * path on a fixed drive, each present string as counted UTF-16, and a terminal block. The
 * properties only hold values until Save; nothing is read back from disk.
 */
using System;
using System.IO;
using System.Text;

namespace AppWebcUpdate.ShortCutCtrl
{
    /// <summary>
    /// ショートカット（.lnk）ファイルの作成。Writes the Shell Link Binary File Format itself: the
    /// header, a LinkInfo with the local target path, and the string data.
    /// </summary>
    public class ShellLink : IDisposable
    {
        /// <summary>
        /// Written as the header's ShowCommand field.
        /// </summary>
        public enum ShellLinkDisplayMode
        {
            Normal = 1,
            Maximized = 3,
            Minimized = 7
        }

        // LinkFlags
        private const int HAS_LINK_INFO = 0x02;
        private const int HAS_NAME = 0x04;
        private const int HAS_WORKING_DIR = 0x10;
        private const int HAS_ARGUMENTS = 0x20;
        private const int HAS_ICON_LOCATION = 0x40;
        /// <summary>
        /// IS_UNICODE tells readers to take the StringData entries as UTF-16, which is what
        /// _WriteString produces.
        /// </summary>
        private const int IS_UNICODE = 0x80;

        /// <summary>
        /// 4 size + 16 CLSID + 4 flags + 4 attributes + 24 times + 4 file size + 4 icon + 4 show +
        /// 2 hotkey + 10 reserved = 76 = 0x4C.
        /// </summary>
        private const int HEADER_SIZE = 0x4C;
        /// <summary>
        /// 28 bytes: the seven 4-byte LinkInfo header fields that Save writes.
        /// </summary>
        private const int LINKINFO_HEADER_SIZE = 0x1C;
        /// <summary>
        /// The four 4-byte VolumeID fields plus the one zero byte of the empty label make 17.
        /// </summary>
        private const int VOLUMEID_SIZE = 0x11;
        private static Guid LINK_CLSID = new Guid("00021401-0000-0000-C000-000000000046");

        private string i_Description;
        private string i_TargetPath;
        private string i_Arguments;
        private string i_WorkDirectory;
        private ShellLinkDisplayMode i_DisplayMode;
        private string i_IconFile;
        private int i_IconIndex;

        public ShellLink()
        {
            i_DisplayMode = ShellLinkDisplayMode.Normal;
            i_IconIndex = 0;
        }

        public string propDescription
        {
            get { return i_Description; }
            set { i_Description = value; }
        }
        public string propTargetPath
        {
            get { return i_TargetPath; }
            set { i_TargetPath = value; }
        }
        public string propArguments
        {
            get { return i_Arguments; }
            set { i_Arguments = value; }
        }
        public string propWorkDirectory
        {
            get { return i_WorkDirectory; }
            set { i_WorkDirectory = value; }
        }
        public ShellLinkDisplayMode propDisplayMode
        {
            get { return i_DisplayMode; }
            set { i_DisplayMode = value; }
        }
        public string propIconFile
        {
            get { return i_IconFile; }
            set { i_IconFile = value; }
        }
        public int propIconIndex
        {
            get { return i_IconIndex; }
            set { i_IconIndex = value; }
        }

        /// <summary>
        /// ショートカットファイルに保存する
        /// </summary>
        public void Save(string linkFile)
        {
            // Link info and Unicode are always set; each optional string sets its flag only when
            // it is non-empty, and the same flag tests below decide which strings are written, so
            // flags and data stay in step.
            int flags = HAS_LINK_INFO | IS_UNICODE;
            if (!String.IsNullOrEmpty(i_Description)) flags |= HAS_NAME;
            if (!String.IsNullOrEmpty(i_WorkDirectory)) flags |= HAS_WORKING_DIR;
            if (!String.IsNullOrEmpty(i_Arguments)) flags |= HAS_ARGUMENTS;
            if (!String.IsNullOrEmpty(i_IconFile)) flags |= HAS_ICON_LOCATION;

            // The local base path is null-terminated text in the default ANSI code page, not
            // UTF-16; a null target gives an empty path.
            byte[] basePath = Encoding.Default.GetBytes(i_TargetPath ?? "");
            int basePathOffset = LINKINFO_HEADER_SIZE + VOLUMEID_SIZE;
            // Offsets count from the LinkInfo start: a 10-byte target gives basePathOffset
            // 28+17=45 and suffixOffset 45+10+1=56, and a LinkInfoSize of 57 then covers the
            // one-byte empty suffix.
            int suffixOffset = basePathOffset + basePath.Length + 1;

            // FileMode.Create replaces any existing link file.
            using (BinaryWriter writer = new BinaryWriter(new FileStream(linkFile, FileMode.Create, FileAccess.Write)))
            {
                // ShellLinkHeader
                writer.Write(HEADER_SIZE);
                writer.Write(LINK_CLSID.ToByteArray());
                writer.Write(flags);
                writer.Write(0);                    // FileAttributes
                writer.Write(new byte[24]);         // CreationTime, AccessTime, WriteTime
                writer.Write(0);                    // FileSize
                writer.Write(i_IconIndex);
                writer.Write((int)i_DisplayMode);
                writer.Write((short)0);             // HotKey
                writer.Write(new byte[10]);         // Reserved

                // LinkInfo (VolumeIDAndLocalBasePath)
                writer.Write(suffixOffset + 1);
                writer.Write(LINKINFO_HEADER_SIZE);
                writer.Write(1);
                writer.Write(LINKINFO_HEADER_SIZE);
                writer.Write(basePathOffset);
                writer.Write(0);
                writer.Write(suffixOffset);
                // VolumeID: fixed drive, empty label
                writer.Write(VOLUMEID_SIZE);
                writer.Write(3);
                writer.Write(0);
                // A label offset of 16 points just past the four 4-byte fields, at the zero byte
                // written next, which is the empty label.
                writer.Write(0x10);
                writer.Write((byte)0);
                writer.Write(basePath);
                // Terminates the base path.
                writer.Write((byte)0);
                writer.Write((byte)0);              // CommonPathSuffix

                // StringData
                if ((flags & HAS_NAME) != 0) _WriteString(writer, i_Description);
                if ((flags & HAS_WORKING_DIR) != 0) _WriteString(writer, i_WorkDirectory);
                if ((flags & HAS_ARGUMENTS) != 0) _WriteString(writer, i_Arguments);
                if ((flags & HAS_ICON_LOCATION) != 0) _WriteString(writer, i_IconFile);

                // TerminalBlock
                writer.Write(0);
            }
        }

        private static void _WriteString(BinaryWriter writer, string value)
        {
            // The count is in UTF-16 code units rather than bytes.
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }

        public void Dispose()
        {
        }
    }
}
