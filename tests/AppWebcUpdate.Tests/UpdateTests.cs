using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace AppWebcUpdate.Tests
{
    public class UpdateTests
    {
        /// <summary>A setting file: product 0001, versions 600000..600199, ver_rip 600150.</summary>
        public static string Setting(string counts, string sections)
        {
            // ver_rip 600150 lies inside 600000..600199. The range tests rely on this, since their
            // 700000 falls outside it. The counts are placed inside basic, and the sections follow
            // it.
            return "<UpdateSetting><basic><ver_rip>600150</ver_rip><ver_rip_min>600000</ver_rip_min>"
                + "<ver_rip_max>600199</ver_rip_max><product_count>1</product_count><product_0>0001</product_0>"
                + counts + "</basic>" + sections + "</UpdateSetting>";
        }

        public const string CopyRip = "<fi_copy><rip><id0><dirname>Rip</dirname></id0></rip></fi_copy>";

        /// <summary>The full update's setting: copy, delete, shortcut, registry and a helper program.</summary>
        private static Sandbox FullUpdateHost(params string[] hostVariables)
        {
            // Host variables such as "PRODUCT_CODE=0002" or "RIP_VERSION=700000" go straight to
            // the Sandbox and drive the refusal tests.
            var box = new Sandbox(hostVariables);
            box.Write("app/Module/Rip/tool.txt", "tool");
            // The full-update test expects this file to arrive in the target as Update.txt rather
            // than under its source name.
            box.Write("app/Module/Rip/LocalizeKey_Literal004_x.txt", "localized");
            // Thumbs.db is expected to be left out of the copy.
            box.Write("app/Module/Rip/Thumbs.db", "thumbs");
            // A name containing %, brackets and # must be copied with its name unchanged.
            box.Write("app/Module/Rip/100% [a#b].txt", "odd");
            // This is the single file the fi_delete entry (batch 0) names for removal.
            box.Write("rip/Old/old.txt", "old");
            box.Write("backup/data.zip", "backup");
            // The full-update test reads this helper's command line back from box.Log(box.App).
            box.ChattyStandin(Path.Combine(box.App, "helper.exe"));
            // The setting holds a delete, a copy of Rip, a desktop link to Rip\tool.txt, a
            // registry value Done=yes, and a helper run with ProcKind 5 and the argument -x.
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

        /// <summary>An update's arguments; agreed: -l (the terms count as agreed), checkOff: -v.</summary>
        private static string[] Args(Sandbox box, string mode = "-m:rlp", string key = "miwsupdate", bool agreed = true, bool checkOff = false)
        {
            // The defaults are mode -m:rlp and key miwsupdate. The launcher path is passed with
            // -p.
            var args = new List<string> { mode, "-b:" + box.Root, "-z:" + box.Backup, "-k:" + key, "-p:" + box.Launcher,
                "-r:" + box.RipKey, "-w:" + box.WebKey, "-h" };
            if (agreed) args.Add("-l");
            if (checkOff) args.Add("-v");
            return args.ToArray();
        }

        [Fact]
        public void FullUpdateCopiesDeletesLinksRegistersAndStartsHelperAndLauncher()
        {
            using (var box = FullUpdateHost())
            {
                Assert.Equal(0, box.Run(Args(box)));

                Assert.Equal("tool", File.ReadAllText(Path.Combine(box.Rip, "Rip", "tool.txt")));
                // This checks the renamed localized file against its source text.
                Assert.Equal("localized", File.ReadAllText(Path.Combine(box.Rip, "Rip", "Update.txt")));
                Assert.Equal("odd", File.ReadAllText(Path.Combine(box.Rip, "Rip", "100% [a#b].txt")));
                Assert.False(File.Exists(Path.Combine(box.Rip, "Rip", "Thumbs.db")));
                Assert.False(File.Exists(Path.Combine(box.Rip, "Old", "old.txt")));

                byte[] link = File.ReadAllBytes(Path.Combine(box.Root, "desktop", "Tool.lnk"));
                Assert.Equal(0x4C, link[0]);
                // The link must embed the absolute target path built from the rip folder and the
                // linkPath.
                Assert.Contains(box.Rip + "\\Rip\\tool.txt", Encoding.UTF8.GetString(link));

                Assert.Equal("yes", box.Registry(true, "SOFTWARE\\Galtenex\\Updated", "Done"));
                Assert.Contains("helper.exe -x", box.Log(box.App));
                // The launcher gets the mode, the root and both keys, but not the update key or
                // the backup path.
                string launcher = "AppMIWSLauncher.exe -m:rlp -b:" + box.Root + " -r:" + box.RipKey + " -w:" + box.WebKey;
                Assert.Contains(launcher, box.Log(box.Root, launcher));
            }
        }

        [Fact]
        public void WrongKeyIsRefusedAndChangesNothing()
        {
            using (var box = FullUpdateHost())
            {
                // After a wrong key, the checks confirm that no copy, delete or registry write
                // happened and that nothing was logged in the root, so no launcher ran.
                Assert.Equal(-1, box.Run(Args(box, key: "wrong")));

                Assert.False(Directory.Exists(Path.Combine(box.Rip, "Rip")));
                Assert.True(File.Exists(Path.Combine(box.Rip, "Old", "old.txt")));
                Assert.Null(box.Registry(true, "SOFTWARE\\Galtenex\\Updated", "Done"));
                Assert.Equal("", box.Log(box.Root));
            }
        }

        [Fact]
        public void DisagreeingToTheTermsChangesNothing()
        {
            using (var box = FullUpdateHost())
            {
                // Without -l the terms window appears. The script sends it Escape, so the run is
                // refused and "Not Agree." is written to the root log.
                Assert.Equal(-1, box.RunWith("xdotool search --sync --name '^License Agreement$' key --window %1 Escape", Args(box, agreed: false)));

                Assert.False(Directory.Exists(Path.Combine(box.Rip, "Rip")));
                Assert.Contains("Not Agree.", File.ReadAllText(Path.Combine(box.Root, "AppWebcUpdate.log")));
            }
        }

        [Fact]
        public void ClosingTheWindowDuringTheCopyStopsTheWorkAndEndsCancelled()
        {
            using (var box = FullUpdateHost())
            {
                // The 20000 extra empty files make the copy last long enough for the window to be
                // closed while it is still running.
                for (int i = 0; i < 20000; i++)
                {
                    File.WriteAllText(Path.Combine(box.App, "Module", "Rip", "f" + i + ".txt"), "");
                }
                // A window manager closes the window as a user does, once some files have landed,
                // and is stopped when the window is gone.
                Assert.Equal(1, box.RunWith("openbox 2> /dev/null & until wmctrl -m > /dev/null 2>&1; do sleep 0.1; done\n"
                    + "until [ $(ls rip/Rip 2> /dev/null | wc -l) -gt 100 ]; do sleep 0.1; done\n"
                    + "wmctrl -c Update; while wmctrl -l | grep -q Update; do sleep 0.1; done; kill %1\n", Args(box)));

                // A full copy would leave 20003 files: the 20000 extra files plus tool.txt,
                // Update.txt and the odd name, with Thumbs.db skipped. Any count under 20002
                // therefore shows that the copy stopped early.
                Assert.True(Directory.GetFiles(Path.Combine(box.Rip, "Rip")).Length < 20002);
                Assert.True(File.Exists(box.Backup));
                Assert.Equal("", box.Log(box.Root));
            }
        }

        [Fact]
        public void UnknownProductIsRefusedAndALaterUpdateStillRuns()
        {
            using (var box = FullUpdateHost("PRODUCT_CODE=0002"))
            {
                // Product 0002 is not in the setting's list of 0001, so the run is refused before
                // anything is copied.
                Assert.Equal(-1, box.Run(Args(box)));
                Assert.False(Directory.Exists(Path.Combine(box.Rip, "Rip")));

                string setting = Path.Combine(box.App, "UpdateSetting.xml");
                // Listing 0002 in the setting lets the same host update, and the marker then takes
                // ver_rip.
                File.WriteAllText(setting, File.ReadAllText(setting).Replace("<product_0>0001<", "<product_0>0002<"));
                Assert.Equal(0, box.Run(Args(box)));
                Assert.True(File.Exists(Path.Combine(box.Rip, "Rip", "tool.txt")));
                Assert.Equal("600150", File.ReadAllText(box.Marker(box.RipKey)).Trim());
            }
        }

        [Fact]
        public void MissingSettingFileIsRefused()
        {
            using (var box = FullUpdateHost())
            {
                File.Delete(Path.Combine(box.App, "UpdateSetting.xml"));
                // A missing setting file means refusal, and the backup stays in place.
                Assert.Equal(-1, box.Run(Args(box)));
                Assert.True(File.Exists(box.Backup));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void VersionOutOfRangeIsRefusedUnlessTheCheckIsOff(bool checkOff)
        {
            using (var box = FullUpdateHost("RIP_VERSION=700000"))
            {
                // 700000 is outside 600000..600199. -v turns the range check off, which makes the
                // run succeed; without it the run returns -1.
                Assert.Equal(checkOff ? 0 : -1, box.Run(Args(box, checkOff: checkOff)));

                Assert.Equal(checkOff, File.Exists(Path.Combine(box.Rip, "Rip", "tool.txt")));
                // Only a successful run removes the backup's folder, so its absence must match
                // checkOff.
                Assert.Equal(checkOff, !Directory.Exists(Path.GetDirectoryName(box.Backup)));
            }
        }

        [Fact]
        public void SecondFullUpdateReadsTheMarkerTheFirstWrote()
        {
            using (var box = FullUpdateHost())
            {
                Assert.Equal(0, box.Run(Args(box)));
                Assert.Equal("600150", File.ReadAllText(box.Marker(box.RipKey)).Trim());

                File.Delete(Path.Combine(box.Rip, "Rip", "tool.txt"));
                // The backup file is written again before each rerun so that every pass starts
                // from the same layout.
                box.Write("backup/data.zip", "backup");
                Assert.Equal(0, box.Run(Args(box)));
                Assert.True(File.Exists(Path.Combine(box.Rip, "Rip", "tool.txt")));
                Assert.Equal("600150", File.ReadAllText(box.Marker(box.RipKey)).Trim());

                // An empty marker holds no version: the registry's is taken, as on a first pass.
                File.WriteAllText(box.Marker(box.RipKey), "");
                File.Delete(Path.Combine(box.Rip, "Rip", "tool.txt"));
                box.Write("backup/data.zip", "backup");
                Assert.Equal(0, box.Run(Args(box)));
                Assert.True(File.Exists(Path.Combine(box.Rip, "Rip", "tool.txt")));
                Assert.Equal("600150", File.ReadAllText(box.Marker(box.RipKey)).Trim());
            }
        }

        /// <summary>Web-only update: copy into the web folder, runexe [another kind, folder permission].</summary>
        private static Sandbox WebUpdateHost(string marker)
        {
            var box = new Sandbox();
            box.Write("app/Module/Web/page.txt", "page");
            box.Write("backup/data.zip", "backup");
            // other.exe uses ProcKind 0 and perm.exe uses ProcKind 4 with the argument Users. Only
            // perm.exe logs its command line.
            box.Standin(Path.Combine(box.App, "other.exe"));
            box.ChattyStandin(Path.Combine(box.App, "perm.exe"));
            // A null marker means no marker file at all. Otherwise the version is written with a
            // trailing newline, which the reads Trim away.
            if (marker != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(box.Marker(box.WebKey)));
                File.WriteAllText(box.Marker(box.WebKey), marker + "\n");
            }
            box.Write("app/UpdateSetting.xml", Setting("<ficp_web_count>1</ficp_web_count><runexe_count>2</runexe_count>",
                "<fi_copy><web><id0><dirname>Web</dirname></id0></web></fi_copy><runexe>"
                + "<id0><ProcKind>0</ProcKind><exename>other.exe</exename></id0>"
                + "<id1><ProcKind>4</ProcKind><exename>perm.exe</exename><arg>Users</arg></id1></runexe>"));
            return box;
        }

        [Theory]
        [InlineData(null)]
        [InlineData("600100")]
        public void WebUpdateCopiesWritesVersionRunsPermissionHelperOnceAndLauncher(string marker)
        {
            using (var box = WebUpdateHost(marker))
            {
                Assert.Equal(0, box.Run(Args(box, "-m:fwup")));

                Assert.Equal("page", File.ReadAllText(Path.Combine(box.Web, "Web", "page.txt")));
                Assert.Equal("600150", File.ReadAllText(box.Marker(box.WebKey)).Trim());
                // A successful web update removes the backup.
                Assert.False(File.Exists(box.Backup));
                // Once, with <SystemDrive>\<arg>; Mono's process start reads the backslash as an escape.
                Assert.Matches("^perm\\.exe C:\\\\?Users\n$", box.Log(box.App));
                // The launcher call must carry the web key.
                Assert.Contains("-w:" + box.WebKey, box.Log(box.Root, "-w:"));
            }
        }

        [Fact]
        public void WebUpdateOutOfRangeExitsZeroAndCopiesNothing()
        {
            using (var box = WebUpdateHost("700000"))
            {
                // Unlike a full update, a web update whose marker is out of range exits 0. It
                // still copies nothing, leaves the marker alone and keeps the backup.
                Assert.Equal(0, box.Run(Args(box, "-m:fwup")));

                Assert.False(Directory.Exists(Path.Combine(box.Web, "Web")));
                Assert.Equal("700000", File.ReadAllText(box.Marker(box.WebKey)).Trim());
                Assert.True(File.Exists(box.Backup));
            }
        }

        [Fact]
        public void ParameterSwitchRunCopiesKeepsMarkerAndBackup()
        {
            using (var box = FullUpdateHost())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(box.Marker(box.RipKey)));
                // The run is expected to keep this version rather than overwrite it with ver_rip.
                File.WriteAllText(box.Marker(box.RipKey), "600100\n");
                // A firmware-update helper before the other one, with no launcher path (-p) given.
                box.Standin(Path.Combine(box.App, "fwup.exe"));
                string setting = Path.Combine(box.App, "UpdateSetting.xml");
                // fwup.exe is inserted as id0 with ProcKind 1 and the argument -f. The helper is
                // renumbered to id1 and runexe_count rises to 2, so the count matches the entries.
                File.WriteAllText(setting, File.ReadAllText(setting).Replace("<runexe_count>1<", "<runexe_count>2<")
                    .Replace("<runexe><id0>", "<runexe><id0><ProcKind>1</ProcKind><exename>fwup.exe</exename><arg>-f</arg></id0><id1>")
                    .Replace("</id0></runexe>", "</id1></runexe>"));

                // There is no -m, -k or -p, and the checks show the copy still happens while the
                // marker and the backup stay.
                Assert.Equal(0, box.Run("-b:" + box.Root, "-z:" + box.Backup, "-r:" + box.RipKey, "-w:" + box.WebKey, "-l", "-h"));

                Assert.True(File.Exists(Path.Combine(box.Rip, "Rip", "tool.txt")));
                Assert.Equal("600100", File.ReadAllText(box.Marker(box.RipKey)).Trim());
                Assert.True(File.Exists(box.Backup));
                Assert.Contains("helper.exe -x", box.Log(box.App));
                // fwup.exe receives -f, then -b with the root, then an empty -p:, which ends its
                // logged line.
                Assert.Contains("fwup.exe -f -b:" + box.Root + " -p:\n", box.Log(box.App, "fwup.exe"));
            }
        }
    }
}
