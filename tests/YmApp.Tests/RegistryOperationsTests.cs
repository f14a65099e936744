/*
 * Tests RegistryOperations.Execute on keys under the current user. The first test saves the
 * ApplicationPath value of the shared key and restores it afterwards. The second uses a throwaway
 * key to check that a failing operation does not stop the ones after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using Xunit;
using Yahoo.Messenger.YmApp;

namespace YmApp.Tests
{
    // Runs against Mono's file-backed registry (~/.mono/registry) off Windows.
    public class RegistryOperationsTests
    {
        const string GadgetKey = @"Software\Yahoo\MessengerForVista";

        [Fact]
        public void DefaultOperationsRegisterTheProgramPathForTheGadget()
        {
            // The earlier value is read first, so finally can put it back, or delete the value if
            // none existed.
            object before;
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(GadgetKey)) {
                before = k.GetValue("ApplicationPath");
            }
            try {
                RegistryOperations.Execute(new RegistryOperationsSettings().GadgetInstallOperations);

                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(GadgetKey, false)) {
                    // The gadget operations are expected to store the current process's main
                    // module file name.
                    Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, k.GetValue("ApplicationPath"));
                }
            }
            finally {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(GadgetKey)) {
                    if (before == null) {
                        k.DeleteValue("ApplicationPath", false);
                    } else {
                        k.SetValue("ApplicationPath", before);
                    }
                }
            }
        }

        [Fact]
        public void AFailingOperationIsSkipped()
        {
            // A new GUID key per run, removed in finally with throwOnMissingSubKey set to false,
            // so cleanup does not throw if the key was never created.
            string testKey = @"Software\YmAppTests\" + Guid.NewGuid().ToString("N");
            // The operation with a null Key is expected to fail without stopping the second one.
            // In the second, "{ApplicationPath}" in the value is replaced by the program path, as
            // the assertion spells out.
            var ops = new List<RegistryOperation> {
                new RegistryOperation { Key = null, ValueName = "A", Value = "x" },
                new RegistryOperation { Key = testKey, ValueName = "B", Value = "dir={ApplicationPath};" },
            };
            try {
                RegistryOperations.Execute(ops);

                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(testKey, false)) {
                    Assert.Equal("dir=" + Process.GetCurrentProcess().MainModule.FileName + ";", k.GetValue("B"));
                }
            }
            finally {
                Registry.CurrentUser.DeleteSubKeyTree(testKey, false);
            }
        }
    }
}
