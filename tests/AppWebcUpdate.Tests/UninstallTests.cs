/*
 * Tests the uninstall path of the program inside a Sandbox, which takes two runs. A first run with
 * -u:<folder> prepares a temp folder by copying the executable, UninstallSetting.xml and
 * Localize.xml into it. A second run, started from that copy with -u and the rip and web keys,
 * performs the removals the setting lists. The checks cover exit codes, byte-for-byte copies,
 * which files are gone or kept, the desktop link and a registry key.
 */
using System.IO;
using Xunit;

namespace AppWebcUpdate.Tests
{
    public class UninstallTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PreparationCopiesExeSettingAndLocalizeIntoTheTempFolder(bool withSetting)
        {
            using (var box = new Sandbox())
            {
                if (withSetting)
                {
                    box.Write("app/UninstallSetting.xml", "<UninstallSetting/>");
                }
                string temp = Path.Combine(box.Root, "uninstall");

                // Preparation depends on the setting file: with it the run returns 0, without it
                // -1, and then nothing is checked in the temp folder.
                Assert.Equal(withSetting ? 0 : -1, box.Run("-u:" + temp));

                if (withSetting)
                {
                    foreach (string file in new[] { "AppWebcUpdate.exe", "UninstallSetting.xml", "Localize.xml" })
                    {
                        // Each copy must match its source in the app folder byte for byte.
                        Assert.Equal(File.ReadAllBytes(Path.Combine(box.App, file)), File.ReadAllBytes(Path.Combine(temp, file)));
                    }
                }
            }
        }

        [Fact]
        public void UninstallFromTheTempCopyDeletesFilesShortcutAndRegistryKey()
        {
            using (var box = new Sandbox())
            {
                box.Write("rip/Rip/bin/tool.txt", "tool");
                box.Write("web/Web/page.txt", "page");
                box.Write("web/Web/keep.txt", "keep");
                box.Write("desktop/Tool.lnk", "link");
                // The rip entry has batch 1 and removes the whole Rip folder. The web entry has
                // batch 0 and lists only page.txt. The shortcut and registry entries carry create
                // 0, so they are removals.
                box.Write("app/UninstallSetting.xml", UpdateTests.Setting(
                    "<fide_rip_count>1</fide_rip_count><fide_web_count>1</fide_web_count><shortcut_count>1</shortcut_count><registry_count>1</registry_count>",
                    "<fi_delete><rip><id0><dirname>Rip</dirname><batch>1</batch></id0></rip>"
                    + "<web><id0><dirname>Web</dirname><batch>0</batch><file_count>1</file_count><filename_0>page.txt</filename_0></id0></web></fi_delete>"
                    + "<sc_mode><id0><create>0</create><desktop>1</desktop><name_en>Tool.lnk</name_en></id0></sc_mode>"
                    + "<registry><id0><create>0</create><rootkey>1</rootkey><keyname>SOFTWARE\\Galtenex\\" + box.WebKey + "</keyname></id0></registry>"));
                string temp = Path.Combine(box.Root, "uninstall");
                // The copy that the next run uses is made here.
                Assert.Equal(0, box.Run("-u:" + temp));

                // The copy runs from the temp folder on its own.
                box.Exe = Path.Combine(temp, "AppWebcUpdate.exe");
                Assert.Equal(0, box.Run("-u", "-r:" + box.RipKey, "-w:" + box.WebKey, "-h"));

                Assert.False(Directory.Exists(Path.Combine(box.Rip, "Rip")));
                Assert.False(File.Exists(Path.Combine(box.Web, "Web", "page.txt")));
                // keep.txt is absent from the batch-0 file list, so it must survive.
                Assert.True(File.Exists(Path.Combine(box.Web, "Web", "keep.txt")));
                Assert.False(File.Exists(Path.Combine(box.Root, "desktop", "Tool.lnk")));
                Assert.Null(box.Registry(true, "SOFTWARE\\Galtenex\\" + box.WebKey, "InstallDir"));
            }
        }
    }
}
