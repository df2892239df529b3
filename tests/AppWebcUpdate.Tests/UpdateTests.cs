using System.IO;
using System.Text;
using Xunit;

namespace AppWebcUpdate.Tests
{
    public class UpdateTests
    {
        /// <summary>UpdateSetting.xml: product 0001, versions 600000..600199, ver_rip 600200.</summary>
        public static string Setting(string counts, string sections)
        {
            return "<UpdateSetting><basic><ver_rip>600200</ver_rip><ver_rip_min>600000</ver_rip_min>"
                + "<ver_rip_max>600199</ver_rip_max><product_count>1</product_count><product_0>0001</product_0>"
                + counts + "</basic>" + sections + "</UpdateSetting>";
        }

        public const string CopyRip = "<fi_copy><rip><id0><dirname>Rip</dirname></id0></rip></fi_copy>";

        /// <summary>The full update's setting: copy, delete, shortcut, registry and a helper program.</summary>
        private static Sandbox FullUpdateHost()
        {
            var box = new Sandbox();
            box.Write("app/Module/Rip/tool.txt", "tool");
            box.Write("app/Module/Rip/LocalizeKey_Literal004_x.txt", "localized");
            box.Write("app/Module/Rip/Thumbs.db", "thumbs");
            box.Write("rip/Old/old.txt", "old");
            box.Write("backup/data.zip", "backup");
            box.Standin(Path.Combine(box.App, "helper.exe"));
            box.Write("app/UpdateSetting.xml", Setting(
                "<ficp_rip_count>1</ficp_rip_count><fide_rip_count>1</fide_rip_count><shortcut_count>1</shortcut_count>"
                + "<registry_count>1</registry_count><runexe_count>1</runexe_count>",
                "<fi_delete><rip><id0><dirname>Old</dirname><batch>0</batch><file_count>1</file_count>"
                + "<filename_0>old.txt</filename_0></id0></rip></fi_delete>" + CopyRip
                + "<sc_mode><id0><create>1</create><desktop>1</desktop><linkFileSrc>0</linkFileSrc><name_en>Tool.lnk</name_en>"
                + "<linkPath>Rip\\tool.txt</linkPath><workdir>Rip</workdir></id0></sc_mode>"
                + "<registry><id0><create>1</create><rootkey>1</rootkey><keyname>SOFTWARE\\Galtenex\\Updated</keyname>"
                + "<entryname>Done</entryname><value>yes</value><type>0</type></id0></registry>"
                + "<runexe><id0><ProcKind>5</ProcKind><exename>helper.exe</exename><arg>-x</arg></id0></runexe>"));
            return box;
        }

        private static string[] FullUpdateArgs(Sandbox box, string key = "miwsupdate")
        {
            return new[] { "-m:rlp", "-b:" + box.Root, "-z:" + box.Backup, "-k:" + key, "-p:" + box.Launcher,
                "-r:" + box.RipKey, "-w:" + box.WebKey, "-l", "-h" };
        }

        [Fact]
        public void FullUpdateCopiesDeletesLinksRegistersAndStartsHelperAndLauncher()
        {
            using (var box = FullUpdateHost())
            {
                Assert.Equal(0, box.Run(FullUpdateArgs(box)));

                Assert.Equal("tool", File.ReadAllText(Path.Combine(box.Rip, "Rip", "tool.txt")));
                Assert.Equal("localized", File.ReadAllText(Path.Combine(box.Rip, "Rip", "Update.txt")));
                Assert.False(File.Exists(Path.Combine(box.Rip, "Rip", "Thumbs.db")));
                Assert.False(File.Exists(Path.Combine(box.Rip, "Old", "old.txt")));

                byte[] link = File.ReadAllBytes(Path.Combine(box.Root, "desktop", "Tool.lnk"));
                Assert.Equal(0x4C, link[0]);
                Assert.Contains(box.Rip + "\\Rip\\tool.txt", Encoding.UTF8.GetString(link));

                Assert.Equal("yes", box.Registry(true, "SOFTWARE\\Galtenex\\Updated", "Done"));
                Assert.Contains("helper.exe -x", box.Log(box.App));
                string launcher = "AppMIWSLauncher.exe -m:rlp -b:" + box.Root + " -r:" + box.RipKey + " -w:" + box.WebKey;
                Assert.Contains(launcher, box.Log(box.Root, launcher));
            }
        }

        [Fact]
        public void WrongKeyIsRefusedAndChangesNothing()
        {
            using (var box = FullUpdateHost())
            {
                Assert.Equal(-1, box.Run(FullUpdateArgs(box, "wrong")));

                Assert.False(Directory.Exists(Path.Combine(box.Rip, "Rip")));
                Assert.True(File.Exists(Path.Combine(box.Rip, "Old", "old.txt")));
                Assert.Null(box.Registry(true, "SOFTWARE\\Galtenex\\Updated", "Done"));
                Assert.Equal("", box.Log(box.Root));
            }
        }
    }
}
