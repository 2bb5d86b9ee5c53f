using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using FenvaRen;
using Microsoft.Win32;
using Xunit;

// Mono's Windows Forms runs one message loop at a time: tests that show forms on parallel threads
// crash or hang the test host, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests
{
    /// <summary>
    /// Before any test runs, the configuration is pointed at a fresh temp folder through the
    /// settings the code reads: Mono's registry (MONO_REGISTRY_PATH) holds the install folder
    /// that ConfigHelpers.GetInstallDir reads, and XDG_CONFIG_HOME is the user's application data
    /// folder, from which the user's data folder is found. The install folder ends in '/' as the README
    /// sets it, so a program the code starts from it (InstallDir + @"\X.exe") finds the assemblies beside it.
    /// </summary>
    internal static class TestInstall
    {
        public static string Root;

        [ModuleInitializer]
        internal static void Init()
        {
            Root = Path.Combine(Path.GetTempPath(), "RoboTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "home", "tester", ".config"));
            Directory.CreateDirectory(Path.Combine(Root, "install"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Robo-FTP Server 3.5"))
                key.SetValue("InstallDir", Path.Combine(Root, "install") + "/");
        }
    }

    public class ConfigTests
    {
        [Fact]
        public void ProgressBarFormPassesOnTheWorksException()
        {
            using (ProgressBarForm form = new ProgressBarForm("Working...", new WaitCallback(state =>
            {
                ((ProgressBarForm)state).Status = "step 1";
                throw new InvalidOperationException("work failed");
            })))
            {
                InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => form.ShowDialog());
                Assert.Equal("work failed", e.Message);
            }
        }

        [Fact]
        public void SecondInstanceIsDetected()
        {
            string strLock = Path.Combine(Path.GetTempPath(), Process.GetCurrentProcess().ProcessName + ".instance");
            // An earlier instance holds the instance lock.
            using (new FileStream(strLock, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                Assert.True(ProcessUtils.ThisProcessIsAlreadyRunning(false));
            // Once it has ended, this process is the first instance and stays so.
            Assert.False(ProcessUtils.ThisProcessIsAlreadyRunning(false));
            Assert.False(ProcessUtils.ThisProcessIsAlreadyRunning(false));
        }
    }
}
