/*
 * Checks the install mode end to end by running the built program in a Sandbox, and checks
 * DataArgument.CheckInstallMode against values written directly to the registry.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace AppWebcUpdate.Tests
{
    public class InstallTests
    {
        static InstallTests()
        {
            // The rule test uses Mono's registry in this process: a store of its own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "awu-registry"));
        }

        /// <summary>
        /// -i: with a folder installs there and stores mode 1; -iw: and -iw store mode 0.
        /// </summary>
        [Theory]
        [InlineData("-i:", "1")]
        [InlineData("-iw:", "0")]
        [InlineData("-iw", "0")]
        public void InstallCopiesIntoTheFolderAndStoresFolderAndMode(string install, string mode)
        {
            using (var box = new Sandbox())
            {
                box.Write("app/Module/Rip/tool.txt", "tool");
                box.Write("app/InstallSetting.xml", UpdateTests.Setting("<ficp_rip_count>1</ficp_rip_count>", UpdateTests.CopyRip));
                // Only the forms ending in ':' take a folder argument; the bare -iw form gets none
                // and is expected to install into box.Web.
                string folder = install.EndsWith(":") ? Path.Combine(box.Root, "target") : box.Web;

                Assert.Equal(0, box.Run(install + (install.EndsWith(":") ? folder : ""), "-w:" + box.WebKey, "-h"));

                // The copy item places the file under the Rip subfolder of the install folder.
                Assert.Equal("tool", File.ReadAllText(Path.Combine(folder, "Rip", "tool.txt")));
                string key = "SOFTWARE\\Galtenex\\" + box.WebKey;
                Assert.Equal(folder, box.Registry(true, key, "InstallDir"));
                Assert.Equal(mode, box.Registry(true, key, "InstallMode"));
            }
        }

        /// <summary>
        /// A stored mode that differs from the requested kind of install is refused; an equal mode,
        /// or no stored value at all, is allowed.
        /// </summary>
        [Theory]
        [InlineData(1, false, false)]
        [InlineData(0, true, false)]
        [InlineData(1, true, true)]
        [InlineData(0, false, true)]
        [InlineData(null, true, true)]
        public void CheckInstallModeRefusesTheOtherKindOfInstall(int? stored, bool ripSetInstall, bool allowed)
        {
            // A fresh key for each case keeps the cases from reading each other's values.
            string key = "SOFTWARE\\Galtenex\\Check" + Guid.NewGuid().ToString("N");
            if (stored != null)
            {
                Registry.LocalMachine.CreateSubKey(key).SetValue("InstallMode", stored.Value);
            }
            try
            {
                DataArgument argument = DataArgument.Instance;
                argument.propRunMode = DataArgument.RUN_MODE_INSTALL;
                argument.propRegW = key;
                argument.propIsRipSetInstall = ripSetInstall;

                Assert.Equal(allowed, argument.CheckInstallMode());
            }
            finally
            {
                // With false, no error is raised when the key was never created, as in the null
                // case.
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }
    }
}
